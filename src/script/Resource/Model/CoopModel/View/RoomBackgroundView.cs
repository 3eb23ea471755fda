/*
 * Loads the portal room background prefab under this view and collects its per-slot locator
 * transforms. LoadAndCreate starts a coroutine that picks an asset path, loads it through the
 * resource manager and instantiates it as a child. It then fills LocatorList and CameraLocatorList
 * before calling onComplete. On a load error, a yes/no dialog either restarts the whole load or
 * moves to the fatal scene.
 */
using UnityEngine;
using System.Collections;

namespace CoopPortal {

	public class RoomBackgroundView : MonoBehaviour, IView {
		public const string AssetPath = "UI/Prefabs/Coop/RoomBackgroundView";

		private const string BackgroundAssetPath = "OutGame/Portal/Room/Prefab/bg_portalroom.prefab";
		private const string LocatorPrefix = "location";
		private const string CameraLocatorPrefix = "camera location";

		private ViewManager m_Manager;
		private GameObject m_Background;
		/// <summary>
		/// These arrays stay empty until a load succeeds, so readers see zero slots rather than
		/// null before then.
		/// </summary>
		private Transform[] m_LocatorList = new Transform[0];
		private Transform[] m_CameraLocatorList = new Transform[0];

		public Transform[] LocatorList { get { return m_LocatorList; } }
		public Transform[] CameraLocatorList { get { return m_CameraLocatorList; } }

		public void SetViewManager(ViewManager viewManager) {
			m_Manager = viewManager;
		}

		public void RecvModelEvent(ModelEventBase evBase) {
		}

		public void LoadAndCreate(RoomModel room, System.Action onComplete) {
			StartCoroutine(_LoadAndCreate(room, onComplete));
		}

		private IEnumerator _LoadAndCreate(RoomModel room, System.Action onComplete) {
			// The room's own path wins over the config path, which wins over the built-in prefab
			// path.
			string assetPath = m_Manager.Config.HasRoomAssetPath ? m_Manager.Config.RoomAssetPath : BackgroundAssetPath;
			if (room != null && room.HasRoomAssetPath) {
				assetPath = room.RoomAssetPath;
			}

			AssetModel asset = null;

			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
				assetPath,
				this,
				(AssetModel ret) => { asset = ret; }
			));

			if (asset.Error != App.Network.Error.Success) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					asset.Error,
					(Dialog.Result s) => {
						if (s == Dialog.Result.Yes) {
							// Retry starts a new coroutine that picks the path again; onComplete
							// runs only once a load succeeds.
							LoadAndCreate(room, onComplete);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				yield break;
			}

			m_Background = (GameObject)Instantiate(asset.asset);
			m_Background.transform.SetParent(transform, false);

			ParseLocatorList();

			Util.SafeInvoke(onComplete);
		}

		private void ParseLocatorList() {
			// There are always four slots, and a slot whose locator is not found stays null.
			m_LocatorList = new Transform[4];
			m_CameraLocatorList = new Transform[4];

			Transform[] childrenList = m_Background.GetComponentsInChildren<Transform>();

			for (int slotIndex = 0; slotIndex < m_LocatorList.Length; slotIndex++) {
				// Slot 0 looks for children named "location1" and "camera location1", and slot 3
				// for "location4" and "camera location4". The search includes the background root
				// itself, and with duplicate names the last match in the child order wins.
				string name = LocatorPrefix + (slotIndex + 1).ToString();
				string cameraName = CameraLocatorPrefix + (slotIndex + 1).ToString();

				for (int childIndex = 0; childIndex < childrenList.Length; childIndex++) {
					Transform child = childrenList[childIndex];
					if (child.name == name) {
						m_LocatorList[slotIndex] = child;
					}
					if (child.name == cameraName) {
						m_CameraLocatorList[slotIndex] = child;
					}
				}
			}
		}

		private void OnDestroy() {
			if (m_Background != null) {
				Destroy(m_Background.gameObject);
			}
		}
	}
}
