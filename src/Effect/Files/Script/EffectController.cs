/*
 * Drives one effect object and its child sprite animations, sprites, particle systems, Animation
 * and Animator, all found in Awake along with each particle system's default emission and start
 * size. PlayDefault only flags a request, and the next Update restarts every part and resets the
 * lifetime countdown. Each Update counts down. With IsAutoDestroy set, the effect goes to
 * EffectManager.Destroy once nothing plays or the lifetime is spent. PrepareCaching stops all
 * parts and deactivates the object. Managed effects store their pose relative to Parent and
 * reapply it every frame by reparenting to Parent and back under the manager.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EffectController : MonoBehaviour
{
    public enum BillBoard
    {
        None,
        XZ,					// XZ平面上でビルボード。y軸回りにのみ回転する
        XYZ,				// 3軸でビルボード。カメラの方向を向く
        /// <summary>
        /// Max has no case in UpdatePosition's switch, so it behaves like None.
        /// </summary>
        Max,
    }
    public Transform myTransform = null;
    public float Time { get { return time; } }
    /// <summary>
    /// When set, the effect is kept under the EffectManager transform and its stored pose is
    /// reapplied every Update. Disabling it hands it back to the manager.
    /// </summary>
    [HideInInspector]
    public bool isManaged = false;
    public string Key { get; set; }
    exSpriteAnimation[] sprAnims;
    exSprite[] sprites;
    float[] defaultParticleStartSize;		// エディタ上で設定している値。パーティクルが大きくなりすぎないように計算に使用する
    /// <summary>
    /// Per-particle emission flags captured in Awake and restored on each play, since
    /// PrepareCaching switches emission off.
    /// </summary>
    bool[] defaultEnableEmission;
    Animation anime;
    Animator animatorCache;
    public BillBoard billBoard = BillBoard.None;
    public Vector3 originalPos { get; set; }
    public Quaternion originalRotation { get; set; }

    /// <summary>
    /// Null means no parent; the stored local values are then world-space values.
    /// </summary>
    Transform parentPosture = null;
    public int Id
    {
        get { return id; }
        set { id = value; }
    }
    
    public bool isApplyLossyScale = false;

    bool m_shaderInitialized = false;

    bool isRequestPlay = false;
    const int WAIT_WARM_UP_PARTICLE = 3;
    /// <summary>
    /// Frames left in which the auto-destroy check is skipped after a play request; reset to 3 when
    /// the request is processed.
    /// </summary>
    int waitWarmUp = WAIT_WARM_UP_PARTICLE;
    /// <summary>
    /// Lifetime in seconds. The default of infinity means timeCounter never reaches zero, so only
    /// the playing checks can end an auto-destroy effect.
    /// </summary>
    [SerializeField]
    float time = float.PositiveInfinity;
    float timeCounter = float.PositiveInfinity;
    int id = -1;

    public ParticleSystem[] particles { get; private set; }

    // オブジェクト洗浄時にDestroyした記録をしないパーティクル
    // マネージャの判断に使用する
    public bool IsIgnoreDisableDestroy { get; set; }

    public bool IsAutoDestroy { get; set; }
    public bool IsDestroyed { get; set; }
    public Transform Parent {
        get { return parentPosture; }
        set {
            // Assigning the manager's own transform counts as no parent.
            if (value == Singleton<EffectManager>.I.transform) {
                parentPosture = null;
            } else {
                parentPosture = value;
            }
            if (parentPosture != null) {
                myTransform.parent = parentPosture;      // ローカル値を取得するため一度Parentをさす
                localScale = myTransform.localScale;
                localRotation = myTransform.localRotation;
                localPosition = myTransform.localPosition;
            } else {
                // With no parent, world rotation and position are stored, matching how the Local
                // setters apply values while parented to null.
                localScale = myTransform.localScale;
                localRotation = myTransform.rotation;
                localPosition = myTransform.position;
            }
        }
    }

    Vector3 localPosition = Vector3.zero;
    Quaternion localRotation = Quaternion.identity;
    Vector3 localScale = Vector3.one;

    public Vector3 LocalPosition {
        get { return localPosition; }
        set {
            // Briefly reparents to parentPosture, which is the scene root when null, so the value
            // is applied in that space, then returns under the manager. Unity keeps the world pose
            // on that reparent, so the effect stays where it was placed.
            myTransform.parent = parentPosture;
            var pos = value;

            myTransform.localPosition = pos;
            localPosition = pos;
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }

    public Quaternion LocalRotation {
        get { return localRotation; }
        set {
            myTransform.parent = parentPosture;
            var rot = value;

            myTransform.localRotation = rot;
            localRotation = rot;
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }

    public Vector3 LocalScale {
        get { return localScale; }
        set {
            myTransform.parent = parentPosture;
            var scale = value;

            myTransform.localScale = scale;
            localScale = scale;
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }

    public Vector3 Position {
        get {
            // The getter writes the stored local position under Parent and leaves the transform
            // parented there.
            myTransform.parent = Parent;
            myTransform.localPosition = localPosition;
            return myTransform.position;
        }
        set {
            // Converts a world point into a Parent-relative localPosition. With Parent at
            // (10,0,0), unrotated and unscaled, setting (12,0,0) stores (2,0,0). Without a Parent,
            // the current parent is kept for the conversion.
            if (Parent != null) { 
                myTransform.parent = Parent;
            }
            myTransform.position = value;
            localPosition = myTransform.localPosition;
            myTransform.parent = Singleton<EffectManager>.I.transform;

        }
    }

    /// <summary>
    /// Each flag decides whether UpdatePosition applies that component relative to Parent or
    /// relative to the EffectManager transform.
    /// </summary>
    public bool isDependPosition = true;
    public bool isDependRotation = true;
    public bool isDependScale = true;

    protected float playSpeed = 1f;
    public float PlaySpeed { get { return playSpeed; } }

    void Awake() {
        myTransform = base.transform;

        sprAnims = GetComponentsInChildren<exSpriteAnimation>();
        sprites = GetComponentsInChildren<exSprite>();
        // Includes inactive children, unlike the sprite lookups above; the two default arrays are
        // indexed in step with this array.
        particles = GetComponentsInChildren<ParticleSystem>(true);
        defaultEnableEmission = new bool[particles.Length];
        defaultParticleStartSize = new float[particles.Length];
        for (int i=0; i<particles.Length; i++) {
            defaultEnableEmission[i] = particles[i].enableEmission;
            defaultParticleStartSize[i] = particles[i].startSize;
        }
        anime = GetComponentInChildren<Animation>();
        animatorCache = GetComponent<Animator>();
    }

    public void SetLifeTime(float lt) {
        // Sets the remaining time as well, so a new lifetime takes effect without waiting for a
        // replay.
        time = timeCounter = lt;
    }

    void Start() {
        if (!m_shaderInitialized) {
            CharacterUtility.CheckShader(gameObject);
            m_shaderInitialized = true;
        }

        if (isManaged && Singleton<EffectManager>.IsValid()) {
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
        timeCounter = time;
    }

    void Update() {
        // The end-of-effect check and the pose update run before a pending play request is
        // handled.
        CheckEndOfEffectAndDisableEffect();
        UpdatePosition();

        if (!isRequestPlay) return;
        isRequestPlay = false;
        waitWarmUp = WAIT_WARM_UP_PARTICLE;
        timeCounter = time;

        if (anime != null) {
            anime.enabled = true;
            anime.Play();
        }

        if (sprAnims != null) {
            for (int i = 0; i<sprites.Length; i++) {
                sprites[i].enabled = true;
            }
            for (int i = 0; i<sprAnims.Length; i++) {
                sprAnims[i].enabled = true;
                sprAnims[i].PlayDefault();
            }
        }

        if (particles != null) {
            for (int i = 0; i<particles.Length; i++) {
                particles[i].enableEmission = defaultEnableEmission[i];
                // Restarts each system from a clean state. Existing particles are dropped and the
                // system is simulated 5 seconds ahead. Its time is then reset, and it is stopped,
                // cleared and played from the start.
                particles[i].SetParticles(null, 0);
                particles[i].Simulate(5f);
                particles[i].Emit(0);
                particles[i].time = 0f;
                particles[i].Stop();
                particles[i].Clear();
                particles[i].Play();
            }
            UpdatePosition();
        }
    }

    void CheckEndOfEffectAndDisableEffect() {
        if (isRequestPlay) return;

        // Counts down with TimeManager's 3D delta time rather than Unity's Time.deltaTime. The
        // countdown is paused while a request is pending but keeps running during warm-up.
        timeCounter -= Singleton<TimeManager>.I.DeltaTime3D;



        if (waitWarmUp > 0) {
            waitWarmUp--;
            return;
        }
        if (IsAutoDestroy) {
            // The effect counts as playing if any particle system is alive, any sprite animation
            // or the Animation plays, or an Animator exists at all. An Animator alone therefore
            // keeps it alive until the lifetime runs out.
            bool isPlaying = false;
            // Particleチェック
            if (particles.Length > 0) {
                for (int i = 0; i<particles.Length; i++) {
                    if (particles[i].IsAlive(false)) {
                        isPlaying = true;
                        break;
                    }
                }
            }
            // SpriteAnimation
            if (sprAnims != null) {
                for (int i = 0; i<sprAnims.Length; i++) {
                    if (sprAnims[i].IsPlaying(string.Empty)) {
                        isPlaying = true;
                        break;
                    }
                }
            }
            // アニメーション
            if (anime != null && anime.isPlaying) {
                isPlaying = true;
            }
            // Animator
            if (animatorCache != null) {
                isPlaying = true;
            }
            // 指定時間を経過?
            if (timeCounter <= 0f) {
                // Expiry overrides every playing check: after SetLifeTime(2), the effect is handed
                // back after 2 seconds of 3D time even if particles are still alive.
                isPlaying = false;
            }
            if (!isPlaying) {
                Singleton<EffectManager>.I.Destroy(this, true);
                return;
            }
        }
    }

    void UpdatePosition() {
        if (isManaged) {
            if (Parent != null) {
                // Dependent components are written while parented to Parent, so they follow it;
                // independent ones are then written in the manager's space. For example, with
                // isDependRotation false the effect follows Parent's position but keeps
                // localRotation relative to the manager.
                myTransform.parent = Parent;
            }
            if (isDependScale) {
                myTransform.localScale = localScale;
            }
            if (isDependRotation) {
                myTransform.localRotation = localRotation;
            }
            if (isDependPosition) {
                myTransform.localPosition = localPosition;
            }
            if (!isDependScale || !isDependRotation || !isDependPosition) {
                if (Singleton<EffectManager>.IsValid()) {
                    myTransform.parent = Singleton<EffectManager>.I.transform;
                    if (!isDependScale) {
                        myTransform.localScale = localScale;
                    }
                    if (!isDependRotation) {
                        myTransform.localRotation = localRotation;
                    }
                    if (!isDependPosition) {
                        myTransform.localPosition = localPosition;
                    }
                }
            }

            // SetParticleStartSize更新
            // Wheelシェーダが単体だとエフェクトのScaleが反映されないため、TransformのScaleによる変更のみに設定している。
            // AlphaBlendシェーダだとScaleが反映される為、それを使用する事が望ましい
            if (isApplyLossyScale) {
                // Uses only the x axis of the lossy scale, made positive and floored to one
                // decimal. A scale of 1.37 becomes 1.3, so each start size becomes its default
                // times 1.3.
                var scale = gameObject.transform.lossyScale;
                float v = Mathf.Abs(scale.x);
                v = Mathf.Floor(v * 10f) / 10f;
                SetParticleStartSize(v);
            }
        }

        switch (billBoard) {
            case BillBoard.None:
                break;
            case BillBoard.XZ:
                {
                    var globalCameraPosition = Singleton<CameraManager>.I.root3D.transform.position;
                    // Flattening the camera point to the effect's height limits the turn to yaw.
                    globalCameraPosition.y = myTransform.position.y;
                    myTransform.rotation = Util.LookRotation(globalCameraPosition - myTransform.position);
                }
                break;
            case BillBoard.XYZ:
                myTransform.rotation = Util.LookRotation(Singleton<CameraManager>.I.root3D.transform.position - myTransform.position);
                break;
        }
    }

    void LateUpdate() {
        // Returns a managed effect under the manager at frame end, undoing any reparenting to
        // Parent done in Update.
        if (isManaged && Singleton<EffectManager>.IsValid()) {
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
    }

    void OnDisable() {
        // A managed effect that gets disabled is handed back to the manager unless
        // IsIgnoreDisableDestroy is set.
        if (isManaged && !IsIgnoreDisableDestroy) {
            if (Singleton<EffectManager>.IsValid()) {
                Singleton<EffectManager>.I.Destroy(this, true);
            }
        }
    }

    // オブジェクトの隔離
    public void PrepareCaching() {
        // Repeated calls do nothing until PlayDefault clears IsDestroyed.
        if (IsDestroyed) {
            return;
        }
        IsDestroyed = true;
        if (anime != null) {
            anime.enabled = false;
        }
        // Spriteの停止
        if (sprAnims != null) {
            for (int i = 0; i<sprites.Length; i++) {
                sprites[i].enabled = false;
            }
            for (int i = 0; i<sprAnims.Length; i++) {
                sprAnims[i].enabled = false;
            }
        }
        if (particles != null) {
            // パーティクルの放出を強制的に止めておく
            for (int i = 0; i<particles.Length; i++) {
                particles[i].enableEmission = false;
                particles[i].time = 0f;
            }
        }

        if (isManaged && Singleton<EffectManager>.IsValid() && myTransform.gameObject.activeInHierarchy) {
            myTransform.parent = Singleton<EffectManager>.I.transform;
        }
        gameObject.SetActive(false);
    }

    public void PlayDefault() {

        // Only enables the object and flags the request; the actual restart happens in the next
        // Update.
        this.enabled = true;
        IsDestroyed = false;
        isRequestPlay = true;
        gameObject.SetActive(true);
    }

    public void SetPlaySpeed (float speed) {
        // The speed reaches Animation states, sprite animation clips and particle playback, but
        // not the Animator or the lifetime countdown.
        playSpeed = speed;

        if (anime != null) {
            foreach (AnimationState state in anime) {
                state.speed = speed;
            }
        }

        if (sprAnims != null) {
            foreach (var spAnim in sprAnims) { 
                if (spAnim.animation != null) { 
                    foreach (AnimationState state in spAnim.animation) {
                        state.speed = speed;
                    }
                }
            }
        }

        if (particles != null) { 
            foreach (var particle in particles) { 
                particle.playbackSpeed = speed;
            }
        }
    }

    public int? SetupOverlapNGUI(UIWidget widget, int offsetRenderQueue = 0, bool isIgnoreWidgetDepth = false, bool isNormalMaterial = false) {
        if (widget == null) return null;

        // Example: a material queue of 3000 with zero offset and widget depth 5 gives 3005. A
        // nonzero offset replaces the material's queue as the base.
        var queue = offsetRenderQueue;
        if (widget.material != null && offsetRenderQueue == 0) {
            queue = widget.material.renderQueue;
        }

        var depth = (isIgnoreWidgetDepth) ? queue : queue + widget.depth;

        var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++) {
            // material gives each renderer its own copy, while sharedMaterial changes the queue
            // for every renderer sharing that material.
            if (isNormalMaterial) {
                renderers[i].material.renderQueue = depth;
            } else {
                renderers[i].sharedMaterial.renderQueue = depth;
            }
        }

        return depth;
    }

    public void SetParticleStartSize(float rate) {
        for (int i = 0, end = particles.Length; i < end; i++) {
            // Scales from the values captured in Awake, so repeated calls do not compound.
            particles[i].startSize = defaultParticleStartSize[i] * rate;
        }
    }

    public void StopParticles () {
        for (int i = particles.Length-1; i >= 0; i--) {
            particles[i].Stop();
        }
    }

    public void PlayParticles() {
        for (int i = particles.Length-1; i >= 0; i--) {
            particles[i].Play();
        }
    }
}
