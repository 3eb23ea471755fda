/*
 * Shows the enhancement a weapon received from a quest and, when it already had one, lets the
 * player keep the old values or take the new ones, then sends that choice to the server. Init
 * finds the weapon in the player's stock by uwId and fills the base stats and status panels.
 * GetAssetPathList then reads that weapon to record the model paths that ShowWeaponModel, run from
 * Open, instantiates under a rotating object, so the calls must come in that order. Button clicks
 * arrive through OnButton, and every path ends by invoking the close callback handed to Open.
 */
using UnityEngine;
using App;
using Message;
using System.Collections;
using System.Collections.Generic;

public class UI_SelectWeaponEnhanceDialog : MonoBehaviour
{
	/// <summary>
	/// Converted with LayerMask.NameToLayer and applied to the whole decide-effect hierarchy in
	/// PlayDecideEffect.
	/// </summary>
	private const string WCAT_UI_3D_LAYER_NAME = "WCAT_UI (3D)";
	// カメラ回転速度
	private const float CAMERA_ROTATE_SPEED = 40;
	// 評価SS再生間隔
	private const float SS_ANIM_INTARBAL = 4.0f;
	// 演出のエフェクトID
	private const int DECIDE_EFFECT_ID = 17073;
	// 演出エフェクトの再生時間
	private const float PLAY_EFFECT_TIME = 1.2f;
	/// <summary>
	/// Rank value meaning the stat has no evaluation; SetWeaponEnhanceRankUI hides both the static
	/// and the animated rank sprite for it.
	/// </summary>
	private const int EVALUTION_NO_RANK_ID = -1;
	/// <summary>
	/// Rank value shown with the looping SS animation instead of a static sprite.
	/// </summary>
	private const int EVALUTION_SS_ID = 8;

	[System.Serializable]
	public class UI_WeaponStatus 
	{
		public GameObject rootObj;
		/// <summary>
		/// Slots 0 to 3 hold attack, defence, hit and element attack; slot 3 switches to a "no
		/// element" message when the weapon has no element.
		/// </summary>
		public UI_StatusInfo[] statusInfos = new UI_StatusInfo[4];
		public UISprite elementLangSprite;
		public GameObject selectedObj;
	}

	[System.Serializable]
	public class UI_StatusInfo 
	{
		public UILabel val;
		public UISprite evaluationSprite;
		public UISpriteAnimation animSSObj;
	}
	
	[SerializeField]
	private UILabel weaponName;

	[SerializeField]
	private UISprite weaponJobIcon;

	[SerializeField]
	private UISprite weaponElemIcon;

	[SerializeField]
	public GameObject m_weaponRotateObject;
	
	[SerializeField]
	private GameObject m_weaponModelObject;

	[SerializeField]
	private GameObject m_weaponModelObjectSub;

	[SerializeField]
	public UI_WeaponStatus baseWeaponStatusUI;

	[SerializeField]
	public List<UI_WeaponStatus> weaponStatusUI = new List<UI_WeaponStatus>();

	[SerializeField]
	public List<UI_WeaponStatus> confirmWeaponStatusUI = new List<UI_WeaponStatus>();

	[SerializeField]
	private UILabel m_descriptLabel;
	
	[SerializeField]
	public GameObject bg;

	[SerializeField]
	private Camera m_camera;

	[SerializeField]
	private GameObject m_decideWindow;

	[SerializeField]
	private UILabel m_selectWeaponLabel;

	[SerializeField]
	private UIButton m_okButton;

	[SerializeField]
	private UIButton m_backButton;

	private WeaponModel.Param m_weapon = new WeaponModel.Param();
	private QuestCompleteModel.Param.WeaponEnhance m_weaponEnhance;

