/*
 * Drives one lobby slot's player display. Setup fills labels, rarity stars, weapon, attribute and
 * emblem icons from a client's info, picks a room grade from bpLevel, and starts SetupImp.
 * SetupImp refreshes the background effect. Only when the equipped unit differs from the one
 * already shown does it run CreateCharacter, which spawns a 3D model with grade effects, and then
 * it loads stamps. OnDisable and OnEnable drop and rebuild just the effects. Close stops both
 * coroutines and releases the model and emblem; the coroutines are started by name so that these
 * string-based StopCoroutine calls can reach them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_PortalLobbyPlayerItem : MonoBehaviour
{
	[SerializeField] private UILabel lvLabel;
	[SerializeField] private List<UISprite> starSprites;
	[SerializeField] private UILabel nameLabel;
	/// <summary>武器アイコン</summary>
	[SerializeField] private UISprite weaponSprite;
	[SerializeField] private UISprite presentSprite;
	/// <summary>ランク</summary>
	[SerializeField] private UILabel rankLabel;
	/// <summary>転職</summary>
	[SerializeField] private UILabel classLabel;

	[SerializeField] private GameObject charaBase;

	// ユーザー部屋情報
	[SerializeField] private UISprite readyIcon;
	[SerializeField] private UISprite editIcon;
	[SerializeField] private UISprite charaBaseSprite;
	[SerializeField] private UISprite portalRingSprite;
	[SerializeField] private UISprite portalBarSprite;
	[SerializeField] private GameObject bgAnim;

	[SerializeField] private UI_WeaponIconAdjuster m_WeaponIconAdjuster = new UI_WeaponIconAdjuster();

	/// <summary>
	/// Indexed by room grade 0 to 3, like the two arrays below; the empty ring names for grades 0
	/// and 1 make ChangeSprite hide the ring.
	/// </summary>
	private string[] charaBaseSpriteNames = new string[] {
		"stage01",
		"stage02",
		"stage03",
		"stage04"
	};
	private string[] portalRingSpriteNames= new string[] {
		string.Empty,
		string.Empty,
		"ring_deco03",
		"ring_deco04"
	};
	private string[] portalBarSpriteNames = new string[] {
		"pl_portalroom_bar",
		"pl_portalroom_bar",
		"pl_portalroom_bar",
		"pl_portalroom_bar04"
	};
	/// <summary>属性アイコン</summary>
	[SerializeField] UISprite attributeSprite;

	EffectController playerAppearEffect;
	EffectController ringEffect;
	[SerializeField] private UI_PortalLobbyPlayerItemBGEffect m_BgEffect;
	[SerializeField] private UISprite m_FrameSprite;

	// チーム画像
	[SerializeField] private UITexture m_TextureEmblem;
	private string m_emblemPath = string.Empty;

	private CoopManager.ClientInfo clientInfo;
	private Player PlayerObject;
	/// <summary>
	/// Unit the shown model was built from; it is null before CreateCharacter runs and again after
	/// DestroyCharacter, which makes ShouldCreateCharacter ask for a rebuild.
	/// </summary>
	private UnitModel.Param UnitParam;

    public bool HasBGEffect
    {
        get
        {
            if (m_BgEffect == null)
            {
                return false;
            }

            return m_BgEffect.HasEffect;
        }
    }
	#region Method

	public virtual void Setup(CoopManager.ClientInfo info)
	{
		this.clientInfo = info;
        // bpLevel 30 and up gives grade 3, 25 to 29 gives 2, 11 to 24 gives 1, and below 11 gives
        // 0; for example bpLevel 22 takes the 20 branch and gets grade 1, the same as the 11
        // branch.
        if (clientInfo.bpLevel >= 30)
        {
            ChangeRoomGrade(3);
        }
        else if (clientInfo.bpLevel >= 25)
		{
			ChangeRoomGrade(2);
		}
        else if (clientInfo.bpLevel >= 20)
		{
			ChangeRoomGrade(1);
		}
		else if( clientInfo.bpLevel >= 11 )
		{
			ChangeRoomGrade(1);
		}
		else
		{
			ChangeRoomGrade(0);
		}
		
		this.nameLabel.text = clientInfo.userName;
		this.rankLabel.text = clientInfo.level.ToString();
		this.classLabel.text = this.clientInfo.bpName;

		// 編集状態
		var isEdited = clientInfo.editStatus != Coop_Model_ClientEditStatus.StatusType.NONE;
		// The ready mark shows only while the client is READY and not editing, so the two icons
		// never show together.
		this.readyIcon.gameObject.SetActive(!isEdited && clientInfo.status == CoopManager.ClientStatus.READY);
		this.editIcon.gameObject.SetActive(isEdited);
		this.lvLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + " " + clientInfo.card.level.ToString();

		var cardParam = clientInfo.UnitParam.Card;
		this.weaponSprite.spriteName = cardParam.GetWeaponIconSpriteName();
		m_WeaponIconAdjuster.Apply( cardParam, weaponSprite );
		foreach(var w in starSprites.Select((v,i) => new { v = v, i = i }))
		{
			// A star is shown when its list index is below the card's rarity, so rarity 3 shows
			// stars 0, 1 and 2 and hides the rest.
			w.v.gameObject.SetActive(w.i < clientInfo.card.rarity);
			w.v.spriteName = clientInfo.card.GetRaritySpriteName();
		}
		if( m_FrameSprite != null ) { m_FrameSprite.enabled = ! cardParam.IsAdvancedJob; }
		
		if (presentSprite != null)
		{
			presentSprite.gameObject.SetActive(clientInfo.UnitParam.isPresentUnit());
			presentSprite.spriteName = UI_UnitListItem.GetPresentIconSpriteName( cardParam.IsAdvancedJob );
			presentSprite.width = m_WeaponIconAdjuster.GetWidth( cardParam, weaponSprite );
			presentSprite.height = m_WeaponIconAdjuster.GetHeight( cardParam, weaponSprite );
		}

		//属性
		SetupAttributeIcon( clientInfo.card.elementType );

		SetEmblem( clientInfo.emblem.LargeImagePath );

		StartCoroutine("SetupImp");
	}

	/// <summary>
	/// Expects grade 0 to 3 because it indexes the four-entry name arrays; only grade 3 turns on
	/// the background animation.
	/// </summary>
	private void ChangeRoomGrade(int grade)
	{
		ChangeSprite(charaBaseSprite, charaBaseSpriteNames[grade]);
		ChangeSprite(portalRingSprite, portalRingSpriteNames[grade]);
		ChangeSprite(portalBarSprite, portalBarSpriteNames[grade]);
		
		if(grade >= 3)
		{
			bgAnim.SetActive(true);
		}
		else
		{
			bgAnim.SetActive(false);
		}
	}

	public void ChangeSprite(UISprite sprite, string spriteName)
	{
		if (spriteName == string.Empty)
		{
			sprite.gameObject.SetActive(false);
		}
		else
		{
			sprite.gameObject.SetActive(true);
			sprite.spriteName = spriteName;
			sprite.GetAtlasSprite();
		}
	}

	IEnumerator SetupImp()
	{
        if (m_BgEffect != null && clientInfo != null)
        {
            m_BgEffect.UpdateEffect(clientInfo.resonanceEffectId, clientInfo.resonanceSEName);
        }

        // Skipped when the same unit and weapon look are already shown, so a repeated Setup for an
        // unchanged client only refreshes labels, icons and the background effect. Stamps for
        // every slot in the room's lobby load after the model is ready.
        if (ShouldCreateCharacter())
        {
            yield return StartCoroutine("CreateCharacter");

            if (Singleton<CoopManager>.I.RoomInfo != null && Singleton<CoopManager>.I.RoomInfo.userLobby != null)
            {
                var stampList = Singleton<CoopManager>.I.CreateStampData(Singleton<CoopManager>.I.RoomInfo.userLobby.slotInfos);
                yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
            }
        }
	}

	/// <summary>
	/// Only the effects are destroyed here; the model stays, so OnEnable can recreate them on it.
	/// </summary>
	private void OnDisable()
	{
		if(playerAppearEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(playerAppearEffect, true);
			playerAppearEffect = null;
		}
		if(ringEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(ringEffect, true);
			ringEffect = null;
		}
	}
	
	private void OnEnable()
	{
		if (PlayerObject != null)
		{
			if (playerAppearEffect == null)
			{
				CreatePlayerEffect();
			}
			if (ringEffect == null)
			{
				CreateRingEffect();
			}
		}
	}

	IEnumerator CreateCharacter()
	{
		// Clears any earlier model and its effects first so the slot never holds two characters.
		DestroyCharacter();

		UnitParam = clientInfo.UnitParam;
		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadUnitForPortalLobby( UnitParam ) );

		PlayerObject = Singleton<CharacterManager>.I.PopPotalLobbyCharacter( UnitParam, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI") );

		PlayerObject.transform.parent = charaBase.transform ;
		PlayerObject.transform.localPosition = new Vector3( 0f, 0f, -50f ) ;
		PlayerObject.transform.localRotation = Quaternion.AngleAxis( 180f, Vector3.up ) ;
		PlayerObject.transform.localScale = new Vector3(240f, 240f, 240f);

		// Given the same 180-degree turn as localRotation so the two rotations agree.
		PlayerObject.TargetRotate = Quaternion.AngleAxis( 180f, Vector3.up) ;

		// The trigger capsule is sized in the model's own space, 1 unit tall with radius 0.2 and
		// centred at half height, so the 240 scale above enlarges it along with the model.
		var cc = PlayerObject.gameObject.AddComponent<CapsuleCollider>() ;
		cc.isTrigger = true;
		cc.height = 1f;
		cc.radius = 0.2f;
		cc.center = new Vector3(0f, 0.5f, 0f);

		// Registers the model in the shared slot list at this client's slot index, which
		// DestroyCharacter clears again; the local client's model also becomes
		// CharacterManager.myChara.
		Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = PlayerObject;

		if (Singleton<CoopManager>.I.IsLocalClient( clientInfo ))
		{
			Singleton<CharacterManager>.I.myChara = PlayerObject;
		}

		CreatePlayerEffect();
		CreateRingEffect();
	}

	private void CreatePlayerEffect()
	{
		if (clientInfo == null)
		{
			return;
		}
		// Effect tiers run one step above the room grade: 30 and up uses Grade4, 25 to 29 uses
		// Grade3, and 20 to 24 uses Grade2. Below 20 no effect is made, so bpLevel 27 gets
		// PortalRoomInGrade3 while bpLevel 15 gets none.
		if (clientInfo.bpLevel >= 30)
		{
			playerAppearEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomInGrade4, PlayerObject.transform);
		}
		else if (clientInfo.bpLevel >= 25)
		{
			playerAppearEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomInGrade3, PlayerObject.transform);
		}
		else if (clientInfo.bpLevel >= 20)
		{
			playerAppearEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomInGrade2, PlayerObject.transform);
		}

		if (playerAppearEffect != null)
		{
			playerAppearEffect.Parent = PlayerObject.transform;
			playerAppearEffect.LocalScale = Vector3.one;
			playerAppearEffect.LocalPosition = Vector3.zero;
			SetEffectRendererQueue(playerAppearEffect.gameObject.transform);
		}
	}
	
	private void CreateRingEffect()
	{
		if (clientInfo == null)
		{
			return;
		}
		if (clientInfo.bpLevel >= 30)
		{
			ringEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomRing4, PlayerObject.transform);
		}
		else if (clientInfo.bpLevel >= 25)
		{
			ringEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomRing3, PlayerObject.transform);
		}
		else if (clientInfo.bpLevel >= 20)
		{
			ringEffect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.PortalRoomRing2, PlayerObject.transform);
		}
		
		if (ringEffect != null)
		{
			// Created on the character, then moved under the ring sprite's parent, so it sits at
			// the ring instead of following the model.
			ringEffect.Parent = portalRingSprite.gameObject.transform.parent.transform;
			ringEffect.LocalScale = Vector3.one;
			ringEffect.LocalPosition = Vector3.zero;
			SetEffectRendererQueue(ringEffect.gameObject.transform);
		}
	}
	
	/// <summary>
	/// Walks the hierarchy depth-first and sets every renderer's material to queue 4000, Unity's
	/// Overlay queue, so the effects draw after ordinary geometry. Reading renderer.material gives
	/// each renderer its own material instance, leaving shared materials untouched.
	/// </summary>
	private void SetEffectRendererQueue(Transform effectTrans)
	{
		if (effectTrans.renderer != null)
		{
			effectTrans.renderer.material.renderQueue = 4000;
		}
		if (effectTrans.childCount != 0)
		{
			foreach (Transform child in effectTrans)
			{
				SetEffectRendererQueue(child);
			}
		}
	}

	private void DestroyCharacter()
	{
		if (null != PlayerObject)
		{
			Singleton<CharacterManager>.I.DePopCharacter(PlayerObject, true);

			// The CoopManager singleton may not exist when this runs, so the slot entry is cleared
			// only while it is valid.
			if (Singleton<CoopManager>.IsValid())
			{
				Singleton<CoopManager>.I.SlotList[clientInfo.slotIndex].lobbyPlayer = null;
			}

			PlayerObject = null;
			UnitParam = null;

			if (playerAppearEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(playerAppearEffect, true);
				playerAppearEffect = null;
			}
			if (ringEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(ringEffect, true);
				ringEffect = null;
			}
		}
	}

	public void Close()
	{
		// Stopping both coroutines first keeps a load still in progress from spawning a model
		// after it has been destroyed.
		StopCoroutine("CreateCharacter");
		StopCoroutine("SetupImp");
		DestroyCharacter();
		UnloadEmblem();
	}

	bool ShouldCreateCharacter()
	{
		// Evaluated left to right, so a missing UnitParam ends the check at once. Otherwise, any
		// change to the equipment ids ueId, uwId or ucId, or to the weapon's appearanceId, asks
		// for a new model.
		return
			UnitParam == null ||
			UnitParam.ueId != clientInfo.equipment.eid ||
			UnitParam.uwId != clientInfo.equipment.uwid ||
			UnitParam.ucId != clientInfo.equipment.ucid ||
			clientInfo == null ||
			UnitParam.Weapon == null ||
			clientInfo.UnitParam == null ||
			UnitParam.Weapon.appearanceId != clientInfo.UnitParam.Weapon.appearanceId;
	}

	#endregion

	void SetupAttributeIcon(int attribute)
	{
		// A positive attribute shows the icon named "att_" plus two digits, so 3 gives "att_03",
		// and shrinks the first star to 0.8; zero or less hides the icon and restores the star.
		if(0<attribute)
		{
			if( null != starSprites ) starSprites[ 0 ].transform.localScale = new Vector3( 0.8f, 0.8f, 0.8f );
			if (attributeSprite != null) {
				attributeSprite.gameObject.SetActive (true);
				attributeSprite.spriteName = "att_" + attribute.ToString ("D2");
			}
		}
		else
		{
			if( null != starSprites ) starSprites[ 0 ].transform.localScale = Vector3.one;
			if (attributeSprite != null)
				attributeSprite.gameObject.SetActive (false);
		}
	}

	void SetEmblem( string path )
	{
		// Nothing happens for an unchanged path, so repeated Setup calls do not reload the same
		// emblem; an empty new path leaves the old one unloaded and hidden.
		if( m_emblemPath != path && m_TextureEmblem != null )
		{
			UnloadEmblem();

			if( !string.IsNullOrEmpty( path ) )
			{
				m_emblemPath = path;
				Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, (asset) =>
				{
					// The this == null test uses Unity's destroyed-object comparison, so a texture
					// arriving after the item is destroyed is dropped.
					if( this == null || asset == null ){ return; }

					var texture = asset.asset as Texture2D;
					if( texture != null )
					{
						m_TextureEmblem.mainTexture = texture;
						m_TextureEmblem.gameObject.SetActive( true );
					}
				}, true, false, true );
			}
		}
	}

	void UnloadEmblem()
	{
		// The path is reset to empty afterwards, so a later SetEmblem with the same path loads it
		// again.
		if( !string.IsNullOrEmpty( m_emblemPath ) && Singleton<ResourceManager>.IsValid() )
		{
			m_TextureEmblem.mainTexture = null;
			m_TextureEmblem.gameObject.TrySetActive( false );
			Singleton<ResourceManager>.I.Unload( m_emblemPath, this );
			m_emblemPath = string.Empty;
		}
	}
}
