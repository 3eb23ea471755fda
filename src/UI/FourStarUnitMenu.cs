/*
 * Shows one selected helper unit: its labels and list item, a 3D character under
 * m_ObjPlayerParent, and a base effect loaded asynchronously. Open fills the labels and starts
 * SetupImp, which runs CreateCharacter. That replaces any earlier character, plays a
 * self-introduction, then creates the effect. The owning list sets m_OnClickQuest and m_OnClose
 * and reacts to the quest and close buttons. OnDestroy stops the coroutines and releases the list
 * item, the character, the effect and its loaded asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_FourStarUnitMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ParentUnitListItem;
	public UnitModel.Param m_Unit;
	private UI_UnitListItem m_UnitListItem;
	[SerializeField]
	private UILabel m_NameLabel;
	[SerializeField]
	private UILabel m_WeaponLabel;
	[SerializeField]
	private UILabel m_LvLabel;
	[SerializeField]
	private UILabel m_CommentLabel;
	[SerializeField]
	private UISprite m_SpriteEvoPotential;

	[SerializeField]
	private UISprite m_SpriteBg;

	public System.Action<UI_FourStarUnitMenu> m_OnClickQuest;

	public System.Action m_OnClose;

	[SerializeField]
	private UISprite m_SpriteVoto;

	[SerializeField]
	private GameObject m_ObjPlayerParent;

	private Player m_Player;

	private int m_EffectBaseId = 7127;
	private EffectController m_EffectFourStarBase;
	private string m_EffPath = string.Empty;

	/***********************************************************************
*           unity functions
***********************************************************************/
#region Unity functions

	private void OnDestroy()
	{
		if(m_UnitListItem != null)
		{
			GameObject.Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}
		// The string forms are needed here, because StopCoroutine by name stops only coroutines
		// started with the string overload, as Open and SetupImp start them.
		StopCoroutine("CreateCharacter");
		StopCoroutine("SetupImp");

		DestroyCharacter();

		DestroyFourStarBaseEffect();
	}

#endregion

	/***********************************************************************
*           public method
***********************************************************************/
#region Public functions

	public void Open(UnitModel.Param unit, bool disableButton = false)
	{
		m_Unit = unit;

		m_NameLabel.text = m_Unit.Name;
		m_WeaponLabel.text = m_Unit.Weapon.name;
		m_LvLabel.text = m_Unit.Level.ToString();

		// Opening again replaces the earlier list item instead of adding a second one.
		if(m_UnitListItem != null)
		{
			GameObject.Destroy(m_UnitListItem.gameObject);
			m_UnitListItem = null;
		}

		var unit_list_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		unit_list_item.transform.parent = m_ParentUnitListItem.transform;
		unit_list_item.transform.localScale = Vector3.one;
		unit_list_item.transform.localPosition = Vector3.zero;
		m_UnitListItem = unit_list_item.GetComponent<UI_UnitListItem>();
		m_UnitListItem.Open(m_Unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null);
		m_UnitListItem.m_OnClick = delegate(UI_UnitListItem item)
		{
			//ステータス表示
			m_ObjPlayerParent.SetActive(false);
			// The character and effect stay hidden while the detail view is open. Its close
			// callback shows them again, restores the weapon and the idle motion, and replays the
			// effect.
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, delegate()
			{
				m_ObjPlayerParent.SetActive(true);

				if(m_Player != null)
				{
					//キャラの武器表示をオン
					m_Player.ShowWeapon();
					m_Player.PlayMotionIdle();
				}

				if(m_EffectFourStarBase != null)
				{
					//四つ星フォーメーション誘導エフェクトを再生
					m_EffectFourStarBase.PlayDefault();
				}
			}, 0);
		};

		if(m_SpriteEvoPotential != null)
		{
			m_SpriteEvoPotential.gameObject.SetActive(m_Unit.Card.IsEnableShowEvolvPotential);
		}

		// The vote sprite shows only when a current quest exists and allows voting.
		var isSoulConcert = Singleton<GlobalDataManager>.I.m_CurrentQuest != null ? Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableToVoteFourStarProject() : false;
		m_SpriteVoto.gameObject.SetActive(isSoulConcert);

		StartCoroutine("SetupImp");
	}

	/// <summary>
	/// ヘルパーが選択された時にアニメーションを止めているところを止めて、アニメーションを再生させる
	/// </summary>
	private IEnumerator SetupImp()
	{
		yield return StartCoroutine("CreateCharacter");
	}

