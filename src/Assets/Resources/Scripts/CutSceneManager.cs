/*
 * Runs one cutscene object at a time. Play or PlaySimple parents the given object under this
 * manager and picks the first child Animator whose name contains "_cam". Each frame, Update drives
 * an optional action table of effects and sounds against the playing object's transform. When the
 * scene counts as ended and auto-destroy is set, Update fires onComplete, clears lightmaps and
 * destroys both the object and the table. IsPlayEnd decides the end: a forced flag first, then the
 * Animator reaching "end_CutScene" on layer 0, else true when no Animator is known.
 */
using UnityEngine;

public class CutSceneManager : Singleton<CutSceneManager>
{
    // Private members
    private GameObject playingGameObject = null;	// Currently playing CutScene
    private Animator animator = null;
    /// <summary>
    /// When true, Update tears the scene down on the first frame IsPlayEnd is true; Play defaults
    /// it to true and PlaySimple always sets it.
    /// </summary>
    private bool isAutoDestroy = false;
    /// <summary>
    /// Overrides the animator check in IsPlayEnd; Play and PlaySimple reset it so a previous forced
    /// end does not finish the next scene at once.
    /// </summary>
    private bool isForceEnd = false;

    /// <summary>
    /// Update clears this after calling it, so it fires at most once per auto-destroyed scene and
    /// must be assigned again for the next one.
    /// </summary>
    public System.Action onComplete; // callback method

    private GameObject fadeObject = null;

    // --------------------------------------------------
    // 演出テーブル
    private ActionObjectTable actionObjTable = null;	// 演出テーブル
    /// <summary>
    /// Passed by ref so the table itself advances it each frame; only SetActionObjectTable resets
    /// it to 0.
    /// </summary>
    private float actionTimer = 0;						// 演出タイマー
    // --------------------------------------------------

    void Start()
    {
    }

    void Update()
    {
        // --------------------------------------------------
        // 演出エフェクト
        if (actionObjTable != null
         && playingGameObject != null)
        {
            // Runs before the end check, so the table still gets an update on the frame the scene
            // finishes.
            actionObjTable.UpdateEffectAndSE(playingGameObject.transform, ref actionTimer);
        }

        // Destory gameObject which played once.
        if (isAutoDestroy && IsPlayEnd)
        {
            if (onComplete != null) { onComplete(); onComplete = null; }

            // delete lightmap
            LightmapSettings.lightmaps = new LightmapData[0];

            Destroy(playingGameObject);
            playingGameObject = null;
            animator = null;
            // Clearing the flag stops this block from running again, since IsPlayEnd stays true
            // once animator is null.
            isAutoDestroy = false;

            //--------------------------------------------------
            // 演出テーブル
            DestroyActionObjectTable();
            //--------------------------------------------------
        }
    }


