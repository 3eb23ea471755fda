/*
 * Holds global rendering state as a singleton. Start registers a shared sine texture once, and
 * Update pushes the light direction and a looping timer into global shader properties every frame.
 * Other callers turn baked lightmaps on or off, swap the light direction with a one-step undo, and
 * classify materials by substrings in their names. A graphics-mode change reapplies the current
 * stage's environment and field materials. The recommend methods write default graphics choices
 * into the global config and set flags in the common save data to record that they ran.
 */
using System;
using UnityEngine;

/// <summary>
/// グラフィック設定周辺をまとめたクラス。
/// </summary>
public class GraphicsManager : Singleton<GraphicsManager>
{
	private const string SHADER_CHEF = "chef";
	private const string SHADER_IGNORE = "ignore";
	/** シャドウに設定するときに参照する文字列 */
	private const string SHADER_SHADOW = "Shadow";

	/// <summary>ロード時の回転アニメーション</summary>
	private UnityEngine.Object loadingSpriteAnimation;
	/// <summary>画面遷移のカスタムロード表示アニメーションが設定されているか</summary>
	private bool m_IsCustomLoadingAnimationSet;

	public enum ShaderType
	{
		Unlit,
		Diffuse,
		HalfLambert,
		Rim,
		Outline,
		Toon,
		OverRay,
		ToonOverRay,
		CharacterEffect,
		Max,
		None = -1,
	}

	public enum ZTest
	{
		Less,
		Greater,
		LEqual,
		GEqual,
		Equal,
		NotEqual,
		Always,
	}

	public const string SHADER_KEYWORD_NO_OUTLINE = "noOutLine";
	public const string SHADER_STEALTH_NO_OUTLINE = "Custom/Character/StealthWithoutOutLine";

	public Cubemap defaultReflectCubeMap;
	public Cubemap defaultRefractCubeMap;

	public float timer=0;

	[SerializeField]
	public Vector4 lightDirection = new Vector4(-1.0f, 0.2f, -0.5f, 0.0f);
	Vector4 beforeLightDirection = new Vector4(-1.0f, 0.2f, -0.5f, 0.0f);

	/** ロード画像回転アニメーションOBJ */
	public UnityEngine.Object LoadingSpriteAnimation
	{
		get
		{
			return loadingSpriteAnimation;
		}
		set
		{
			this.loadingSpriteAnimation = value;
		}
	}

	/// <summary>画面遷移のカスタムロード表示アニメーションが設定されているかを取得・設定する.</summary>
	public bool IsCustomLoadingAnimationSet
	{
		get
		{
			return m_IsCustomLoadingAnimationSet;
		}

		set
		{
			m_IsCustomLoadingAnimationSet = value;
		}
	}

	public Vector3 loadingOffset = Vector3.zero;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Texture2D sinTexture = Resources.Load ("Common/Textures/sin") as Texture2D;
		Shader.SetGlobalTexture ("_SinTexture", sinTexture);
	}

	void Update(){
		// The timer is sent before it advances, so shaders see the value from before this frame's
		// step. It wraps by subtracting 60: for example, 59.9 plus a 0.2 step becomes 0.1. This
		// keeps it under 60 as long as each step is below 60.
		Shader.SetGlobalVector( "_LightDir",            lightDirection);

		Shader.SetGlobalFloat( "_Timer",            timer);
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		if(timer >= 60f){
			timer -= 60f;
		}
	}

	/// <summary>
	/// ライトマップテクスチャ設定
	/// </summary>
	public void SetupLightMapTexture( Texture2D far, Texture2D near )
	{
		// Passing either texture builds a single lightmap entry, and the other texture may stay
		// null in it. Passing both as null clears all lightmaps.
		if( far != null || near != null ) {

			LightmapSettings.bakedColorSpace = ColorSpace.Gamma;
			LightmapSettings.lightmapsMode = LightmapsMode.CombinedDirectional;
			LightmapData data = new LightmapData();
			data.lightmapFar = far;
			data.lightmapNear = near;
			LightmapSettings.lightmaps = new LightmapData[]{
				data
			};
		} else {
			LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
			LightmapSettings.lightmaps = new LightmapData[]{
			};
			LightmapSettings.bakedColorSpace = ColorSpace.Uninitialized;// LightMap設定するとこれがGammaになるのでSimpleLitが誤動作するため差し戻し
		}
	}

	public void OnChangeGraphicsMode()
	{
		if (Singleton<StageManager>.IsValid())
		{
			// This runs only while a stage manager exists. The environment is applied for the
			// current stage's map before the field model reapplies its materials.
			Singleton<StageManager>.I.ApplyEnvironment(Singleton<StageManager>.I.CurrentStage.map);
			Singleton<StageManager>.I.FieldModel.ApplyMaterial();
		}
	}

	/// <summary>
	/// トゥーンシェーダーで描画するmaterialかどうか
	/// </summary>
	public bool IsToonRenderesMaterial(Material material)
	{
		if(null == material){
			return false;
		}

		// 特殊なシェーダは除外
		if(IsCharacterEffectRenderesMaterial(material))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 武器エフェクト描画するmaterialかどうか
	/// </summary>
	private bool IsCharacterEffectRenderesMaterial(Material material)
	{
		if(null == material){
			return false;
		}

		// カスタムシェーダーで特別描画するエフェクト材質
		if(material.name.Contains(SHADER_CHEF)){
			return true;
		}

		return false;
	}

	/// <summary>
	/// 影描画するmaterialかどうか
	/// </summary>
	public bool IsShadowMaterial(Material material)
	{
		if(null == material){
			return false;
		}

		// カスタムシェーダーで影描画するエフェクト材質
		if(material.name.Contains(SHADER_SHADOW)){
			return true;
		}

		return false;
	}

	public void SetLightDirection( Vector4 dir )
	{
		// Only one step back is kept. From A, Set(B) then Reset restores A, but Set(B), Set(C),
		// Reset restores B.
		beforeLightDirection = lightDirection;
		lightDirection = dir;
	}

	public void ResetLightDirection(){
		lightDirection = beforeLightDirection;
	}

	public bool isFastDevice()
	{
		bool isFast = false;

		// 8コア以上を快適環境環境とみなす
		if (SystemInfo.processorCount >= 8)
		{
			isFast = true;
		}

        return isFast;
	}

	public void RecommendSetting()
	{
		bool isFast = isFastDevice();

		// Eight or more processors selects Performance; fewer selects Lowest. The FPS value and
		// the saved flag are written the same way on every device.
		ConfigModel.Param.GraphicsModeType mode = isFast ? ConfigModel.Param.GraphicsModeType.Performance : ConfigModel.Param.GraphicsModeType.Lowest;
		Singleton<GlobalDataManager>.I.m_Config.graphicsMode = mode;

		// FPS設定は無制限固定とする
		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = 1f;

        // 保存値
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended = true;
	}

	public void RecommendMultiSetting()
	{
		// 常に低表示
		Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode = true;

		// 保存値（最重要）
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isMultiBattleRecommended_v2 = true;
	}
}
