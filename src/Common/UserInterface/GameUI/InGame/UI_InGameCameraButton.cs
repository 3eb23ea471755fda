/*
 * Toggles a field camera's forced look-at flag from a button and shows the state in a texture.
 * Setup loads the on and off textures and shows On. Start caches the FieldCamera from the camera
 * manager's 3D root, and the click handler later reads and flips its flag. SetActiveButton
 * disables the button by switching to Deactive, which shows the off texture in gray and remembers
 * the earlier mode in m_CachedMode. Enabling it again restores that mode, or falls back to On.
 */
using UnityEngine;

public class UI_InGameCameraButton : MonoBehaviour
{
    public enum Mode
    {
        None,
        On,
        Off,
        Deactive,
    }

    [SerializeField]
    private UITexture m_Texture;
    private FieldCamera m_CachedFieldCamera;

    private Texture m_OnTexture;
    private Texture m_OffTexture;

    Mode m_CurrentMode = Mode.None;
    /// <summary>
    /// Mode to return to after Deactive; None means no mode was saved.
    /// </summary>
    Mode m_CachedMode = Mode.None;

    public void Setup(string onTexturePath, string offTexturePath)
    {
        m_OnTexture = Singleton<ResourceManager>.I.Load(onTexturePath) as Texture;
        m_OffTexture = Singleton<ResourceManager>.I.Load(offTexturePath) as Texture;
        ChangeMode(Mode.On);
    }

    private void Start()
    {
        if (!Singleton<CameraManager>.IsValid())
            return;

        m_CachedFieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
    }

    void OnClickCameraBtn(GameObject buttonObj)
    {
        if (m_CurrentMode == Mode.Deactive)
            return;

        var is_active = !m_CachedFieldCamera.IsForceLookTarget;
        m_CachedFieldCamera.IsForceLookTarget = is_active;

        ChangeMode(is_active ? Mode.On : Mode.Off);

        var info = Singleton<InGameManager>.I.GetExtraCameraInfo();
        if (info != null)
        {
            Singleton<CameraManager>.I.ResetForceRotateHLeapTime(0.3f, info.forceRotateHLeapTime);
        }
    }

    public void ChangeMode(Mode mode)
    {
        // Asking for the current mode does nothing, so the texture is only rewritten when the mode
        // actually changes.
        if (mode == m_CurrentMode)
            return;

        switch (mode)
        {
            case Mode.On:
                m_Texture.color = Color.white;
                m_Texture.mainTexture = m_OnTexture;
                break;

            case Mode.Off:
                m_Texture.color = Color.white;
                m_Texture.mainTexture = m_OffTexture;
                break;

            case Mode.Deactive:
                // Saving here means a direct ChangeMode(Deactive) also records the mode to
                // restore.
                m_CachedMode = m_CurrentMode;
                m_Texture.color = Color.gray;
                m_Texture.mainTexture = m_OffTexture;
                break;
        }

        m_CurrentMode = mode;
    }

    public void SetActiveButton(bool isActive)
    {
        if (isActive)
        {
            //復帰処理
            if (m_CachedMode == Mode.None)
            {
                ChangeMode(Mode.On);
            }
            else
            {
                ChangeMode(m_CachedMode);
                // Clearing the saved mode means a later enable with no disable in between goes to
                // On.
                m_CachedMode = Mode.None;
            }
        }
        else
        {
            // 沈黙処理
            if (m_CurrentMode != Mode.Deactive)
                m_CachedMode = m_CurrentMode;
            // If the button is already Deactive, m_CachedMode keeps its value and this call does
            // nothing, so repeated disables still restore the first saved mode.
            ChangeMode(Mode.Deactive);
        }
    }

	private void OnDestroy()
	{
		m_OnTexture = null;
		m_OffTexture = null;
	}
}
