/*
 * Plays a sound effect and fires the animator's "Approach" trigger when a player character driven
 * by a UserController enters this object's trigger. It then ignores further entries until a
 * cooldown passes. SetupQuestData reads the sound name and an optional cooldown in seconds from
 * generateData, and Update counts the cooldown with the game's 3D delta time.
 */
using UnityEngine;

public class SoundObject : PlacementObject
{
	string m_SeName;					//ファイル名
	float m_Timer;						//再生してからの経過時間
	bool m_IsPlaying;					//再生中かどうか
	/// <summary>
	/// Default cooldown in seconds; only a positive generateData.num replaces it.
	/// </summary>
	private int m_Recast = 3;			//クールタイム

	protected Animator animator;		//サウンドを再生するために開く金庫のアニメーター

	protected override void Start()
	{
		base.Start();

		//振動はアニメーションが行う
		animator = GetComponent<Animator>();

		m_IsPlaying = false;
		m_Timer = 0;
	}

	protected override void Update()
	{
		base.Update();
		if(m_IsPlaying)
		{
			m_Timer += Singleton<TimeManager>.I.DeltaTime3D;
			// The comparison is strict, so with the default of 3 the object can play again on the
			// first frame after more than 3 seconds have passed.
			if(m_Timer > m_Recast)
			{
				//一定時間たったら中断
				m_IsPlaying = false;
				m_Timer = 0.0f;
			}
		}
	}

	//ステージのオブジェクト情報
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		InGameManager.PlacementObject stageObject = baseData as InGameManager.PlacementObject;

		if(stageObject.generateData == null)
		{
			return;
		}

		m_SeName = stageObject.generateData.variable;	//再生するSEの情報を取得

		//もし秒数変えたいときはここで
		if(stageObject.generateData.num > 0)
		{
			m_Recast = stageObject.generateData.num;
		}
	}

	//権利者にトリガー入ったことを通知
	protected override void OnTriggerEnter(Collider collider)
	{
		if(m_IsPlaying)
		{
			return;
		}

		//プレイヤー以外は無視
		if(collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}

		Player player = collider.gameObject.GetComponent<Player>();
		if(player == null)
		{
			return;
		}

		if(player.controller == null)
		{
			return;
		}

		// Only players with a UserController pass; a Player with any other controller type is
		// ignored.
		UserController usercon = player.controller as UserController;
		if(usercon == null)
		{
			return;
		}

		//再生
		Play();
	}

	private void Play()
	{
		//SE再生
		Singleton<SoundManager>.I.PlaySplitSE(m_SeName);

		//アニメーション再生
		if(animator != null)
		{
			animator.SetTrigger("Approach");
		}

		//クールタイムを消化
		m_IsPlaying = true;
	}

}