	/// <summary>
	/// Time of the last SS animation restart; Update compares it with Time.time to replay every
	/// SS_ANIM_INTARBAL seconds.
	/// </summary>
	private float lastAnimationTime;
	/// <summary>
	/// True when the enhancement has no previous values, so the player can only accept the new
	/// ones.
	/// </summary>
	private bool m_isFristEnhance;
	/// <summary>
	/// Which values Decide sends: true takes the new enhancement, false keeps the previous one; L
	/// and R buttons set it.
	/// </summary>
	private bool m_isSelectEnhance;
	/// <summary>
	/// Every SS animation shown so far; SetWeaponEnhanceRankUI appends to it and Update restarts
	/// all of them together.
	/// </summary>
	private List<UISpriteAnimation> animSSList = new List<UISpriteAnimation>();

	private string m_weaponModelPath = string.Empty;
	private string m_weaponSubModelPath = string.Empty;
	
	/// <summary>
	/// Index into weaponStatusUI and confirmWeaponStatusUI: Old is 0 and New is 1.
	/// </summary>
	private enum Order
	{
		Old,
		New,
	}

	private System.Action m_onClose = null;

	/// <summary>
	/// Reads m_weapon, so it only yields the enhanced weapon's paths after Init has set it. It also
	/// stores the paths that ShowWeaponModel later looks up in the loaded assets.
	/// </summary>
	public List<string> GetAssetPathList( QuestCompleteModel.Param.WeaponEnhance _weaponEnhance )
	{
		if (m_weapon == null) return null;

		List<string> ret = new List<string>();

		int awId = m_weapon.awId;

		m_weaponModelPath = WeaponModel.GetModelPath(awId, false);
		ret.Add(m_weaponModelPath);
		// Dual swords need a second model; the stored sub path is what makes ShowWeaponModel build
		// it.
		if (m_weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			m_weaponSubModelPath = WeaponModel.GetModelPath(awId, true);
			ret.Add(m_weaponSubModelPath);
		}

		// The decide effect asset is included so PlayDecideEffect can create it without a later
		// load.
		ret.Add(AssetModel.Effect.GetAssetPath(DECIDE_EFFECT_ID));

		return ret;
	}

