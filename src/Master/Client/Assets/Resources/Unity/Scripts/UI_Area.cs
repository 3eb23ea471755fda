public partial class UI_Area : UIController {
    public partial class MapInfo {
        /// <summary>
        /// Animates a blur overlay in over the scene, using the BlurIn ease settings. While the
        /// tween runs, the live 3D render-texture camera feeds m_BlurRT, with the blur spread and
        /// the overlay alpha rising together from 0 to 1. When it ends, that camera is switched off
        /// and m_BlurBack is shown in its place. Once m_BlurBack is active, later calls skip the
        /// animation and only run the callback.
        /// </summary>
        public void AnimateBlurOut(System.Action onComplete, bool immediate = false) {
            BlurEffect blur3D = ((UnityEngine.Component)m_3DCameraRenderTexture).gameObject.GetComponent<BlurEffect>();
            // Stops any earlier blur tween first, so its onupdate and oncomplete callbacks cannot
            // fire on top of the new run.
            iTween.Stop(((UnityEngine.Component)blur3D).gameObject);
            // An active m_BlurBack means a previous run already finished. onComplete is then
            // called synchronously and nothing else changes.
            if (((UnityEngine.Component)m_BlurBack).gameObject.activeInHierarchy) {
                onComplete.Invoke();
                return;
            }
            ((UnityEngine.Behaviour)blur3D).enabled = true;
            ((UnityEngine.Component)m_BlurRT).gameObject.SetActive(true);
            ((UnityEngine.Component)m_BlurBack).gameObject.SetActive(false);
            ((UnityEngine.Component)m_2DCamera).gameObject.SetActive(false);
            ((UnityEngine.Component)m_3DCameraRenderTexture).gameObject.SetActive(true);
            // The shader is looked up by name on each call and assigned before the tween starts,
            // so the first frame renders with it.
            blur3D.blurShader = UnityEngine.Shader.Find(mBlurShaderName);
            blur3D.blurSpread = 0f;
            blur3D.iterations = 3;
            // Spread and alpha both start at 0, so the overlay begins invisible and unblurred
            // instead of showing its last value for a frame.
            m_BlurRT.alpha = 0f;
            // One tweened value drives both properties. At val 0.5 the spread is 0.5 and the alpha
            // is 0.5.
            System.Action<float> onUpdate = new System.Action<float>((float val) => {
                blur3D.blurSpread = val;
                m_BlurRT.alpha = val;
                return;
            } );
            // Turns off the render-texture camera object and shows m_BlurBack. That activation is
            // what makes the early return above take effect on the next call.
            System.Action onFinish = new System.Action(() => {
                ((UnityEngine.Component)m_3DCameraRenderTexture).gameObject.SetActive(false);
                ((UnityEngine.Component)m_BlurBack).gameObject.SetActive(true);
                onComplete.Invoke();
                return;
            } );
            // The immediate path jumps straight to full blur and runs the finish step
            // synchronously, so onComplete has already run when this method returns.
            if (immediate) {
                onUpdate.Invoke(1f);
                onFinish.Invoke();
                return;
            }
            // The tween lives on blur3D's GameObject, which is the same object the iTween.Stop
            // call at the top targets.
            iTween.ValueTo(((UnityEngine.Component)blur3D).gameObject, iTween.Hash(new object[]{"from", 0, "to", 1, "time", m_EaseTimeBlurIn, "easeType", m_EaseTypeBlurIn, "oncomplete", onFinish, "onupdate", onUpdate}));
        }
        /// <summary>
        /// Has an empty body, so the callback passed in is not called from here.
        /// </summary>
        public void AnimateFromBackWard(System.Action onComplete) {
        }
        public void AnimateToBackWard(System.Action onComplete) {
        }
        /// <summary>
        /// Builds a 1024x1024 ARGB32 render texture with a 24-bit depth buffer. It is bound both as
        /// the 3D camera's target and as m_BlurRT's texture, so what that camera renders appears in
        /// the UI widget.
        /// </summary>
        public void CreateBlurRtTexture() {
            // Releasing any earlier texture first means a repeated call replaces the texture
            // instead of keeping the old one alive.
            DestroyBlurRtTexture();
            m_BlurRtRes = new UnityEngine.RenderTexture(1024, 1024, 24, UnityEngine.RenderTextureFormat.ARGB32);
            UnityEngine.Camera blurCamera = ((UnityEngine.Component)m_3DCameraRenderTexture).gameObject.GetComponent<UnityEngine.Camera>();
            blurCamera.targetTexture = m_BlurRtRes;
            m_BlurRT.mainTexture = (UnityEngine.Texture)m_BlurRtRes;
        }
        /// <summary>
        /// Unbinds the texture from both the camera and the widget even when none was created, so
        /// it can also be called before CreateBlurRtTexture.
        /// </summary>
        public void DestroyBlurRtTexture() {
            UnityEngine.Camera blurCamera = ((UnityEngine.Component)m_3DCameraRenderTexture).gameObject.GetComponent<UnityEngine.Camera>();
            // Unity's overloaded comparison also treats an already destroyed texture as null here.
            if ((UnityEngine.Object)m_BlurRtRes != (UnityEngine.Object)null) {
                UnityEngine.Object.Destroy((UnityEngine.Object)m_BlurRtRes);
            }
            m_BlurRtRes = null;
            blurCamera.targetTexture = (UnityEngine.RenderTexture)null;
            m_BlurRT.mainTexture = (UnityEngine.Texture)null;
        }
        /// <summary>
        /// Returns zero or one prefab paths for the front logo. The quest list's areaLogoFront
        /// takes priority over the extend data's logo_front. SetupAreaFrontLogo repeats this same
        /// choice, so the two must stay in step for the preloaded path to match the one later
        /// loaded.
        /// </summary>
        public System.Collections.Generic.List<string> GetPreLoadAssetPathsAreaFrontLogo() {
            System.Collections.Generic.List<string> paths = new System.Collections.Generic.List<string>();
            string logoName = null;
            // Reads the current area and its questList without null checks, so both must be set
            // before this is called.
            if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaLogoFront)) {
                logoName = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaLogoFront;
            } else if (m_extendDataParam != null && m_extendDataParam.basic_param != null && !string.IsNullOrEmpty(m_extendDataParam.basic_param.logo_front)) {
                logoName = m_extendDataParam.basic_param.logo_front;
            }
            if (!string.IsNullOrEmpty(logoName)) {
                // D3 zero-pads the area id. Area 7 with logo "A" gives
                // "Logo/Prefabs/AreaMap/007/A.prefab".
                string path = string.Format("Logo/Prefabs/AreaMap/{0:D3}/{1}.prefab", (object)Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, (object)logoName);
                paths.Add(path);
            }
            return paths;
        }
        /// <summary>
        /// Loads and instantiates the front logo synchronously. This only happens when no logo
        /// instance exists yet and m_Buttons sits under a parent named "Anchor (2D)". A second call
        /// keeps the first instance.
        /// </summary>
        public void SetupAreaFrontLogo() {
            string logoName = null;
            if (!string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaLogoFront)) {
                logoName = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaLogoFront;
            } else if (m_extendDataParam != null && m_extendDataParam.basic_param != null && !string.IsNullOrEmpty(m_extendDataParam.basic_param.logo_front)) {
                logoName = m_extendDataParam.basic_param.logo_front;
            }
            if (!string.IsNullOrEmpty(logoName)) {
                UnityEngine.Transform parent = m_Buttons.transform.parent;
                // Placement depends on the parent's name. Under any other parent name no logo is
                // created.
                if ((UnityEngine.Object)null == (UnityEngine.Object)m_objFrontLogo && (UnityEngine.Object)null != (UnityEngine.Object)parent && ((UnityEngine.Object)parent).name == "Anchor (2D)") {
                    string path = string.Format("Logo/Prefabs/AreaMap/{0:D3}/{1}.prefab", (object)Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, (object)logoName);
                    // The as-cast yields null when the instance is not a GameObject, and the check
                    // below covers that case.
                    m_objFrontLogo = (object)UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(path)) as UnityEngine.GameObject;
                    if ((UnityEngine.Object)null != (UnityEngine.Object)m_objFrontLogo) {
                        // Setting parent keeps the world position, so local position and scale are
                        // reset afterwards to place the logo at the anchor's origin.
                        m_objFrontLogo.transform.parent = parent;
                        m_objFrontLogo.transform.localPosition = UnityEngine.Vector3.zero;
                        m_objFrontLogo.transform.localScale = UnityEngine.Vector3.one;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when no logo was instantiated.
        /// </summary>
        public void SetActiveAreaFrontLogo(bool in_active) {
            if ((UnityEngine.Object)null != (UnityEngine.Object)m_objFrontLogo) {
                m_objFrontLogo.SetActive(in_active);
            }
        }
        /// <summary>
        /// Clearing the field after Destroy lets SetupAreaFrontLogo create a fresh logo, since it
        /// only instantiates when the field is null.
        /// </summary>
        public void DestroyAreaFrontLogo() {
            if ((UnityEngine.Object)null != (UnityEngine.Object)m_objFrontLogo) {
                UnityEngine.Object.Destroy((UnityEngine.Object)m_objFrontLogo);
                m_objFrontLogo = null;
            }
        }
        /// <summary>
        /// A coroutine that builds an anchor object and places it either in the 3D scene or on the
        /// UI screen-effect layer. It then waits until the effect asset's async load reports back,
        /// creates the effect and parents it at the anchor. A null effectInfo ends the coroutine at
        /// once without touching current state.
        /// </summary>
        public System.Collections.IEnumerator LoadScreenEffect(AreaExtendData.BasicParam.UIEnvironmentScreenEffect effectInfo) {
            if (effectInfo == null) {
                yield break;
            }
            // Removes the previous effect instance so only one controller is referenced at a time.
            if ((UnityEngine.Object)m_EnvScreenEffectController != (UnityEngine.Object)null) {
                UnityEngine.Object.Destroy((UnityEngine.Object)((UnityEngine.Component)m_EnvScreenEffectController).gameObject);
                m_EnvScreenEffectController = null;
            }
            UnityEngine.GameObject anchorObj = new UnityEngine.GameObject("EffectAnchor");
            // Stored so that DestroyScreenEffect can remove the anchor, and with it the effect
            // parented under it.
            m_EnvScreenEffect = anchorObj;
            UnityEngine.Transform anchorTrans = anchorObj.transform;
            // Effect types 1 and 2 are placed in world space under m_3DRoot, with the offsets used
            // as local units including Z. Any other type goes to the UI layer.
            if (effectInfo.effectType == 1 || effectInfo.effectType == 2) {
                anchorTrans.parent = ((UnityEngine.Component)m_3DRoot).transform;
                anchorTrans.localPosition = new UnityEngine.Vector3(effectInfo.relativeOffsetX, effectInfo.relativeOffsetY, effectInfo.relativeOffsetZ);
                anchorTrans.localRotation = UnityEngine.Quaternion.identity;
                anchorTrans.localScale = UnityEngine.Vector3.one;
            } else {
                anchorTrans.parent = Singleton<UIManager>.I.UIEnvironmentScreenEffect.transform;
                anchorTrans.localPosition = UnityEngine.Vector3.zero;
                anchorTrans.localRotation = UnityEngine.Quaternion.identity;
                anchorTrans.localScale = UnityEngine.Vector3.one;
                // On the UI path the position comes from UIAnchor. It is pinned to the top-left of
                // the UI camera's view with the X/Y relative offsets, and the safe area is ignored
                // on both axes. The Z offset is not used here.
                UIAnchor anchor = anchorObj.AddComponent<UIAnchor>();
                anchor.uiCamera = ((UnityEngine.Component)Singleton<UIManager>.I.UICamera).camera;
                anchor.side = UIAnchor.Side.TopLeft;
                anchor.ignoreSafeAreaX = true;
                anchor.ignoreSafeAreaY = true;
                anchor.relativeOffset.x = effectInfo.relativeOffsetX;
                anchor.relativeOffset.y = effectInfo.relativeOffsetY;
            }
            // A local flag captured by the load callback. The coroutine polls it once per frame
            // below.
            bool isLoading = true;
            string path = AssetModel.Effect.GetAssetPath(effectInfo.effectId);
            // The loaded asset is not used directly. The callback only signals that the request
            // finished, so that EffectManager.Create runs after the load.
            Singleton<ResourceManager>.I.LoadAsyncRequest(path, (UnityEngine.Object)m_Owner, new System.Action<AssetModel>((AssetModel asset) => {
                isLoading = false;
                return;
            } ), true, false, true);
            // The wait ends only when the load callback clears isLoading.
            while (isLoading) {
                yield return null;
            }
            m_EnvScreenEffectController = Singleton<EffectManager>.I.Create(effectInfo.effectId);
            ((UnityEngine.Component)m_EnvScreenEffectController).transform.parent = anchorTrans;
            ((UnityEngine.Component)m_EnvScreenEffectController).transform.localPosition = UnityEngine.Vector3.zero;
            ((UnityEngine.Component)m_EnvScreenEffectController).transform.localRotation = UnityEngine.Quaternion.identity;
            ((UnityEngine.Component)m_EnvScreenEffectController).transform.localScale = UnityEngine.Vector3.one;
            m_EnvScreenEffectController.isManaged = false;
        }
        /// <summary>
        /// Destroying the anchor also destroys the effect parented under it.
        /// m_EnvScreenEffectController stays assigned, but Unity's null comparison reports it as
        /// null once destroyed, which matches the check in LoadScreenEffect.
        /// </summary>
        public void DestroyScreenEffect() {
            if ((UnityEngine.Object)m_EnvScreenEffect != (UnityEngine.Object)null) {
                UnityEngine.Object.Destroy((UnityEngine.Object)m_EnvScreenEffect.gameObject);
                m_EnvScreenEffect = null;
            }
        }
        public string GetShareHouseSnsPrefab() {
            // Dereferences m_extendDataParam and share_house_param directly, so both must be set
            // before this is called.
            return m_extendDataParam.share_house_param.snsPrefab;
        }
        public AreaExtendData.SliderMenuParam GetSliderMenuParam() {
            // Returns null when no extend data is loaded, rather than throwing.
            return m_extendDataParam == null ? null : m_extendDataParam.slider_menu_param;
        }
        /// <summary>
        /// Describes a map event in one of two forms. It is either addressed by location number, or
        /// by location id with a camera focus point. Fields not set by the constructor used keep
        /// their defaults.
        /// </summary>
        public class MapEvent {
            public int m_LocationNo;
            public int m_LocationId;
            public bool m_isSpecialAction;
            public UnityEngine.Vector3 cameraFocusPos;
            public MapEvent() {
            }
            /// <summary>
            /// The number form leaves m_LocationId at 0 and cameraFocusPos at zero.
            /// </summary>
            public MapEvent(int locationNo, bool isSpecialAction = false) {
                m_LocationNo = locationNo;
                m_isSpecialAction = isSpecialAction;
            }
            /// <summary>
            /// The id form always marks the event as a special action and leaves m_LocationNo at 0.
            /// </summary>
            public MapEvent(int _locationId, UnityEngine.Vector3 _cameraFocusPos) {
                m_LocationId = _locationId;
                cameraFocusPos = _cameraFocusPos;
                m_isSpecialAction = true;
            }
        }
    }
    /// <summary>
    /// Pairs a list group widget with the items it holds. The items list starts empty, never null.
    /// </summary>
    public class EventLocationGroupInfo {
        public string name;
        public UI_EventLocationListGroup group;
        public int category;
        public System.Collections.Generic.List<UI_EventLocationListItem> items = new System.Collections.Generic.List<UI_EventLocationListItem>();
        public EventLocationGroupInfo() {
        }
    }
    /// <summary>
    /// Inspector-configured settings and references for the event location list. The ease types and
    /// ease times set how the Animate methods move the list items and buttons.
    /// </summary>
    [System.Serializable]
    public class EventSelectInfo {
        public UIPanel m_EventLocationList;
        public UIPanel m_EventLocationListShort;
        public UnityEngine.GameObject m_LabelNotFound;
        public UI_AreaBannerList m_AdvertiseList;
        public UI_AreaMenuButtonRuneMemory m_runeMemoryButton;
        public UnityEngine.GameObject m_m_LocationCategoryTabRoot;
        public LocationCategoryTab[] m_LocationCategoryTabs;
        public UICenterOnChild m_centerOnChild;
        public UIScrollView m_scrollView;
        public iTween.EaseType m_EaseTypeImageOut;
        public iTween.EaseType m_EaseTypeBGOut;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;
        public iTween.EaseType m_EaseTypeImageIn;
        public iTween.EaseType m_EaseTypeBGIn;
        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;
        public float m_EaseTimeImageOut;
        public float m_EaseTimeBGOut;
        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;
        public float m_EaseTimeImageIn;
        public float m_EaseTimeBGIn;
        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;
        public float m_DelayTimeListItem;
        public float m_EaseTitleLeft;
        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;
        public float m_EaseButtonDown;
        public float m_EaseBGDown;
        public UnityEngine.GameObject m_LocationName;
        public UnityEngine.GameObject m_WindowList;
        public UnityEngine.GameObject m_BtnBack;
        public UnityEngine.GameObject m_BtnRotation;
        public UISprite m_ColliderBG;
        public UILabel m_LabelSort;
        public UnityEngine.GameObject CommonBG;
        public int CommonBGHeight;
        /// <summary>
        /// Rest positions for the buttons and the window list. They are captured by
        /// SetupDefaultPos, and the animations move the buttons back to them.
        /// </summary>
        public UnityEngine.Vector3 m_BtnBackPos;
        public UnityEngine.Vector3 m_BtnRotationPos;
        public UnityEngine.Vector3 m_BtnDetailPos;
        public UnityEngine.Vector3 m_WindowListPos;
        public UnityEngine.Vector3 m_BtnRuneMemoryPos;
        public UIPanel m_QuestList;
        public int m_ShowParamIndex;
        public UISprite m_SpriteNameBG;
        public UILabel m_LabelName;
        public System.Collections.Generic.List<UI_EventLocationListItem> m_EventLocationListItems = new System.Collections.Generic.List<UI_EventLocationListItem>();
        /// <summary>
        /// The visible subset of items. Every animation and layout method here iterates this list,
        /// not m_EventLocationListItems.
        /// </summary>
        public System.Collections.Generic.List<UI_EventLocationListItem> m_EventLocationListShowItems = new System.Collections.Generic.List<UI_EventLocationListItem>();
        public System.Collections.Generic.List<UI_Area.EventLocationGroupInfo> m_EventLocationGroupInfoList = new System.Collections.Generic.List<UI_Area.EventLocationGroupInfo>();
        public string NewsUrl = string.Empty;
        /// <summary>
        /// Caps both how many leading items get the entry offset and which index finishes an
        /// animation. With 8 items, only indices 0 to 4 are offset and index 4 finishes it.
        /// </summary>
        public int EventLocationListItemTweenCount = 5;
        public float ListItemTopPosY = 380f;
        public float ListItemTopPosYShort = 178f;
        /// <summary>
        /// Base vertical step between rows in UpdatePosition, before each item's own height offset
        /// is added.
        /// </summary>
        public float ListItemHeight = 160f;
        public float ListItemTopPosStampDiff = 40f;
        public UnityEngine.Vector3 LocationWindowImageBGPos = new UnityEngine.Vector3(0f, 168f, 0f);
        /// <summary>
        /// Scales the outgoing durations and delays in AnimateToForward. A 0.5 s ease becomes 0.2
        /// s.
        /// </summary>
        private float timescale = 0.4f;
        public System.Collections.Generic.List<UI_QuestListItem> m_QuestListItems = new System.Collections.Generic.List<UI_QuestListItem>();
        public EventSelectInfo() {
        }
        /// <summary>
        /// Returns true if any group is still animating. Every entry needs a non-null group.
        /// </summary>
        public bool IsPlayingEventListGroupAnimation() {
            for (int i = 0, count = m_EventLocationGroupInfoList.Count; i < count; i++) {
                if (m_EventLocationGroupInfoList[i].group.IsPlaying) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Slides the list back in. Buttons start m_EaseButtonDown below their rest positions, and
        /// the leading items start shifted right. Each item then tweens to x = 0 with a delay that
        /// grows with its index, and the buttons return to rest. The item at lastIndex completes
        /// first among those carrying the final callback. That callback stops all remaining tweens
        /// and then calls onComplete.
        /// </summary>
        public void AnimateFromBackWard(System.Action onComplete) {
            m_BtnBack.transform.localPosition = m_BtnBackPos + UnityEngine.Vector3.down * m_EaseButtonDown;
            m_BtnRotation.transform.localPosition = m_BtnRotationPos + UnityEngine.Vector3.down * m_EaseButtonDown;
            ((UnityEngine.Component)m_runeMemoryButton).transform.localPosition = m_BtnRuneMemoryPos + UnityEngine.Vector3.down * m_EaseButtonDown;
            // Only indices below EventLocationListItemTweenCount are offset. Later items tween to
            // x = 0 from wherever they already are.
            foreach (var item in System.Linq.Enumerable.Select(m_EventLocationListShowItems, (UI_EventLocationListItem v, int i) => new { v, i })) {
                if (item.i < EventLocationListItemTweenCount) {
                    ((UnityEngine.Component)item.v).transform.localPosition += UnityEngine.Vector3.right * m_EaseListItemRight;
                }
            }
            // StopAnimations halts the remaining item and button tweens where they stand, so they
            // do not keep moving after onComplete.
            System.Action onLastComplete = new System.Action(() => {
                StopAnimations();
                onComplete.Invoke();
                return;
            } );
            System.Action onItemComplete = new System.Action(() => {
                return;
            } );
            // With no items, completion runs at once, and the button tweens below still start
            // after onComplete has returned.
            if (m_EventLocationListShowItems.Count < 1) {
                onLastComplete.Invoke();
            } else {
                // Index of the last animated item. 3 items give 2, and 10 items with a cap of 5
                // give 4.
                int lastIndex = m_EventLocationListShowItems.Count >= EventLocationListItemTweenCount ? EventLocationListItemTweenCount - 1 : m_EventLocationListShowItems.Count - 1;
                foreach (var item in System.Linq.Enumerable.Select(m_EventLocationListShowItems, (UI_EventLocationListItem v, int i) => new { v, i })) {
                    // The name "in" lets MovePositionToInsideImmediate end these tweens by name.
                    // Every item at or past lastIndex carries onLastComplete.
                    iTween.MoveTo(((UnityEngine.Component)item.v).gameObject, iTween.Hash(new object[]{"name", "in", "x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * item.i, "easetype", m_EaseTypeListItemIn, "oncomplete", item.i >= lastIndex ? onLastComplete : onItemComplete}));
                }
            }
            // No easetype is passed for the buttons, so iTween's default ease applies to them.
            iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(new object[]{"position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn}));
            iTween.MoveTo(m_BtnRotation.gameObject, iTween.Hash(new object[]{"position", m_BtnRotationPos, "islocal", true, "time", m_EaseTimeButtonIn}));
            iTween.MoveTo(((UnityEngine.Component)m_runeMemoryButton).gameObject, iTween.Hash(new object[]{"position", m_BtnRuneMemoryPos, "islocal", true, "time", m_EaseTimeButtonIn}));
        }
        /// <summary>
        /// Completes synchronously with no animation.
        /// </summary>
        public void AnimateToBackward(System.Action onComplete) {
            onComplete.Invoke();
        }
        /// <summary>
        /// Slides the list out. MovePositionToInsideImmediate first snaps every item to x = 0 and
        /// the buttons to rest. Each item then moves left by m_EaseListItemLeft and the buttons
        /// drop by m_EaseButtonDown, with all times and delays scaled by timescale.
        /// </summary>
        public void AnimateToForward(System.Action onComplete) {
            MovePositionToInsideImmediate();
            UnityEngine.Vector3 offset = UnityEngine.Vector3.left * m_EaseListItemLeft;
            System.Action onLastComplete = new System.Action(() => {
                StopAnimations();
                onComplete.Invoke();
                return;
            } );
            System.Action onItemComplete = new System.Action(() => {
                return;
            } );
            // For an empty list this evaluates to -1, but the loop below then has nothing to run.
            int lastIndex = m_EventLocationListShowItems.Count >= EventLocationListItemTweenCount ? EventLocationListItemTweenCount - 1 : m_EventLocationListShowItems.Count - 1;
            // The empty case has no else branch, so onComplete runs immediately and the button
            // tweens below still start.
            if (m_EventLocationListShowItems.Count < 1) {
                onLastComplete.Invoke();
            }
            foreach (var item in System.Linq.Enumerable.Select(m_EventLocationListShowItems, (UI_EventLocationListItem v, int i) => new { v, i })) {
                // After the snap, x is 0, so the target is just -m_EaseListItemLeft. A value of
                // 600 gives -600.
                float targetX = ((UnityEngine.Component)item.v).gameObject.transform.localPosition.x + offset.x;
                iTween.MoveTo(((UnityEngine.Component)item.v).gameObject, iTween.Hash(new object[]{"x", targetX, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", m_DelayTimeListItem * item.i * timescale, "easetype", m_EaseTypeListItemOut, "oncomplete", item.i >= lastIndex ? onLastComplete : onItemComplete}));
            }
            iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(new object[]{"position", m_BtnBackPos + UnityEngine.Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut}));
            iTween.MoveTo(m_BtnRotation.gameObject, iTween.Hash(new object[]{"position", m_BtnRotationPos + UnityEngine.Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut}));
            iTween.MoveTo(((UnityEngine.Component)m_runeMemoryButton).gameObject, iTween.Hash(new object[]{"position", m_BtnRuneMemoryPos + UnityEngine.Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut}));
        }
        /// <summary>
        /// Completes synchronously with no animation.
        /// </summary>
        public void AnimateFromForward(System.Action onComplete) {
            onComplete.Invoke();
        }
        /// <summary>
        /// Stops every tween on the buttons and on all shown items. Items that are not shown are
        /// untouched.
        /// </summary>
        private void StopAnimations() {
            iTween.Stop(m_BtnBack.gameObject);
            iTween.Stop(m_BtnRotation.gameObject);
            iTween.Stop(((UnityEngine.Component)m_runeMemoryButton).gameObject);
            for (int i = 0; i < m_EventLocationListShowItems.Count; i++) {
                UI_EventLocationListItem item = m_EventLocationListShowItems[i];
                iTween.Stop(((UnityEngine.Component)item).gameObject);
            }
        }
        /// <summary>
        /// Ends any running "in" tweens on the items before forcing positions, so a late tween step
        /// cannot move an item off its rest spot.
        /// </summary>
        public void MovePositionToInsideImmediate() {
            for (int i = 0; i < m_EventLocationListShowItems.Count; i++) {
                UI_EventLocationListItem item = m_EventLocationListShowItems[i];
                iTween.StopAndCompleteByName(((UnityEngine.Component)item).gameObject, "in");
            }
            m_BtnBack.transform.localPosition = m_BtnBackPos;
            m_BtnRotation.transform.localPosition = m_BtnRotationPos;
            ((UnityEngine.Component)m_runeMemoryButton).transform.localPosition = m_BtnRuneMemoryPos;
            for (int i = 0; i < m_EventLocationListShowItems.Count; i++) {
                UI_EventLocationListItem item = m_EventLocationListShowItems[i];
                UnityEngine.Vector3 position = ((UnityEngine.Component)item).transform.localPosition;
                // Only X is reset. Each item keeps the Y set by UpdatePosition.
                position.x = 0f;
                ((UnityEngine.Component)item).transform.localPosition = position;
            }
        }
        /// <summary>
        /// Stacks the shown items downward from the first item's current position. Each step is
        /// ListItemHeight plus that item's own height offset. With the first item at y 380, a
        /// height of 160 and offsets 0 and 40, the second item lands at 220 and the third at 20.
        /// </summary>
        public void UpdatePosition() {
            System.Collections.Generic.List<UI_EventLocationListItem> items = m_EventLocationListShowItems;
            // Required because the start position is read from items[0].
            if (items.Count == 0) {
                return;
            }
            UnityEngine.Vector3 position = ((UnityEngine.Component)items[0]).transform.localPosition;
            for (int i = 0, count = items.Count; i < count; i++) {
                UI_EventLocationListItem item = items[i];
                ((UnityEngine.Component)item).transform.localPosition = position;
                position += UnityEngine.Vector3.down * (ListItemHeight + item.GetHeightOffset());
            }
        }
        /// <summary>
        /// Must be called while the objects sit in their rest layout, since the animations later
        /// move the buttons back to these captured positions.
        /// </summary>
        public void SetupDefaultPos() {
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnRotationPos = m_BtnRotation.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
            m_BtnRuneMemoryPos = ((UnityEngine.Component)m_runeMemoryButton).transform.localPosition;
        }
        public void SetLocationName(string locationName) {
            m_LabelName.text = locationName;
            // The background is 150 wider than the label, clamped to 450–600. A label 200 wide
            // gives 450, 400 gives 550 and 500 gives 600.
            int width = UnityEngine.Mathf.Clamp(150 + m_LabelName.width, 450, 600);
            m_SpriteNameBG.width = width;
        }
    }
    [System.Serializable]
    public partial class LocationInfo {
        public iTween.EaseType m_EaseTypeImageOut;
        public iTween.EaseType m_EaseTypeBGOut;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;
        public iTween.EaseType m_EaseTypeImageIn;
        public iTween.EaseType m_EaseTypeBGIn;
        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;
        public float m_EaseTimeImageOut;
        public float m_EaseTimeBGOut;
        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;
        public float m_EaseTimeImageIn;
        public float m_EaseTimeBGIn;
        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;
        public float m_DelayTimeListItem;
        public float m_EaseTitleLeft;
        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;
        public float m_EaseButtonDown;
        public float m_EaseBGDown;
        public UnityEngine.GameObject m_LocationName;
        public UnityEngine.GameObject m_WindowImageBG;
        public UnityEngine.GameObject m_WindowImage;
        public UnityEngine.GameObject m_WindowList;
        public UnityEngine.GameObject m_BtnBack;
        public UnityEngine.GameObject m_BtnDetail;
        public UnityEngine.GameObject m_BtnUpdate;
        public UnityEngine.GameObject m_ObjWarnNoQuest;
        public UISprite m_ColliderBG;
        public UnityEngine.GameObject m_BtnMultibattle;
        public UnityEngine.GameObject m_BtnMission;
        public UI_AreaEventDifficult m_EventDifficult;
        public UnityEngine.Transform m_EventUIRoot;
        public UI_Area.HelperViewInfo nextHelperViewInfo;
        public UnityEngine.GameObject CommonBG;
        public int CommonBGHeight;
        public UnityEngine.GameObject m_TicketPossessionWindow;
        public UILabel m_TicketPossessionHeadLabel;
        public UILabel m_TicketPossessionNumLabel;
        public Player m_Character;
        /// <summary>
        /// Filled by CreatePartyPlayerInstance.
        /// </summary>
        public UI_Area.LocationInfo.PartyPlayer[] partyPlayers;
        public UnityEngine.Vector3 m_BtnBackPos;
        public UnityEngine.Vector3 m_BtnDetailPos;
        public UnityEngine.Vector3 m_BtnUpdatePos;
        public UnityEngine.Vector3 m_WindowListPos;
        public UIPanel m_QuestList;
        public int m_ShowParamIndex;
        public UISprite m_SpriteNameBG;
        public UILabel m_LabelName;
        public UISprite m_SpriteNameBGDesignChanged;
        public UILabel m_LabelNameDesignChanged;
        public UITexture m_TextureImage;
        public UnityEngine.RenderTexture m_RenderTexture;
        public UnityEngine.Shader m_RenderShader;
        public System.Collections.Generic.List<QuestModel.Param> m_Quests = new System.Collections.Generic.List<QuestModel.Param>();
        public System.Collections.Generic.List<QuestEventListModel.ExclusiveQuestList> m_ExclusiveQuest = new System.Collections.Generic.List<QuestEventListModel.ExclusiveQuestList>();
        public int QuestListItemTweenCount = 5;
        private float timescale = 0.4f;
        public bool m_WarnNoQuest = true;
        public System.Collections.Generic.List<UI_QuestListItem> m_QuestListItems = new System.Collections.Generic.List<UI_QuestListItem>();
        public LocationInfo() {
        }
        public UnityEngine.GameObject LocationPrefabObject {
            get;
            set;
        }
        /// <summary>
        /// Replaces any earlier array with four new, default-constructed PartyPlayer entries.
        /// </summary>
        public void CreatePartyPlayerInstance() {
            partyPlayers = new UI_Area.LocationInfo.PartyPlayer[4];
            for (int i = 0; i < Util.Size(partyPlayers); i++) {
                partyPlayers[i] = new UI_Area.LocationInfo.PartyPlayer();
            }
        }
        /// <summary>
        /// Fades the location image in, grows CommonBG from 0 to CommonBGHeight, and slides the
        /// name title to x = 0. onComplete is attached only to the background tween, so completion
        /// follows m_EaseTimeBGIn, not the image or title timings.
        /// </summary>
        public void AnimateLocationImageFadeIn(System.Action onComplete) {
            m_TextureImage.alpha = 0f;
            System.Action<float> onImageUpdate = new System.Action<float>((float value) => {
                m_TextureImage.alpha = value;
                return;
            } );
            iTween.ValueTo(((UnityEngine.Component)m_TextureImage).gameObject, iTween.Hash(new object[]{"from", 0f, "to", 1f, "time", m_EaseTimeImageIn, "onupdate", onImageUpdate, "easetype", m_EaseTypeImageIn}));
            UI_CommonBG commonBg = CommonBG.GetComponent<UI_CommonBG>();
            // HeightLocationImg is set before the tween starts, so the component knows the full
            // height while Height animates.
            commonBg.HeightLocationImg = CommonBGHeight;
            System.Action<float> onBGUpdate = new System.Action<float>((float val) => {
                commonBg.Height = val;
                return;
            } );
            iTween.ValueTo(CommonBG.gameObject, iTween.Hash(new object[]{"from", 0f, "to", CommonBGHeight, "time", m_EaseTimeBGIn, "onupdate", onBGUpdate, "oncomplete", onComplete, "easetype", m_EaseTypeBGIn}));
            iTween.MoveTo(m_LocationName, iTween.Hash(new object[]{"x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", m_EaseTypeTitleIn}));
        }
        /// <summary>
        /// Mirrors the fade-in. It hides the no-quest warning if one is assigned, fades the image
        /// to 0 and shrinks CommonBG to 0. onComplete again follows only the background tween.
        /// </summary>
        public void AnimateLocationImageFadeOut(System.Action onComplete) {
            m_TextureImage.alpha = 1f;
            if ((UnityEngine.Object)m_ObjWarnNoQuest != (UnityEngine.Object)null) {
                m_ObjWarnNoQuest.SetActive(false);
            }
            System.Action<float> onImageUpdate = new System.Action<float>((float value) => {
                m_TextureImage.alpha = value;
                return;
            } );
            iTween.ValueTo(((UnityEngine.Component)m_TextureImage).gameObject, iTween.Hash(new object[]{"from", 1f, "to", 0f, "time", m_EaseTimeImageOut, "onupdate", onImageUpdate, "easetype", m_EaseTypeImageOut}));
            UI_CommonBG commonBg = CommonBG.GetComponent<UI_CommonBG>();
            commonBg.HeightLocationImg = CommonBGHeight;
            System.Action<float> onBGUpdate = new System.Action<float>((float val) => {
                commonBg.Height = val;
                return;
            } );
            iTween.ValueTo(CommonBG.gameObject, iTween.Hash(new object[]{"from", CommonBGHeight, "to", 0, "time", m_EaseTimeBGOut, "onupdate", onBGUpdate, "oncomplete", onComplete, "easetype", m_EaseTypeBGOut}));
            // The title slides left to -m_EaseTitleLeft, so 300 gives x = -300.
            // AnimateLocationImageFadeIn brings it back to 0.
            iTween.MoveTo(m_LocationName, iTween.Hash(new object[]{"x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut, "easetype", m_EaseTypeTitleOut}));
        }
    }
}
