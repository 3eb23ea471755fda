/*
 * Displays one album still as a texture and loads the still's image and its voice clip together
 * through ResourceManager. Setup stores the index, data and click callback and builds m_PathList
 * with the image path first and the voice name second, and the load callback reads those two
 * entries by position. Loading starts in OnEnable and is stopped and unloaded in OnDisable and
 * OnDestroy, so the object's active state drives the resource lifetime. Reload swaps only the
 * image path and restarts the load, and SetSize reshapes the texture widget from the file name's
 * suffix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouseAlbumDetailListItem : MonoBehaviour
{
    [SerializeField]
    private UITexture m_Texture;

    /// <summary>
    /// Non-null only while _Load is running; StopLoad uses it to decide whether there is anything
    /// to cancel.
    /// </summary>
    private Coroutine m_LoadCoroutine;

    private Action<UI_ShareHouseAlbumDetailListItem> m_OnClick;

    public int Index { get; private set; }

    private ShareHouseAlbumModel.StillData m_Data;

    /// <summary>
    /// Entry 0 is the still path and entry 1 the voice; the cancel hash in StopLoad is computed
    /// from the whole list.
    /// </summary>
    private List<string> m_PathList = new List<string>();

    public Texture Texture
    {
        get
        {
            return m_Texture.mainTexture;
        }
    }

    /// <summary>
    /// The widget size is captured only once, so later Setup calls do not pick up a height that
    /// SetSize has already changed.
    /// </summary>
    private bool isInitialized;

    private string m_TextureFileName = string.Empty;

    private Vector2 m_InitialTexSize = Vector2.one;
    
    public int Width
    {
        get
        {
            return m_Texture.width;
        }
    }

    public int Height
    {
        get
        {
            return m_Texture.height;
        }
    }

    public AudioClip Voice { get; private set; }

    private void OnClick(GameObject button)
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

    public void Setup(int index, ShareHouseAlbumModel.StillData data, Action<UI_ShareHouseAlbumDetailListItem> onClick)
    {
        Index = index;
        m_OnClick = onClick;
        m_Data = data;
        // Only the first large texture is shown at first; ChangeStill can switch to another one
        // through Reload.
        m_TextureFileName = data.largeTexList[0];

        if (isInitialized != true)
        {
            m_InitialTexSize = new Vector2(m_Texture.width, m_Texture.height);
            isInitialized = true;
        }

        m_PathList.Clear();
        m_PathList.Add(UI_ShareHouseUtil.CreateStillPath(m_Data.largeTexList[0]));
        m_PathList.Add(m_Data.voiceName);
        SetSize();
    }

    public void Reload(string name)
    {
        if (m_PathList.Count <= 0)
        {
            return;
        }

        var path = UI_ShareHouseUtil.CreateStillPath(name);

        // The requested image is already the one on the path list, so nothing is reloaded.
        if(m_PathList[0] == path)
        {
            return;
        }

        // The new name is stored before SetSize, which reads m_TextureFileName to pick the widget
        // shape.
        m_Texture.mainTexture = null;
        m_TextureFileName = name;
        // Unload stops the running load and cancels it by the hash of the old path list, so it has
        // to run before entry 0 is replaced.
        Unload();
        StopLoad();
        // Replacing entry 0 in place keeps the voice at index 1, where the load callback expects
        // it.
        m_PathList.RemoveAt(0);
        m_PathList.Insert(0, path);
        SetSize();
        // false skips a second StopLoad, since Unload has just run it.
        StartLoad(false);
    }

    private void StartLoad(bool isNeedStop = true)
    {
        if (m_PathList.Count <= 0)
        {
            return;
        }

        if (isNeedStop)
        {
            StopLoad();
        }
        m_LoadCoroutine = StartCoroutine(_Load());
    }

    private void StopLoad()
    {
        if (m_LoadCoroutine != null)
        {
            // StopAllCoroutines ends every coroutine on this component, not only m_LoadCoroutine.
            StopAllCoroutines();
            m_LoadCoroutine = null;

            if (Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec)
            {
                int d = ResourceManager.CalculateDownloadHash(m_PathList);
                Singleton<ResourceManager>.I.CancelExec(d);
            }
        }
    }

    private IEnumerator _Load()
    {
        // The callback needs both entries, hence the Count check; a missing key leaves the texture
        // or Voice as it was, and a non-Texture2D asset leaves the texture unchanged.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_PathList, gameObject, (asset)=> {
            if(asset == null)
            {
                return;
            }

            if(asset.results == null)
            {
                return;
            }

            if(m_PathList.Count < 2)
            {
                return;
            }

            if(asset.results.ContainsKey(m_PathList[0]))
            {
                AssetModel model = asset.results[m_PathList[0]];
                Texture2D texture2d = model.asset as Texture2D;

                if (texture2d != null)
                {
                    m_Texture.mainTexture = texture2d;
                }

            }

            if(asset.results.ContainsKey(m_PathList[1]))
            {
                AssetModel model = asset.results[m_PathList[1]];

                // Voice becomes null if the loaded asset is not an AudioClip.
                Voice = model.asset as AudioClip;
            }
        }, true, false, true, false));

        // Reached only when the load finishes; a stopped load is cleared in StopLoad instead.
        m_LoadCoroutine = null;
    }

    private void Unload()
    {
        if (m_PathList.Count <= 0)
        {
            return;
        }

        StopLoad();
        m_Texture.mainTexture = null;
        if (Singleton<ResourceManager>.IsValid() != true)
        {
            return;
        }

        // Releases what was loaded with this GameObject as owner, the same owner passed to
        // LoadAsync.
        Singleton<ResourceManager>.I.Unload(gameObject);
    }

    private void OnDisable()
    {

        Unload();
    }

    private void OnEnable()
    {
        StartLoad();
    }

    private void OnDestroy()
    {
        m_OnClick = null;
        Unload();
    }

    /// <summary>
    /// For the two suffixes only the height changes, derived from the captured width: an initial
    /// width of 1280 gives 568 for _49 (1280 / 2.25 = 568.9, truncated) and 720 for _916. Any other
    /// name restores the captured width and height.
    /// </summary>
    private void SetSize()
    {
        // ゲーム内のBGと比率を合わせるために2条件のみ
        if (m_TextureFileName.EndsWith("_49"))
        {
            int height = (int)(m_InitialTexSize.x * (1f / 2.25f));
            m_Texture.height = height;
        }
        else if (m_TextureFileName.EndsWith("_916"))
        {
            int height = (int)(m_InitialTexSize.x * (9f / 16f));
            m_Texture.height = height;
        }
        else
        {
            m_Texture.width = (int)m_InitialTexSize.x;
            m_Texture.height = (int)m_InitialTexSize.y;
        }
    }
}
