/*
 * Shows one reward as an icon built from NGUI sprites, a texture and a count label. Two static
 * ToIconInfo overloads turn a town mission record or a GlobalDataManager.Item into a
 * UI_PresentIcon.IconInfo. SetTownMission or setIcon then hides every child widget and turns on
 * only those that suit the icon's type. Textures are fetched asynchronously from ResourceManager,
 * and the last requested path is kept in m_PathAsset so CleanAsset can unload it before a new icon
 * is drawn and when the object is destroyed. setSumIcon and setDialogInfo prepare a chest icon
 * whose OnButton opens an items dialog, and setDialogInfo relies on setSumIcon having stored
 * m_info first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using o = UnityEngine.Object;

/// <summary>
/// Holds inspector-wired child widgets. Every setter first hides them and then shows only the
/// subset needed for one reward type.
/// </summary>
public class UI_TownMissionIcon : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteIcon;
	[SerializeField] private UISprite m_SpriteElmIcon;
	[SerializeField] private UITexture m_TextureIcon;
	/// <summary>
	/// Star sprites for rarity. Entry i is shown when i is below the rarity, so rarity 3 lights
	/// indices 0 to 2 and hides the rest.
	/// </summary>
	[SerializeField] private UISprite[] m_SpriteRarities;
	/// <summary>
	/// Parent under which card rewards get a freshly instantiated UI_UnitListItem.
	/// </summary>
	[SerializeField] private UnityEngine.GameObject m_PlaceUnitListItem;
	[SerializeField] private UILabel m_LabelValue;
	/// <summary>
	/// One sprite per chest grade. The Sum branches show the entry at grade minus one.
	/// </summary>
	[SerializeField] private UISprite[] m_SpriteSumRarities;
	[SerializeField] private UISprite[] m_SpriteWeaponRarities;
	/// <summary>
	/// Enabled only by the Sum branch of setIcon(info, num).
	/// </summary>
	[SerializeField] private BoxCollider m_Collider;
	/// <summary>
	/// Path of the texture last requested through ResourceManager with this component as owner. It
	/// is empty again once CleanAsset has run.
	/// </summary>
	private string m_pathAsset;
	/// <summary>
	/// Assigned only in setSumIcon and read by setDialogInfo to pick a fallback chest name.
	/// </summary>
	private UI_PresentIcon.IconInfo m_info;
	private Action<Dialog.Result> callback;
	/// <summary>
	/// Decides the label's visibility at the very end of setIcon(info, num), overriding what its
	/// cases set. Several cases clear it, and only setIcon(item, isShowNum) can set it back to
	/// true.
	/// </summary>
	private bool m_isShowNum = true;
	/// <summary>
	/// frameName, description, items and callback are stored by setDialogInfo and handed unchanged
	/// to the items dialog by OnButton.
	/// </summary>
	private String frameName = String.Empty;
	private String description = String.Empty;
	private List<GlobalDataManager.Item> items = new List<GlobalDataManager.Item>();

	/// <summary>
	/// Copies a mission reward into an IconInfo. imagePath is always copied and the type is mapped
	/// from RewardType. For card, weapon, accessory and exboard rewards a minimal model is built
	/// carrying just the id and rarity the drawing code reads. A RewardType outside the listed
	/// cases leaves type at its default.
	/// </summary>
	public static UI_PresentIcon.IconInfo ToIconInfo( TownMissionModel.Param town_mission )
	{
		UI_PresentIcon.IconInfo info = new UI_PresentIcon.IconInfo();
		// When this path is non-empty, SetTownMission loads it directly and skips the per-type
		// switch entirely.
		info.imagePath = town_mission.GetRewardImagePath();

		switch( town_mission.RewardType )
		{
		case PresentModel.Param.TypeIndex.Card:
			info.type = UI_PresentIcon.IconInfo.Type.Card;
			info.id = town_mission.cId;
			// Because cardModel is filled here, SetTownMission fed from this method takes the
			// UI_UnitListItem route for cards, not the plain texture route.
			info.cardModel = new CardModel.Param();
			info.cardModel.cId = town_mission.cId;
			info.cardModel.rarity = town_mission.Rarity;
			break;
		case PresentModel.Param.TypeIndex.Item:
			info.type = UI_PresentIcon.IconInfo.Type.Item;
			info.id = town_mission.iId;
			break;
		case PresentModel.Param.TypeIndex.Weapon:
			info.type = UI_PresentIcon.IconInfo.Type.Weapon;
			info.id = town_mission.wId;
			info.weaponModel = new WeaponModel.Param();
			info.weaponModel.wId = town_mission.wId;
			info.weaponModel.rarity = town_mission.Rarity;
			break;
		case PresentModel.Param.TypeIndex.Building:
			info.type = UI_PresentIcon.IconInfo.Type.Building;
			// Buildings are looked up by a string id, so idString is used instead of id.
			info.idString = town_mission.buildingModelId;
			break;
		// Crystal, soul, gold, exp and ticket rewards carry no id. They are drawn later from fixed
		// sprite names.
		case PresentModel.Param.TypeIndex.Crystal:
			info.type = UI_PresentIcon.IconInfo.Type.Crystal;
			break;
		case PresentModel.Param.TypeIndex.Soul:
			info.type = UI_PresentIcon.IconInfo.Type.Soul;
			break;
		case PresentModel.Param.TypeIndex.Gold:
			info.type = UI_PresentIcon.IconInfo.Type.Gold;
			break;
		case PresentModel.Param.TypeIndex.Exp:
			info.type = UI_PresentIcon.IconInfo.Type.Exp;
			break;
		case PresentModel.Param.TypeIndex.Accessory:
			info.type = UI_PresentIcon.IconInfo.Type.Accessory;
			info.id = town_mission.aId;
			info.accessoryModel = new AccessoryModel.Param();
			info.accessoryModel.aId = town_mission.aId;
			info.accessoryModel.rarity = town_mission.Rarity;
			break;
		case PresentModel.Param.TypeIndex.ExBoard:
			info.type = UI_PresentIcon.IconInfo.Type.ExBoard;
			info.id = town_mission.fId;
			info.exboardModel = new ExBoardModel.Param();
			info.exboardModel.fId = town_mission.fId;
			info.exboardModel.rarity = town_mission.Rarity;
			info.exboardModel.modelId = town_mission.exboardModelId;
			break;
		case PresentModel.Param.TypeIndex.Ticket:
			info.type = UI_PresentIcon.IconInfo.Type.Ticket;
			break;
		case PresentModel.Param.TypeIndex.Stamp:
			info.type = UI_PresentIcon.IconInfo.Type.Stamp;
			info.id = town_mission.sId;
			info.stampModel = new StampModel.StampReceiveParam();
			info.stampModel.stId = town_mission.sId;
			info.stampModel.img = town_mission.StampImg;
			info.stampModel.name = town_mission.StampName;
			break;
		case PresentModel.Param.TypeIndex.AdvancedJobItem:
			info.type = UI_PresentIcon.IconInfo.Type.AdvancedJobItem;
			info.id = town_mission.AdvancedJobItemId;
			info.advancedJobItemModel = new AdvancedJobItemModel.Item();
			info.advancedJobItemModel.id = town_mission.AdvancedJobItemId;
			break;
		case PresentModel.Param.TypeIndex.Emblem:
			info.type = UI_PresentIcon.IconInfo.Type.Emblem;
			// The emblem grade travels in Rarity. It is stored in id and later turned into a
			// sprite name by EmblemModel.Info.GetSpriteGradeName.
			info.id = town_mission.Rarity;
			break;
		}
		return info;
	}

	/// <summary>
	/// Releases the texture held under this owner when the widget is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		this.CleanAsset();
	}

	/// <summary>
	/// Unloads only when a path was recorded and the ResourceManager singleton is still valid. The
	/// path is cleared either way, so a second call does not unload again.
	/// </summary>
	private void CleanAsset()
	{
		if( !string.IsNullOrEmpty( this.m_pathAsset ) && Singleton<ResourceManager>.IsValid() )
		{
			Singleton<ResourceManager>.I.Unload( this.m_pathAsset, this );
		}
		this.m_pathAsset = string.Empty;
	}

	public void SetLabelColor( Color color )
	{
		this.m_LabelValue.color = color;
	}

	/// <summary>
	/// Unloads the previous texture before drawing. LoadTexture overwrites m_pathAsset, and the old
	/// path could no longer be released by CleanAsset afterwards.
	/// </summary>
	public void SetTownMission( TownMissionModel.Param town_mission )
	{
		UI_PresentIcon.IconInfo info = ToIconInfo( town_mission );

		this.CleanAsset();
		this.SetTownMission( info, town_mission );
	}

	/// <summary>
	/// Same as SetLabelColor, but it does nothing when no label is wired.
	/// </summary>
	public void SetTextColor( Color color )
	{
		if( this.m_LabelValue != null )
		{
			this.m_LabelValue.color = color;
		}
	}

	/// <summary>
	/// Types whose quantity SetTownMission shows as a formatted count. Exp writes its own label in
	/// its branch, and every other type gets no count.
	/// </summary>
	private bool IsShowNumLabel( UI_PresentIcon.IconInfo.Type type )
	{
		switch( type )
		{
		case UI_PresentIcon.IconInfo.Type.Gold:
		case UI_PresentIcon.IconInfo.Type.Crystal:
		case UI_PresentIcon.IconInfo.Type.Item:
		case UI_PresentIcon.IconInfo.Type.Soul:
			{
				return true;
			}
		default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Resets all widgets, shows the count if it applies, then either loads info.imagePath at 60 by
	/// 60 and returns, or draws by type. Sizes are set in each branch before loading because one
	/// texture widget is shared by every textured type.
	/// </summary>
	public void SetTownMission( UI_PresentIcon.IconInfo info, TownMissionModel.Param town_mission )
	{
		this.m_SpriteIcon.gameObject.SetActive( false );
		this.m_SpriteElmIcon.gameObject.SetActive( false );
		this.m_TextureIcon.gameObject.SetActive( false );
		this.m_PlaceUnitListItem.gameObject.SetActive(false);
		this.m_LabelValue.gameObject.SetActive( false );
		// Only the first star is hidden here. The weapon and exboard branches set every star
		// themselves.
		if( this.m_SpriteRarities != null )
		{
			this.m_SpriteRarities[ 0 ].gameObject.SetActive( false );
		}
		foreach( UISprite sprite in this.m_SpriteSumRarities )
		{
			sprite.gameObject.SetActive( false );
		}

		// The count shows only for IsShowNumLabel types with a positive Num. For example, Gold
		// with Num 500 gets the CMN_NUM_X message formatted with 500, while Num 0 leaves the label
		// hidden.
		if( this.IsShowNumLabel( info.type ) && town_mission.Num > 0 )
		{
			this.m_LabelValue.gameObject.SetActive( true );
			this.m_LabelValue.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_NUM_X ), town_mission.Num );
		}

		// A custom reward image wins over every type rule, including stars, element icons and the
		// unit list item.
		if( !string.IsNullOrEmpty( info.imagePath ) )
		{
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 60;

			this.LoadTexture( info.imagePath );

			return;
		}

		string path = String.Empty;
		switch( info.type )
		{
		case UI_PresentIcon.IconInfo.Type.Card:
			{
				m_TextureIcon.width = 64;
				m_TextureIcon.height = 64;
				m_SpriteElmIcon.width = 24;
				m_SpriteElmIcon.height = 24;
		
				if(info.cardModel != null) {
					// The prefab is loaded from Resources and parented under the placeholder.
					// Assigning transform.parent keeps the world transform, so scale and position
					// are reset afterwards to sit at the placeholder's origin.
					var itemObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
					itemObj.transform.parent = m_PlaceUnitListItem.transform;
					this.m_PlaceUnitListItem.gameObject.SetActive( true );
					itemObj.transform.localScale = Vector3.one;
					itemObj.transform.localPosition = Vector3.zero;
					UI_UnitListItem item = itemObj.GetComponent<UI_UnitListItem>();
					item.Open(info.cardModel, UI_UnitListItem.ParamShowType.None, false, 0);
					item.SetTouchEnable(false);
				} else {
					// Without a card model, an element sprite plus the card's icon texture stand
					// in for the full list item.
					this.m_SpriteElmIcon.gameObject.SetActive( true );
					this.m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);

					path = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, info.id, 0 );

					this.LoadTexture( path );
				}
				break;
			}
		case UI_PresentIcon.IconInfo.Type.Item:
			{
				m_TextureIcon.width = 45;
				m_TextureIcon.height = 45;
				this.m_TextureIcon.gameObject.transform.localPosition = new Vector3(0, 5, 0);

				path = ItemModel.GetImagePath( info.id );

				this.LoadTexture( path );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Weapon:
			{
				m_TextureIcon.width = 60;
				m_TextureIcon.height = 40;
				m_SpriteElmIcon.width = 20;
				m_SpriteElmIcon.height = 20;

				path = WeaponModel.GetImagePath( info.id );

				this.LoadTexture( path );

				// Stars follow the weapon rarity. For example, rarity 2 with five star sprites
				// shows indices 0 and 1 and hides 2 to 4.
				if( info.weaponModel != null ) {
					this.m_SpriteElmIcon.gameObject.SetActive( true );
					this.m_SpriteElmIcon.spriteName = info.weaponModel.GetSpriteElmName();
					for( int i=0; i<this.m_SpriteRarities.Length; ++i ) {
						if( i < info.weaponModel.rarity ) {
							this.m_SpriteRarities[ i ].gameObject.SetActive( true );
							this.m_SpriteRarities[ i ].spriteName = info.weaponModel.GetRarityStarSpriteName( false );
						} else {
							this.m_SpriteRarities[ i ].gameObject.SetActive( false );
						}
					}
				}
				else {
					this.m_SpriteElmIcon.gameObject.SetActive( false );
					foreach( UISprite sprite in this.m_SpriteRarities ) {
						sprite.gameObject.SetActive( false );
					}
				}
				break;
			}
		case UI_PresentIcon.IconInfo.Type.Building:
			{
				m_TextureIcon.width = 64;
				m_TextureIcon.height = 64;

				path = BuildingModel.BuildingInfo.GetImagePath( info.idString );

				this.LoadTexture( path );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Crystal:
			{
				m_SpriteIcon.width = 40;
				m_SpriteIcon.height = 30;
				m_SpriteIcon.spriteName = "icn_crystal_large";
				this.m_SpriteIcon.gameObject.SetActive( true );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Soul:
			{
				m_SpriteIcon.width = 38;
				m_SpriteIcon.height = 46;
				m_SpriteIcon.spriteName = "icn_soul";
				this.m_SpriteIcon.gameObject.SetActive( true );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Gold:
			{
				m_SpriteIcon.width = 40;
				m_SpriteIcon.height = 40;
				m_SpriteIcon.spriteName = "icn_money";
				this.m_SpriteIcon.gameObject.SetActive( true );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Exp:
			{
				m_SpriteIcon.width = 64;
				m_SpriteIcon.height = 72;
				m_SpriteIcon.spriteName = "icn_exp";
				this.m_SpriteIcon.gameObject.SetActive( true );
				// Exp writes its count with a plain multiplication sign even when Num is zero,
				// since IsShowNumLabel leaves Exp out.
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + town_mission.Num;
				break;
			}
		case UI_PresentIcon.IconInfo.Type.Sum:
			{
				// Num acts as the chest grade here, so Num 1 shows m_SpriteSumRarities[0].
				if( this.m_SpriteSumRarities[ town_mission.Num - 1 ].gameObject != null ) {
					this.m_SpriteSumRarities[ town_mission.Num - 1 ].gameObject.SetActive( true );
				}

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Accessory:
			{
				m_TextureIcon.width = 60;
				m_TextureIcon.height = 60;

				path = AccessoryModel.GetThumbnailImagePath( info.id );

				this.LoadTexture( path );
				break;
			}
		case UI_PresentIcon.IconInfo.Type.ExBoard:
			{
				this.m_TextureIcon.width = 64;
				this.m_TextureIcon.height = 64;

				// Without an exboard model nothing is loaded and the texture stays hidden from the
				// reset above.
				if( info.exboardModel != null )
				{
					path = info.exboardModel.GetThumbnailPath();
					this.LoadTexture( path );

					for( int i = 0; i < this.m_SpriteRarities.Length; ++i )
					{
						if( i < info.exboardModel.rarity )
						{
							this.m_SpriteRarities[ i ].gameObject.SetActive( true );
							this.m_SpriteRarities[ i ].spriteName = info.exboardModel.GetRarityStarSpriteName( false );
						}
						else
						{
							this.m_SpriteRarities[ i ].gameObject.SetActive( false );
						}
					}
				}
				break;
			}
		case UI_PresentIcon.IconInfo.Type.Ticket:
			{
				m_SpriteIcon.width = 64;
				m_SpriteIcon.height = 46;
				m_SpriteIcon.spriteName = "icn_ticket";
				this.m_SpriteIcon.gameObject.transform.localPosition = Vector3.zero;
				this.m_SpriteIcon.gameObject.SetActive( true );

				break;
			}
		case UI_PresentIcon.IconInfo.Type.Stamp:
			{
				this.m_TextureIcon.width = 64;
				this.m_TextureIcon.height = 64;
				this.m_TextureIcon.gameObject.SetActive( false );

				// The stamp texture is requested only when an image name is present. Otherwise the
				// icon stays blank.
				if( info != null && info.stampModel != null )
				{
					if( !String.IsNullOrEmpty( info.stampModel.img ) )
					{
						path = StampModel.GetStampImagePath( info.stampModel.img );
						this.LoadTexture( path );
					}
				}
				break;
			}
		case UI_PresentIcon.IconInfo.Type.AdvancedJobItem:
			{
				this.m_TextureIcon.width = 64;
				this.m_TextureIcon.height = 64;

				if( info.advancedJobItemModel != null )
				{
					path = AdvancedJobItemModel.GetImagePath( info.id );
					this.LoadTexture( path );
				}
				break;
			}
		case UI_PresentIcon.IconInfo.Type.Emblem:
			{
				m_SpriteIcon.width = 48;
				m_SpriteIcon.height = 48;
				// The sprite name comes from the emblem grade stored in id by ToIconInfo.
				m_SpriteIcon.spriteName = EmblemModel.Info.GetSpriteGradeName( info.id );
				this.m_SpriteIcon.gameObject.transform.localPosition = Vector3.zero;
				this.m_SpriteIcon.gameObject.SetActive( true );
				break;
			}
		}
	}

	/// <summary>
	/// Maps a GlobalDataManager.Item to IconInfo for eight item types. Other types leave type at
	/// its default, and unlike the mission overload imagePath is never set, so setIcon always draws
	/// by type. ORNAMENT becomes a Building whose string id is the numeric id as text, so 1203
	/// becomes "1203".
	/// </summary>
	public static UI_PresentIcon.IconInfo ToIconInfo( GlobalDataManager.Item item )
	{
		UI_PresentIcon.IconInfo info = new UI_PresentIcon.IconInfo();

		switch( item.eType )
		{
		case GlobalDataManager.Item.Type.CHARA:
			info.type = UI_PresentIcon.IconInfo.Type.Card;
			info.id = item.id;
			info.cardModel = new CardModel.Param();
			info.cardModel.cId = item.id;
			info.cardModel.rarity = item.rarity;
			break;
		case GlobalDataManager.Item.Type.GOLD:
			info.type = UI_PresentIcon.IconInfo.Type.Gold;
			break;
		case GlobalDataManager.Item.Type.JEWEL:
			info.type = UI_PresentIcon.IconInfo.Type.Crystal;
			break;
		case GlobalDataManager.Item.Type.WEAPON:
			info.type = UI_PresentIcon.IconInfo.Type.Weapon;
			info.id = item.id;
			info.weaponModel = new WeaponModel.Param();
			info.weaponModel.wId = item.id;
			info.weaponModel.rarity = item.rarity;
			break;
		case GlobalDataManager.Item.Type.ORNAMENT:
			info.type = UI_PresentIcon.IconInfo.Type.Building;
			info.idString = item.id.ToString();
			break;
		case GlobalDataManager.Item.Type.ITEM:
			info.type = UI_PresentIcon.IconInfo.Type.Item;
			info.id = item.id;
			break;
		case GlobalDataManager.Item.Type.SOUL:
			info.type = UI_PresentIcon.IconInfo.Type.Soul;
			break;
		case GlobalDataManager.Item.Type.EXP:
			info.type = UI_PresentIcon.IconInfo.Type.Exp;
			break;
		}

		return info;
	}

	/// <summary>
	/// The flag is stored before drawing because setIcon(info, num) reads it last. CleanAsset runs
	/// first so the previous texture is released before a new path is recorded.
	/// </summary>
	public void setIcon( GlobalDataManager.Item item, bool isShowNum = true )
	{
		m_isShowNum = isShowNum;

		UI_PresentIcon.IconInfo info = ToIconInfo( item );
		this.CleanAsset();
		setIcon( info, item.num );
	}

	/// <summary>
	/// The grade doubles as the num argument so the Sum branch can index the grade sprite. For
	/// example, rarity 3 shows m_SpriteSumRarities[2]. m_info is kept for setDialogInfo, and the
	/// count is hidden.
	/// </summary>
	public void setSumIcon( int rarity )
	{
		UI_PresentIcon.IconInfo info = new UI_PresentIcon.IconInfo();
		info.type = UI_PresentIcon.IconInfo.Type.Sum;
		info.id = rarity;
		m_info = info;
		m_isShowNum = false;

		this.CleanAsset();
		setIcon( info, rarity );
	}

	/// <summary>
	/// Follows the same reset-then-draw pattern as SetTownMission, with three differences. There is
	/// no imagePath shortcut, the texture loads are written inline, and label visibility is decided
	/// by m_isShowNum at the end rather than by the branches.
	/// </summary>
	public void setIcon( UI_PresentIcon.IconInfo info, int num )
	{
		//非表示
		this.m_SpriteIcon.gameObject.SetActive( false );
		this.m_SpriteElmIcon.gameObject.SetActive( false );
		this.m_TextureIcon.gameObject.SetActive( false );
		this.m_PlaceUnitListItem.gameObject.SetActive(false);
		this.m_LabelValue.gameObject.SetActive( false );
		if( m_SpriteRarities != null )
		{
			m_SpriteRarities[ 0 ].gameObject.SetActive( false );
		}
		foreach( UISprite sprite in m_SpriteSumRarities )
		{
			sprite.gameObject.SetActive( false );
		}

		String path = String.Empty;
		switch( info.type )
		{
		case UI_PresentIcon.IconInfo.Type.Card:
		{
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;
			m_SpriteElmIcon.width = 24;
			m_SpriteElmIcon.height = 24;
	
			if(info.cardModel != null) {
				var itemObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				itemObj.transform.parent = m_PlaceUnitListItem.transform;
				itemObj.transform.localScale = Vector3.one;
				itemObj.transform.localPosition = Vector3.zero;
				UI_UnitListItem item = itemObj.GetComponent<UI_UnitListItem>();
				item.Open(info.cardModel, UI_UnitListItem.ParamShowType.None, false, 0);
				item.SetTouchEnable(false);
			} else {
				this.m_SpriteElmIcon.gameObject.SetActive( true );
				this.m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);

				path = CardModel.Param.GetImagePath( CardModel.Param.ImageKind.Icon, info.id, 0 );
				this.m_TextureIcon.gameObject.SetActive( false );
				m_pathAsset = path;
				// This is the inline form of LoadTexture. The path is recorded before the request
				// so CleanAsset can release it even if the load completes later.
				Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
					if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
						this.m_TextureIcon.gameObject.SetActive( true );
						this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
					}
				}, true, false, false );
			}
			// Cards, weapons, buildings and chests clear the flag so the final line hides the
			// label. The flag stays false for later direct calls until setIcon(item, true) runs.
			m_isShowNum = false;
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Item:
		{
			m_TextureIcon.width = 45;
			m_TextureIcon.height = 45;
			this.m_TextureIcon.gameObject.transform.localPosition = new Vector3(0, 5, 0);

			path = ItemModel.GetImagePath( info.id );
			this.m_TextureIcon.gameObject.SetActive( false );
			m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
				if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
					this.m_TextureIcon.gameObject.SetActive( true );
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true );
			// The label text is set when num is positive, but it stays visible only if m_isShowNum
			// is still true when the method ends.
			if( num > 0 ) {
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + num;
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Weapon:
		{
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 40;
			m_SpriteElmIcon.width = 20;
			m_SpriteElmIcon.height = 20;

			path = WeaponModel.GetImagePath( info.id );
			this.m_TextureIcon.gameObject.SetActive( false );
			m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
				if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
					this.m_TextureIcon.gameObject.SetActive( true );
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true );
			if( info.weaponModel != null ) {
				this.m_SpriteElmIcon.gameObject.SetActive( true );
				this.m_SpriteElmIcon.spriteName = info.weaponModel.GetSpriteElmName();
				for( int i=0; i<this.m_SpriteRarities.Length; ++i ) {
					if( i < info.weaponModel.rarity ) {
						this.m_SpriteRarities[ i ].gameObject.SetActive( true );
						this.m_SpriteRarities[ i ].spriteName = info.weaponModel.GetRarityStarSpriteName( false );
					} else {
						this.m_SpriteRarities[ i ].gameObject.SetActive( false );
					}
				}
			}
			else {
				this.m_SpriteElmIcon.gameObject.SetActive( false );
				foreach( UISprite sprite in this.m_SpriteRarities ) {
					sprite.gameObject.SetActive( false );
				}
			}
			m_isShowNum = false;
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Building:
		{
			m_TextureIcon.width = 64;
			m_TextureIcon.height = 64;

			path = BuildingModel.BuildingInfo.GetImagePath( info.idString );
			this.m_TextureIcon.gameObject.SetActive( false );
			m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
				if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
					this.m_TextureIcon.gameObject.SetActive( true );
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true );
			m_isShowNum = false;
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Crystal:
		{
			m_SpriteIcon.width = 40;
			m_SpriteIcon.height = 30;
			m_SpriteIcon.spriteName = "icn_crystal_large";
			this.m_SpriteIcon.gameObject.SetActive( true );
			if( num > 0 ) {
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + num;
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Soul:
		{
			m_SpriteIcon.width = 38;
			m_SpriteIcon.height = 46;
			m_SpriteIcon.spriteName = "icn_soul";
			this.m_SpriteIcon.gameObject.SetActive( true );
			if( num > 0 ) {
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + num;
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Gold:
		{
			m_SpriteIcon.width = 40;
			m_SpriteIcon.height = 40;
			m_SpriteIcon.spriteName = "icn_money";
			this.m_SpriteIcon.gameObject.SetActive( true );
			if( num > 0 ) {
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + num;
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Exp:
		{
			m_SpriteIcon.width = 64;
			m_SpriteIcon.height = 72;
			m_SpriteIcon.spriteName = "icn_exp";
			this.m_SpriteIcon.gameObject.SetActive( true );
			if( num > 0 ) {
				this.m_LabelValue.gameObject.SetActive( true );
				this.m_LabelValue.text = "×" + num;
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Sum:
		{
			// Grade 1 maps to index 0. The collider is switched on only here, for chest icons.
			if( this.m_SpriteSumRarities[ num - 1 ].gameObject != null ) {
				this.m_SpriteSumRarities[ num - 1 ].gameObject.SetActive( true );
				this.m_Collider.enabled = true;
			}
			m_isShowNum = false;
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Accessory:
		{
			m_TextureIcon.width = 60;
			m_TextureIcon.height = 60;

			path = AccessoryModel.GetThumbnailImagePath( info.id );
			this.m_TextureIcon.gameObject.SetActive( false );
			m_pathAsset = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
				if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
					this.m_TextureIcon.gameObject.SetActive( true );
					this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true );
			break;
		}
		case UI_PresentIcon.IconInfo.Type.ExBoard:
		{
			this.m_TextureIcon.width = 64;
			this.m_TextureIcon.height = 64;

			if( info.exboardModel != null )
			{
				path = info.exboardModel.GetThumbnailPath();
				this.m_TextureIcon.gameObject.SetActive( false );
				this.m_pathAsset = path;
				Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
					if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
						this.m_TextureIcon.gameObject.SetActive( true );
						this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
					}
				}, true, false, true );

				for( int i = 0; i < this.m_SpriteRarities.Length; ++i )
				{
					if( i < info.exboardModel.rarity )
					{
						this.m_SpriteRarities[ i ].gameObject.SetActive( true );
						this.m_SpriteRarities[ i ].spriteName = info.exboardModel.GetRarityStarSpriteName( false );
					}
					else
					{
						this.m_SpriteRarities[ i ].gameObject.SetActive( false );
					}
				}
			}
			break;
		}
		case UI_PresentIcon.IconInfo.Type.Ticket:
		{
			m_SpriteIcon.width = 64;
			m_SpriteIcon.height = 46;
			m_SpriteIcon.spriteName = "icn_ticket";
			this.m_SpriteIcon.gameObject.transform.localPosition = Vector3.zero;
			this.m_SpriteIcon.gameObject.SetActive( true );

			break;
		}
		case UI_PresentIcon.IconInfo.Type.Stamp:
		{
			this.m_TextureIcon.width = 64;
			this.m_TextureIcon.height = 64;
			this.m_TextureIcon.gameObject.SetActive( false );

			if( info != null && info.stampModel != null )
			{
				if( !String.IsNullOrEmpty( info.stampModel.img ) )
				{
					path = StampModel.GetStampImagePath( info.stampModel.img );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
						if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
							this.m_TextureIcon.gameObject.SetActive( true );
							this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
						}
					}, true, false, true );
				}
			}
			break;
		}
		}
		// This line overrides every activation above. For example, after setIcon(item, false) an
		// Item with num 5 has its text set but remains hidden.
		this.m_LabelValue.gameObject.SetActive( m_isShowNum );
	}

	/// <summary>
	/// Stores what OnButton will pass to the items dialog. When name is empty and the grade saved
	/// by setSumIcon is 1, 2 or 3, name is replaced by the bronze, silver or gold chest message.
	/// Any other grade keeps the empty name, and a non-empty name never reads m_info.
	/// </summary>
	public void setDialogInfo( String name, String desc, List<GlobalDataManager.Item> items, Action<Dialog.Result> callback = null )
	{
		//誰かのせいで、宝箱は先頭に文字列が入っていない
		if( name == String.Empty
			&& ( m_info.type == UI_PresentIcon.IconInfo.Type.Sum && m_info.id != 0 ) )
		{
			switch( m_info.id )
			{
				case 1:
					name = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACHIEVEMENT_CHEST_BRONZE );
					break;

				case 2:
					name = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACHIEVEMENT_CHEST_SILVER );
					break;

				case 3:
					name = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACHIEVEMENT_CHEST_GOLD );
					break;
			}
		}

		this.frameName = name;
		this.description = desc;
		// The list reference is stored, not copied. Passing null makes OnButton do nothing.
		this.items = items;
		this.callback = callback;
	}

	/// <summary>
	/// Opens an OK items dialog with the stored title, text, items and callback, and only when a
	/// list is stored.
	/// </summary>
	private void OnButton()
	{
		if(items != null) {
			Singleton<UIManager>.I.CommonUI.OpenItemsDialog( Dialog.Type.OK, this.frameName, this.description, items, this.callback );
		}
	}

	/// <summary>
	/// Records the path for CleanAsset, hides the texture, and requests it with this component as
	/// owner. The callback shows the texture only if the widget still exists and the asset actually
	/// loaded, so a failed load leaves it hidden.
	/// </summary>
	private void LoadTexture( String path )
	{
		this.m_pathAsset = path;
		this.m_TextureIcon.gameObject.SetActive( false );
		Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) => {
			if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
				this.m_TextureIcon.gameObject.SetActive( true );
				this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
			}
		}, true, false, true );
	}
}
