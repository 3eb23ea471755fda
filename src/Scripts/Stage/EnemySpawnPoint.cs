/*
 * Spawns enemies for a stage event point. SpawnEnemy picks a position from the group size and slot
 * index, pops a human or monster character, and sets it up with sensors, HP bar, effects, group
 * and items. It then registers the character with the minimap and the culling cache.
 * CreateSaveData copies the base event data plus radius and spawn number.
 */
using UnityEngine;
using System;

public class EnemySpawnPoint : StageEvent
{
	[Serializable]
	public class SaveData : StageEvent.SaveData
	{
		public float			radius		= 1.0f;			// スポーンする半径
		public int				spawnId		= -1;			// このポイントがスポーンさせるスポーン番号（双方通行防止用）
	}

	public int SpawnId;																// スポーンさせるスポーン番号（双方通行防止用）

	public float Radius
	{
		get { return radius; }
		set { radius = value; }
	}

	[SerializeField]
	private float			radius = 1.0f;											// スポーンする半径

	protected override void Awake()
	{
		base.Awake();
		// Starts at -1, the same default SaveData uses.
		SpawnId = -1;
	}

	public SaveData CreateSaveData()
	{
		var data = new SaveData();
		data.SetParam(this);
		data.radius = radius;
		data.spawnId = SpawnId;

		return data;
	}

	/// <summary>
	/// 敵をスポーンし、スポーンさせたCharacterを返す
	/// 失敗したらnull
	/// </summary>
	public Character SpawnEnemy(int total, int id, InGameManager.Enemy enemy, bool isPlayEffect)
	{
		// total is the group size and id the slot within it; an empty group spawns nothing.
		if (total == 0)
		{
			//屑データ
			return null;
		}

		//shareData _ QuestData の HPチェック
		if (enemy.shareData != null && (int)enemy.shareData.questData.hp <= 0)
		{
			// Enemies whose shared quest HP is already zero or below are not spawned.
			return null;
		}

		//--- スポーンさせるCharacter
		Character character = null;

		//--- スポーン位置決定
		Vector3 spawn_pos = myTransform.position + new Vector3(0.0f, 0.01f, 0.0f);
		// With two enemies, each sits half a radius to one side along the point's local right,
		// e.g. radius 1 gives ±0.5, with id 0 on the right.
		if (total == 2)
		{
			spawn_pos = myTransform.position + myTransform.rotation * Vector3.right * (id == 0 ? 1.0f : -1.0f) * radius * 0.5f;
		}
		else if (total > 2)
		{
			// With three or more, slots are spaced evenly on a circle of half the radius, e.g.
			// total 4 and id 1 sits 90° from the point's forward. A single enemy spawns 0.01 above
			// the point.
			float rotateY = 360.0f / total;
			spawn_pos = myTransform.position + myTransform.rotation * (Quaternion.Euler(0.0f, rotateY * id, 0.0f) * Vector3.forward) * radius * 0.5f;
		}
		//--- スポーンさせるCharacterを取得
		if (enemy.param.IsHuman)
		{
			character = Singleton<CharacterManager>.I.PopEnemyHumanCharacter(enemy, spawn_pos, myTransform.rotation);
		}
		else
		{
			character = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, spawn_pos, myTransform.rotation);
		}

		// A failed pop returns null before any setup.
		if (character == null) { return null; }

		character.stageEnemyData = enemy;
		character.stageObjectType = StageObject.StageObjectType.Enemy;
		character.SetupSensorArea();
		character.SetupHpBar();
		character.SetupBlockTypeEffect();
		character.SetupDefaultEffect();

		character.GroupID = enemy.data.group;

		// アイテム設置
		character.SetupItems(enemy.param, enemy.data);

		if (isPlayEffect && enemy.data.appear != 6)
		{
			// Low multi mode skips the visual effect but still plays the sound.
			bool lowMulti = Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode;
			if (!lowMulti)
			{
				//エフェクト
				Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnEnemy, character.myTransform);
			}
			//SE
			Singleton<SoundManager>.I.Play(SoundManager.SE.enemy_appear, false);
		}

		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(character, MiniMap.CursorType.Enemy);
		}

		//カリング対象の追加
		Singleton<CharacterManager>.I.cacheCharacters.Add(character);

		return character;
	}
}
