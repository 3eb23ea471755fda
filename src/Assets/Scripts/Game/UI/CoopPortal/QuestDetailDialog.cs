/*
 * Builds the co-op quest detail popup from a prefab and fills it from location, room tag, quest
 * and room owner data. Each static opener loads either the standard or the event prefab,
 * instantiates it, calls Open and then parents it under the given transform. Open fills the owner,
 * tags, monster cache and quest text at once, then starts async loads for the help icon, banner,
 * campaign stamp and location art through ResourceManager with this dialog as owner, so each
 * callback first checks that the dialog still exists. OnDestroy releases textures, spawned objects
 * and the loads owned by this dialog. The monster info button hands a cached copy of the quest's
 * monster, reward and restriction data to the menu and hides the dialog while the character detail
 * is open.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CoopPortal
{
	public class QuestDetailDialog : MonoBehaviour
	{
		/// <summary>
		/// Resources path of the prefab used by OpenDialog; OpenEventDialog loads EventAssetPath
		/// instead, and both prefabs are read for this same component.
		/// </summary>
		public const string AssetPath = "UI/Prefabs/Coop/QuestDetailDialog";
		public const string EventAssetPath = "UI/Prefabs/Coop/EventQuestDetailDialog";

		/// <summary>
		/// Prefab instantiated for the room owner's face icon under m_UnitIconRoot.
		/// </summary>
		private const string FaceIconPath = "UI/Prefabs/UI_UnitListItem";

		[SerializeField] private UITexture m_Banner;
		[SerializeField] private Transform m_StampRoot;
		[SerializeField] private GameObject	m_MonsterInfoRoot;

		/// <summary>
		/// Art slots for the location background; slot 0 also receives the render texture of a
		/// location prefab, and a non-empty array is required before a campaign stamp is spawned.
		/// </summary>
		[SerializeField] private UITexture[] m_EventArts;

		/// <summary>
		/// When this is null the prefab has no help UI and SetupHelp does nothing.
		/// </summary>
		[SerializeField] private UIButton		m_HelpButton;
        [SerializeField] private UISprite       m_HelpSprite;
        [SerializeField] private UITexture      m_HelpTexture;

		[SerializeField] private UI_DifficultInfo	m_DifficultInfo;
		[SerializeField] private UILabel			m_QuestName;
		[SerializeField] private UIGrid 			m_DetailGrid;
		[SerializeField] private UILabel			m_RestrictText;
		[SerializeField] private UILabel			m_ClearText;
		[SerializeField] private UILabel			m_BPText;

		[SerializeField] private Transform			m_UnitIconRoot;
		[SerializeField] private UILabel			m_UserName;
		[SerializeField] private UILabel			m_UserRank;
		[SerializeField] private UILabel			m_UserComment;

		/// <summary>
		/// Tag widgets filled by index in SetupTag, so slot i shows tags[i].
		/// </summary>
		[SerializeField] private RoomQuestInfo.Tag[] m_RoomTagList = new RoomQuestInfo.Tag[]{};
		/// <summary>
		/// Stamp spawned under m_StampRoot by SetupEventBanner and destroyed in Unload.
		/// </summary>
		GameObject	m_CampaignStamp;

		string				m_HelpURL;
		/// <summary>
		/// Face icon currently shown for the owner, kept so it can be destroyed before another is
		/// created.
		/// </summary>
		UI_UnitListItem 	m_FaceIcon     = null;

		System.Action	m_OnClose;

		/// <summary>
		/// The prefab is filled by Open before it is parented; SetParent with worldPositionStays
		/// false keeps its prefab-local layout under parent.
		/// </summary>
		static public QuestDetailDialog OpenDialog(LocationModel location, RoomTag[] tagList, QuestModel quest, RoomSlotModel ownerSlot, Transform parent)
		{
			Object asset = Resources.Load(AssetPath);
			GameObject gamObj = (GameObject)Object.Instantiate(asset);
			QuestDetailDialog dialog = gamObj.GetComponent<QuestDetailDialog>();

			dialog.Open(location, tagList, quest, ownerSlot);
			dialog.transform.SetParent(parent, false);
			return dialog;
		}

		static public QuestDetailDialog OpenEventDialog(LocationModel location, RoomTag[] tagList, QuestModel quest, RoomSlotModel ownerSlot, Transform parent)
		{
			Object asset = Resources.Load(EventAssetPath);
			GameObject gamObj = (GameObject)Object.Instantiate(asset);
			QuestDetailDialog dialog = gamObj.GetComponent<QuestDetailDialog>();

			dialog.Open(location, tagList, quest, ownerSlot);
			dialog.transform.SetParent(parent, false);
			return dialog;
		}
		
        /// <summary>
        /// A location prefab path starting with Location/Prefab takes priority over background
        /// image paths; if neither applies, the art slots keep their prefab state.
        /// </summary>
        public void Open(LocationModel location, RoomTag[] tagList, QuestModel quest, RoomSlotModel ownerSlot)
		{
			SetupOwner(ownerSlot);
			SetupTag(tagList);
			SetupMonsterInfo(quest);
			SetupQuest(quest);
			SetupHelp(location);
			SetupEventBanner(location);

			var LocationBGPaths = location.LocationBGPaths;
			if( location.LocationPrefabPath.StartsWith("Location/Prefab") ) {
				SetupLocationPrefab(location.LocationPrefabPath);
			}
			else if(Util.Size(LocationBGPaths) > 0 ) {
				SetupLocationBg(LocationBGPaths);
			}
		}

		/// <summary>
		/// Every slot is cleared first so slots past tags.Length keep nothing from an earlier Open;
		/// tags are then written by index, which needs tags.Length no greater than
		/// m_RoomTagList.Length.
		/// </summary>
		void SetupTag(RoomTag[] tags)
		{
			for(int i = 0; i < m_RoomTagList.Length; ++i ){
				m_RoomTagList[i].Clear();
			}

			for( int i = 0; i < tags.Length ;++i) {
				m_RoomTagList[i].Set(tags[i]);
			}
		}

		void SetupHelp(LocationModel location)
		{
			if(m_HelpButton == null ) {
				return;
			}

			m_HelpURL = location.HelpURL;
			// No custom icon name: the button is shown with the default sprite and the texture
			// hidden.
			if (string.IsNullOrEmpty(location.HelpIconName)) 
			{
				m_HelpButton.gameObject.SetActive(true);
				m_HelpTexture.enabled = false;
				m_HelpSprite.enabled = true;
				return;
			}

			string path = location.GetHelpIconImagePath();
			// The load is registered to this dialog, so Unload(this) in Unload releases it.
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
			{
				// Unity's overloaded equality makes a destroyed component compare equal to null,
				// so nothing is touched if the dialog closed while loading.
				if (this == null)
				{
					return;
				}
				// A failed load falls back to the same default sprite state as the no-icon case.
				if (asset == null || asset.asset == null)
				{
					m_HelpButton.gameObject.SetActive(true);
					m_HelpTexture.enabled = false;
					m_HelpSprite.enabled = true;
					return;
				}	

				m_HelpButton.gameObject.SetActive(true);
				m_HelpTexture.mainTexture = asset.asset as Texture2D;
				
			}, true, false, true);
		}

		/// <summary>
		/// Banner and, when set, the campaign stamp are requested in one batch; results are looked
		/// up by path, so a missing entry skips only its own part.
		/// </summary>
		void SetupEventBanner(LocationModel location)
		{
			List<string> ResPath = new List<string>(2);

			ResPath.Add(location.BannerImagePath); 
			if (!string.IsNullOrEmpty(location.NoOffsetCampaignStampPath))
			{
				ResPath.Add(location.NoOffsetCampaignStampPath);
			}

			Singleton<ResourceManager>.I.LoadAsyncRequest(ResPath, this, (assets) =>
			{
				if (this == null)
				{
					return;
				}
				// Any batch error leaves both the banner and the stamp unset.
				if (assets == null || assets.Error != App.Network.Error.OK)
				{
					return;
				}

				if (assets.results.ContainsKey(location.BannerImagePath))
				{
					m_Banner.mainTexture = assets.results[location.BannerImagePath].asset as Texture2D;
				}

				// An empty stamp path was never requested, so this key check fails and no stamp is
				// made.
				if (assets.results.ContainsKey(location.NoOffsetCampaignStampPath))
				{
					// The stamp is spawned only when the prefab defines at least one event art
					// slot.
					if (Util.Size(m_EventArts) > 0)
					{
						Object CampaignAsset = assets.results[location.NoOffsetCampaignStampPath].asset;
						m_CampaignStamp = (GameObject)Object.Instantiate(CampaignAsset);
						m_CampaignStamp.transform.SetParent(m_StampRoot, false);
					}
				}
			}, true, false, true);
		}

		/// <summary>
		/// Render target and 3D location scene owned by this dialog; a new load replaces both and
		/// Unload destroys them.
		/// </summary>
		RenderTexture		m_renderTexture;
		GameObject			m_locationPrefab;
		/// <summary>
		/// Instantiates the location prefab under OutGameManager and routes its BGCamera into a
		/// 1024x512 render texture shown in art slot 0, hiding the other slots.
		/// </summary>
		void SetupLocationPrefab( string path)
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(path,this,(asset) =>
			{
				// リクエスト途中で Unload された場合 Dialog は開けないように
				if(!this) { return; }
				if(asset==null||asset.Error!=App.Network.Error.OK) { return; }

				// Destroying the earlier texture and prefab first keeps a repeated load from
				// leaving an old camera scene alive.
				if(m_renderTexture) { Destroy(m_renderTexture); }
				m_renderTexture = new RenderTexture(1024,512,24);

				if(m_locationPrefab) { Destroy(m_locationPrefab); }
				m_locationPrefab = Instantiate(asset.asset) as GameObject;
				m_locationPrefab.transform.SetParent(Singleton<OutGameManager>.I.transform,false);

				// The prefab needs a direct child named BGCamera that has a Camera.
				var cam=m_locationPrefab.transform.FindChild("BGCamera").GetComponent<Camera>();
				// The viewport rect is saved and set again after targetTexture is assigned, so the
				// camera ends with the rect it had before.
				var rect=cam.rect;
				cam.targetTexture=m_renderTexture;
				cam.rect=rect;

				// Needs at least one art slot.
				m_EventArts[0].mainTexture = m_renderTexture;
				m_EventArts[0].gameObject.SetActive(true);
				for(var i=1;i<Util.Size(m_EventArts);i++){
					m_EventArts[i].gameObject.SetActive(false);
				}
			}, true, false, true);
		}

		/// <summary>
		/// Maps path i onto art slot i: with three slots and two loaded paths, slots 0 and 1 show
		/// their textures and slot 2 is hidden; a path absent from the results also hides its slot.
		/// </summary>
		void SetupLocationBg(List<string> paths)
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) =>
			{
				// リクエスト途中で Unload された場合 Dialog は開けないように
				if(!this) { return; }
				if(assets==null || assets.Error != App.Network.Error.OK) { return; }

				// とりあえず最大Size分回す
				for( int i = 0;i < Util.Size(m_EventArts);i++) {
					if(i < Util.Size(paths) && assets.results.ContainsKey(paths[i])){
						m_EventArts[i].mainTexture = (assets.results[paths[i]].asset) as Texture2D;
						m_EventArts[i].gameObject.SetActive(true);
					}
					// なければ非表示
					else
					{
						m_EventArts[i].gameObject.SetActive(false);
					}
				}	
			}, true, false, true);
		}

		/// <summary>
		/// Copies monster, reward and restriction data into m_MonsterInfoCache for
		/// OnClickMonsterInfo; runs only when the prefab has a monster info root.
		/// </summary>
		void SetupMonsterInfo(QuestModel quest)
		{
			if(m_MonsterInfoRoot != null ) {
				m_MonsterInfoRoot.SetActive(true);

				// monsterData is emptied before refilling so reopening the dialog does not stack
				// entries.
				m_MonsterInfoCache.monsterData.Clear();
				bool bTrial = quest != null && quest.Param.monsterData != null && quest.Param.monsterData.Count > 0;
				if (bTrial) {
					m_MonsterInfoCache.monsterData.AddRange(quest.Param.monsterData);
				}

				if( quest.Param.HasRewardList) {
					m_MonsterInfoCache.rewardList.AddRange(quest.Param.rewardList);
				}
				m_MonsterInfoCache.restrict = quest.Param.restrict;
				
			}
		}

		/// <summary>
		/// Restriction text follows its localized prefix inside NGUI color tags [ff0000]...[-];
		/// with no restriction the label is hidden instead.
		/// </summary>
		void SetupQuest(QuestModel quest)
		{
			m_DifficultInfo.SetDifficulty(quest.Difficulty);

			m_QuestName.text = quest.Param.name;
			if( quest.Param.restrict != null ) {
				string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_RESTRICT) + "[ff0000]{0}[-]";
				m_RestrictText.text = string.Format(msg,quest.Param.restrict.text);
			}else {
				m_RestrictText.gameObject.SetActive(false);
			}
			// The clear requirement is appended to its prefix, while the BP message is a format
			// string that takes teamBp as {0}.
			m_ClearText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_CLEAR_REQ) + quest.Param.clearRequirement;
			m_BPText.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_QUEST_DETAIL_BP),quest.Param.teamBp);

			// Re-lays out the grid after the label texts and the restriction row's visibility have
			// changed.
			m_DetailGrid.Reposition();
		}

		/// <summary>
		/// Prefabs without a unit icon root skip the owner display entirely.
		/// </summary>
		void SetupOwner(RoomSlotModel slot)
		{
			if(m_UnitIconRoot == null)
			{
				return;
			}

			CoopManager.ClientInfo info = slot.Client;

			SetupFaceIconList(info);

			m_UserName.text = info.userName;
			// Shows the literal prefix plus level, e.g. level 42 becomes Rank 42.
			m_UserRank.text = "Rank " + info.level;	
			m_UserComment.text = info.message;
		}

		/// <summary>
		/// The existing icon is destroyed in both branches; a new one is made only when the owner
		/// has unit data.
		/// </summary>
		void SetupFaceIconList(CoopManager.ClientInfo info)
		{
			if(info.UnitParam == null ) {
				DestroyFaceIconList();
				return;
			}

			DestroyFaceIconList();
			UI_UnitListItem icon = GenerateIcon(info.UnitParam, m_UnitIconRoot);
			icon.Open(
				info.UnitParam,
				UI_UnitListItem.ParamShowType.None,
				false,
				false,
				false,
				false,
				false,
				false,
				null,
				global::QuestModel.Param.TrialNpcIconType.NORMAL,
				false,
				0);
			m_FaceIcon = icon;
		}

		/// <summary>
		/// DestroyImmediate removes the icon within the same frame, before a replacement is created
		/// under the same root.
		/// </summary>
		void DestroyFaceIconList()
		{
			if(m_FaceIcon != null ) {
				DestroyImmediate(m_FaceIcon.gameObject);
				m_FaceIcon = null;
			}
		}

		UI_UnitListItem GenerateIcon(global::UnitModel.Param unit, Transform parent)
		{
			GameObject item = Instantiate(Resources.Load(FaceIconPath)) as GameObject;
			item.transform.SetParent(parent, false);
			
			UI_UnitListItem listItem = item.GetComponent<UI_UnitListItem>();
			return listItem;
		}

		/// <summary>
		/// Releases everything the setup steps and async callbacks may have set: textures are
		/// cleared, stamp, render texture and location prefab destroyed, the face icon removed, and
		/// every load owned by this dialog released.
		/// </summary>
		void Unload()
		{
			if(m_Banner != null ) {
				m_Banner.mainTexture = null;
			}
			for(int i = 0;i < Util.Size(m_EventArts);++i)
			{
				m_EventArts[i].mainTexture = null;
			}
			if(m_CampaignStamp != null )
			{
				Destroy(m_CampaignStamp);
				m_CampaignStamp = null;
			}

			if(m_renderTexture) { Destroy(m_renderTexture); }
			if(m_locationPrefab) { Destroy(m_locationPrefab); }

			DestroyFaceIconList();
			// Skips the release when the ResourceManager singleton is no longer valid at destroy
			// time.
			if(Singleton<ResourceManager>.IsValid()) {
				Singleton<ResourceManager>.I.Unload(this);
			}
		}

		void OnDestroy() {
			Unload();
		}

		#region Button

		/// <summary>
		/// Destroying the object runs OnDestroy and therefore Unload.
		/// </summary>
		void OnClickClose(GameObject button)
		{
			Destroy(gameObject);
		}

		void OnClickHelp(GameObject button)
		{
			// The help URL is joined to APP_HOST; with no URL set the click does nothing.
			if (string.IsNullOrEmpty(m_HelpURL) )
				return;

			Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST+ m_HelpURL), null);
		}

		/// <summary>
		/// Filled by SetupMonsterInfo and passed unchanged to the monster info list.
		/// </summary>
		global::QuestModel.Param	m_MonsterInfoCache = new global::QuestModel.Param();
		void OnClickMonsterInfo(GameObject button)
		{
			// The two callbacks hide this dialog while the character detail is open and show it
			// again when the detail closes.
			Singleton<OutGameManager>.I.Menu.OpenCoopMonsterInfoList(m_MonsterInfoCache, transform, OnOpenCharacterDetail, OnCloseCharacterDetail, null);
		}

		private void OnOpenCharacterDetail() {
			gameObject.SetActive(false);
		}
		private void OnCloseCharacterDetail() {
			gameObject.SetActive(true);
		}
		#endregion
	}
}
