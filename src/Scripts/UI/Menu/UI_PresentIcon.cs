/*
 * Builds a small IconInfo descriptor from many reward and model types, then renders it in NGUI
 * widgets by switching on its type. Texture kinds (cards, items, weapons, accessories, ex boards,
 * buildings, stamps, job items, item groups) go through LoadTexture, which records the path and
 * requests it asynchronously from ResourceManager. Currency-like kinds only set a named atlas
 * sprite. Each SetPresent call first destroys any instantiated unit list item and hides the main
 * sprite, texture, element sprite and first rarity star, so the new type's setup starts from a
 * blank slot. m_pathAsset is the state shared between LoadTexture and CleanAsset, which unloads it
 * when a present is re-set and on destroy.
 */
using UnityEngine;

public class UI_PresentIcon : MonoBehaviour
{
	#region info
	/// <summary>
	/// Plain serializable descriptor that the ToIconInfo overloads fill and SetPresent consumes:
	/// type picks the rendering branch, id or idString picks the asset, and the optional model
	/// fields carry extra display data such as rarity.
	/// </summary>
	[System.Serializable]
	public class IconInfo
	{
		/// <summary>
		/// Values 1 to 17 are matched by the numeric reward type cast directly in the DungeonReward
		/// overload, so renumbering them changes which icon a dungeon reward shows.
		/// </summary>
		public enum Type
		{
			Card = 1,
			Gold = 2,
			Eather = 3,
			Mate = 4,
			Crystal = 5,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Soul = 9,
			Accessory = 10,
			ExBoard = 11,
			Ticket = 12,		
			Stamp = 13,
			ServerLogicOnly = 14,
			AdvancedJobItem = 15,
			PresentTicket = 16,
			Emblem = 17,

			Elite = 100,
			Exp = 201,
			Sum = 202,
		}
		
		public IconInfo.Type type;
		/// <summary>
		/// Meaning depends on type: a model id for most kinds, the rarity for Emblem, and the set
		/// id when isGroup is true.
		/// </summary>
		public int id;				
		/// <summary>
		/// Only Building reads idString instead of id.
		/// </summary>
		public string idString;
		/// <summary>
		/// Set only by the present overload's default branch when setId &gt; 0, which makes
		/// SetPresent show the item group image.
		/// </summary>
		public bool isGroup;

		// 各種カードアイコン表示用. (id以外の情報)
		public CardModel.Param cardModel;
		public WeaponModel.Param weaponModel;
		public AccessoryModel.Param accessoryModel;
		public ExBoardModel.Param exboardModel;
		public StampModel.StampReceiveParam stampModel;
		public AdvancedJobItemModel.Item advancedJobItemModel;
		/// <summary>
		/// Read only for card icons that have no cardModel, where it selects the weapon-type badge
		/// sprite.
		/// </summary>
		public int weaponClass;
		
		/// <summary>
		/// When non-empty this overrides type entirely: SetPresent loads it as a 64x64 texture and
		/// returns before the type switch.
		/// </summary>
		public string imagePath;
	};
	
