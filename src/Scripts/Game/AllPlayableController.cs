using System;
using System.Collections.Generic;
using UnityEngine;

public class AllPlayableController : MonoBehaviour
{
	private const float START_POSITION_SHIFT = 1.5f;

	public const int WAIT_EFFECT_ID = 8853;

	// ダミー表示用データ
	public class DummyCharaData
	{
		public int charaId;
		public int slotId;
		public GameObject bodyObject;
		public EffectController waitEffect;
		public Animation animation;
		public Vector3 checkPoint;
	}

	private GameObject m_dummyCharaRoot = null;
	/// <summary>
	/// Holds up to 8 entries. SetupPlayers fills them by unit index while the other methods read
	/// them by PlayerSlotNo, so a unit's index must equal its player's slot number. An entry stays
	/// null when its prefab fails to load.
	/// </summary>
	private DummyCharaData[] m_dummyChara = new DummyCharaData[8];

	/// <summary>
	/// Expects i_players to be at least as long as i_units, and i_units to hold no more than 8
	/// entries. Each model is offset along world z by index times START_POSITION_SHIFT, ignoring
	/// the start rotation, so index 2 lands 3.0 units from the start position.
	/// </summary>
	public void SetupPlayers(List<UnitModel.Param> i_units, Player[] i_players, Transform i_startTransform)
	{
		// ダミーキャラ配置場所を作る
		GameObject dummyCharaRoot = new GameObject("DummyCharaRoot");
		dummyCharaRoot.transform.parent = Singleton<InGameManager>.I.transform;
		dummyCharaRoot.transform.localPosition = Vector3.zero;
		dummyCharaRoot.transform.localRotation = Quaternion.identity;
		dummyCharaRoot.transform.localScale = Vector3.one;
		m_dummyCharaRoot = dummyCharaRoot;

		for (int index = 0; index < i_units.Count; ++index)
		{
			// ダミーオブジェクト
			m_dummyChara[index] = CreateDummyPlayerObject(i_startTransform, new Vector3(0.0f, 0.0f, index * START_POSITION_SHIFT), i_units[index], i_players[index]);
			// 最初のキャラは非表示から
			SetVisiblePlayer(index, (index == 0) ? false : true);
		}
	}

	public void ClearPlayers()
	{
		// Each entry that has a model is reset and then set to null, so a second call finds
		// nothing left to clear.
		for (int index = 0; index < 8; ++index)
		{
			if (m_dummyChara[index] == null || m_dummyChara[index].bodyObject == null)
			{
				continue;
			}

			// 後処理
			// ダミーキャラ
			m_dummyChara[index].charaId = -1;
			m_dummyChara[index].slotId = 0;
			m_dummyChara[index].checkPoint = Vector3.zero;
			GameObject.Destroy(m_dummyChara[index].bodyObject);
			m_dummyChara[index].bodyObject = null;
			Singleton<EffectManager>.I.Destroy(m_dummyChara[index].waitEffect, true);
			m_dummyChara[index].waitEffect = null;
			m_dummyChara[index].animation = null;
			
			GameObject.Destroy(m_dummyCharaRoot);
			m_dummyChara[index] = null;
		}
	}

	// キャラ表示開始
	public void StartAppearPlayer(Player i_nextPlayer)
	{
		int playerSlotNo = i_nextPlayer.PlayerSlotNo;
		if (m_dummyChara[playerSlotNo] == null)
		{
			return;
		}
		i_nextPlayer.myTransform.position = m_dummyChara[playerSlotNo].checkPoint;
		Singleton<StageManager>.I.mainCamera.TargetCharacter = i_nextPlayer;
	}

	// キャラチェンジの後処理
	public void EndAppearPlayer(Player i_oldPlayer)
	{
		if (i_oldPlayer == null)
		{
			return;
		}
		
		i_oldPlayer.OnCompleteCharaChangeReturn(true);
		SetVisiblePlayer(i_oldPlayer.PlayerSlotNo, true);
	}

	// キャラチェンジ開始
	public void CharacterChange(Player i_nextPlayer, Player i_returnPlayer)
	{
		if (i_nextPlayer == null || i_returnPlayer == null)
		{
			return;
		}

		int nextSlotId = i_nextPlayer.PlayerSlotNo;
		int returnSlotId = i_returnPlayer.PlayerSlotNo;

		if (m_dummyChara[nextSlotId] == null || m_dummyChara[returnSlotId] == null)
		{
			return;
		}

		// 戻るキャラの表示
		GameObject dummyReturn = m_dummyChara[returnSlotId].bodyObject;
		// 位置・回転
		dummyReturn.transform.localPosition = i_returnPlayer.transform.localPosition;
		dummyReturn.transform.localRotation = i_returnPlayer.transform.localRotation;
		// 今いる位置
		m_dummyChara[returnSlotId].checkPoint = dummyReturn.transform.position;

		// 戻るキャラ以外の表示切り替え
		for (int i = 0; i < 8; ++i)
		{
			// The returning slot is skipped, so its model stays hidden until EndAppearPlayer shows
			// it. Every other model is shown except the incoming player's.
			if (m_dummyChara[i] == null || returnSlotId == i)
			{
				continue;
			}
			bool isPlaying = (i == i_nextPlayer.PlayerSlotNo) ? false : true;
			SetVisiblePlayer(i, isPlaying);

			// バトルキャラアニメ止める
			m_dummyChara[nextSlotId].animation.enabled = isPlaying;
		}
	}

