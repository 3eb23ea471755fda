/*
 * Builds the area screen's UI pieces: a 2D background, balloon markers and location banners. The
 * background moves itself in front of a camera every frame so its mesh fills the view. The balloon
 * manager creates balloons from quest model positions and projects each frame from the world
 * camera onto the UI camera, ordering depth by distance. A banner loads its image asynchronously
 * and reports taps with its location id. Setup on the background and manager must come before
 * their LateUpdate does useful work; the manager dereferences both cameras without checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;




public partial class UI_Area : UIController
{
	public interface IHasLocationPrefabObject
	{
		GameObject LocationPrefabObject
		{
			get;
			set;
		}

		UITexture TextureImage
		{
			get;
		}

		RenderTexture RenderTexture
		{
			get;
		}

		Shader RenderShader
		{
			get;
		}
	}

	public enum Place
	{
		None = -1,
		Map = 0,
		EventSelect = 1,
		Location = 2,
		Friend = 3,
		Deck = 4,
		Coop = 5,
		SearchNum = 6,
		FourStar = 7
	}
}

/// <summary>
/// RequireComponent guarantees the MeshFilter that Awake caches and Adjust reads.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class UI_AreaBG2D : MonoBehaviour
{
	private Camera m_TargetCamera;

	private MeshFilter m_Filter;

	private Coroutine m_Coroutine;

	private void Awake()
	{
		m_Filter = GetComponent<MeshFilter>();
	}

	/// <summary>
	/// Until this is called, LateUpdate returns early and the background stays where it is.
	/// </summary>
	public void Setup(Camera target)
	{
		m_TargetCamera = target;
	}

	private void LateUpdate()
	{
		if (m_TargetCamera == null)
		{
			return;
		}

		Adjust();
	}

	/// <summary>
	/// Finds the distance at which the mesh's half extent spans half the camera's field of view:
	/// distance = half / tan(fov / 2). With fov 60° and halfHeight 5, that is 5 / tan 30° ≈ 8.66.
	/// The smaller of the height and width fits is used.
	/// </summary>
	private void Adjust()
	{
		Bounds bounds = m_Filter.mesh.bounds;
		float halfWidth = bounds.extents.x * base.transform.lossyScale.x;
		float halfHeight = bounds.extents.y * base.transform.lossyScale.x;
		float fovRadian = m_TargetCamera.fieldOfView * Mathf.Deg2Rad;
		float heightFitDistance = halfHeight / Mathf.Tan(fovRadian * 0.5f);
		float widthFitDistance = halfWidth / Mathf.Tan(fovRadian * 0.5f);
		float distance = Mathf.Min(heightFitDistance, widthFitDistance);
		// Rotating (0, 0, distance) by the camera's forward direction places the mesh straight
		// ahead of the camera.
		Vector3 offset = Quaternion.LookRotation(m_TargetCamera.transform.forward) * new Vector3(0f, 0f, distance);
		base.transform.position = m_TargetCamera.transform.position + offset;
		// The extra 180° turn about Y makes the mesh's front face back toward the camera.
		base.transform.rotation = m_TargetCamera.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
	}

	
}

public class UI_AreaBalloon : MonoBehaviour {
	[SerializeField]
	protected UITexture m_iconTexture;

	[SerializeField]
	protected GameObject m_defaultBalloon;

	[SerializeField]
	protected Vector3 m_offset;

	protected Action m_onButton;

	protected List<UIWidget> m_widgets = new List<UIWidget>();

	protected List<UIPanel> m_panels = new List<UIPanel>();

	/// <summary>
	/// Static, so one timestamp (Time.time, in seconds) is shared by every balloon.
	/// </summary>
	private static float _procFrame;

	public Vector3 GetOffset() {
		return m_offset;
	}

	public void SetOffset(Vector3 offset) {
		m_offset = offset;
	}

	/// <summary>
	/// With an icon path, the default balloon is hidden and the icon appears only once its texture
	/// has loaded; without one, the default balloon is shown. Only direct children are scanned for
	/// widgets and panels, and they are appended to the lists without clearing them.
	/// </summary>
	public void SetUp(string icon, Action onButton) {
		m_onButton = onButton;
		m_iconTexture.gameObject.SetActive(false);

		if (!string.IsNullOrEmpty(icon)) {
			if (m_defaultBalloon)
				m_defaultBalloon.SetActive(false);

			Singleton<ResourceManager>.I.LoadAsyncRequest(icon, this, delegate(AssetModel asset) {
				m_iconTexture.mainTexture = (asset.asset as Texture2D);
				m_iconTexture.gameObject.SetActive(true);
			});
		} else
		if (m_defaultBalloon)
			m_defaultBalloon.SetActive(true);

		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			UIWidget widget = child.gameObject.GetComponent<UIWidget>();

			if (widget)
				m_widgets.Add(widget);

			UIPanel panel = child.gameObject.GetComponent<UIPanel>();

			if (panel)
				m_panels.Add(panel);
		}
	}

	public void SetDepth(int depth) {
		foreach(UIWidget widget in m_widgets)
			widget.depth = depth;

		foreach(UIPanel panel in m_panels)
			panel.depth = depth;
	}

	/// <summary>
	/// A tap within one second of the last accepted tap on any balloon is ignored: a tap at 10.2 is
	/// accepted, 10.9 is dropped and 11.3 is accepted.
	/// </summary>
	public void OnButton() {
		if (Time.time - _procFrame < 1f) {
			return;
		}

		_procFrame = Time.time;
		if (m_defaultBalloon)
			m_defaultBalloon.SetActive(false);

		Util.SafeInvoke(m_onButton);
	}
}































public class UI_AreaBalloonManager : MonoBehaviour {
	/// <summary>
	/// The distance field holds the squared distance to the camera and is used only to sort
	/// balloons.
	/// </summary>
	protected struct BalloonObject {
		public Transform target;

		public UI_AreaBalloon balloon;

		public float distance;
	}

	protected Camera m_targetCamera;

	protected Camera m_uiCamera;

	protected List<BalloonObject> m_balloons = new List<BalloonObject>();

	public void Setup(Camera objCam, Camera uiCam) {
		m_targetCamera = objCam;
		m_uiCamera = uiCam;
	}

	/// <summary>
	/// Chooses a prefab by model type, then animation, then icon. It returns null, tracking
	/// nothing, for NoTouchLocation, for animation models whose locations have no new quests, and
	/// for models with neither animation nor icon.
	/// </summary>
	public UI_AreaBalloon AddBalloon(Transform obj, QuestListModel.ModelPosition model, Action onButton) {
		GameObject balloonObject;

		if (model.type == "ShareHouse_Build") {
			balloonObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Area/ShareHouse/UI_ShareHouseBuildingBalloon"));
		} else
		if (model.type == "NoTouchLocation") {
			return null;
		} else
		if (!string.IsNullOrEmpty(model.animation)) {
			QuestListModel.Param areaQuest = Singleton<GlobalDataManager>.I.m_CurrentArea.questList;
			List<int> locationsIds = new List<int>();

			// For Location the value is one location id; for MultiLocation it is a group id that
			// expands to several locations.
			if (model.type == "Location")
				locationsIds.Add(int.Parse(model.value));

			if (model.type == "MultiLocation")
				locationsIds.AddRange(areaQuest.GetLocationIdsFromGroupId(int.Parse(model.value)));

			List<QuestModel.Param> quests = areaQuest.quests.Where((QuestModel.Param q) => locationsIds.Contains(q.locationId)).ToList();

			QuestModel.Param[] newQuests = quests.Where((QuestModel.Param q) => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckQuestNew(q, quests)).ToArray();

			if (newQuests.Length == 0) {
				return null;
			}

			balloonObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AreaAnimationBalloon"));
		} else
		if (!string.IsNullOrEmpty(model.icon)) {
			balloonObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AreaBalloon"));
		} else {
			return null;
		}
		balloonObject.transform.SetParent(base.transform);
		balloonObject.transform.localScale = new Vector3(model.iconScale, model.iconScale, model.iconScale);
		UI_AreaBalloon balloon = balloonObject.GetComponent<UI_AreaBalloon>();
		balloon.SetOffset(new Vector3(model.iconPosX, model.iconPosY, model.iconPosZ));
		// SetUp runs after instantiation so its child scan sees the prefab's widgets and panels
		// for SetDepth.
		balloon.SetUp(model.icon, onButton);
		BalloonObject item;
		item = default(BalloonObject);
		item.target = obj;
		item.balloon = balloon;
		m_balloons.Add(item);
		return item.balloon;
	}

	protected void LateUpdate() {
		for (int i = 0; i < m_balloons.Count; i++) {
			// List elements are struct copies, so the updated distance must be written back into
			// the list.
			BalloonObject value = m_balloons[i];
			Vector3 to = m_balloons[i].target.position - m_targetCamera.transform.position;
			value.distance = to.sqrMagnitude;
			m_balloons[i] = value;
			float forwardDot = Vector3.Dot(to, m_targetCamera.transform.forward);
			// A balloon is shown only when its target lies in front of the camera.
			value.balloon.gameObject.SetActive(forwardDot > 0f);
		}

		// Sorted nearest first, balloons get depths -10, -20, -30 and so on, so the nearest has
		// the highest depth.
		int depth = -1;

		foreach(BalloonObject item in m_balloons.OrderBy((BalloonObject b) => b.distance)) {
			Vector3 position = item.target.position;
			// The offset is scaled by the UI manager's height ratio before projection.
			position += item.balloon.GetOffset() * Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
			Vector3 viewportPosition = m_targetCamera.WorldToViewportPoint(position);
			Vector3 uiPosition = m_uiCamera.ViewportToWorldPoint(viewportPosition);
			// Z is zeroed to keep the balloon on the UI plane after the viewport-to-world
			// conversion.
			uiPosition.z = 0f;
			item.balloon.transform.position = uiPosition;
			item.balloon.SetDepth(depth * 10);
			depth--;
		}
	}
}































public class UI_AreaBanner : MonoBehaviour {
	[SerializeField]
	private UITexture m_Texture;

	[SerializeField]
	private UIDragScrollView m_DragScroll;

	private UI_AreaBannerList.Data m_Data;

	private Action<int> m_OnClick;

	private Coroutine m_LoadCoroutine;

	private bool m_IsTapEnable = true;

	public int Index
	{
		get;
		set;
	}

	/// <summary>
	/// This is -1 until Initialize supplies data.
	/// </summary>
	public int LocationId
	{
		get
		{
			if (m_Data == null)
			{
				return -1;
			}

			return m_Data.locationId;
		}
	}

	/// <summary>
	/// Stopping any previous load first cancels the old image request before the new one starts.
	/// </summary>
	public void Initialize(int index, UI_AreaBannerList.Data data, Action<int> onClick, bool isTapEnable)
	{
		Index = index;
		m_Data = data;
		m_OnClick = onClick;
		m_IsTapEnable = isTapEnable;
		Transform questGoButton = base.transform.FindChild("QuestGoButton");

		if (questGoButton != null)
		{
			questGoButton.gameObject.SetActive(isTapEnable);
		}

		UIPlaySound playSound = m_Texture.GetComponent<UIPlaySound>();

		if (playSound != null)
		{
			playSound.enabled = isTapEnable;
		}

		StopLoad();
		m_LoadCoroutine = StartCoroutine(_LoadTexture());
	}

	public void SetDragActive(bool isActive)
	{
		m_DragScroll.enabled = isActive;
	}

	/// <summary>
	/// StopAllCoroutines stops every coroutine on this component, not just the load. The download
	/// is cancelled only while a load is tracked.
	/// </summary>
	public void StopLoad()
	{
		if (m_LoadCoroutine != null)
		{
			StopAllCoroutines();
			m_LoadCoroutine = null;
			CancelLoad();
		}
	}

	/// <summary>
	/// The download is identified by a hash of the image path, so this needs m_Data set by
	/// Initialize.
	/// </summary>
	private void CancelLoad()
	{
		int hash = ResourceManager.CalculateDownloadHash(m_Data.imagePath);

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.CancelExec(hash);
		}
	}

	/// <summary>
	/// The texture stays hidden until the asset arrives. The callback ignores a null asset or a
	/// destroyed texture component.
	/// </summary>
	private IEnumerator _LoadTexture()
	{
		m_Texture.gameObject.SetActive(false);
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_Data.imagePath, base.gameObject, delegate (AssetModel asset)
		{
			if (asset == null)
			{
				return;
			}

			if (m_Texture == null)
			{
				return;
			}

			m_Texture.gameObject.SetActive(true);
			m_Texture.mainTexture = (asset.asset as Texture2D);
		}));
		// Clearing this after completion keeps StopLoad from cancelling a download that has
		// already finished.
		m_LoadCoroutine = null;
	}

	/// <summary>
	/// The tap reports the banner's location id, but only when a handler exists and tapping was
	/// enabled at Initialize.
	/// </summary>
	private void OnClick(GameObject button)
	{
		if (m_OnClick != null && m_IsTapEnable)
		{
			m_OnClick(m_Data.locationId);
		}
	}

	/// <summary>
	/// The texture is released and unloaded first. CancelLoad then runs again even when StopLoad
	/// found no load running.
	/// </summary>
	private void OnDestroy()
	{
		m_Texture.mainTexture = null;

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_Data.imagePath, base.gameObject);
		}

		m_OnClick = null;
		StopLoad();
		CancelLoad();
	}
}