	/// <summary>
	/// These factories are for kinds that need no id; every other field keeps its default (id 0,
	/// null models).
	/// </summary>
	public static IconInfo CreateGoldIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Gold;
		return ret;
	}
	
	public static IconInfo CreateAetherIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Soul;
		return ret;
	}
	
	public static IconInfo CreateCrystalIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Crystal;
		return ret;
	}
	public static IconInfo CreateBuildingIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Building;
		return ret;
	}
	
	public static IconInfo CreateTicketIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Ticket;
		return ret;
	}

	public static IconInfo CreateSoulIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Soul;
		return ret;
	}

	public static IconInfo CreateEliteIconInfo()
	{
		IconInfo ret = new IconInfo ();
		ret.type = IconInfo.Type.Elite;
		return ret;
	}
	
	/// <summary>
	/// Id-bearing reward kinds copy rewardId, currency kinds leave id at 0, and Emblem stores
	/// rewardRarity because emblem sprites are chosen by rarity. An unmatched reward type leaves
	/// type at 0, which has no enum member, so SetPresent takes its default branch and draws
	/// nothing because isGroup is false.
	/// </summary>
	public static IconInfo ToIconInfo( QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo )
	{
		IconInfo ret = new IconInfo ();
		switch (rewardInfo.RewardType) {
		case QuestCompleteModel.RewardTypeIndex.Card:
			ret.type = IconInfo.Type.Card;
			ret.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Item:
			ret.type = IconInfo.Type.Item;
			ret.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Weapon:
			ret.type = IconInfo.Type.Weapon;
			ret.id = rewardInfo.rewardId;		
			break;
		case QuestCompleteModel.RewardTypeIndex.Accessory:
			ret.type = IconInfo.Type.Accessory;
			ret.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.ExBoard:
			ret.type = IconInfo.Type.ExBoard;
			ret.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Crystal:
			ret.type = IconInfo.Type.Crystal;
			break;
		case QuestCompleteModel.RewardTypeIndex.Soul:
			ret.type = IconInfo.Type.Soul;
			break;
		case QuestCompleteModel.RewardTypeIndex.Gold:
			ret.type = IconInfo.Type.Gold;
			break;
		case QuestCompleteModel.RewardTypeIndex.AdvancedJobItem:
			ret.type = IconInfo.Type.AdvancedJobItem;
			ret.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Emblem:
			ret.type = IconInfo.Type.Emblem;
			ret.id = rewardInfo.rewardRarity;
			break;
		}
		return ret;	
	}
	
	/// <summary>
	/// No weaponModel is set, so SetPresent shows the weapon texture without element sprite or
	/// rarity stars.
	/// </summary>
	public static IconInfo ToIconInfo(WeaponModel.Param weapon)
	{		
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.Weapon;
		ret.id = weapon.wId;
		
		return ret;
	}
	
	public static IconInfo ToIconInfo(AccessoryModel.Param accessory)
	{		
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.Accessory;
		ret.id = accessory.aId;
		
		return ret;
	}

	/// <summary>
	/// Same as the accessory overload, except that nameId becomes the id the image path is built
	/// from.
	/// </summary>
	public static IconInfo ToIconInfoByNameId(AccessoryModel.Param accessory)
	{		
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.Accessory;
		ret.id = accessory.nameId;
		
		return ret;
	}
	
	public static IconInfo ToIconInfo(AdvancedJobItemModel.Item advancedJobItem)
	{
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.AdvancedJobItem;
		ret.id = advancedJobItem.id;
		
		return ret;
	}
	
	public static IconInfo ToIconInfo(ExBoardModel.Param fragment)
	{
		IconInfo ret = new IconInfo();
		
		ret.type = IconInfo.Type.ExBoard;
		ret.id = fragment.fId;
		
		return ret;
	}

	/// <summary>
	/// weaponClass is copied but cardModel is not, so SetPresent shows a plain card texture with a
	/// weapon-type badge instead of instantiating a unit list item.
	/// </summary>
	public static IconInfo ToIconInfo(CardModel.Param card)
	{
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.Card;
		ret.id = card.cId;
		ret.weaponClass = card.weaponClass;
		
		return ret;
	}
	
	public static IconInfo ToIconInfo(ItemModel.Param item)
	{
		IconInfo ret = new IconInfo ();
		
		ret.type = IconInfo.Type.Item;
		ret.id = item.iId;
		
		return ret;
	}
	
	/// <summary>
	/// Uses ModelId rather than fId as id; with no exboardModel, SetPresent passes this id to
	/// ExBoardModel.GetThumbnailPath.
	/// </summary>
	public static IconInfo ToIconInfoByModelId(ExBoardModel.Param exboard)
	{
		IconInfo ret = new IconInfo();
		
		ret.type = IconInfo.Type.ExBoard;
		ret.id = exboard.ModelId;
		
		return ret;
	}

	/// <summary>
	/// The stamp itself is kept in stampModel so SetPresent can build the path from its img name.
	/// </summary>
	public static IconInfo ToIconInfo(StampModel.StampReceiveParam stamp)
	{
		IconInfo ret = new IconInfo();

		ret.type = IconInfo.Type.Stamp;
		ret.id = stamp.stId;
		ret.stampModel = stamp;

		return ret;
	}

	public static IconInfo ToIconInfo(EmblemModel.Info emblem)
	{
		IconInfo ret = new IconInfo();

		ret.type = IconInfo.Type.Emblem;
		ret.id = emblem.rarity;
		return ret;
	}

	/// <summary>
	/// For cards, weapons, accessories, job items, ex boards and stamps this builds a partial model
	/// holding only the fields the icon uses (ids, rarity, element, weapon class, count, image
	/// name). Building ids travel in idString.
	/// </summary>
	public static IconInfo ToIconInfo(PresentModel.Param present)
	{
		IconInfo ret = new IconInfo ();
		
		switch (present.PresentType) {
		case PresentModel.Param.TypeIndex.Card:
			ret.type = IconInfo.Type.Card;
			ret.id = present.cId;
			// Creating cardModel here is what makes SetPresent instantiate the full
			// UI_UnitListItem prefab for presented cards instead of a bare texture.
			ret.cardModel = new CardModel.Param();
			ret.cardModel.cId = present.cId;
			ret.cardModel.rarity = present.Rarity;
			ret.cardModel.elementType = present.Element;
			ret.cardModel.weaponClass = present.WeaponClass;
			break;
		case PresentModel.Param.TypeIndex.Item:
			ret.type = IconInfo.Type.Item;
			ret.id = present.iId;
			break;
		case PresentModel.Param.TypeIndex.Weapon:
			ret.type = IconInfo.Type.Weapon;
			ret.id = present.wId;
			ret.weaponModel = new WeaponModel.Param();
			ret.weaponModel.wId = present.wId;
			ret.weaponModel.rarity = present.Rarity;
			break;
		case PresentModel.Param.TypeIndex.Accessory:
			ret.type = IconInfo.Type.Accessory;
			ret.id = present.aId;
			ret.accessoryModel = new AccessoryModel.Param();
			ret.accessoryModel.aId = present.aId;
			ret.accessoryModel.rarity = present.Rarity;
			break;
		case PresentModel.Param.TypeIndex.AdvancedJobItem:
			ret.type = IconInfo.Type.AdvancedJobItem;
			ret.id = present.AdvancedJobItemId;
			ret.advancedJobItemModel = new AdvancedJobItemModel.Item();
			ret.advancedJobItemModel.id = present.AdvancedJobItemId;
			ret.advancedJobItemModel.num = present.Num;
			break;
		case PresentModel.Param.TypeIndex.ExBoard:
			ret.type = IconInfo.Type.ExBoard;
			ret.id = present.fId;
			ret.exboardModel = new ExBoardModel.Param();
			ret.exboardModel.fId = present.fId;
			ret.exboardModel.modelId = present.exboardModelId;
			ret.exboardModel.rarity = present.Rarity;
			break;
			
		case PresentModel.Param.TypeIndex.Stamp:
			ret.type = IconInfo.Type.Stamp;
			ret.id = present.sId;
			ret.stampModel = new StampModel.StampReceiveParam();
			ret.stampModel.stId = present.sId;
			ret.stampModel.img = present.StampImg;
			break;			
		case PresentModel.Param.TypeIndex.Building:
			ret.type = IconInfo.Type.Building;
			ret.idString = present.buildingModelId;
			break;						
			
		case PresentModel.Param.TypeIndex.Crystal:
			ret.type = IconInfo.Type.Crystal;
			break;														
		case PresentModel.Param.TypeIndex.Soul:
			ret.type = IconInfo.Type.Soul;
			break;														
		case PresentModel.Param.TypeIndex.Gold:
			ret.type = IconInfo.Type.Gold;
			break;
		case PresentModel.Param.TypeIndex.Ticket:
			ret.type = IconInfo.Type.Ticket;
			break;		
		case PresentModel.Param.TypeIndex.Emblem:
			ret.type = IconInfo.Type.Emblem;
			ret.id = present.Rarity;
			break;
		// Unrecognised present types become item groups when setId > 0; otherwise type stays 0 and
		// nothing is drawn.
		default:
			if( present.setId > 0 ){
				ret.isGroup = true;				 
				ret.id = present.setId;
			}
			break;
		}		

		return ret;
	}	
	
	
	public static IconInfo ToIconInfo(LocationEventModel.Param.DungeonReward dungeonReward)
	{
		IconInfo ret = new IconInfo ();

		// Depends on the enum's numeric values: for example a reward type of 6 becomes Weapon and
		// takes id from dungeonReward.id.
		ret.type = (IconInfo.Type)dungeonReward.type;

		//エンブレムの場合はIDに報酬のレアリティが入っている
		if( ret.type == IconInfo.Type.Emblem ){
			ret.id = dungeonReward.rarity;
		}
		else{
			ret.id = dungeonReward.id;
		}

		return ret;
	}

	/// <summary>
	/// Read only by the Accessory branch of SetPresent, so it must be set before SetPresent is
	/// called.
	/// </summary>
	public bool IsThumbNail
	{
		get
		{
			return m_isThunmbNail;
		}
		set
		{
			m_isThunmbNail = value;
		}
	}

	public UISprite SpriteIcon
	{
		get
		{
			return m_SpriteIcon;
		}
	}
	
	/// <summary>
	/// Computes the path SetPresent would load for a present, without touching widgets or loading
	/// anything. Sprite-only kinds return an empty string. isThumbNail is a parameter here and is
	/// independent of the instance's IsThumbNail. Cards return the icon texture path even though
	/// SetPresent draws presented cards as a unit list item.
	/// </summary>
	public static string GetPresentImgPath(PresentModel.Param present, bool isThumbNail = false )
	{
		IconInfo info = ToIconInfo(present);

		string imagePath = string.Empty;
		
		switch( info.type )
		{
		case IconInfo.Type.Card:
			imagePath = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, info.id, 0 );
			break;
		case IconInfo.Type.Item:
			imagePath = ItemModel.GetImagePath( info.id );
			break;
		case IconInfo.Type.Weapon:
			imagePath = WeaponModel.GetImagePath( info.id );
			break;
		case IconInfo.Type.Accessory:
			if( isThumbNail )
			{
				imagePath = AccessoryModel.GetThumbnailImagePath(info.id);
			}
			else
			{
				imagePath = AccessoryModel.GetImagePath(info.id);
			}
			break;
		case IconInfo.Type.ExBoard:
			if (info.exboardModel != null)
			{
				imagePath = info.exboardModel.GetThumbnailPath();
			}
			else if (info.id > 0)
			{
				imagePath = ExBoardModel.GetThumbnailPath(info.id);
			}
			break;
		case IconInfo.Type.Building:
			imagePath = BuildingModel.BuildingInfo.GetImagePath( info.idString );
			break;
		case IconInfo.Type.Stamp:
			if (info != null && info.stampModel != null)
			{
				if (!string.IsNullOrEmpty(info.stampModel.img))
				{
					imagePath = StampModel.GetStampImagePath(info.stampModel.img);
				}

			}
			else if (info != null && info.id > 0)
			{
				imagePath = StampModel.GetStampImagePath(info.id);
			}
			break;
		case IconInfo.Type.AdvancedJobItem:
			imagePath = AdvancedJobItemModel.GetImagePath( info.id );
			break;
		case IconInfo.Type.Gold:
		case IconInfo.Type.Eather:
		case IconInfo.Type.Crystal:
		case IconInfo.Type.Soul:
		case IconInfo.Type.Ticket:
		case IconInfo.Type.Emblem:
			break;
		default:			
			if( info.isGroup ){
				imagePath = ItemModel.GetGroupImagePath( info.id );
			}					
			break;
		}
		
		return imagePath;
	}
	#endregion
		
	
	/// <summary>
	/// Releases the tracked texture and anything else registered to this component when its
	/// GameObject is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		CleanAsset();
	}

	/// <summary>
	/// Unloads the tracked path first, then everything still registered under this owner. Both
	/// steps are skipped while ResourceManager is not valid, but m_pathAsset is cleared either way,
	/// so a later call will not unload the same path again.
	/// </summary>
	private void CleanAsset() {
		if (!string.IsNullOrEmpty (this.m_pathAsset) && ResourceManager.IsValid ()) {
			ResourceManager.I.Unload (this.m_pathAsset, this);
		}
		this.m_pathAsset = string.Empty;
		
		if (ResourceManager.IsValid ()) {
			ResourceManager.I.Unload (this);
		}
	}
	
	/// <summary>
	/// The cleanup runs before rendering so the previous texture is released before LoadTexture
	/// records the new path.
	/// </summary>
	public void SetPresent(PresentModel.Param present)
	{
		IconInfo iconInfo = ToIconInfo(present);

		this.CleanAsset ();
		
		SetPresent(iconInfo);
	}
	
	[SerializeField]
	protected UISprite m_SpriteIcon;
	[SerializeField]
	protected UISprite m_SpriteIconSmall;
	[SerializeField]
	protected UISprite m_SpriteElmIcon;
	[SerializeField]
	protected UITexture m_TextureIcon;
	/// <summary>
	/// Rarity stars in display order; for rarity N the first N are shown.
	/// </summary>
	[SerializeField]
	protected UISprite[] m_SpriteRarities;
	/// <summary>
	/// Parent transform for the UI_UnitListItem instantiated for presented cards.
	/// </summary>
	[SerializeField]
	protected GameObject m_PlaceUnitListItem;
	[SerializeField]
	private UILabel m_NumLabel;
	
	// ウェポンアイコン調整
	[SerializeField]
	private UI_WeaponIconAdjuster m_weaponIconAdjuster = new UI_WeaponIconAdjuster();
	
	/// <summary>
	/// Path of the last texture requested by LoadTexture; CleanAsset unloads it and then clears it.
	/// </summary>
	protected string m_pathAsset;
	
	private bool m_isThunmbNail = false;

	/// <summary>
	/// Card list item instantiated by SetPresent and destroyed at the start of the next SetPresent
	/// call.
	/// </summary>
	private GameObject m_unitListItemObject;
	
	/// <summary>
	/// Resets the widgets, then either loads info.imagePath directly or switches on type to size
	/// and fill the texture or sprite widgets for that kind.
	/// </summary>
	public virtual void SetPresent(IconInfo info, int num = 0)
	{
		if (m_unitListItemObject != null)
		{
			UnityEngine.Object.Destroy(m_unitListItemObject);
			m_unitListItemObject = null;
		}
		m_SpriteIcon.gameObject.SetActive(false);
		m_SpriteIconSmall.gameObject.SetActive(false);
		m_TextureIcon.gameObject.SetActive(false);
		m_SpriteElmIcon.gameObject.SetActive(false);
		
		if (m_SpriteRarities != null && m_SpriteRarities.Length > 0)
		{
			m_SpriteRarities[0].gameObject.SetActive(false);
		}


		// Returning here skips all type-specific setup, so an explicit path never gets an element
		// sprite or rarity stars.
		if (!string.IsNullOrEmpty(info.imagePath) )
		{
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;

			LoadTexture(info.imagePath);
			return;
		}

		string imagePath = string.Empty;
		
		switch(info.type)
		{
		case IconInfo.Type.Card:
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;

			m_SpriteElmIcon.width = 24;
			m_SpriteElmIcon.height = 24;

			// Only cards from presents have a cardModel. They get a non-touchable unit list item
			// under m_PlaceUnitListItem, reset to unit scale and zero local position so it sits in
			// the slot whatever the prefab's saved transform is.
			if (info.cardModel != null)
			{
				// プレゼントのカードアイコン.
				GameObject itemObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				m_unitListItemObject = itemObject;
				itemObject.transform.parent = m_PlaceUnitListItem.transform;
				itemObject.transform.localScale = Vector3.one;
				itemObject.transform.localPosition = Vector3.zero;
			
				UI_UnitListItem item = itemObject.GetComponent<UI_UnitListItem>();
				item.Open(info.cardModel, UI_UnitListItem.ParamShowType.None);
				item.SetTouchEnable(false);
			}
			else
			{
				// Without a model, the card texture is shown with a weapon-type badge taken from
				// weaponClass cast to Refer.WeaponType.
				m_SpriteElmIcon.gameObject.SetActive(true);
				m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName((Refer.WeaponType)info.weaponClass);
				
				imagePath = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, info.id, 0 );
				LoadTexture(imagePath);
			}
			break;
		case IconInfo.Type.Item:
			m_TextureIcon.width = 58;
			m_TextureIcon.height = 58;
			imagePath = ItemModel.GetImagePath( info.id );
			LoadTexture(imagePath);
			break;
		case IconInfo.Type.Weapon:
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 40;
			m_SpriteElmIcon.width = 20;
			m_SpriteElmIcon.height = 20;

			imagePath = WeaponModel.GetImagePath( info.id );
			LoadTexture(imagePath);
			
			// Stars follow the model's rarity: with rarity 3 and five star sprites, indices 0 to 2
			// are shown and 3 and 4 are hidden. The element sprite is also passed to
			// m_weaponIconAdjuster along with the advanced job level.
			if ( info.weaponModel != null ){
				m_SpriteElmIcon.gameObject.SetActive(true);
				m_SpriteElmIcon.spriteName = info.weaponModel.GetSpriteElmName();
				
				int advancedJobLevel = info.weaponModel.advancedJobLevel;
				m_weaponIconAdjuster.Apply( advancedJobLevel, m_SpriteElmIcon );

				for( int i = 0 ; i < m_SpriteRarities.Length ; ++i ){
					if( i < info.weaponModel.rarity ){
						m_SpriteRarities[i].gameObject.SetActive(true);
						m_SpriteRarities[i].spriteName = info.weaponModel.GetRarityStarSpriteName(false);
						
					}
					else{
						m_SpriteRarities[i].gameObject.SetActive(false);
					}
				}
			}
			else{
				m_SpriteElmIcon.gameObject.SetActive(false);
				foreach(UISprite sprite in m_SpriteRarities){
					sprite.gameObject.SetActive(false);
				}
			}
			break;
		case IconInfo.Type.Accessory:
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 60;

			// Chooses the thumbnail image over the full accessory image.
			if( IsThumbNail )
			{
				imagePath = AccessoryModel.GetThumbnailImagePath(info.id);
			}
			else
			{
				imagePath = AccessoryModel.GetImagePath(info.id);
			}
			LoadTexture(imagePath);

			if( info.accessoryModel != null ){
				for( int i = 0 ; i < m_SpriteRarities.Length ; ++i ){
					if( i < info.accessoryModel.rarity ){
						m_SpriteRarities[i].gameObject.SetActive(true);
						m_SpriteRarities[i].spriteName = info.accessoryModel.GetRarityStarSpriteName(false);
						
					}
					else{
						m_SpriteRarities[i].gameObject.SetActive(false);
					}
				}
			}
			else{

				foreach(UISprite sprite in m_SpriteRarities){
					sprite.gameObject.SetActive(false);
				}
			}
			break;
		case IconInfo.Type.ExBoard:

			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;

			// With a model, the path comes from the model and stars are drawn as for weapons. With
			// only a positive id, the static lookup is used and the first star is hidden. An id of
			// 0 without a model loads nothing.
			if (info.exboardModel != null)
			{
				imagePath = info.exboardModel.GetThumbnailPath();

				LoadTexture(imagePath);

				if (m_TextureIcon != null)
				{
					for (int i = 0; i < m_SpriteRarities.Length; ++i)
					{
						if (i < info.exboardModel.rarity)
						{
							m_SpriteRarities[i].gameObject.SetActive(true);
							m_SpriteRarities[i].spriteName = info.exboardModel.GetRarityStarSpriteName(false);

						}
						else
						{
							m_SpriteRarities[i].gameObject.SetActive(false);
						}
					}
				}
			}
			else if (info.id > 0)
			{
				imagePath = ExBoardModel.GetThumbnailPath(info.id);

				if (m_TextureIcon != null)
				{
					m_TextureIcon.gameObject.SetActive (false);
				}

				// レア表示を消す.
				if (m_SpriteRarities != null && m_SpriteRarities.Length > 0)
				{
					m_SpriteRarities[0].gameObject.SetActive(false);
				}
				LoadTexture(imagePath);
			}

			
			break;
		case IconInfo.Type.Building:
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;
			imagePath = BuildingModel.BuildingInfo.GetImagePath( info.idString );
			LoadTexture(imagePath);
			break;
		
		case IconInfo.Type.AdvancedJobItem:
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 60;
			imagePath = AdvancedJobItemModel.GetImagePath( info.id );
			LoadTexture(imagePath);
			break;
						
		// Currency-like kinds set a fixed atlas sprite on m_SpriteIcon with their own size and
		// load no texture, so m_pathAsset keeps whatever an earlier load set.
		case IconInfo.Type.Crystal:
			m_SpriteIcon.width = 60;
			m_SpriteIcon.height = 60;
			m_SpriteIcon.spriteName = "icn_crystal_reward";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		case IconInfo.Type.Eather:
		case IconInfo.Type.Soul:
			m_SpriteIcon.width = 38;
			m_SpriteIcon.height = 46;
			m_SpriteIcon.spriteName = "icn_soul";
			m_SpriteIcon.gameObject.SetActive(true);
			// Soul also resizes m_SpriteIconSmall but leaves it hidden from the reset above.
			m_SpriteIconSmall.width = 42;
			m_SpriteIconSmall.height = 51;
			break;
		case IconInfo.Type.Gold:
			m_SpriteIcon.width = 40;
			m_SpriteIcon.height = 40;
			m_SpriteIcon.spriteName = "icn_money";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		case IconInfo.Type.Ticket:
			m_SpriteIcon.width = 64;
			m_SpriteIcon.height = 46;
			m_SpriteIcon.spriteName = "icn_ticket";
			m_SpriteIcon.gameObject.SetActive(true);
			break;
		case IconInfo.Type.Emblem:
			m_SpriteIcon.width = 48;
			m_SpriteIcon.height = 48;
			// id holds a rarity for emblems, which GetSpriteGradeName turns into the grade sprite
			// name.
			m_SpriteIcon.spriteName = EmblemModel.Info.GetSpriteGradeName(info.id);
			m_SpriteIcon.gameObject.SetActive(true);
			break;

		case IconInfo.Type.Stamp:
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;
			m_TextureIcon.gameObject.SetActive(false);
			// The image name in stampModel comes first; if stampModel exists but img is empty,
			// nothing loads and the id is not tried.
			if (info != null && info.stampModel != null)
			{
				if (!string.IsNullOrEmpty(info.stampModel.img))
				{
					imagePath = StampModel.GetStampImagePath(info.stampModel.img);

					LoadTexture(imagePath);
				}

			} else if( info != null && info.id > 0 )
			{
				imagePath = StampModel.GetStampImagePath(info.id);
				
				LoadTexture(imagePath);
			}
			
			break;
		case IconInfo.Type.Elite:
			// Elite shows only the small sprite; the texture and main sprite stay hidden from the
			// reset above.
			m_SpriteIconSmall.gameObject.SetActive(true);
			m_SpriteIconSmall.spriteName = "icn_common_elite";			
			break;
		default:
		
			// アイテム以外の処理. 
			if( info.isGroup ){
				m_TextureIcon.width = 64;
				m_TextureIcon.height = 64;
				imagePath = ItemModel.GetGroupImagePath( info.id );
				LoadTexture(imagePath);
			}			
			break;
		}
		
	}
		
	/// <summary>
	/// Hides the texture until the asynchronous load completes, then shows it with the loaded
	/// Texture2D. The callback checks the widget, the asset model and its asset for null, so a
	/// missing asset leaves the texture hidden. The request uses this component as owner, the same
	/// owner CleanAsset passes to Unload.
	/// </summary>
	private void LoadTexture(string path)
	{
		// 一度非表示にする.
		m_TextureIcon.gameObject.SetActive(false);

		m_pathAsset = path;
		ResourceManager.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
		{
			if (this.m_TextureIcon != null && asset != null && asset.asset != null)
			{
				m_TextureIcon.gameObject.SetActive(true);
				this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
			}
		});
	}

	// NGUI + event bombに対応した設定(icon用).
	public void SetPresent(LocationEventModel.Param.DungeonReward dungeonReward)
	{
		// Renders through the IconInfo path, then raises the main sprite and texture to depth 52
		// and recentres them. The adjustments must come after SetPresent because the texture and
		// sprite branches there change size but not depth or position.
		IconInfo iconInfo = ToIconInfo( dungeonReward );
		
		SetPresent(iconInfo, 0);

		// depthを変更.
		m_SpriteIcon.depth = 52;
		m_SpriteIcon.transform.localPosition = new Vector3 (0f, 0f, 0f);

		m_TextureIcon.depth = 52;
		m_TextureIcon.transform.localPosition = new Vector3 (0f, 0f, 0f);
	}

	public void SetIconColor(Color color)
	{
		// Only the main sprite and texture are tinted; the small sprite, element sprite and rarity
		// stars keep their colours.
		m_SpriteIcon.color = color;
		m_TextureIcon.color = color;
	}
}