	// ダミープレーヤー表示非表示
	private void SetVisiblePlayer(int i_idx, bool i_bActive)
	{
		if (m_dummyChara[i_idx] == null)
		{
			return;
		}
		
		// Hiding a model also disables its Animation component, so hidden models do not keep
		// animating.
		m_dummyChara[i_idx].bodyObject.SetActive(i_bActive);
		m_dummyChara[i_idx].animation.enabled = i_bActive;
		
		if (i_bActive)
		{
			// A new wait effect is made only when none exists or the old one was destroyed, so
			// repeated show calls do not stack effects. It needs a child named body to attach to.
			if (m_dummyChara[i_idx].waitEffect == null || m_dummyChara[i_idx].waitEffect.IsDestroyed)
			{
				Transform targetTransform = Util.SearchTransform(m_dummyChara[i_idx].bodyObject.transform, "body");
				if (targetTransform != null)
				{
					m_dummyChara[i_idx].waitEffect = Singleton<EffectManager>.I.Create(WAIT_EFFECT_ID, targetTransform);
					if (m_dummyChara[i_idx].waitEffect != null)
					{
						// バトルキャラのエフェクトの座標合わせ
						m_dummyChara[i_idx].waitEffect.Parent        = targetTransform;
						m_dummyChara[i_idx].waitEffect.LocalPosition = Vector3.zero;
						m_dummyChara[i_idx].waitEffect.LocalScale    = Vector3.one;
						m_dummyChara[i_idx].waitEffect.isDependRotation = false;
                    }
                }
			}
		}
		else
		{
			if (m_dummyChara[i_idx].waitEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(m_dummyChara[i_idx].waitEffect, true);
				m_dummyChara[i_idx].waitEffect = null;
            }
        }
	}
	
	private DummyCharaData CreateDummyPlayerObject(Transform i_startTransform, Vector3 i_offset, UnitModel.Param i_unit, Player i_player, CardModel.Param.JobStyleScene i_scene = CardModel.Param.JobStyleScene.InGame)
	{
		CardModel.Param cardParam = i_unit.Card;
		
		// A missing prefab returns null and leaves that slot empty; the other methods check for
		// null before using a slot.
		UnityEngine.Object res = Singleton<CharacterManager>.I.LoadPlayerPrefab(cardParam.GetModelId(), i_scene);
		if (res == null)
		{
			return null;
		}
		
		DummyCharaData data = new DummyCharaData();
		
		data.charaId = cardParam.cardId;
		data.slotId  = i_player.PlayerSlotNo;
		
		// モデル
		data.bodyObject = Instantiate(res, i_startTransform.position + i_offset, i_startTransform.rotation) as GameObject;
		data.bodyObject.transform.parent = m_dummyCharaRoot.transform;
		
		// フィールドオブジェクトにする
		data.bodyObject.gameObject.layer = LayerMask.NameToLayer("StageObject");

		// バトル用当たり判定削除
		GameObject.Destroy(data.bodyObject.GetComponent<CharacterController>());
		
		// 当たり判定
		BoxCollider col = data.bodyObject.AddComponent<BoxCollider>();
		// The trigger box is 0.27 wide and 8 tall around a center 0.35 up, so it spans from -3.65
		// to 4.35 on the local y axis.
		col.center = new Vector3(0, 0.35f, 0);
		col.size = new Vector3(0.27f, 8, 0.27f);	// 上の判定を通れるように伸ばす
		col.isTrigger = true;

		// Rigid
		Rigidbody rigidbody = data.bodyObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		// A Rigidbody with no gravity and every constraint frozen keeps the model in place while
		// still letting its trigger collider report contacts.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;

		// チェック用のチェックポイント
		data.checkPoint = data.bodyObject.transform.position;
		i_player.transform.position = data.checkPoint;

		// body_m＊の子は非表示にしておく
		foreach(Transform child in data.bodyObject.transform)
		{
			if (child.name.StartsWith("body_m"))
			{
				child.gameObject.SetActive(false);
			}
		}
		
		// オプションノードのアクティベート
		Transform optionNodeTran = Util.SearchTransform(data.bodyObject.transform, "OptionNode");
		if (optionNodeTran != null)
		{
			optionNodeTran.gameObject.SetActive(true);
		}

		// 一応本来のアニメーションを流しておく
		data.animation = data.bodyObject.GetComponent<Animation>();
		string motionName = i_unit.GetIdleMotion(0, i_scene);
		AnimationClip clip = Singleton<CharacterManager>.I.LoadCharacterAnimation(motionName);
		// The idle clip for the scene is loaded, registered under its motion name and played.
		// AlwaysAnimate keeps it running even when off screen.
		data.animation.AddClip(clip, motionName);
		data.animation.playAutomatically = true;
		data.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		data.animation.clip = clip;
		data.animation.Play(motionName);

		// シェーダーチェック
		CharacterUtility.CheckShader(data.bodyObject);
		
		return data;
	}
}
