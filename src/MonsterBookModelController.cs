/*
 * Drives a monster model displayed in the book. Awake gathers every child renderer and particle
 * system, including inactive ones, and silences the particles. Setup, which needs Awake to have
 * run first, turns unencountered monsters into a black silhouette and gives encountered ones a
 * visible outline. While the model has data and a picture book model, Update writes a global
 * shader matrix that undoes the model's rotation whenever its parent transform has changed. That
 * matrix is global, so every material reading _CancelRotation shares it.
 */
using UnityEngine;

/// <summary>
/// 図鑑用のモンスターのコントローラ
/// </summary>
public class MonsterBookModelController : MonoBehaviour
{
    /// <summary>
    /// シェーダーのプロパティ
    /// </summary>
    public static class ShaderProperties
    {
        public static int _AddColor             = Shader.PropertyToID("_AddColor");
        public static int _TintColor            = Shader.PropertyToID("_TintColor");
        public static int _Outline              = Shader.PropertyToID("_Outline");
        public static int _OutlineColor         = Shader.PropertyToID("_OutlineColor");
        public static int _RimColor             = Shader.PropertyToID("_RimColor");
        public static int _InnerColor           = Shader.PropertyToID("_InnerColor");
        public static int _AlphaPower           = Shader.PropertyToID("_AlphaPower");
        public static int _CancelRotation       = Shader.PropertyToID("_CancelRotation");
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    static MonsterBookModelController()
    {
        Shader.SetGlobalMatrix(MonsterBookModelController.ShaderProperties._CancelRotation, Matrix4x4.identity);
    }

    private Renderer[] m_Renderers;
    private ParticleSystem[] m_ParticleSystems;
    private MonsterBook.MonsterInfo m_MonsterInfo;

    public void Setup(MonsterBook.MonsterInfo monsterInfo)
    {
        m_MonsterInfo = monsterInfo;
        // Silhouette mode overwrites colours on instanced materials; the encountered branch only
        // touches the outline width.
        if (!MonsterBookModelExtension.IsEncountered(monsterInfo)) {
            SetupSilhouette();
        }
        else {
            foreach (Renderer renderer in m_Renderers) {
                // The check reads sharedMaterial to avoid instancing, but SetFloat goes through
                // renderer.material, which gives this renderer its own copy so other users of the
                // asset keep their outline.
                if (renderer.sharedMaterial.HasProperty(MonsterBookModelController.ShaderProperties._Outline)) {
                    renderer.material.SetFloat(MonsterBookModelController.ShaderProperties._Outline, 0.0015f);
                }
            }
        }
    }

    private void Awake()
    {
        // Passing true includes inactive children, so parts enabled later are still silhouetted
        // and outlined.
        m_Renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
        m_ParticleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
        foreach (ParticleSystem particleSystem in m_ParticleSystems) {
            // Both emission and rendering are turned off so effects attached to the model never
            // show in the book view.
            particleSystem.enableEmission = false;
            particleSystem.renderer.enabled = false;
        }
    }

    private void Update()
    {
        if (m_MonsterInfo == null || !m_MonsterInfo.hasPictureBookModel) {
            return;
        }
        // When the parent moves or rotates, the inverse of this model's world rotation is
        // published; for example a model turned 30 degrees about Y gets a matrix rotating -30
        // degrees, cancelling the turn in the shader.
        if (this.transform.parent.hasChanged) {
            //  回転用のシェーダー引数を指定する
            Matrix4x4 cancelRotation = Matrix4x4.identity;
            cancelRotation.SetTRS(Vector3.zero, Quaternion.Inverse(this.transform.rotation), Vector3.one);
            Shader.SetGlobalMatrix(MonsterBookModelController.ShaderProperties._CancelRotation, cancelRotation);
        }
    }

    private void SetupSilhouette()
    {
        foreach (Renderer renderer in m_Renderers) {
            // renderer.materials returns per-renderer instances, so these edits do not leak into
            // other monsters using the same assets.
            foreach (Material material in renderer.materials) {
                // The shader is swapped before the property checks below, so they test the outline
                // shader's properties rather than the metallic one's.
                if (material.shader.name == Singleton<CharacterManager>.I.metalicShader.name) {
                    material.shader = Singleton<CharacterManager>.I.outlineShader;
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._TintColor)) {
                    material.SetColor(MonsterBookModelController.ShaderProperties._TintColor, Color.clear);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._AddColor)) {
                    material.SetColor(MonsterBookModelController.ShaderProperties._AddColor, Color.clear);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._RimColor)) {
                    material.SetColor(MonsterBookModelController.ShaderProperties._RimColor, Color.black);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._InnerColor)) {
                    material.SetColor(MonsterBookModelController.ShaderProperties._InnerColor, Color.black);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._OutlineColor)) {
                    material.SetColor(MonsterBookModelController.ShaderProperties._OutlineColor, Color.black);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._AlphaPower)) {
                    material.SetFloat(MonsterBookModelController.ShaderProperties._AlphaPower, 0f);
                }
                if (material.HasProperty(MonsterBookModelController.ShaderProperties._Outline)) {
                    // A much thinner outline (0.0002) than the encountered case (0.0015) keeps the
                    // silhouette edge subtle.
                    material.SetFloat(MonsterBookModelController.ShaderProperties._Outline, 0.0002f);
                }
                material.color = Color.black;
            }
        }
    }
}
