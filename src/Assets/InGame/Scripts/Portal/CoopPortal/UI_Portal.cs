/*
 * Hosts the coop portal. If a valid invite to multi of type Single2p is pending, it changes to the
 * area scene. Otherwise it builds model, view and controller managers as child objects, chains
 * their events and starts them. Model events go to the view manager and view events go to the
 * controller manager, which holds the model manager. Close destroys all four child objects.
 */
using UnityEngine;
using CoopPortal;

public class UI_Portal : UIController {
	ModelManager m_ModelManager;
	ViewManager m_ViewManager;
	ControllerManager m_ControllerManager;
	SceneChangeListener m_ChangeSceneListener;

	public override void Open(System.Action<bool> onComplete)
	{
		// On this path no managers are built and onComplete is not called.
		if (IsToCoopInviteCoop2pMulti()) {
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);

		} else {
			Build();
			StartPortal(onComplete);
		}
	}

	public override void Close()
	{
		Destroy();
	}

	void OnEnable()
	{
		// The portal-button new flag is off while this component is enabled and back on once it is
		// disabled; both steps are skipped while GlobalDataManager is not valid.
		if (Singleton<GlobalDataManager>.IsValid()) {
			Singleton<GlobalDataManager>.I.IsEnableDispNewOnPortalButton = false;
		}
	}
	void OnDisable()
	{
		if (Singleton<GlobalDataManager>.IsValid()) {
			Singleton<GlobalDataManager>.I.IsEnableDispNewOnPortalButton = true;
		}
	}

	public override bool OpenUnitEditList(PortalUnitEditState unitEditState, System.Action onCloseUnitEditList)
	{

		// Hands the request to the model manager's restricted deck edit and reports true whatever
		// that call does.
		m_ModelManager.RequestDeckEditForRestrict();
		return true;
	}

	bool IsToCoopInviteCoop2pMulti()
	{
		// True only when GlobalDataManager exists, its multi invite is valid and the invite type
		// is Single2p; every other case returns false.
		if (!Singleton<GlobalDataManager>.IsValid()) {
			return false;
		}
		if (!Singleton<GlobalDataManager>.I.IsValidInviteToMulti() ) {
			return false;
		}
		CoopManager.GameType type = Singleton<GlobalDataManager>.I.GetInviteToMultiType();
		if (type != CoopManager.GameType.Single2p) {
			return false;
		}
		return true;
	}

	void Build()
	{
		GameObject model = new GameObject("CoopModelManager");
		m_ModelManager = model.AddComponent<ModelManager>();
		model.transform.SetParent(this.transform, false);

		GameObject view = new GameObject("CoopViewManager");
		m_ViewManager = view.AddComponent<ViewManager>();
		view.transform.SetParent(this.transform, false);

		GameObject controller = new GameObject("CoopControllerManager");
		m_ControllerManager = controller.AddComponent<ControllerManager>();
		controller.transform.SetParent(this.transform, false);

		m_ChangeSceneListener = SceneChangeListener.Create(this.transform);

		Bind();
	}

	void StartPortal(System.Action<bool> onCompleteStart)
	{
		if (m_ModelManager == null || m_ViewManager == null ) {
			return;
		}

		// The controller and view are started before the model, so both receivers on the event
		// chain are running when the model starts; only the controller gets onCompleteStart.
		m_ControllerManager.StartPortal(onCompleteStart);
		m_ViewManager.StartPortal(m_ChangeSceneListener);
		m_ModelManager.StartPortal(m_ChangeSceneListener);
	}

	void Bind()
	{
		if (m_ModelManager == null) {
			return;
		}
		if (m_ViewManager == null) {
			return;
		}
		if (m_ControllerManager == null) {
			return;
		}

		m_ModelManager.Bind(new OnRecvModelEvent(m_ViewManager.RecvModelEvent));
		m_ViewManager.Bind(new OnRecvViewEvent(m_ControllerManager.OnRecvViewEvent));
		m_ControllerManager.SetManager(m_ModelManager);

	}

	void Destroy()
	{
		// Each reference is nulled after its object is destroyed, so a second call does nothing
		// and later Bind or StartPortal calls return early.
		if (m_ModelManager != null) {
			Object.Destroy(m_ModelManager.gameObject);
			m_ModelManager = null;
		}
		if (m_ViewManager != null) {
			Object.Destroy(m_ViewManager.gameObject);
			m_ViewManager = null;
		}
		if (m_ControllerManager != null) {
			Object.Destroy(m_ControllerManager.gameObject);
			m_ControllerManager = null;
		}
		if (m_ChangeSceneListener != null) {
			Object.Destroy(m_ChangeSceneListener.gameObject);
			m_ChangeSceneListener = null;
		}
	}
}
