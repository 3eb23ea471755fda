/*
 * Shows the result of a single weapon gacha draw. Open starts a coroutine that stores the weapon
 * and the completion callback, shows the player's crystal or cost-item holdings and the amount
 * spent, and sets which buttons are visible. It then loads the weapon model asynchronously (a
 * second model for DoubleSword), places it under a per-weapon-type anchor, fills the info panel,
 * fades in, and shows a notification dialog or skips it. Once that step ends, input blocking is
 * released and the tutorial hint may appear. Update spins each panel's obj2, the back and
 * once-more buttons report false or true through the stored callback, and OnDestroy unloads the
 * model paths requested with this component as owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;

/// <summary>
/// 武器ガチャ結果表示画面.
/// </summary>
public class UI_GachaWeaponResult : MonoBehaviour
{
	/// <summary>
	/// Scene references for one result panel, filled from the current weapon by PutWeaponInfo; obj2
	/// is the object Update rotates every frame.
	/// </summary>
	[System.Serializable]
	public class WeaponInfo
	{
		public GameObject obj; // パネル
		public GameObject obj2;
		public List<UISprite>	rarity;
		public UISprite			weaponSprite;
		public UILabel			name;
		public UILabel			hit;
		public UILabel			atk;
		public UILabel			def;
		public UILabel			agi;
		public UILabel			weaponSkillName1;		//	追加武器スキル2取得
		public List<UILabel>	weaponSkillNameList;	//	追加武器スキル4取得
		public UISprite			effect1label;
		public UILabel			effect1;
		public UISprite			effect2label;
		public UILabel			effect2;
	}

	// 戻るボタン.
	[SerializeField]
	public UIButton m_ButtonBack;
	// もう一回ガチャるボタン.
	[SerializeField]
	public UIButton m_ButtonOnceMore;

	// 武器表示パネル.
	[SerializeField]
	private UIPanel weaponPanel;
	/// <summary>
	/// OpenImp fills and shows only element 0, while Update walks every entry to spin its obj2.
	/// </summary>
	[SerializeField]
	private List<WeaponInfo> weaponPanelList;

	// ガチャ費用におけるクリスタル所持数.
	[SerializeField]
	private UILabel		m_LabelCrystalNum;

	[SerializeField]
	private Camera camera3D;

	[SerializeField]
	private UISprite	m_SpriteBase;
	[SerializeField]
	private UISprite	m_SpriteBaseShort;
	[SerializeField]
	private GameObject	m_ObjCrystalNum;	//	クリスタル数字

	[SerializeField]
	private Transform	m_ItemPossessionRoot;	//	クリスタル以外の CostItem を持っているときに表示
	/// <summary>
	/// Created lazily by RefreshCrystalNum the first time a gacha with a cost item is shown, then
	/// reused and re-setup on later refreshes.
	/// </summary>
	private UI_GachaItemPossession	m_ItemPossesion;

	/// <summary>
	/// 表示する武器パーツの親オブジェクト（各武器種用）／メインパーツ
	/// </summary>
	[SerializeField]
	private List<GameObject> weaponModelParents = new List<GameObject>();

	/// <summary>
	/// 表示する武器パーツの親オブジェクト（各武器種用）／サブパーツ
	/// </summary>
	[SerializeField]
	private List<GameObject> weaponModelSubParents = new List<GameObject>();

	[SerializeField]
	private UI_GachaWeaponResultMulti.NumSprite	m_NumJewel;	//	使ったジュエル数

	[SerializeField]
	private GameObject	m_JewelSprite;		//	裏に隠れるジュエル画像

	[SerializeField]
	private UITexture	m_ItemTexture;		//	クリスタル 以外の
	/// <summary>
	/// 武器.
	/// </summary>
	private WeaponModel.Param				m_Weapon;
	/// <summary>
	/// 終了時コールバック.
	/// </summary>
	private System.Action<bool>				completeCallback	= null;
	/// <summary>
	/// 武器モデルオブジェクトのリスト
	/// </summary>
	private List<GameObject>				weaponList			= new List<GameObject>();

	//UI  temp
	public bool ButtonEnable = true;

	/// <summary>
	/// Holds at most one talk dialog; CreateSimpleTalk destroys the previous one before making a
	/// new one.
	/// </summary>
	private UI_SimpleTalk m_SimpleTalk = null;

	//	指マーク
	private GameObject	m_Finger = null;

	/// <summary>
	/// 持ち主.
	/// </summary>
	public UI_Gacha Owner
	{
		// Must be set before Open, because OpenImp reads LastWeaponGachaInfo from it several
		// times.
		get;
		set;
	}

	private void OnDestroy()
	{
		// Unloads with the same paths and owner that OpenImp requested; the sub-model path is only
		// derived for DoubleSword, matching the load side.
		if (this.m_Weapon != null)
        {
            string path = m_Weapon.GetModelPath(false);
            if (!string.IsNullOrEmpty(path))
            {
                Singleton<ResourceManager>.I.Unload(path, this);
            }
            if (this.m_Weapon.WeaponType == Refer.WeaponType.DoubleSword)
            {
                path = m_Weapon.GetModelPath(true);
                if (!string.IsNullOrEmpty(path))
                {
                    Singleton<ResourceManager>.I.Unload(path, this);
                }
            }
        }
        DestroySimpleTalk();
        DestroyFinger();
    }

    //	表示
    public void Open(WeaponModel.Param param, bool isPresent, bool doNotify, bool enableRetry, System.Action<bool> onComplete)
	{
		// Returns at once; loading, fade and dialog run over later frames, and completion is
		// reported only through the button callbacks.
		StartCoroutine(this.OpenImp(param, isPresent, doNotify, enableRetry, onComplete));
	}

	//	表示
	private IEnumerator OpenImp(WeaponModel.Param param, bool isPresent, bool doNotify, bool enableRetry, System.Action<bool> onComplete)
	{
		// Blocks input in front of the screen until onResultDialogComplete clears it, so buttons
		// cannot be pressed while the model loads or the dialog is pending.
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= true;

		//データ保持
		this.m_Weapon				= param;
		completeCallback			= onComplete;
		GachaWeaponInfoModel.Param.Info gachaMaster	= this.Owner.LastWeaponGachaInfo;

		//クリスタル／ドネート所持数表示
		this.RefreshCrystalNum(gachaMaster);

		//	使ったジュエル数
		GachaCostItem	costItem	= gachaMaster.costItem;
		if ( this.m_NumJewel != null ){
			// With no cost item the spent amount is the crystal price, e.g. crystalNum 5 shows 5;
			// otherwise the cost item's num is shown.
			this.m_NumJewel.Num	= costItem == null ? gachaMaster.crystalNum : costItem.num;
		}

		//	ジュエル画像
		if ( this.m_JewelSprite != null ){
			this.m_JewelSprite.gameObject.SetActive(costItem == null);	//	クリスタル以外なら表示しない
		}

		//	クリスタル 以外の
		if ( this.m_ItemTexture != null ){
			this.m_ItemTexture.gameObject.SetActive(costItem != null);	//	クリスタル以外なら表示
			if ( costItem != null ){
				this.m_ItemTexture.mainTexture	= Singleton<ResourceManager>.I.Load<Texture>(costItem.GetImagePath());	//	画像設定
			}
		}

		//各ボタン表示
		if (this.ButtonEnable == true)
		{
			GachaWeaponInfoModel.Param.Info currLastWeaponGacha = Owner.LastWeaponGachaInfo;
			// Retry is offered only when a last gacha exists, it is not the tutorial gacha, and
			// the caller allowed a retry.
			this.m_ButtonOnceMore.gameObject.SetActive( currLastWeaponGacha != null &&
														! currLastWeaponGacha.IsTutorialGacha &&
														enableRetry );

			if ( m_SpriteBase != null ) 		m_SpriteBase.gameObject.SetActive(true);
			if ( m_SpriteBaseShort != null )	m_SpriteBaseShort.gameObject.SetActive(false);

			if ( m_ObjCrystalNum != null )
			{
				m_ObjCrystalNum.SetActive(true);	//	表示する。
			}
		}
		else
		{
			this.m_ButtonOnceMore.gameObject.SetActive(false);

			if ( m_SpriteBase != null )			m_SpriteBase.gameObject.SetActive(false);
			if ( m_SpriteBaseShort != null )	m_SpriteBaseShort.gameObject.SetActive(true);

			if ( m_ObjCrystalNum != null )
			{
				m_ObjCrystalNum.SetActive(false);	//	表示しない
			}
		}

		//	クリスタルガチャではないものを作る場合は、クリスタルを表示しない
		if ( !this.Owner.LastWeaponGachaInfo.isCrystalGacha )
		{
			// Runs after the ButtonEnable branch, so for a non-crystal gacha it hides the crystal
			// count even if that branch just turned it on.
			m_ObjCrystalNum.SetActive(false);	//	表示しない
		}

		//モデルデータの読み込み
		string path = m_Weapon.GetModelPath(false);
		string pathSub = string.Empty;

		// Main path first, sub path second; the same strings are later used as keys into
		// assets.results.
		List<string> paths = new List<string>();
		paths.Add(path);
		if (m_Weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			pathSub = m_Weapon.GetModelPath(true);
			paths.Add(pathSub);
		}

		AssetsModel assets = null;
		// Waits until the asynchronous load finishes; if it yields null, the model and info panel
		// are skipped but the music, fade and dialog still run.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (f) => { assets = f; }));

		if (assets != null)
		{
			//モデルの表示
			weaponPanelList[0].obj.SetActive(true);
			//モデルを1つ目のパネルに配置
			GameObject	objWeapon						= Object.Instantiate(assets.results[path].asset) as GameObject;
			// Put into the panel first, then every child is moved to the 3D camera's layer so that
			// camera renders the model.
			objWeapon.transform.parent					= weaponPanelList[0].obj.transform;
			Util.SetLayerInChildren(objWeapon.transform, LayerMask.LayerToName(camera3D.gameObject.layer));
			weaponList.Add(objWeapon);

			//サブ武器が発生する場合は読み込む
			GameObject	objSub	= null;
			if (!string.IsNullOrEmpty(pathSub))
			{
				objSub	= Object.Instantiate(assets.results[pathSub].asset) as GameObject;
				if (objSub != null)
				{
					objSub.transform.parent	= weaponPanelList[0].obj.transform;
					Util.SetLayerInChildren(objSub.transform, LayerMask.LayerToName(camera3D.gameObject.layer));
					weaponList.Add(objSub);
				}
			}

			//武器を専用位置に設置するためToChild
			int idx = ((int)m_Weapon.WeaponType) - 1;
			if (idx >= weaponModelParents.Count)
			{
				idx = 0;
			}
			if (objWeapon != null){
				// Resetting the local transform makes the model sit exactly on its type-specific
				// anchor, whatever transform the prefab had.
				objWeapon.transform.parent	= weaponModelParents[idx].transform;
				objWeapon.transform.localPosition	= Vector3.zero;
				objWeapon.transform.localRotation 	= Quaternion.identity;
				objWeapon.transform.localScale		= Vector3.one;
			}
			// The sub-model is moved only when a matching sub anchor exists; otherwise it stays
			// under the first panel's object.
			if (objSub != null && idx < weaponModelSubParents.Count)
			{
				objSub.transform.parent	= weaponModelSubParents[idx].transform;
				objSub.transform.localPosition	= Vector3.zero;
				objSub.transform.localRotation	= Quaternion.identity;
				objSub.transform.localScale		= Vector3.one;
			}
			
			//武器情報表示
			WeaponInfo weaponInfo = weaponPanelList[0];
			if(weaponInfo != null)
			{
				PutWeaponInfo(weaponInfo);
			}
		}

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);

		//演出で待機.
		float	time = 0.3f;
		// Fades in over 0.3 seconds, and the wait below is 0.225 seconds, so the dialog starts
		// before the fade has fully finished.
		Singleton<TransitionManager>.I.FadeIn(0.0f, time);

		yield return new WaitForSeconds(time * 0.75f);

		// Shared by both dialog branches and the no-dialog branch, so input is always released and
		// the tutorial check always runs after this point.
		System.Action<Dialog.Result> onResultDialogComplete = new System.Action<Dialog.Result>((Dialog.Result s) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;

			TutorialGachaWeaponResult();
		}
		);
		//	一番最後に表示するダイアログを表示する。
		if(doNotify)
        {
            // A new weapon gets the "get" message formatted with its name; when isPresent is set,
            // the "over" message is shown with no name.
            if (!isPresent)
            {
                //	New
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.GACHA_WEAPON_GET), m_Weapon.name), onResultDialogComplete);
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.GACHA_WEAPON_OVER), onResultDialogComplete);
            }
        }
		else
		{
			//	何も出さないならダイアログは省略する。
			onResultDialogComplete(Dialog.Result.None);
		}
	}

	/// <summary>
	/// 武器情報更新.
	/// </summary>
	void PutWeaponInfo(WeaponInfo weaponInfo)
	{
		// Reads m_Weapon, so it is only meaningful after OpenImp has stored the weapon.
		if(weaponInfo == null) return;
		// Turns off the panel collider so the result panel itself does not take touches.
		weaponInfo.obj.collider.enabled = false;
		weaponInfo.obj.SetActive(true);
		weaponInfo.weaponSprite.spriteName	= m_Weapon.GetSpriteElmName();
		weaponInfo.name.text				= m_Weapon.name;
		weaponInfo.hit.text					= m_Weapon.hit.ToString();
		weaponInfo.atk.text					= m_Weapon.atk.ToString();
		weaponInfo.def.text					= m_Weapon.def.ToString();
		if (weaponInfo.weaponSkillName1 != null)
		{
			string strNoSkill = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
			// Falls back to the no-skill text when the first skill name is empty.
			weaponInfo.weaponSkillName1.text	= !string.IsNullOrEmpty(m_Weapon.wsName1)
				? m_Weapon.wsName1 : strNoSkill;
		}
		if (weaponInfo.weaponSkillNameList != null
			&& weaponInfo.weaponSkillNameList.Count > 0)
		{
			//武器スキル欄に表示を追加
			WeaponModel.Param	wpnParam	= this.m_Weapon;
			int					skillCount	= wpnParam.SkillCount;
			// With no skills, every label is cleared and only the first gets the no-skill text, so
			// the layout below sees one filled label.
			if( skillCount == 0 ){
				weaponInfo.weaponSkillNameList.ForEach(x => x.text = string.Empty);
				weaponInfo.weaponSkillNameList[0].text = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL);
			}else{
				//各要素に武器スキルの名前を入れていく
				foreach (var v in weaponInfo.weaponSkillNameList.Select((v, i) => { return new {v, i}; }) ){
					int	idx		= v.i;
					var label	= v.v;
					if(idx < skillCount){
						switch( idx ){
						case 0:		label.text = wpnParam.wsName1;	break;
						case 1:		label.text = wpnParam.wsName2;	break;
						case 2:		label.text = wpnParam.wsName3;	break;
						case 3:		label.text = wpnParam.wsName4;	break;
						}
					}else{
						label.text = string.Empty;
					}
				}
			}
			{
				// Layout offsets: x0 centres a single label, x1 and x2 are the left and right
				// columns, y0 is the single-row height, and y1 and y2 are the top and bottom rows.
				int y0 = -23;
				int y1 = 0;
				int y2 = -46;
				int x0 = 180;
				int x1 = 0;
				int x2 = 360;
				//文字があるもののみで座標を設定する
				int validCount = weaponInfo.weaponSkillNameList.Count(label => !string.IsNullOrEmpty(label.text));
				var skillNameLabels = weaponInfo.weaponSkillNameList;
				switch (validCount)
				{
					case 1:
						if (skillNameLabels[0] != null) skillNameLabels[0].transform.localPosition = new Vector3(x0, y0, 0);
						break;
					case 2:
						if (skillNameLabels[0] != null) skillNameLabels[0].transform.localPosition = new Vector3(x1, y0, 0);
						if (skillNameLabels[1] != null) skillNameLabels[1].transform.localPosition = new Vector3(x2, y0, 0);
						break;
					case 3:
						if (skillNameLabels[0] != null) skillNameLabels[0].transform.localPosition = new Vector3(x1, y1, 0);
						if (skillNameLabels[1] != null) skillNameLabels[1].transform.localPosition = new Vector3(x2, y1, 0);
						if (skillNameLabels[2] != null) skillNameLabels[2].transform.localPosition = new Vector3(x1, y2, 0);
						break;
					case 4:
						if (skillNameLabels[0] != null) skillNameLabels[0].transform.localPosition = new Vector3(x1, y1, 0);
						if (skillNameLabels[1] != null) skillNameLabels[1].transform.localPosition = new Vector3(x2, y1, 0);
						if (skillNameLabels[2] != null) skillNameLabels[2].transform.localPosition = new Vector3(x1, y2, 0);
						if (skillNameLabels[3] != null) skillNameLabels[3].transform.localPosition = new Vector3(x2, y2, 0);
						break;
				}
			}
		}
		
		// With elemental damage, the element icon and attack value are shown; otherwise the icon
		// is hidden and a "none" message is shown instead.
		if (m_Weapon.HasElementDamage())
		{
			weaponInfo.effect1label.gameObject.SetActive(true);
			weaponInfo.effect1label.spriteName	= m_Weapon.GetSpriteElementName();
			weaponInfo.effect1.text				= m_Weapon.elemAtk.ToString();
		}
		else
		{
			weaponInfo.effect1label.gameObject.SetActive(false);
			weaponInfo.effect1.text				= Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
		}

		// With a bad status, its icon and the level text followed by statLv are shown; otherwise
		// the icon is hidden and the text comes from GetBadStatusName.
		if (m_Weapon.HasBadStatus())
		{
			weaponInfo.effect2label.gameObject.SetActive(true);
			weaponInfo.effect2label.spriteName	= m_Weapon.GetSpriteBadStatusName();
			weaponInfo.effect2.text				= string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LV), m_Weapon.statLv);
		}
		else
		{
			weaponInfo.effect2label.gameObject.SetActive(false);
			weaponInfo.effect2.text				= m_Weapon.GetBadStatusName();
		}

		//レアリティの星
		foreach (var v in weaponInfo.rarity.Select((v, i) => new { v, i }))
		{
			// Star i is visible only while i is below the rarity, e.g. rarity 3 shows stars 0 to 2
			// and hides the rest.
			v.v.gameObject.SetActive(v.i < m_Weapon.rarity);
			v.v.spriteName = m_Weapon.GetRarityStarSpriteName(false);
		}
	}
	/// <summary>
	/// ガチャ費用におけるクリスタル所持数を更新.
	/// </summary>
	public void RefreshCrystalNum( GachaWeaponInfoModel.Param.Info gachaMaster )
	{
		// The crystal label is hidden when a cost item is used, but its text is still refreshed
		// from the player's current crystal count.
		m_LabelCrystalNum.gameObject.SetActive( gachaMaster.costItem == null );
		m_LabelCrystalNum.text	= string.Format( Singleton<MessageManager>.I.GetMessage(Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal );

		//	CostItem 表示
		m_ItemPossessionRoot.gameObject.SetActive( gachaMaster.costItem != null );
		if ( gachaMaster.costItem != null )
		{
			if ( m_ItemPossesion == null )
			{
				// Instantiated under m_ItemPossessionRoot only once; later calls just run Setup
				// with the new cost item.
				m_ItemPossesion	= UI_Util.CreateUI<UI_GachaItemPossession>( m_ItemPossessionRoot, "Gacha/UI_GachaItemPossession_Result" );
			}
			m_ItemPossesion.Setup( gachaMaster.costItem );
		}
	}

	private void Update()
	{
		//モデルを回す
		foreach (WeaponInfo v in weaponPanelList)
		{
			if (v.obj2 == null)
			{
				continue;
			}
			// Spin speed in degrees per unit of DeltaTime3D, e.g. a DeltaTime3D of 0.5 adds 15
			// degrees.
			float dt = 30.0f;
			Vector3 e = v.obj2.transform.localRotation.eulerAngles;
			e.y += Singleton<TimeManager>.I.DeltaTime3D * dt;
			// Keeps the accumulated angle at or below 360 before it is rebuilt into a rotation.
			while (e.y > 360.0f)
			{
				e.y -= 360.0f;
			}
			v.obj2.transform.localRotation = Quaternion.Euler(e);
		}
	}

	/// <summary>
	/// 会話ダイアログを作成する
	/// </summary>
	UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk( );

		// Loads the prefab from Resources and parents it with unit scale so it takes the parent's
		// UI scale.
		GameObject rsc = Resources.Load("UI/Prefabs/UI_SimpleTalk") as GameObject;
		GameObject talkObject = Instantiate(rsc) as GameObject;
		talkObject.transform.parent = parent.transform;
		talkObject.transform.localScale = Vector3.one;

		this.m_SimpleTalk = talkObject.GetComponent<UI_SimpleTalk>();

		return this.m_SimpleTalk;
	}

	/// <summary>
	/// 会話ダイアログを破棄
	/// </summary>
	void DestroySimpleTalk( )
	{
		if ( this.m_SimpleTalk != null )
		{
			Destroy(this.m_SimpleTalk.gameObject);
			this.m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// 指マーク作成
	/// </summary>
	GameObject CreateFinger(GameObject parent)
	{
		// Removes any existing finger first, so repeated tutorial calls leave only one.
		DestroyFinger( );

		GameObject rsc = Resources.Load("UI/Prefabs/UI_Finger") as GameObject;
		m_Finger = Instantiate(rsc) as GameObject;
		m_Finger.transform.parent = parent.transform;
		m_Finger.transform.localScale = Vector3.one;
		m_Finger.transform.localPosition = Vector3.zero;

		return m_Finger;
	}

	/// <summary>
	/// 指マーク破棄
	/// </summary>
	void DestroyFinger( )
	{
		if ( m_Finger != null )
		{
			Destroy(m_Finger);
			m_Finger = null;
		}
	}

	/// <summary>
	/// チュートリアル - ガチャ - 武器取得後
	/// </summary>
	public void TutorialGachaWeaponResult( )
	{
		// Runs only during the weapon-equip tutorial; the finger on the back button is always
		// added, while the talk appears only until its save flag is set.
		if ( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() )
		{
			//	指
			CreateFinger(m_ButtonBack.gameObject);

			//	ダイアログ
			const string tutorialKey = "gacha_weapon_result";
			if ( ! Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(tutorialKey) )
			{
				UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_WEAPON_EQUIP);
				pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
				openInfo.m_PageInfos.Add(pageInfo);
	        	// The save flag is written only when the talk closes, then the talk object is
	        	// destroyed and the reference cleared.
	        	simpleTalk.Open(openInfo, () => {
	        		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(tutorialKey);
	        		DestroySimpleTalk( );
	        	});
			}
		}
	}

	/// <summary>
	/// 戻るボタン押下時処理.
	/// </summary>
	void OnButtonBack()
	{
		// Back reports false through the callback passed to Open.
		Util.SafeInvoke<bool>(this.completeCallback, false);
	}

	/// <summary>
	/// もう一度ガチャるボタン押下時処理.
	/// </summary>
	void OnButtonGacha()
	{
		// Retry reports true through the same callback, letting the owner draw again.
		Util.SafeInvoke<bool>(this.completeCallback, true);
	}
}