	public void Init( QuestCompleteModel.Param.WeaponEnhance _weaponEnhance)
	{
		m_weaponEnhance = _weaponEnhance;
		// save last animation time
		lastAnimationTime = Time.time;
		// backup weapon data

		m_weapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find(w => w.uwId == m_weaponEnhance.uwId);

		if (m_weapon == null)
		{
			Util.SafeInvoke(m_onClose);
			return;
		}
		
		// A missing prevParam means the weapon had no enhancement before, so there is nothing to
		// choose between.
		m_isFristEnhance = m_weaponEnhance.prevParam == null;

		if (m_isFristEnhance)
		{
			m_isSelectEnhance = true;
			// First enhancement: the new panel is moved to x = 0 and its press-scale animation
			// turned off, and the old panel is hidden, leaving a single centred result.
			Vector3 pos = weaponStatusUI[(int)Order.New].rootObj.transform.position;
			pos.x = 0;
			weaponStatusUI[(int)Order.New].rootObj.transform.position = pos;
			weaponStatusUI[(int)Order.New].rootObj.GetComponent<UIButtonScale>().enabled = false;

			weaponStatusUI[(int)Order.Old].rootObj.SetActive(false);

			m_descriptLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.DESCRIPT_GET_WEAPON_ENHANCE);
		}
		else
		{
			// With a choice to make, OK is hidden and the player goes through L/R and Decide
			// instead.
			m_okButton.gameObject.SetActive(false);
			m_descriptLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.SELECT_WEAPON_ENHANCE_STATUS);
		}

		weaponName.text = m_weapon.name;
		weaponJobIcon.spriteName = m_weapon.GetSpriteElmName();
		weaponElemIcon.spriteName = CardModel.GetAttributeSpriteName(m_weapon.elem);
		
		// The base shows the weapon's stats without enhancement: the current value minus prevParam
		// if it exists, else minus getParam. For example, attack 120 with a previous attack value
		// of 15 shows a base of 105.
		int baseAtk = m_weapon.atk;
		int baseDef = m_weapon.def;
		int baseHit = m_weapon.hit;
		int baseElemAtk = m_weapon.elemAtk;
		
		if (m_weaponEnhance.prevParam != null)
		{
			baseAtk -= m_weaponEnhance.prevParam.atk.value;
			baseDef -= m_weaponEnhance.prevParam.def.value;
			baseHit -= m_weaponEnhance.prevParam.hit.value;
			baseElemAtk -= m_weaponEnhance.prevParam.elemAtk.value;
		}
		else
		{
			baseAtk -= m_weaponEnhance.getParam.atk.value;
			baseDef -= m_weaponEnhance.getParam.def.value;
			baseHit -= m_weaponEnhance.getParam.hit.value;
			baseElemAtk -= m_weaponEnhance.getParam.elemAtk.value;
		}
		
		// ベースセットアップ
		baseWeaponStatusUI.statusInfos[0].val.text = baseAtk.ToString();      // 攻撃力
		baseWeaponStatusUI.statusInfos[1].val.text = baseDef.ToString();      // 防御力
		baseWeaponStatusUI.statusInfos[2].val.text = baseHit.ToString();      // 命中力
		string spriteElm = m_weapon.GetSpriteElementName();

		// The new values are always shown; the old panel and both confirmation panels are only
		// filled when previous values exist.
		SetWeaponStatusUI(weaponStatusUI[(int)Order.New], m_weaponEnhance.getParam, spriteElm);

		if (!m_isFristEnhance)
		{
			SetWeaponStatusUI(weaponStatusUI[(int)Order.Old], m_weaponEnhance.prevParam, spriteElm);

			SetWeaponStatusUI(confirmWeaponStatusUI[(int)Order.New], m_weaponEnhance.getParam, spriteElm);

			SetWeaponStatusUI(confirmWeaponStatusUI[(int)Order.Old], m_weaponEnhance.prevParam, spriteElm);
		}

		// 属性
		if (m_weapon.HasElementDamage())
		{
			// 属性武器
			baseWeaponStatusUI.statusInfos[3].val.text = baseElemAtk.ToString();      // 属性攻撃力
			baseWeaponStatusUI.elementLangSprite.spriteName = spriteElm;

		}
		else
		{
			// 属性なし
			weaponElemIcon.gameObject.SetActive(false);
			// Without element damage the element icon, the element label and its backing sprite
			// are hidden, and slot 3 shows the "no effect" message in white.
			baseWeaponStatusUI.elementLangSprite.gameObject.SetActive(false);
			baseWeaponStatusUI.elementLangSprite.transform.parent.gameObject.GetComponent<UISprite>().enabled = false;
			baseWeaponStatusUI.statusInfos[3].val.color = Color.white;
			baseWeaponStatusUI.statusInfos[3].val.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
		}
	}

	/// <summary>
	/// m_onClose is stored here and later invoked by the effect, error dialogs or the OK button.
	/// </summary>
	public void Open(AssetsModel _assets, string _weaponModelLayer, bool _isAnim, System.Action _onClose)
	{
		m_onClose = _onClose;
		gameObject.SetActive(true);
		StartCoroutine(OpenImp(_assets, _weaponModelLayer, _isAnim));
	}
	
	/// <summary>
	/// With _isAnim the dialog slides in from 1280 units to the right over 0.5 s. The coroutine
	/// polls each frame until the tween's oncomplete drops iTweenWait to zero.
	/// </summary>
	public IEnumerator OpenImp(AssetsModel _assets, string _weaponModelLayer, bool _isAnim)
	{
		int iTweenWait = 0;
		
		ShowWeaponModel(_assets, _weaponModelLayer);

		if (_isAnim)
		{
			iTweenWait = 1;
			Vector3 posStart = transform.localPosition + Vector3.right * 1280.0f;
			Vector3 posEnd = transform.localPosition;
			iTween.MoveFrom(gameObject, iTween.Hash(
				"position", posStart,
				"time", 0.5f,
				"delay", 0.0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInSine,
				"oncomplete",(System.Action<Vector3>)((v) =>
			                                     {
				transform.localPosition = posEnd;
				// The model is only revealed if the confirmation window has not opened during the
				// slide, since that window hides it.
				if (!m_decideWindow.activeSelf)
				{
					m_weaponRotateObject.SetActive(true);
				}
				iTweenWait--;
			})
				));
			while( iTweenWait > 0 )
				yield return new WaitForEndOfFrame();
		}
		else
		{
			m_weaponRotateObject.SetActive(true);
		}
	}

	/// <summary>
	/// Looks up the stored model paths in _assets, so GetAssetPathList must have run on the same
	/// weapon. Both models are parented to m_weaponRotateObject, which ends up inactive until
	/// OpenImp or the Back button shows it.
	/// </summary>
	public void ShowWeaponModel(AssetsModel _assets, string _weaponModelLayer)
	{
		if (m_camera == null) return;
		// Orthographic size 1 keeps the model framing independent of distance from the camera.
		m_camera.orthographic = true;
		m_camera.orthographicSize = 1.0f;
		
		GameObject weaponObject = _assets.results[m_weaponModelPath].asset as GameObject;
		
		if (weaponObject != null)
		{
			GameObject modelObject;
			int weaponType = (int)m_weapon.WeaponType;
			modelObject = Object.Instantiate(weaponObject) as GameObject;
			modelObject.transform.parent = m_weaponRotateObject.transform;
			
			// The tables are indexed by weapon type minus one, so type 1 uses entry 0.
			modelObject.transform.localPosition = DataTableList.WeaponEnhanceTables.WeaponPositionTable[weaponType-1];
			modelObject.transform.localScale = DataTableList.WeaponEnhanceTables.WeaponScaleTable[weaponType - 1];
			modelObject.transform.localRotation = DataTableList.WeaponEnhanceTables.WeaponRotationTable[weaponType - 1];
			
			// Run after parenting so the new model picks up the layer given by the caller.
			Util.SetLayerInChildren(m_weaponRotateObject.transform, _weaponModelLayer);

			m_weaponRotateObject.SetActive(false);
		}

		// Only set by GetAssetPathList for dual swords; the sub model uses fixed position, scale
		// and rotation values rather than per-type tables.
		if(!string.IsNullOrEmpty(m_weaponSubModelPath))
		{
			GameObject weaponSubObject = _assets.results[m_weaponSubModelPath].asset as GameObject;

			if(weaponSubObject != null)
			{
				GameObject weaponSubObject0;

				weaponSubObject0 = Object.Instantiate(weaponSubObject) as GameObject;
				weaponSubObject0.transform.parent = m_weaponRotateObject.transform;

				weaponSubObject0.transform.localPosition = DataTableList.WeaponEnhanceTables.DoubleSwordSubWeaponPositionTable;
				weaponSubObject0.transform.localScale = DataTableList.WeaponEnhanceTables.DoubleSwordSubWeaponScaleTable;
				weaponSubObject0.transform.localRotation = DataTableList.WeaponEnhanceTables.DoubleSwordSubWeaponRotationTable;
				Util.SetLayerInChildren(m_weaponRotateObject.transform, _weaponModelLayer);

			}
		}
	}

	private void Update()
	{
		// Spins the model about Y at 40 degrees per unit of the TimeManager's 3D delta time.
		m_weaponRotateObject.transform.Rotate(0, CAMERA_ROTATE_SPEED * Singleton<TimeManager>.I.DeltaTime3D, 0);

		// With an interval of 4, a last restart at 10.0 triggers again once Time.time passes 14.0.
		if( lastAnimationTime < Time.time - SS_ANIM_INTARBAL )
		{
			for (int i = 0; i < animSSList.Count; ++i)
			{
				animSSList[i].Reset();
			}
			lastAnimationTime = Time.time;
		}
	}

	/// <summary>
	/// _isUpdate true takes the new enhancement, false keeps the old one. Success replaces the
	/// weapon in the player's stock, refreshes decks, then plays the decide effect before closing.
	/// </summary>
	private void RequestWeaponUpdate(bool _isUpdate)
	{
		WeaponEnhanceModel.SendExecParam sendData = new WeaponEnhanceModel.SendExecParam(_isUpdate);
		Singleton<NetworkManager>.I.Request<WeaponEnhanceModel.SendExecParam, WeaponEnhanceModel>
			(WeaponEnhanceModel.EXEC_URL, sendData, (ret) =>
			 {
				switch(ret.Error)
				{
				case App.Network.Error.NONE:
						WeaponModel.Param weapon = ret.result.weapon;
						if (weapon != null)
						{
							int index = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(w => w.uwId == weapon.uwId);
							Singleton<GlobalDataManager>.I.m_Player.stockWeapons[index] = weapon;
							Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
						}
						
						StartCoroutine(PlayDecideEffect(m_onClose));
						break;
				// Errors specific to the enhancement data only get an OK dialog and then close.
				case App.Network.Error.ERR_WEAPON_ENHANCE_PARAMETER_INVALID:
				case App.Network.Error.ERR_WEAPON_ENHANCE_TEMP_NOT_FOUND:
				case App.Network.Error.ERR_WEAPON_ENHANCE_TEMP_USED:
				case App.Network.Error.ERR_WEAPON_ENHANCE_TEMP_EXPIRED:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
					                                           {
						Util.SafeInvoke(m_onClose);
						});
					break;
				default:
					// Any other error offers a retry. Yes resends the same choice; No goes to the
					// fatal scene and destroys this dialog.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                           {
						if (sel == Dialog.Result.Yes)
						{
							RequestWeaponUpdate(_isUpdate);
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							Object.Destroy(gameObject);
						}
					});
					break;
				}
			}, string.Empty);

	}

	/// <summary>
	/// An empty element sprite name selects the no-element layout for slot 3, which also hides its
	/// rank sprite.
	/// </summary>
	private void SetWeaponStatusUI(UI_WeaponStatus _weaponStatusUI, QuestCompleteModel.Param.WeaponEnhance.Param _param, string _spriteElementName)
	{
		_weaponStatusUI.statusInfos[0].val.text = _param.atk.value.ToString();     // 攻撃力
		_weaponStatusUI.statusInfos[1].val.text = _param.def.value.ToString();     // 防御力
		_weaponStatusUI.statusInfos[2].val.text = _param.hit.value.ToString();     // 命中力
		
		SetWeaponEnhanceRankUI(_weaponStatusUI.statusInfos[0], _param.atk);
		SetWeaponEnhanceRankUI(_weaponStatusUI.statusInfos[1], _param.def);
		SetWeaponEnhanceRankUI(_weaponStatusUI.statusInfos[2], _param.hit);
		
		// 属性
		if (string.IsNullOrEmpty(_spriteElementName) == false)
		{
			_weaponStatusUI.elementLangSprite.spriteName = _spriteElementName;
			_weaponStatusUI.statusInfos[3].val.text = _param.elemAtk.value.ToString();     // 属性攻撃力
			
			SetWeaponEnhanceRankUI(_weaponStatusUI.statusInfos[3], _param.elemAtk);
		}
		else
		{
			// 属性なし
			_weaponStatusUI.elementLangSprite.gameObject.SetActive(false);
			_weaponStatusUI.elementLangSprite.transform.parent.gameObject.GetComponent<UISprite>().enabled = false;
			_weaponStatusUI.statusInfos[3].val.color = Color.white;
			_weaponStatusUI.statusInfos[3].val.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
			_weaponStatusUI.statusInfos[3].evaluationSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sprites and animations are only changed for the special ranks. Other ranks just get a sprite
	/// name from WeaponModel.GetSpriteEvaluationName.
	/// </summary>
	private void SetWeaponEnhanceRankUI(UI_StatusInfo _statusInfo, QuestCompleteModel.Param.WeaponEnhance.WeaponEnhanceStatusInfo _enhanceInfo)
	{
		switch( _enhanceInfo.rank )
		{
		case EVALUTION_NO_RANK_ID:
			_statusInfo.evaluationSprite.gameObject.SetActive(false);
			_statusInfo.animSSObj.enabled = false;
			_statusInfo.animSSObj.gameObject.SetActive(false);
			break;
		case EVALUTION_SS_ID:
			_statusInfo.evaluationSprite.gameObject.SetActive(false);
			_statusInfo.animSSObj.gameObject.SetActive(true);
			// Registered so Update restarts it with the other SS animations.
			animSSList.Add(_statusInfo.animSSObj);
			break;
		default:
			_statusInfo.evaluationSprite.spriteName = WeaponModel.GetSpriteEvaluationName(_enhanceInfo.rank);
			break;
		}
	}

	/// <summary>
	/// The effect is only created while the 3D camera is active. The sound, the PLAY_EFFECT_TIME
	/// wait and onComplete happen in every case.
	/// </summary>
	private IEnumerator PlayDecideEffect(System.Action onComplete)
	{
		if (m_camera.gameObject.activeSelf)
		{
			Transform parent;
			// The effect sits on the panel for the values being applied: the single new panel on a
			// first enhancement, otherwise the confirmation panel matching m_isSelectEnhance.
			if (m_isFristEnhance)
			{
				parent = weaponStatusUI[(int)Order.New].rootObj.transform;
			}
			else if (m_isSelectEnhance)
			{
				parent = confirmWeaponStatusUI[(int)Order.New].rootObj.transform;
			}
			else
			{
				parent = confirmWeaponStatusUI[(int)Order.Old].rootObj.transform;
			}
			EffectController effect = Singleton<EffectManager>.I.Create(DECIDE_EFFECT_ID, parent);
			if (effect != null)
			{
				Util.SetLayerInChildren(effect.transform, LayerMask.NameToLayer(WCAT_UI_3D_LAYER_NAME));

				// The effect is configured to stay unscaled and centred on its parent.
				effect.isManaged = false;
				effect.Parent = parent;
				effect.isDependScale = false;
				effect.LocalPosition = Vector3.zero;
				effect.LocalScale = Vector3.one;
			
				effect.PlayDefault();
			}

		}

		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.wep_combine_slot_open.ToString());
		yield return new WaitForSeconds(PLAY_EFFECT_TIME);
		Util.SafeInvoke(onComplete);
	}

	public void SetCameraActive(bool _isActive)
	{
		m_camera.gameObject.SetActive(_isActive);
	}

	/// <summary>
	/// Buttons are told apart by GameObject name, so renaming a button in the scene silently
	/// disables its branch.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		// Only reachable on a first enhancement, as Init hides OK otherwise. It closes without a
		// server request.
		case "OK Button":
			buttonObj.GetComponent<UIButton>().isEnabled = false;
			StartCoroutine(PlayDecideEffect(m_onClose));
			break;
		// Decide and Back are both disabled so the request cannot be sent twice or the window
		// closed while it is pending.
		case "Decide Button":
			buttonObj.GetComponent<UIButton>().isEnabled = false;
			m_backButton.isEnabled = false;
			RequestWeaponUpdate(m_isSelectEnhance);
			break;
		// Closes the confirmation window and shows the model again.
		case "Back Button":
			m_decideWindow.SetActive(false);
			m_weaponRotateObject.SetActive(true);
			break;
		// L and R do nothing on a first enhancement. Each opens the confirmation window with its
		// choice marked and hides the model behind it.
		case "L Button":
			if (m_isFristEnhance) break;
			// L keeps the current enhancement.
			m_isSelectEnhance = false;
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString());

			m_selectWeaponLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.NOW_WEAPON_ENHANCE_STATUS);
			confirmWeaponStatusUI[(int)Order.Old].selectedObj.SetActive(false);
			confirmWeaponStatusUI[(int)Order.New].selectedObj.SetActive(true);
			m_decideWindow.SetActive(true);
			m_weaponRotateObject.SetActive(false);

			break;
		case "R Button":
			if (m_isFristEnhance) break;
			// R takes the new enhancement.
			m_isSelectEnhance = true;
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString());

			m_selectWeaponLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.GET_WEAPON_ENHANCE_STATUS);
			confirmWeaponStatusUI[(int)Order.Old].selectedObj.SetActive(true);
			confirmWeaponStatusUI[(int)Order.New].selectedObj.SetActive(false);
			m_decideWindow.SetActive(true);
			m_weaponRotateObject.SetActive(false);

			break;
		}
	}
}
