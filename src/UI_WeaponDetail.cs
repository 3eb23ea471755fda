/*
 * Drives a weapon enhance-or-evolve confirmation panel. Assigning m_Weapon, after m_Type and any
 * next-level data are set, fills in the name, level, rarity stars, before/after stats, gold and
 * material costs, and picks which of the two OK buttons is visible. The setter also starts
 * asynchronous loads of the 3D weapon model, and in evolve mode of the evolved model, which Update
 * then spins. Open slides the panels in with iTween and, for evolve, recomputes gold and the OK
 * button with its own rule. Button clicks go out through m_OnButton: true for either OK button,
 * false for Back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

// 武器の細かい詳細
public class UI_WeaponDetail : MonoBehaviour
{
	//================================================================================
	// アクセス(状態)
	//================================================================================

	public Type m_Type { get; set; }

	// レベル強化OKかどうか
	public bool mEnoughLevel { get { return _m_EnoughLevel; } }
	// 今の武器が最大レベルか？
	public bool mMaxLevel { get { return _m_MaxLevel; } }

	/// <summary>
	/// Becomes false as soon as any shown cost item is short of the player's stock. It stays true
	/// when there are no item costs, as in Enhance mode.
	/// </summary>
	public bool mEnoughMaterial { get { return _m_EnoughMaterial; } }
	public bool mEnoughGold { get { return _m_EnoughGold; } }
	/// <summary>
	/// Combines the three checks the m_Weapon setter computes. mEnoughEvolCost below swaps the
	/// level check for the presence of an evolution target.
	/// </summary>
	public bool mEnoughCost { get { return _m_EnoughGold && _m_EnoughLevel && _m_EnoughMaterial; } }
	public bool mEnoughEvolCost { get { return _m_EnoughGold && _m_EnoughMaterial && mHasEvolution; } }

	/// <summary>
	/// Set by the m_Weapon setter only in Evolve mode, from the weapon's evolve id being greater
	/// than zero. In Enhance mode it keeps its previous value, initially false.
	/// </summary>
	public bool mHasEvolution { get { return _m_HasEvolution; } }

	//================================================================================
	// 変数(SerializeField)
	//================================================================================

	// 武器のオブジェクトの親
	[SerializeField] private GameObject m_WeaponObjectParent = null;
	/// <summary>
	/// Parent for the evolved model. Open slides it and Update spins it only in Evolve mode.
	/// </summary>
	[SerializeField] private GameObject m_WeaponEvolveObjectParent = null;
	// 全体まとめ
	[SerializeField] private GameObject m_PlaceInfo = null;
	// OKボタン
	[SerializeField] private UIButton m_ButtonOK = null;
	/// <summary>
	/// Stands in for m_ButtonOK. Each update sets this one to the opposite of m_ButtonOK, so
	/// exactly one of the two is active.
	/// </summary>
	[SerializeField] private UIButton m_ButtonOKDisable = null;
	// BACKボタン
	[SerializeField] private UIButton m_ButtonBack = null;
	// 各ラベル
	[SerializeField] private UILabel m_LabelName = null;
	[SerializeField] private UILabel m_LabelLevel = null;
	[SerializeField] private UILabel m_LabelLevelAfter = null;
	[SerializeField] private UILabel m_LabelEvolutionName = null;
	[SerializeField] private UILabel m_LabelEVolutionLevel = null;
	[SerializeField] private UILabel m_LabelAtk = null;
	[SerializeField] private UILabel m_LabelDef = null;
	[SerializeField] private UILabel m_LabelHit = null;
	[SerializeField] private UILabel m_LabelAgi = null;
	[SerializeField] private UILabel m_LabelElm = null;
	[SerializeField] private UILabel m_LabelBad = null;
	[SerializeField] private UILabel m_LabelAtkAfter = null;
	[SerializeField] private UILabel m_LabelDefAfter = null;
	[SerializeField] private UILabel m_LabelHitAfter = null;
	[SerializeField] private UILabel m_LabelAgiAfter = null;
	[SerializeField] private UILabel m_LabelElmAfter = null;
	[SerializeField] private UILabel m_LabelBadAfter = null;

	[SerializeField] private UISprite m_SpriteElm = null;
	[SerializeField] private UISprite m_SpriteBad = null;
	[SerializeField] private UISprite m_SpriteElmName = null;
	[SerializeField] private UISprite m_SpriteBadName = null;

	[SerializeField] private UILabel m_LabelCostGold = null;
	[SerializeField] private UILabel m_LabelOwnsGold = null;
	[SerializeField] private UILabel m_LabelCostItemNothing = null;
	//
	[SerializeField] private Color m_ColorDefault;
	/// <summary>
	/// Used for after-stats that rise and for a gold cost the player can afford.
	/// </summary>
	[SerializeField] private Color m_ColorImprove;
	//
	[SerializeField] private TweenColor m_TweenWarnCost = null;
	/// <summary>
	/// Enabled when the level condition in _m_MaxLevel is false. m_TweenWarnCost above it is
	/// enabled when gold is short.
	/// </summary>
	[SerializeField] private TweenColor m_TweenWarnLevel = null;

	// レアリティ星
	[SerializeField] private List<UISprite> m_SpriteRarity = null;
	[SerializeField] private List<UISprite> m_SpriteRarityEvolution = null;

	// メッセージ系
	[SerializeField] private UILabel m_LabelQuestion = null;

	// 消費アイテムの情報保持用
	[Serializable]
	public class ViewCostItem
	{
		/// <summary>
		/// Toggled as a whole in Evolve mode, depending on whether the weapon has any item costs.
		/// </summary>
		public GameObject m_ObjRoot = null;
		public UITexture m_TextureImage = null;
		public UILabel m_LabelNum = null;
		public UISprite m_spriteOverlay;
		public UILabel m_LabelNumOwn;
		public TweenColor m_TweenColorTitle;
		public TweenColor m_TweenColorNum;

		/// <summary>
		/// Shows one material cost and the player's owned count, and returns whether the stock
		/// covers it. The image loads asynchronously, while the counts and warning state are set
		/// immediately.
		/// </summary>
		public bool UpdateView( ItemModel.Param cost, UnityEngine.Object owner)
		{
			Action loadImageAction = delegate()
			{
				// リソースを読み込む
				m_TextureImage.mainTexture = null;
				// The image stays hidden until the load callback assigns the texture, so the slot
				// does not keep showing the previous item's image while loading.
				m_TextureImage.gameObject.SetActive( false );

				// アイテム画像を読み込み表示する
				Singleton<ResourceManager>.I.LoadAsyncRequest( cost.GetImagePath(), owner, ( AssetModel asset ) =>
				{
					// The callback can arrive after the UI is destroyed; Unity's overloaded null
					// check skips it then.
					if( m_TextureImage != null )
					{
						m_TextureImage.mainTexture = asset.asset as Texture2D;
						m_TextureImage.gameObject.SetActive( true );
					}


				}, true );

			};

			loadImageAction();

			// 持ってる数
			ItemModel.Param ownItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( i => i.iId == cost.iId );
			int ownNum = ownItem == null ? 0 : ownItem.num;
			
			// #,0 inserts group separators, e.g. 12345 becomes 12,345 under a culture that uses
			// commas.
			m_LabelNum.text = string.Format( "{0:#,0}", cost.num);
			m_LabelNumOwn.text = string.Format( "{0:#,0}", ownNum );

			// 足りてるかどうかを表示
			bool enough = ownNum >= cost.num;

			m_TweenColorNum.enabled = !enough;
			m_TweenColorTitle.enabled = !enough;
			m_spriteOverlay.gameObject.SetActive( !enough );

			return enough;
		}

	};
	/// <summary>
	/// A fixed set of slots. Only the first itemCosts.Count slots are filled and checked.
	/// </summary>
	[SerializeField] private List<ViewCostItem> m_ViewCostItems = null;

	//================================================================================
	// イベント
	//================================================================================

	public System.Action<UI_WeaponDetail, bool> m_OnButton = null;

	//================================================================================
	// 変数
	//================================================================================

	// 次レベルのデータ
	public List<DeckGetCompoWeaponDataModel.NextLevelParam> mNextLevelDataList = new List<DeckGetCompoWeaponDataModel.NextLevelParam>();

	bool _m_EnoughLevel = false;
	bool _m_MaxLevel = false;
	bool _m_EnoughMaterial = false;
	bool _m_EnoughGold = false;

	bool _m_HasEvolution = false;
	
	/// <summary>
	/// Next-level stats preview, used only in Enhance mode. Set it before m_Weapon, because the
	/// setter reads it once.
	/// </summary>
	public DeckGetCompoWeaponDataModel.NextLevelParam mNextLevelData;
	
	private WeaponModel.Param _m_Weapon = null;
	
	/// <summary>
	/// Path of the main model currently shown. LoadWeaponObject skips reloading when the path
	/// matches, and the path is recorded only after a successful instantiate.
	/// </summary>
	string m_LastPathMain = string.Empty;
	/// <summary>
	/// Same cache for the evolved model. It is cleared only in OnDestroy, so it survives disabling
	/// the panel.
	/// </summary>
	string m_LastEvolvePathMain = string.Empty;

	//================================================================================
	// 変数(プライベート)
	//================================================================================

	// 武器の指紋付け？（チュートリアル用のオブジェクト
	UI_Finger m_Finger = null;
	/// <summary>
	/// Instances created by LoadWeaponObject's callbacks; the Sub pair is filled only for double
	/// swords.
	/// </summary>
	GameObject m_WeaponObject = null;
	GameObject m_WeaponObjectSub = null;
	GameObject m_WeaponEvolveObject = null;
	GameObject m_WeaponEvolveObjectSub = null;

	//================================================================================
	// アクセス
	//================================================================================

	// 武器データ
	public WeaponModel.Param m_Weapon {
		get {
			return _m_Weapon;
		}
		// Rebuilds the whole panel. m_Type must already be set, and mNextLevelData and
		// mNextLevelDataList must be filled beforehand because they are read here. isOK gathers
		// the level, evolution-limit, gold and material checks for the Enhance button.
		set {
			_m_Weapon = value;

			bool isOK = true;
			
			// In Enhance mode this is true while level is below levelMax; in Evolve mode it is
			// true once level has reached levelMax. Example: level 10 of 10 gives false for
			// Enhance and true for Evolve.
			_m_MaxLevel = m_Type == Type.Enhance ? (_m_Weapon.level < _m_Weapon.levelMax) : (_m_Weapon.level >= _m_Weapon.levelMax);

			m_LabelName.text = _m_Weapon.name;

			string enhBlank = string.Empty;

			// レベル強化の上限に到達していたら表示
			if( !_m_MaxLevel )
			{
				// Warns when the mode's level condition above fails.
				m_TweenWarnLevel.enabled = true;
			}

			if (m_Type == Type.Enhance) {
				m_LabelLevel.text = string.Format( "Lv. {0}", _m_Weapon.level );
			} else {
				m_LabelLevel.text = enhBlank + string.Format( "Lv. {0}/{1}", _m_Weapon.level, _m_Weapon.levelMax );
			}

			// レアリティ
			foreach( var pair in m_SpriteRarity.Select( ( v, i ) => new { v, i } ) )
			{
				pair.v.spriteName = _m_Weapon.GetRarityStarSpriteName( false );
				pair.v.gameObject.SetActive( pair.i < _m_Weapon.rarity );
			}

			// 進化時の見た目を変える
			if( m_Type == Type.Evolve )
			{
				// 進化可能

				_m_HasEvolution = _m_Weapon.evolve > 0;
				// Three cases follow: an evolution target; no target but still below max level;
				// and neither, which shows the limit warning in red and clears isOK.
				if( _m_HasEvolution )
				{
					m_LabelEvolutionName.text = _m_Weapon.evolveName;
					m_LabelEVolutionLevel.text = enhBlank + string.Format( "Lv. 1/??" );
				}
				else if( !_m_HasEvolution && _m_Weapon.level < _m_Weapon.levelMax )
				{
					m_LabelEvolutionName.text = _m_Weapon.name;
					// {0} is used twice, so levelMax 40 renders as Lv. 40/40.
					m_LabelEVolutionLevel.text = enhBlank + string.Format( "Lv. {0}/{0}", _m_Weapon.levelMax );
				}
				else
				{
					m_LabelEvolutionName.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.WEAPON_EVOL_WARN_LIMIT );
					m_LabelEvolutionName.color = Color.red;
					m_LabelEVolutionLevel.text = "-";
					m_LabelEVolutionLevel.color = Color.red;

					isOK = false;
				}
			}

			if( !_m_MaxLevel )
			{
				isOK = false;
			}

			// Level readiness is exactly the mode's level condition from above.
			_m_EnoughLevel = _m_MaxLevel;

			if( m_Type == Type.Enhance )
			{
				m_LabelLevelAfter.text = _m_Weapon.level.ToString();
				m_LabelLevelAfter.color = m_ColorDefault;

				// Before and after labels start identical. The next-level block below overwrites
				// the after side when preview data exists.
				m_LabelAtk.text = m_LabelAtkAfter.text = _m_Weapon.atk.ToString( "#,0" );
				m_LabelDef.text = m_LabelDefAfter.text = _m_Weapon.def.ToString( "#,0" );
				m_LabelHit.text = m_LabelHitAfter.text = _m_Weapon.hit.ToString( "#,0" );
				m_LabelAgi.text = m_LabelAgiAfter.text = _m_Weapon.agi.ToString( "#,0" );
				m_LabelElm.text = m_LabelElmAfter.text = _m_Weapon.elemAtk.ToString( "#,0" );
				m_LabelBad.text = m_LabelBadAfter.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ) + _m_Weapon.statLv;

				if( mNextLevelData != null )
				{
					m_LabelLevelAfter.text = mNextLevelData.level.ToString();

					// 先レベル用のデータがあるので上昇値も表示する
					m_LabelAtkAfter.text = mNextLevelData.atk.ToString( "#,0" );
					// An after value is highlighted only when it is strictly greater than the
					// current one; an equal or lower value keeps the default colour.
					m_LabelAtkAfter.color = _m_Weapon.atk >= mNextLevelData.atk ? m_ColorDefault : m_ColorImprove;
					m_LabelDefAfter.text = mNextLevelData.def.ToString( "#,0" );
					m_LabelDefAfter.color = _m_Weapon.def >= mNextLevelData.def ? m_ColorDefault : m_ColorImprove;
					m_LabelHitAfter.text = mNextLevelData.hit.ToString( "#,0" );
					m_LabelHitAfter.color = _m_Weapon.hit >= mNextLevelData.hit ? m_ColorDefault : m_ColorImprove;
					m_LabelAgiAfter.text = mNextLevelData.agi.ToString( "#,0" );
					m_LabelAgiAfter.color = _m_Weapon.agi >= mNextLevelData.agi ? m_ColorDefault : m_ColorImprove;
					// Copied before the element and bad-status blocks below rewrite the before
					// labels, so the after labels keep the plain number and level text.
					m_LabelElmAfter.text = m_LabelElm.text;
					m_LabelElmAfter.color = m_ColorDefault;
					m_LabelBadAfter.text = m_LabelBad.text;
					m_LabelBadAfter.color = m_ColorDefault;
				}
				else
				{
					m_LabelAtkAfter.color = m_ColorDefault;
					m_LabelDefAfter.color = m_ColorDefault;
					m_LabelHitAfter.color = m_ColorDefault;
					m_LabelAgiAfter.color = m_ColorDefault;
					m_LabelElmAfter.color = m_ColorDefault;
					m_LabelBadAfter.color = m_ColorDefault;
				}

				if (m_Weapon.HasElementDamage()) {
					m_LabelElm.text = enhBlank + _m_Weapon.elemAtk.ToString("#,0");
					m_SpriteElmName.spriteName = _m_Weapon.GetSpriteElementName();
					m_SpriteElm.gameObject.SetActive( true );
				}
				else
				{
					// With no element damage, blank padding and a message replace the value, and
					// the after label and icon are hidden.
					m_LabelElm.text = "        " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
					m_LabelElmAfter.gameObject.SetActive( false );
					m_SpriteElm.gameObject.SetActive( false );
				}
					
				if (m_Weapon.HasBadStatus()) {
					m_LabelBad.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + _m_Weapon.statLv;
					m_SpriteBadName.spriteName = _m_Weapon.GetSpriteBadStatusName();
					m_SpriteBad.gameObject.SetActive( true );
				}
				else
				{
					m_LabelBad.text = "        " + _m_Weapon.GetBadStatusName();
					m_LabelBadAfter.gameObject.SetActive( false );
					m_SpriteBad.gameObject.SetActive( false );
				}

			}

			// Called after _m_HasEvolution is set above, because the evolve model load depends on
			// it.
			LoadWeaponObject();

			int hasGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
			int needGold = GetTotalRequireGold();

			// チュートリアル中は武器強化には無料とする
			if( m_Type == Type.Enhance && Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() )
			{
				// During the weapon enhance tutorial the Enhance cost is treated as zero, so any
				// non-negative balance passes the gold check.
				needGold = 0;
			}

			bool enoughGold = hasGold >= needGold;

			// もうこれ以上強化できない！
			if( m_Type == Type.Enhance )
			{
				// Enhance shows a dash instead of a price when the level condition fails.
				// Otherwise the price is highlighted when affordable, or the warning tween starts.
				if( !_m_MaxLevel )
				{
					m_LabelCostGold.text = string.Format( "-" );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", hasGold );
				}
				else
				{
					m_LabelCostGold.text = string.Format( "{0:#,0}", needGold );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", hasGold );
					if( enoughGold )
					{
						m_LabelCostGold.color = m_ColorImprove;
					}
					else
					{
						m_TweenWarnCost.enabled = true;
					}
				}
			}
			else if( m_Type == Type.Evolve )
			{
				if( mHasEvolution )
				{
					m_LabelCostGold.text = string.Format( "{0:#,0}", needGold );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", hasGold );
					if( enoughGold )
					{
						m_LabelCostGold.color = m_ColorImprove;
					}
					else
					{
						m_TweenWarnCost.enabled = true;
					}
				}
				else
				{
					m_LabelCostGold.text = string.Format( "-" );
					m_LabelOwnsGold.text = string.Format( "{0:#,0}", hasGold );
				}
			}
			else
			{
				// Reached only for a Type value other than Enhance and Evolve. It prefixes an
				// inline [RRGGBB] colour tag to the amount instead of recolouring the label.
				m_LabelCostGold.text = string.Format( "{0}{1:#,0}", enoughGold ? "[FFFFFF]" : "[FFF600]", needGold );
				m_LabelOwnsGold.text = string.Format( " / {0:#,0}", hasGold );
			}

			if( !enoughGold )
			{
				isOK = false;
			}

			_m_EnoughGold = enoughGold;

			// Enhance has no item costs, so every slot's image is hidden and _m_EnoughMaterial
			// stays true.
			List<ItemModel.Param> itemCosts = m_Type == Type.Enhance ? new List<ItemModel.Param>(0) : _m_Weapon.itemCost;

			_m_EnoughMaterial = true;

			foreach( var pair in m_ViewCostItems.Select( ( v, i ) => new { v, i } ) )
			{
				// Slots beyond the cost count are hidden, and costs beyond the slot count are
				// neither shown nor checked. Example: two costs and four slots fill only slots 0
				// and 1.
				if( pair.i < itemCosts.Count )
				{
					pair.v.m_TextureImage.gameObject.SetActive( true );

					ItemModel.Param cost = itemCosts[pair.i];

					bool enough = pair.v.UpdateView( cost, this );

					if( !enough )
					{
						isOK = false;
						// A single short item makes the whole material check false; later items
						// that are covered do not reset it.
						_m_EnoughMaterial = enough;
					}
				}
				else
				{
					pair.v.m_TextureImage.gameObject.SetActive( false );
				}
			}

			// 進化用のもの
			if( m_Type == Type.Evolve )
			{
				// In Evolve mode, either the nothing-needed label or the item slot roots are
				// shown, depending on whether the weapon has any item costs.
				m_LabelCostItemNothing.gameObject.SetActive( itemCosts.Count <= 0 );

				foreach( var pair in m_ViewCostItems.Select( ( v, i ) => new { v, i } ) )
				{
					GameObject obj = pair.v.m_ObjRoot;
					if( obj != null )
					{
						obj.SetActive( itemCosts.Count > 0 );
					}
				}
			}

			// Enhance uses the accumulated isOK. Evolve uses mEnoughEvolCost, which ignores the
			// level condition and the limit warning. Open later replaces the Evolve choice through
			// SetTotalEvolutionRequireGold.
			if( m_Type == Type.Enhance )
			{
				m_ButtonOK.gameObject.SetActive( isOK );
				m_ButtonOKDisable.gameObject.SetActive( !isOK );
			}
			else
			{
				m_ButtonOK.gameObject.SetActive( mEnoughEvolCost );
				m_ButtonOKDisable.gameObject.SetActive( !mEnoughEvolCost );
			}

			// チュートリアルのときは？　
			if( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && m_Type == Type.Enhance )
			{
				// Attaches the tutorial finger under the OK button; CreateFinger first removes any
				// finger from a previous assignment.
				CreateFinger( m_ButtonOK.gameObject );
			}

		}
	}

	/// <summary>
	/// 指紋を作る（消すのはDestroyFinger
	/// </summary>
	UI_Finger CreateFinger( GameObject parent )
	{
		// Keeps at most one finger, since every setter call during the tutorial creates a new one.
		DestroyFinger();

		// The prefab is loaded from Resources on every call rather than cached.
		GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/UI_Finger" ) ) as GameObject;

		// Scale and position are reset after reparenting, so the finger sits at the button's
		// origin at unit scale.
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		m_Finger = obj.GetComponent<UI_Finger>();

		return m_Finger;
	}

	/// <summary>
	/// 指紋を消す
	/// </summary>
	void DestroyFinger()
	{
		if( m_Finger != null )
		{
			Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}

	/// <summary>
	/// 表示非表示
	/// </summary>
	void OnDisable()
	{
		// 武器のオブジェクトをデストロイ
		if( m_WeaponObject != null )
		{
			// Only the main models are released here, and clearing m_LastPathMain makes the next
			// assignment reload them. The evolved models and their path survive until OnDestroy.
			Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}

		// 副武器のオブジェクトをデストロイ
		if( m_WeaponObjectSub != null )
		{
			Destroy( m_WeaponObjectSub );
			m_WeaponObjectSub = null;
		}

		// 最後のパス
		m_LastPathMain = string.Empty;
	}

	/// <summary>
	/// 削除
	/// </summary>
	void OnDestroy()
	{
		// Releases all four instances and both cached paths.
		if( m_WeaponObject != null )
		{
			Destroy( m_WeaponObject );
			m_WeaponObject = null;
		}

		// 副武器のオブジェクトをデストロイ
		if( m_WeaponObjectSub != null )
		{
			Destroy( m_WeaponObjectSub );
			m_WeaponObjectSub = null;
		}

		// 進化用
		if( m_WeaponEvolveObject != null )
		{
			Destroy( m_WeaponEvolveObject );
			m_WeaponEvolveObject = null;
		}
		if( m_WeaponEvolveObjectSub != null )
		{
			Destroy( m_WeaponEvolveObjectSub );
			m_WeaponEvolveObjectSub = null;
		}

		m_LastPathMain = string.Empty;
		m_LastEvolvePathMain = string.Empty;
	}

	/// <summary>
	/// 武器のオブジェクトを作る
	/// </summary>
	void LoadWeaponObject()
	{
		// Returns early when the weapon or its model path is missing.
		if( m_Weapon == null) return;

		// リストから武器のモデルのパスを取ってくる
		string pathMain = WeaponModel.GetModelPath( m_Weapon.appearanceId );
		if (pathMain == null) return;

		// Loading is skipped when the same model is already shown. For a double sword with no sub
		// path, the method returns here and skips the evolve section as well.
		if (m_LastPathMain != pathMain)
		{
			// リソースロードの配布リストを作る
			List<string> paths = new List<string>();
			paths.Add(pathMain);
			string pathSub = null;
			switch (m_Weapon.WeaponType)
			{
				case Refer.WeaponType.DoubleSword:			// 双剣
				{
					pathSub = WeaponModel.GetModelPath(m_Weapon.appearanceId, true);
					if( pathSub == null ) return;

					paths.Add(pathSub);

					break;
				}
			}

			// 武器のオブジェクトをデストロイ
			if (m_WeaponObject != null)
			{
				// Old models are removed as soon as a new path is requested, so nothing stale
				// shows while loading.
				Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}

			// 副武器のオブジェクトをデストロイ
			if (m_WeaponObjectSub != null)
			{
				Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}

			// The callback may run after later requests. It destroys whatever models exist again
			// before instantiating, so overlapping loads leave only the last finished set.
			Singleton<ResourceManager>.I.LoadAsyncRequest( paths, this, ( AssetsModel assets ) =>
			{
				// 死んでたらロードしないで帰れ
				if( this == null ) return;
				// Unity's == treats a destroyed component as null, so a callback arriving after
				// destruction returns above. A failed load leaves the panel without a model.
				if( assets.Error != App.Network.Error.NONE ) return;

				// 武器のオブジェクトをデストロイ
				if( m_WeaponObject != null )
				{
					Destroy( m_WeaponObject );
					m_WeaponObject = null;
				}

				// 副武器のオブジェクトをデストロイ
				if( m_WeaponObjectSub != null )
				{
					Destroy( m_WeaponObjectSub );
					m_WeaponObjectSub = null;
				}

				if( m_WeaponObjectParent == null ) return;

				// Results are keyed by the requested path; pathSub is captured from the outer
				// scope for the double-sword case.
				UnityEngine.Object mainAsset = assets.results[pathMain].asset;
				if( mainAsset == null ) return;

				m_WeaponObject = Instantiate( mainAsset ) as GameObject;
				m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
				Util.SetLayerInChildren( m_WeaponObject.transform, "WCAT_UI" );

				// Layout tables are indexed by the WeaponType value minus one, so the type whose
				// value is 1 reads element 0.
				m_WeaponObject.transform.localPosition = DataTableList.WeaponDetailDataTable.WeaponPositionTable[(int)m_Weapon.WeaponType-1];
				m_WeaponObject.transform.localScale = DataTableList.WeaponDetailDataTable.WeaponScaleTable[(int)m_Weapon.WeaponType-1];
				m_WeaponObject.transform.localRotation = DataTableList.WeaponDetailDataTable.WeaponRotationTable[(int)m_Weapon.WeaponType-1];

				// Recorded only once the main model exists. A missing sub asset still keeps the
				// main model and this path.
				m_LastPathMain = pathMain;

				switch (m_Weapon.WeaponType)
				{
					case Refer.WeaponType.DoubleSword:                       // 双剣
						{
							UnityEngine.Object subAsset = assets.results[pathSub].asset;
							if (subAsset == null) return;

							m_WeaponObjectSub = Instantiate(subAsset) as GameObject;
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							Util.SetLayerInChildren(m_WeaponObjectSub.transform, "WCAT_UI");

							m_WeaponObjectSub.transform.localPosition = DataTableList.WeaponDetailDataTable.SubWeaponPositionTable[(int)m_Weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localScale = DataTableList.WeaponDetailDataTable.SubWeaponScaleTable[(int)m_Weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localRotation = DataTableList.WeaponDetailDataTable.SubWeaponRotationTable[(int)m_Weapon.WeaponType - 1];

							break;
						}
				}

			}, true); 
		}


		// 進化用
		if (m_Type == Type.Evolve)
		{
			if (_m_HasEvolution) {
				// The evolved model comes from the evolve id. It uses the current weapon type's
				// layout tables but its own path cache and fields.
				string pathEvolve = WeaponModel.GetModelPath (m_Weapon.evolve);
				if (pathEvolve == null)
					return;

				if (m_LastEvolvePathMain != pathEvolve) {
					// リソースロードの配布リストを作る
					List<string> paths = new List<string> ();
					paths.Add (pathEvolve);
					string pathSub = null;
					switch (m_Weapon.WeaponType) {
					case Refer.WeaponType.DoubleSword:          // 双剣
						{
							pathSub = WeaponModel.GetModelPath (m_Weapon.evolve, true);
							if (pathSub == null)
								return;

							paths.Add (pathSub);

							break;
						}
					}

					// 武器のオブジェクトをデストロイ
					if (m_WeaponEvolveObject != null) {
						Destroy (m_WeaponEvolveObject);
						m_WeaponEvolveObject = null;
					}

					// 副武器のオブジェクトをデストロイ
					if (m_WeaponEvolveObjectSub != null) {
						Destroy (m_WeaponEvolveObjectSub);
						m_WeaponEvolveObjectSub = null;
					}

					// Same sequence as the main model load, writing to the evolve fields and
					// parent.
					Singleton<ResourceManager>.I.LoadAsyncRequest (paths, this, (AssetsModel assets) => {
						// 死んでたらロードしないで帰れ
						if (this == null)
							return;
						if (assets.Error != App.Network.Error.NONE)
							return;

						// 武器のオブジェクトをデストロイ
						if (m_WeaponEvolveObject != null) {
							Destroy (m_WeaponEvolveObject);
							m_WeaponEvolveObject = null;
						}

						// 副武器のオブジェクトをデストロイ
						if (m_WeaponEvolveObjectSub != null) {
							Destroy (m_WeaponEvolveObjectSub);
							m_WeaponEvolveObjectSub = null;
						}

						if (m_WeaponEvolveObjectParent == null)
							return;

						UnityEngine.Object mainAsset = assets.results [pathEvolve].asset;
						if (mainAsset == null)
							return;

						m_WeaponEvolveObject = Instantiate (mainAsset) as GameObject;
						// The as cast yields null when the asset is not a GameObject, so this
						// check stops before parenting.
						if (m_WeaponEvolveObject == null)
							return;
						
						m_WeaponEvolveObject.transform.parent = m_WeaponEvolveObjectParent.transform;
						Util.SetLayerInChildren (m_WeaponEvolveObject.transform, "WCAT_UI");

						m_WeaponEvolveObject.transform.localPosition = DataTableList.WeaponDetailDataTable.WeaponPositionTable [(int)m_Weapon.WeaponType - 1];
						m_WeaponEvolveObject.transform.localScale = DataTableList.WeaponDetailDataTable.WeaponScaleTable [(int)m_Weapon.WeaponType - 1];
						m_WeaponEvolveObject.transform.localRotation = DataTableList.WeaponDetailDataTable.WeaponRotationTable [(int)m_Weapon.WeaponType - 1];

						m_LastEvolvePathMain = pathEvolve;

						switch (m_Weapon.WeaponType) {
						case Refer.WeaponType.DoubleSword:                       // 双剣
							{
								UnityEngine.Object subAsset = assets.results [pathSub].asset;
								if (subAsset == null)
									return;

								m_WeaponEvolveObjectSub = Instantiate (subAsset) as GameObject;
								if (m_WeaponEvolveObjectSub == null)
									return;

								m_WeaponEvolveObjectSub.transform.parent = m_WeaponEvolveObjectParent.transform;
								Util.SetLayerInChildren (m_WeaponEvolveObjectSub.transform, "WCAT_UI");

								m_WeaponEvolveObjectSub.transform.localPosition = DataTableList.WeaponDetailDataTable.SubWeaponPositionTable [(int)m_Weapon.WeaponType - 1];
								m_WeaponEvolveObjectSub.transform.localScale = DataTableList.WeaponDetailDataTable.SubWeaponScaleTable [(int)m_Weapon.WeaponType - 1];
								m_WeaponEvolveObjectSub.transform.localRotation = DataTableList.WeaponDetailDataTable.SubWeaponRotationTable [(int)m_Weapon.WeaponType - 1];

								break;
							}
						}

					}, true); 
				}
			}
		}
	}

	/// <summary>
	/// 呼び出し
	/// </summary>
	public void Open()
	{
		// 動く時間
		float move_time = 0.5f;
		float move_delay = 0.0f;

		// MoveFrom animates from the given position back to the current one. The info panel slides
		// up from 420 units below, and the weapon parents slide in from 640 units to the right,
		// each over 0.5 seconds.
		Vector3 basePosition = m_PlaceInfo.transform.localPosition + (Vector3.down * 420.0f);

		iTween.MoveFrom( m_PlaceInfo.gameObject, iTween.Hash(
			"position"	, basePosition,
			"time"		, move_time,
			"delay"		, move_delay,
			"islocal"	, true
		));

		// 武器オブジェクトも動かす
		float weapon_move_delay = 0.0f;

		Vector3 weaponBasePosition = m_WeaponObjectParent.transform.localPosition + (Vector3.right * 640.0f);

		iTween.MoveFrom( m_WeaponObjectParent.gameObject, iTween.Hash(
			"position"	, weaponBasePosition,
			"time"		, move_time,
			"delay"		, weapon_move_delay,
			"islocal"	, true
		));

		if (m_Type == Type.Evolve) {
			Vector3 weaponExolBasePosition = m_WeaponEvolveObjectParent.transform.localPosition + (Vector3.right * 640.0f);

			iTween.MoveFrom (m_WeaponEvolveObjectParent.gameObject, iTween.Hash (
				"position", weaponExolBasePosition,
				"time", move_time,
				"delay", weapon_move_delay,
				"islocal", true
			));
		}

		// Must follow the m_Weapon assignment, because the gold total reads _m_Weapon. It replaces
		// the setter's Evolve button choice.
		if (m_Type == Type.Evolve) {
			SetTotalEvolutionRequireGold();
		}
	}
	
	/// <summary>
	/// Evolve-only recompute of the gold labels, question text and OK button. Unlike the setter, it
	/// allows the button when there is no evolution target but the level is still below levelMax,
	/// provided gold and materials suffice. The material result comes from the setter.
	/// </summary>
	private void SetTotalEvolutionRequireGold(){
		int hasGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		int needGold = GetTotalRequireGold();

		bool enoughGold = hasGold >= needGold;

		// In Evolve mode mMaxLevel means level >= levelMax, so this is true with an evolution
		// target or while the weapon can still level. Example: no target at level 5 of 10 gives
		// true.
		bool isOk = (mHasEvolution || (!mHasEvolution && !mMaxLevel));

		// もうこれ以上強化できない！
		if (mHasEvolution)
		{
			m_LabelCostGold.text = string.Format("{0:#,0}", needGold);
			m_LabelOwnsGold.text = string.Format("{0:#,0}", hasGold);

			m_LabelQuestion.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_QUESTION), _m_Weapon.name);

			if( enoughGold )
			{
				m_LabelCostGold.color = m_ColorImprove;
			}
			else
			{
				m_TweenWarnCost.enabled = true;
			}
		}
		else if (!mMaxLevel)
		{
			// No evolution target but still below max: the cost includes levelling to max, and the
			// question uses the enhance-to-max message.
			m_LabelCostGold.text = string.Format("{0:#,0}", needGold);
			m_LabelOwnsGold.text = string.Format("{0:#,0}", hasGold);

			m_LabelQuestion.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ENHANCE_MAX);

			if( enoughGold )
			{
				m_LabelCostGold.color = m_ColorImprove;
			}
			else
			{
				m_TweenWarnCost.enabled = true;
			}
		}
		else 
		{
			// No target and already at max: no price is shown, and isOk is false, so the OK button
			// is disabled.
			m_LabelCostGold.text = string.Format( "-" );
			m_LabelOwnsGold.text = string.Format( "{0:#,0}", hasGold );
		}

		_m_EnoughGold = enoughGold;

		bool flag = (isOk && enoughGold && mEnoughMaterial);

		m_ButtonOK.gameObject.SetActive(flag);
		m_ButtonOKDisable.gameObject.SetActive(!flag);

	}

	//================================================================================
	// プライベートメソッド
	//================================================================================

	/// <summary>
	/// 必要ゴールドを得る
	/// </summary>
	private int GetTotalRequireGold()
	{
		int cost = 0;
		// Enhance costs cMoney. Evolve costs eMoney plus the cMoney of every remaining level step,
		// but only when the step list is non-empty.
		if (m_Type == Type.Enhance) {
			cost = _m_Weapon.cMoney;
		} else {
			cost = _m_Weapon.eMoney;
			if (mNextLevelDataList.Count > 0) {
				
				// Sums list entries from level-1 through levelMax-2. Example: level 3 of 5 adds
				// entries 2 and 3; at max level the loop does not run. An index beyond the list
				// throws ArgumentOutOfRangeException.
				for (int n = _m_Weapon.level - 1; n < (_m_Weapon.levelMax - 1); n++) {
					cost += mNextLevelDataList[n].cMoney;
				}
				
			}
		}
		return cost;
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update()
	{
		// Nothing spins until the main model has loaded; the parent then turns 40 degrees about Y
		// per unit of DeltaTime3D.
		if( m_Weapon == null || m_WeaponObject == null )
		{
			return;
		}

		// 武器回す
		m_WeaponObjectParent.transform.Rotate( 0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);

		// Returns before the evolve spin when no evolved model exists, which is always the case in
		// Enhance mode.
		if (m_WeaponEvolveObject == null ) return;

		if(m_Type == Type.Evolve){
			// 武器回す
			m_WeaponEvolveObjectParent.transform.Rotate( 0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
		}
	}

	//================================================================================
	// プライベートメソッド
	//================================================================================

	private void OnButton( GameObject buttonObj )
	{
		// OK
		switch( buttonObj.name )
		{
		// Dispatches on the clicked object's name, so the button GameObjects must keep these exact
		// names. Both OK buttons report true.
		case "Button OK Disable":
		case "Button OK":
			if( m_OnButton != null ) m_OnButton( this, true );
			break;

		// BACK
		case "Button Back":
			if( m_OnButton != null ) m_OnButton( this, false );
			break;
		}
	}

    //================================================================================
    // 列挙型
    //================================================================================

    public enum Type
    {
        /// <summary>
        /// Set before assigning m_Weapon. The setter, LoadWeaponObject, Open and
        /// GetTotalRequireGold all branch on it.
        /// </summary>
        Enhance,
        Evolve,
    }
	
}
