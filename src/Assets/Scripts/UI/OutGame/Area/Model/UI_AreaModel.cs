/*
 * Spawns the selectable models placed on an area map and drives their voice, collider and warp
 * behaviour. CreateModel instantiates a model prefab under the map's NPC root and, when an
 * animation prefab is named, merges the model's hierarchy into the animation prefab's root so one
 * object carries both. Setup then loads the voice, adjusts the Animator, applies shaders and adds
 * a collider. SetSelect arms the voice, and Update plays it once the selected model reaches the
 * camera animation state. Trigger contact from the Player layer warps the player when the model is
 * a warp box.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_AreaModel : UI_AreaObject
{
    #region Parameters

    /// <summary>
    /// Filled lazily by GetBalloonTransform when not assigned in the inspector.
    /// </summary>
    [SerializeField]
    protected Transform m_balloonRoot;

    /// <summary>
    /// Filled lazily with the direct child named Hit_pos when not assigned.
    /// </summary>
    [SerializeField]
    protected Transform m_cameraRoot;

    #endregion

    #region Variables

    /// <summary>
    /// Null when the object has no Animator; selection animation and voice playback then stay off.
    /// </summary>
    private Animator m_animator;

    /// <summary>
    /// Set only when the asynchronous voice load in Setup completes, so it is null until then.
    /// </summary>
    private AudioClip m_voice;

    /// <summary>
    /// World-space bounds of the animation prefab's Root BoxCollider taken in CreateModel, or a
    /// 2-unit cube at the origin when there is none; models without animation keep a zero-size
    /// default.
    /// </summary>
    public Bounds m_ColliderBounds;

    #endregion

    #region Members

    /// <summary>
    /// Armed by SetSelect(true) and cleared once Update reaches the camera state, so the voice
    /// plays at most once per selection.
    /// </summary>
    private bool needPlayVoice;

    #endregion

    #region UI_AreaObject

    /// <summary>
    /// Searches this object and its active descendants, itself included, for one named Head, falls
    /// back to the base transform, and caches the result in m_balloonRoot.
    /// </summary>
    public override Transform GetBalloonTransform()
    {
        return m_balloonRoot ?? (m_balloonRoot = GetComponentsInChildren<Transform>().FirstOrDefault(chil => chil.name == "Head") ?? base.GetBalloonTransform());
    }

    /// <summary>
    /// FindChild looks only at direct children; CreateModel adds a Hit_pos child to animated
    /// models, and a null result is not cached, so later calls search again.
    /// </summary>
    public override Transform GetCameraTransform()
    {
        return m_cameraRoot ?? (m_cameraRoot = this.transform.FindChild("Hit_pos"));
    }

    /// <summary>
    /// Searched on every call over active descendants; CreateModel moves the animation prefab's
    /// AreaCamera under the model so it survives the merge.
    /// </summary>
    public Transform GetAreaCameraTransform()
    {
        return this.GetComponentsInChildren<Transform>().FirstOrDefault(chil => chil.name == "AreaCamera");
    }

    public override void SetSelect(bool select)
    {
        if (m_animator != null)
            m_animator.SetBool("isSelected", select);
        // Arms the voice only when the clip has already loaded and an Animator exists, since
        // Update reads the Animator state; deselecting disarms it.
        needPlayVoice = select && m_voice != null && m_animator != null;
    }

    #endregion

    #region MonoBehaviour

    public void Update()
    {
        if (!needPlayVoice)
            return;

        // Waits frame by frame until layer 0 is in the anm_camera state; the flag is cleared even
        // when the voice is then skipped because a talk is active.
        if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("anm_camera"))
        {
            needPlayVoice = false;
            bool canPlayVoice = m_voice != null;
            if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.CommonUI != null)
            {
                canPlayVoice &= !Singleton<UIManager>.I.CommonUI.IsTalkActive();
            }
            if (canPlayVoice)
                Singleton<SoundManager>.I.PlayVoice(m_voice);
        }
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Returns null when the model prefab cannot be loaded; otherwise the component goes on the
    /// model object for static models, or on the animation object for animated ones.
    /// </summary>
    public static UI_AreaObject CreateModel(
        QuestListModel.ModelPosition modelPosition, UI_Area.MapInfo map)
    {
        Object prefabObject = Singleton<ResourceManager>.I.Load(modelPosition.modelName);
        if (prefabObject == null)
            return null;

        // モデルをインスタンス生成
        GameObject gameObject = (GameObject)Object.Instantiate(prefabObject);
        gameObject.transform.SetParent(map.m_NpcCharacterRoot.transform);
        gameObject.transform.localScale = Vector3.one * modelPosition.scale;

        Quaternion rotation = Quaternion.Euler(270f, modelPosition.rotateY, 0f);
        var rotates = map.GetTownAreaParam.AreaModelRotate;
        // Needs at least three angles: with rotates {0, 90, 0} and rotateY 30 the rotation is
        // Euler(0, 120, 0); otherwise x is fixed at 270.
        if( rotates != null && 2 < rotates.Length ) { rotation = Quaternion.Euler(rotates[0], rotates[1] + modelPosition.rotateY, rotates[2]); }
        gameObject.transform.rotation = rotation;

        // ローカル座標、スケールを考慮した最終的なポジションを指定
        Vector3 localScale = map.m_NpcCharacterRoot.transform.localScale;
        // Dividing by the root's scale cancels it: posX 3 under a root scaled 2 gives local x 1.5,
        // which still lands 3 units from the root along its x axis.
        gameObject.transform.localPosition = new Vector3(modelPosition.posX / localScale.x, modelPosition.posY / localScale.y, modelPosition.posZ / localScale.z);

        Transform newTran_Model = gameObject.transform;

        if (string.IsNullOrEmpty(modelPosition.animation))
        {
            // モデルにアニメーションがない場合は、回転を適用して終了
            UI_AreaModel areaModel = gameObject.AddComponent<UI_AreaModel>();
            areaModel.m_model = modelPosition;
            return areaModel;
        }
        else
        {
            Object prefabObjectA = Singleton<ResourceManager>.I.Load(modelPosition.animation);
            if (prefabObjectA == null)
            {
                // モデルにアニメーションがない場合は、回転を適用して終了
                UI_AreaModel areaModel = gameObject.AddComponent<UI_AreaModel>();
                areaModel.m_model = modelPosition;
                return areaModel;
            }

            // モデルをインスタンス生成
            GameObject animationObject = (GameObject)Object.Instantiate(prefabObjectA);
            animationObject.transform.SetParent(map.m_NpcCharacterRoot.transform);
            animationObject.transform.localScale = Vector3.one * modelPosition.scale;
            animationObject.transform.rotation = rotation;

            // A zero position leaves the animation object where it was after instantiation.
            if (modelPosition.posX != 0 || modelPosition.posY != 0 || modelPosition.posZ != 0)
            {
                animationObject.transform.localPosition = new Vector3(modelPosition.posX / localScale.x, modelPosition.posY / localScale.y, modelPosition.posZ / localScale.z);
            }

            // Depth-first pass over the animation prefab: the first MeshRenderer child for each
            // parent name is recorded under that name and not descended into; later mesh children
            // under an already recorded name are searched like other nodes.
            Dictionary<string, GameObject> tempDic = new Dictionary<string, GameObject>();
            Stack<GameObject> stack = new Stack<GameObject>();
            stack.Push(animationObject);
            while (stack.Count > 0)
            {
                GameObject pop = stack.Pop();
                for (int i = 0; i < pop.transform.childCount; i++)
                {
                    GameObject child = pop.transform.GetChild(i).gameObject;
                    MeshRenderer childMeshRenderer = child.GetComponent<MeshRenderer>();

                    // 子供がMeshRendererであり、かつ、辞書にない場合は辞書に追加する
                    if (childMeshRenderer != null && !tempDic.ContainsKey(child.transform.parent.name))
                    {
                        tempDic.Add(child.transform.parent.name, child);
                    }
                    else
                    {
                        // それ以外は、スタックに格納
                        stack.Push(child);
                    }
                }
            }



            // Second pass over the model: each recorded mesh whose parent name matches a model
            // node is moved under that node, keeping its world pose, and its key is removed so
            // only the first matching node receives it.
            stack.Push(newTran_Model.gameObject);
            while (stack.Count > 0)
            {
                GameObject pop = stack.Pop();
                for (int i = 0; i < pop.transform.childCount; i++)
                {
                    GameObject child = pop.transform.GetChild(i).gameObject;
                    GameObject hitChildTempObj;
                    if (tempDic.TryGetValue(child.gameObject.name, out hitChildTempObj))
                    {
                        hitChildTempObj.transform.SetParent(child.transform);
                        tempDic.Remove(child.gameObject.name);
                    }

                    // その他の場合はスタック
                    stack.Push(child);
                }
            }



            // Meshes with no matching node in the model get a new holder of that name directly
            // under the model root, with an identity local transform.
            foreach (var tempPair in tempDic)
            {
                GameObject control = new GameObject(tempPair.Key);
                control.transform.SetParent(newTran_Model.transform);
                control.transform.localPosition = Vector3.zero;
                control.transform.localRotation = Quaternion.identity;
                control.transform.localScale = Vector3.one;
                tempPair.Value.transform.SetParent(control.transform);
            }



            // GetCameraTransform looks for this direct child.
            if (newTran_Model.transform.Find("Hit_pos") == null)
            {
                var ins = new GameObject("Hit_pos");
                ins.transform.parent = newTran_Model.transform;
            }

            // The collider is read here because the animation's children are destroyed below.
            Bounds b = new Bounds(Vector3.zero, Vector3.one * 2);

            var rootTransform = animationObject.transform.FindChild("Root");

            if (rootTransform != null)
            {
                var bc = rootTransform.gameObject.GetComponent<BoxCollider>();
                if (bc != null)
                {
                    b = bc.bounds;
                }
            }

            // Moved to the model before the animation children are destroyed, so
            // GetAreaCameraTransform still finds it after the merge.
            var cameraPosition = animationObject.transform.FindChild("AreaCamera");
            if (cameraPosition != null)
            {
                cameraPosition.transform.parent = newTran_Model.transform;
            }

            // Each child is detached before Destroy because destruction is deferred to the end of
            // the frame; without detaching, childCount would never drop and the loop would not
            // end.
            while (animationObject.transform.childCount > 0)
            {
                Transform child = animationObject.transform.GetChild(0);
                child.parent = null;
                Object.Destroy(child.gameObject);
            }
            // SetParent removes the child from the model, so taking index 0 repeatedly moves every
            // child in order.
            while (newTran_Model.transform.childCount > 0)
            {
                Transform child = newTran_Model.transform.GetChild(0);
                child.SetParent(animationObject.transform);
            }
            Object.Destroy(newTran_Model.gameObject);


            // UI_AreaModelを登録
            UI_AreaModel newModel = animationObject.AddComponent<UI_AreaModel>();
            newModel.m_ColliderBounds = b;
            newModel.m_model = modelPosition;
            return newModel;
        }


    }

    #endregion

    #region Private methods

    /// <summary>
    /// Everything after the Animator check runs only when the object has an Animator, so static
    /// models get no shader change, collider, rigidbody or camera placement here.
    /// </summary>
    protected override void Setup(QuestListModel.ModelPosition modelPosition, UI_Area.MapInfo map, System.Action<QuestListModel.ModelPosition> onClick)
    {
        base.Setup(modelPosition, map, onClick);

        if (string.IsNullOrEmpty(modelPosition.voice) == false)
        {
            // The callback stores the clip when it arrives; until then SetSelect cannot arm the
            // voice.
            Singleton<ResourceManager>.I.LoadAsyncRequest(modelPosition.voice, Singleton<OutGameManager>.I.CurrentGroup, asset => m_voice = asset.asset as AudioClip);
        }

        m_animator = GetComponent<Animator>();

        if (m_animator == null)
            return;

        // アニメータを初期化
        m_animator.avatar = null;

        // Restarts the current layer 0 state at a normalized time, so delayTime 0.5 starts it
        // halfway through the clip.
        if (modelPosition.delayTime > 0.0f)
        {
            AnimatorStateInfo animState = m_animator.GetCurrentAnimatorStateInfo(0);
            m_animator.Play(animState.nameHash, -1, modelPosition.delayTime);
        }

        // The collider goes on the Root child when there is one, else on this object.
        Transform insTransform = this.transform.FindChild("Root");
        if (insTransform == null)
        {
            insTransform = this.transform;
        }

        // Read before the shader calls and written back after them, so the collider's object keeps
        // this layer even if those calls changed it.
        int layer = insTransform.gameObject.layer;

        if (string.IsNullOrEmpty(modelPosition.shaderName) == false)
        {
            ChangeCharacterModelShader(transform, modelPosition.shaderName);
        }

        CharacterUtility.CheckShader(gameObject);

        BoxCollider bc = insTransform.gameObject.AddComponent<BoxCollider>();
        bc.size = new Vector3(0.7f, 0.4f, 0.5f);

        // Kinematic and gravity-free, so the body takes part in contacts without being moved by
        // physics.
        Rigidbody rigidbody = insTransform.gameObject.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;
        insTransform.gameObject.layer = layer;

        var cameraTransform = GetAreaCameraTransform();
        if (cameraTransform != null)
        {
            // Explicit cast: the current group must be a UI_Area.
            var outGameManagerI = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
            outGameManagerI.m_MapInfo.SetCameraPosition(cameraTransform);
        }
    }

    /// <summary>
    /// Does nothing, layer change included, when the shader is not found; inactive descendants are
    /// included, and reading renderer.material gives each renderer its own material instance.
    /// </summary>
    public static void ChangeCharacterModelShader(Transform transform, string shaderName)
    {
        Shader shader = Shader.Find(shaderName);
        if (shader == null)
            return;
        Transform[] objs = transform.GetComponentsInChildren<Transform>(true);
        foreach (var item in objs)
        {
            if (item != null && item.renderer != null && item.renderer.material != null)
            {
                item.renderer.material.shader = shader;

                SkinnedMeshRenderer smr = item.renderer as SkinnedMeshRenderer;
                if (smr != null)
                {
                    smr.updateWhenOffscreen = true;
                }
            }
        }

        Util.SetLayerInChildren(transform, "WCAT_UI (3D)");
    }

    bool IsWarpBox()
    {
        if (Model == null)
            return false;

        return Model.type == "Warp_Box";
    }

    /// <summary>
    /// レイヤーを指定したのCollierかを判定
    /// </summary>
    /// <returns></returns>
    bool IsValidLayer(Collider col){

        if (col == null)
        {
            return false;
        }

        // JoyStickとHit_Crystalで重複しているキャラクターレイヤーで比較
        var playerLayer = LayerMask.NameToLayer("Player");

        if (col.gameObject.layer == playerLayer)
        {
            return true;
        }

        return false;
    }

    void OnTriggerEnter(Collider col)
    {
        WarpAction(col);
    }

    /// <summary>
    /// Runs only for warp-box models touched by a Player-layer collider. Model.value holds
    /// "x,y,z,angle": "10,0,-5,90" warps to (10, 0, -5) with angle 90, fewer than three parts warps
    /// to the origin with angle 0, and float.Parse throws on a part that is not a number.
    /// </summary>
    void WarpAction(Collider col)
    {
        if (IsWarpBox() == false || IsValidLayer(col) == false)
            return;

        UI_Area outGameManagerI = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
        if(outGameManagerI == null)
        {
            return;
        }

        //TownAreaParam.Warp 
        //"X座標,Y座標,Z座標,回転角度"

        //解析して飛ばす
        string[] warpValue = Model.value.Split(',');
        Vector3 warpPointV3 = Vector3.zero;
        float anagle        = 0f;

        if (warpValue.Length >= 3)
        { 
            float x = float.Parse(warpValue[0]);
            float y = float.Parse(warpValue[1]);
            float z = float.Parse(warpValue[2]);
            warpPointV3 = new Vector3(x, y, z);

            if( warpValue.Length >= 4 )
            {
                anagle = float.Parse(warpValue[3]);
            }
        }

        outGameManagerI.TownAreaPlayerWarp(warpPointV3, anagle);
        
    }


    #endregion
}