#endregion

	/***********************************************************************
*           private method
***********************************************************************/
#region Private functions

	private IEnumerator CreateCharacter()
	{
		DestroyCharacter();

		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForFourStarMenu(m_Unit));

		// The character goes on the WCAT_UI layer, and its weapon stays hidden until the hand-wave
		// emotion completes.
		m_Player = Singleton<CharacterManager>.I.PopPotalLobbyCharacter(m_Unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI"));
		m_Player.HideWeapon();
		Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cardId, SoundManager.VoiceType.SelfIntro);

		//通常ダンスなし
		var state = m_Player.PlayEmotion(Refer.EmotionType.Handwaving, false);
		m_Player.transform.parent = m_ObjPlayerParent.transform;
		// Placed at z=-250 under the parent, turned 180 degrees about Y and scaled by 400, with
		// TargetRotate set to the same rotation.
		m_Player.transform.localPosition = new Vector3(0f, 0f, -250f);
		m_Player.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		m_Player.transform.localScale = new Vector3(400f, 400f, 400f);
		m_Player.TargetRotate = Quaternion.AngleAxis(180f, Vector3.up);

		// The null check covers a character released before the emotion finishes.
		state.onCompleteAction = () =>
		{
			if(m_Player != null)
			{
				m_Player.ShowWeapon();
			}
		};

		// Runs only after the unit load finishes, so a CreateCharacter stopped early never creates
		// an effect.
		CreateFourStarBaseEffect();
	}
	///<sammary>
	///キャラクターを破棄
	///</sammary>
	private void DestroyCharacter()
	{
		if(m_Player != null)
		{
			//キャラクター削除
			Singleton<CharacterManager>.I.DePopCharacter(m_Player, true);
			m_Player = null;
		}
	}

	public void SetComment(string comment)
	{
		if(m_CommentLabel != null)
		{
			m_CommentLabel.text = comment;
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button Quest":
			if(m_OnClickQuest != null)
			{
				if(m_Player != null)
				{
					Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cardId, SoundManager.VoiceType.EventVoice);
				}
				m_OnClickQuest(this);
			}
			break;
		case "Button Close":
			if(m_OnClose != null)
			{
				m_OnClose();
			}
			break;
		case "Button Emotion":
			if(m_Player != null)
			{
				// The emotion replays only from idle, so taps while an emotion plays do nothing,
				// and the current voice is stopped first.
				if(m_Player.StateContext.CurrentState is CharacterStateIdle)
				{
					Singleton<SoundManager>.I.StopVoice();
					//ダンスありでエモーション再生
					m_Player.PlayEmotion(Refer.EmotionType.Handwaving, true);
				}
			}
			break;
		}
	}
		
	///<sammary>
	///四つ星エフェクト作成
	///</sammary>
	private void CreateFourStarBaseEffect()
	{
		//前回の破棄
		DestroyFourStarBaseEffect();

		if(m_ObjPlayerParent == null)
		{
			return;
		}

		m_EffPath = AssetModel.Effect.GetAssetPath(m_EffectBaseId);

		Singleton<ResourceManager>.I.LoadAsyncRequest(m_EffPath, this, delegate(AssetModel asset)
		{
			// A failed load leaves m_EffectFourStarBase null, so the unit-detail callback skips
			// replaying it.
			if(asset != null && asset.Error == App.Network.Error.None)
			{
				//エフェクト作成
				m_EffectFourStarBase = Singleton<EffectManager>.I.Create(m_EffectBaseId, m_ObjPlayerParent.transform);
				if(m_EffectFourStarBase != null)
				{
					// Moved to the SystemGUI layer and placed at the parent's origin with unit
					// scale.
					Util.SetLayerInChildren(m_EffectFourStarBase.transform, "SystemGUI");
					m_EffectFourStarBase.Parent = m_ObjPlayerParent.transform;
					m_EffectFourStarBase.isDependScale = false;
					m_EffectFourStarBase.LocalPosition = Vector3.zero;
					m_EffectFourStarBase.LocalScale = Vector3.one;
					m_EffectFourStarBase.PlayDefault();
				}
			}
		}, true, false, true);
	}

	///<sammary>
	///四つ星エフェクト破棄
	///</sammary>
	private void DestroyFourStarBaseEffect()
	{
		// Each release runs only when IsValid reports its manager available.
		if(m_EffectFourStarBase != null && Singleton<EffectManager>.IsValid())
		{
			//エフェクト削除
			Singleton<EffectManager>.I.Destroy(m_EffectFourStarBase, true);
			m_EffectFourStarBase = null;
		}

		// A non-empty m_EffPath marks that a load was requested with this owner, and clearing it
		// after Unload limits the release to once per load.
		if(m_EffPath.Length > 0 && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_EffPath, this);
			m_EffPath = string.Empty;
		}
	}
#endregion
}