    /// <summary>
    /// Play cutscene.
    /// </summary>
    public void Play(GameObject cut, Texture2D lightMap = null, bool isAutoDestroy = true)
    {
        // レイヤー:BackGround用カラー
        Shader.SetGlobalColor("_BackGroundMulColor", new Color(0.2f, 0.6f, 1.0f, 1.0f));
        // レイヤー:BackGround用サイズ
        Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-100.0f, -100.0f, 500.0f, 500.0f));
        // レイヤー:BackGround用空色
        Shader.SetGlobalColor("_HorizontalColor", new Color(0.83137256f, 0.92941177f, 1.0f, 1.0f));

        playingGameObject = cut;

        // Get Animator from cut.
        Animator[] anims = playingGameObject.GetComponentsInChildren<Animator>();
        // Only the first match in child order is used; if none matches, animator keeps whatever
        // value it already had.
        foreach (Animator anim in anims)
        {
            if (anim.name.Contains("_cam") == true)
            {
                animator = anim;
                break;
            }
        }

        this.isAutoDestroy = isAutoDestroy;
        this.isForceEnd = false;

        Singleton<GraphicsManager>.I.SetupLightMapTexture(lightMap, null);

        // Set parent gameobject.
        playingGameObject.transform.parent = this.transform;
        playingGameObject.transform.localPosition = Vector3.zero;
        playingGameObject.transform.localRotation = Quaternion.identity;
        playingGameObject.transform.localScale = Vector3.one;

        // title camera set
        Transform camTransform = cut.transform.FindChild("title_Camera");
        if (camTransform != null)
        {
            Camera cam = camTransform.GetComponent<Camera>();
            if (cam != null)
            {
                // Dividing by the ratio rescales the view, for example a ratio of 0.5 turns a
                // field of view of 60 into 120.
                cam.fieldOfView /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
                cam.orthographicSize /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
            }
        }
    }

    /// <summary>
    /// Simple the play.
    /// </summary>
    /// <param name="cut">Cut.</param>
    public void PlaySimple(GameObject cut)
    {
        playingGameObject = cut;

        // Get Animator from cut.
        Animator[] anims = playingGameObject.GetComponentsInChildren<Animator>();
        foreach (Animator anim in anims)
        {
            if (anim.name.Contains("_cam") == true)
            {
                animator = anim;
                break;
            }
        }

        this.isAutoDestroy = true;	// 参照用なので強制的にAutoDestoroy
        this.isForceEnd = false;

        // Set parent gameobject.
        playingGameObject.transform.parent = this.transform;
        playingGameObject.transform.localPosition = Vector3.zero;
        playingGameObject.transform.localRotation = Quaternion.identity;
        playingGameObject.transform.localScale = Vector3.one;
    }

    // --------------------------------------------------
    // 演出テーブル

    /// <summary>
    /// Set action table
    /// </summary>
    /// <param name="file">File.</param>
    public void SetActionObjectTable(string file)
    {
        // The loaded asset is instantiated so that this scene's table is a separate copy from the
        // loaded one.
        actionObjTable = (ActionObjectTable)Instantiate(Singleton<CharacterManager>.I.LoadAction(file));
        actionTimer = 0;
    }

    // --------------------------------------------------

    /// <summary>
    /// Return any time cuteScene play end.
    /// Platform game use this method.
    /// </summary>
    public void SetPlayEnd(bool isEnd)
    {
        isForceEnd = isEnd;
    }

    /// <summary>
    /// determine if CutScene is playing or not.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return !IsPlayEnd;
        }
    }
    /// <summary>
    /// Determines whether CutScene has ended.
    /// </summary>
    public bool IsPlayEnd
    {
        get
        {
            // A forced end wins even while the Animator is still mid-state.
            if (isForceEnd) { return true; }

            if (animator != null)
            {
                return animator.GetCurrentAnimatorStateInfo(0).IsName("end_CutScene");
            }

            // With no Animator the scene counts as ended, so an auto-destroy scene without a
            // "_cam" Animator is removed on the next Update.
            return true;
        }
    }

    /// <summary>
    /// 演出中のカメラに対して、出力優先順位を変更させる
    /// 例）1 + 1 = 最小の優先順位（NGUIUIオブジェクトの後に表示）
    ///     1 + -2= NGUIUIオブジェクトの前に表示
    /// </summary>
    public void SetCameraPriority(float depth)
    {
        if (playingGameObject == null) { return; }

        // Passing true also collects cameras on inactive children.
        Camera[] cams = playingGameObject.GetComponentsInChildren<Camera>(true);
        if (cams == null) { return; }

        foreach (Camera cam in cams)
        {
            // Depth is added rather than assigned, so calls accumulate; a camera at depth 1 given
            // -2 ends at -1.
            cam.depth += depth;
        }
    }

    /// <summary>
    /// Destroy playing gameobject.
    /// </summary>
    public void DestroyPlayingObject()
    {
        if (playingGameObject != null)
        {
            // The action table is cleared below whether or not an object was playing.
            Destroy(playingGameObject);
        }

        //--------------------------------------------------
        // 演出テーブル
        DestroyActionObjectTable();
        //--------------------------------------------------
    }

    public void CreateSceneFadeWhite()
    {
        fadeObject = new GameObject("fade");
        Util.SetLayerInChildren(fadeObject.transform, LayerMask.NameToLayer("SystemGUI"));

        UIPanel panel = fadeObject.AddComponent<UIPanel>();
        panel.depth = 63;

        UITexture tex = fadeObject.AddComponent<UITexture>();
        tex.mainTexture = (Texture)Resources.Load("Common/Textures/dummy");
        tex.width = 2000;
        tex.height = 20000;
    }

    public void DestroySceneFadeWhite()
    {
        if (fadeObject != null)
        {
            Destroy(fadeObject);
        }
    }

    public void DestroyActionObjectTable()
    {
        if (actionObjTable != null)
        {
            // The table's effects are destroyed before the reference is dropped, so they do not
            // outlive the scene.
            actionObjTable.DestroyAllEffects(null);
            actionObjTable = null;
        }
    }
}
