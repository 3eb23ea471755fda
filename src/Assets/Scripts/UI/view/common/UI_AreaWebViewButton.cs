/*
 * A button on the area screen that opens a web page for the current area's quest list. Its texture
 * is loaded from a path built from the area's button name. Setup parents the button and builds the
 * URL and the two texture paths; when the button state is 1, it uses an "appeal" variant and shows
 * the new mark. It then starts Setup_Impl, which loads the textures and sizes the UITexture to the
 * image. Update mirrors the parent menu button's visibility every frame. OnButton tells the area
 * panel that a web view starts and ends, opens the page, then drops the new mark and the appeal
 * texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_AreaWebViewButton : MonoBehaviour
{
    public UIButton button;
    public UITexture texButton;

    public GameObject placeNew;

    /// <summary>
    /// Stays null when the area has no web view URL; OnButton then returns without doing anything.
    /// </summary>
    string web_view_url;
    string btn_tex_path;
    /// <summary>
    /// Equal to btn_tex_path unless the button state is 1, in which case btn_tex_path points at the
    /// appeal image.
    /// </summary>
    string btn_tex_path_normal;

    /// <summary>
    /// When null, Update never touches the button's active state.
    /// </summary>
    UI_AreaMenuButton active_parent;

    private bool hideFlag;

    public void SetHideFlag(bool hide)
    {
        hideFlag = hide;
    }
    
    void Start()
    { }

    public void Setup(GameObject objParent, UI_AreaMenuButton in_active_parent = null, System.Action onComplete = null)
    {
        transform.parent = objParent.transform;
        transform.localScale = Vector3.one;

        this.active_parent = in_active_parent;

        if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonURL))
        {
            // Relative URL from the area data, prefixed with APP_HOST and passed through
            // ReplaceUrl.
            web_view_url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonURL);
        }
        
        btn_tex_path = (
            "TexturesDL/Area/Event/" +
            Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonName
        );

        var btn_state = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.webViewButtonState;

        // Example: name "ev01" with state 1 gives "TexturesDL/Area/Event/ev01_appeal.png" as shown
        // texture and "TexturesDL/Area/Event/ev01.png" as normal texture.
        if (btn_state == 1)
        {
            btn_tex_path_normal = btn_tex_path + ".png";
            btn_tex_path += "_appeal.png";
            placeNew.SetActive(true);
        }
        else
        {
            placeNew.SetActive(false);
            btn_tex_path_normal = btn_tex_path = btn_tex_path + ".png";
        }

        StartCoroutine(Setup_Impl(onComplete));
    }

    public System.Collections.IEnumerator Setup_Impl(System.Action onComplete)
    {
        if (!string.IsNullOrEmpty(btn_tex_path))
        {
            List<string> paths = new List<string>();
            paths.Add(btn_tex_path);

            // The check keeps the same path from being requested twice when both paths are equal.
            if (!paths.Contains(btn_tex_path_normal))
            {
                paths.Add(btn_tex_path_normal);
            }

            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null));

            Texture tex = null;

            // Looks up the texture requested above. If it isn't a Texture2D, the UITexture keeps
            // its old image, but onComplete still runs.
            Texture2D tex2d = Singleton<ResourceManager>.I.Load(btn_tex_path) as Texture2D;
            Texture    tex1 = tex2d;
            tex = tex2d;

            if (null != tex1)
            {
                texButton.mainTexture = tex;
                texButton.width = tex.width;
                texButton.height = tex.height;
            }
        }

        if (null != onComplete)
            onComplete();

        yield return 0;
    }

    protected void Update()
    {
        if (null != active_parent)
        {
            // Visible only while the parent is active and the hide flag is off; this is rechecked
            // every frame.
            button.gameObject.SetActive(
                active_parent.gameObject.activeSelf &&
                !hideFlag
            );
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        if (string.IsNullOrEmpty(web_view_url))
            return;

        // The start and end notices reach UI_Area only in the Area scene, and only if the panel
        // object is found by its clone name.
        if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
        {
            GameObject obj = GameObject.Find("UI_Area(Clone)");
            if(obj != null)
            {
                UI_Area panel = obj.GetComponent<UI_Area>();
                if(panel != null)
                {
                    panel.onStartAreaWebViewButton();
                }
            }
        }
        
        Singleton<NotificationManager>.I.Open(web_view_url, (result_msg) =>
        {
            if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
            {
                GameObject obj = GameObject.Find("UI_Area(Clone)");
                if (obj != null)
                {
                    UI_Area panel = obj.GetComponent<UI_Area>();
                    if (panel != null)
                    {
                        panel.onEndAreaWebViewButton();
                    }
                }
            }

        });

        placeNew.SetActive(false);

        // On the first press of an appeal button, the texture switches to the normal image.
        // Matching the paths makes later presses skip this. If the load fails, the paths stay
        // different and the swap is tried again next press.
        if (btn_tex_path != btn_tex_path_normal)
        {
            Texture tex = null;

            Texture2D tex2d = Singleton<ResourceManager>.I.Load(btn_tex_path_normal) as Texture2D;
            tex = tex2d;

            if (null != tex2d)
            {
                texButton.mainTexture = tex;
                texButton.width = tex.width;
                texButton.height = tex.height;

                btn_tex_path = btn_tex_path_normal;
            }
        }
    }
}
