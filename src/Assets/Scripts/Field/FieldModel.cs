/*
 * Builds a stage's ground from either a grid of map-chip prefabs read from a comma-separated table
 * or a single prebuilt model, then keeps its materials animated and its lookup textures available.
 * For a chip table, SetupFromMapChip parses the grid into chipTextureNo, optionally waits for
 * asset-bundle loads, and instantiates the inner grid and a border ring of repeated edge chips. It
 * merges each group with CombineMeshs, destroys the source chips, then paints attribute and
 * minimap textures and spawns per-chip effects. SetupMaterials sorts the resulting materials into
 * animated slots and projector or fog lists that Update scrolls every frame, and OnDestroy returns
 * those shared materials to neutral values. mapChipXSize, mapChipZSize and outsideSize are shared
 * by the position, rect and texture helpers, so a setup method has to run before them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class FieldModel : MonoBehaviour
{
	/// <summary>
	/// A chip occupies meter world units per grid step, so GetMapChipPos spaces chips 2 units apart
	/// and GetRect gives a field mapChipXSize*2 units wide.
	/// </summary>
	public const int meter = 2; // 自機の狙い位置を基準としたゲーム内１ｍの大きさ

	/// <summary>
	/// Grid size in chips for table-built fields. SetupFromModel instead stores the ceiling of the
	/// larger absolute collider extent, e.g. extents -18.3..20 give 20, so mapChipXSize*meter still
	/// covers the model from -20 to 20.
	/// </summary>
	[HideInInspector]
	public int mapChipXSize;
	[HideInInspector]
	public int mapChipZSize;

	/// <summary>
	/// Full-quality shaders are used when the config's IsRenderingAll is set and the matching Low
	/// fields otherwise; specular has no low variant.
	/// </summary>
	public Shader opaqueShader;
	public Shader cutoutShader;
	public Shader hightFogShader;
	public Shader specularShader;
	public Shader opaqueShaderLow;
	public Shader cutoutShaderLow;
	public Shader hightFogShaderLow;

	/// <summary>
	/// Assigned to the shared water materials by SetupMaterials (all four) and ApplyMaterial (the
	/// first only), picked by the same quality flag.
	/// </summary>
	public Shader waterShader;
	public Shader waterShaderLow;
	public Shader waterShaderColoring;
	public Shader waterShaderColoringLow;

	/// <summary>
	/// Substitutes that CombineMeshs chooses from a source material's name suffix (_ign, _wat,
	/// _wat2, _wat3, _watColoring, _sea, _sea2, _oil); being shared, any change made to them
	/// reaches every renderer that uses them.
	/// </summary>
	public Material sharedIgnoreMaterial;
	public Material sharedWaterMaterial;
	public Material sharedWaterMaterial2;
	public Material sharedWaterMaterial3;
	public Material sharedWaterMaterialColoring;
	public Material sharedSeaMaterial;
	public Material sharedSeaMaterial2;
	public Material sharedOilMaterial;
	/// <summary>
	/// Animated slots filled by SetupMaterials from material names; each holds only the last
	/// matching material found, and Update scrolls whichever are non-null.
	/// </summary>
	private Material water;
	private Material water2;
	private Material water3;
	private Material waterColoring;
	private Material waterKeep;
	private Material sea;
	private Material sea2;
	private Material wave;
	private Material oil;
	private Material volcano;
	/// <summary>
	/// attributeTexture is sampled by GetAttributeColor; the two minimap textures are exposed
	/// read-only through the properties below.
	/// </summary>
	private Texture2D attributeTexture;
	private GameObject attributePlane;
	private Texture2D miniMapTexture;
	private Texture2D miniMapLineTexture;

	/// <summary>
	/// SetupMapChipEffect spawns the mapped effect at the centre of every grid cell holding one of
	/// these chip IDs, so a chip repeated in the grid gets one effect per cell.
	/// </summary>
	public static readonly Dictionary<int, int> MAP_CHIP_ID_EFFECT_ID_MAP = new Dictionary<int, int>(){  // マップチップID : エフェクトID
			{ 10041, 403 },		// 限界要塞
			{ 70056, 403 },		// 反攻陣地
			{ 120095, 850 },	// 歪曲空間
			{ 220130, 16432 }	// 極限の地
	};
	/// <summary>
	/// Row-major chip grid from ParseMapChipData: index i sits at column i % mapChipXSize and row i
	/// / mapChipXSize, and -1 marks an empty cell that the inside, texture and effect passes skip.
	/// </summary>
	private List<int> chipTextureNo = new List<int>();
	/// <summary>
	/// Held in a static so every SetupFromSizeForTown call reuses the same cleanup delegate once it
	/// has been created.
	/// </summary>
	private static System.Action<GameObject> frp = null;
	/// <summary>
	/// Width in chips of the border ring around the grid; overwritten by both setup methods and
	/// read by GetOutsideModelEdgePoints.
	/// </summary>
	public int outsideSize = 5;
	/// <summary>
	/// Effects spawned by SetupMapChipEffect, handed back to EffectManager in OnDestroy.
	/// </summary>
	private List<EffectController> chipEffects = new List<EffectController>();

	/// <summary>
	/// Scroll offsets advanced by Update; each wraps by subtracting 5 once it passes 5.
	/// </summary>
	Vector2 waterOffset = Vector2.zero;
	Vector2 volcanoOffset = Vector2.zero;
	Vector2 waveOffset = Vector2.zero;

	/// <summary>
	/// Materials exposing _StageRect, collected by SetupMaterials; the IndexOf checks there and in
	/// UpdateMaterials keep them from being added twice or recoloured.
	/// </summary>
	private List<Material> projectorMaterials = new List<Material>();
	/// <summary>
	/// Projector scroll offsets: [0] drives _MainTex, [1] moves at half speed and drives
	/// _ProjectorTex and the fog _FlickTex.
	/// </summary>
	private Vector2[] _offsets = new Vector2[2];
	/// <summary>
	/// SetShaders moves an enabled keyword to its backup name on low quality and turns it back on
	/// from the backup name on full quality.
	/// </summary>
	private const string PROJECTOR_KEYWORD = "PROJECTOR_ON";
	private const string PROJECTOR_BACKUP_KEYWORD = "PROJECTOR_ON_BACKUP";
	private const string STAGE_FOG_KEYWORD = "STAGE_FOG_ON";
	private const string STAGE_FOG_BACKUP_KEYWORD = "STAGE_FOG_ON_BACKUP";
	/// <summary>
	/// Materials exposing _FlickTex (and not _StageRect), whose _FlickTex offset Update scrolls.
	/// </summary>
	private List<Material> hightFogMaterials = new List<Material>();
	/// <summary>
	/// Projector scroll per unit of TimeManager's DeltaTime3D; at the default 0.004 the main offset
	/// needs 250 units to wrap once in x.
	/// </summary>
	private Vector2 projectorVelocity = new Vector2(0.004f, 0.002f);

	public Vector2 ProjectorVelosity
	{
		get { return projectorVelocity; }
		set { projectorVelocity = value; }
	}

	public Texture2D AttributeTexture { get { return attributeTexture; } }
	public Texture2D MiniMapTexture { get { return miniMapTexture; } }
	public Texture2D MiniMapLineTexture { get { return miniMapLineTexture; } }

	/// <summary>
	/// Pixels per chip edge in each generated texture; a 10x8 grid gives an 80x64 minimap, a 40x32
	/// line map and a 20x16 attribute texture.
	/// </summary>
	private int miniMapPixelSize = 8;
	private int miniMapLinePixelSize = 4;
	private int attributePixelSize = 2;
	/// <summary>
	/// Coroutine that reports onComplete(false) when the table asset is missing, parses to nothing,
	/// or the border field cannot be built, and onComplete(true) after all passes finish. It yields
	/// between heavy steps so the work spreads over several frames.
	/// </summary>
	public IEnumerator SetupFromMapChip(int mapChipId, int outsideSize, System.Action<bool> onComplete)
	{
		Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

		TextAsset data = Singleton<ResourceManager>.I.Load(AssetModel.FieldTable.GetAssetPath(mapChipId)) as TextAsset;
		if(data == null)
		{
			if(onComplete != null)
			{
				onComplete(false);
			}
			yield break;
		}

		string dataText = null;
		dataText = data.text;

		// Also writes the grid dimensions into the shared size fields that every later step reads.
		chipTextureNo = ParseMapChipData(dataText, out mapChipXSize, out mapChipZSize);

		if(chipTextureNo == null || chipTextureNo.Count <= 0)
		{
			Util.SafeInvoke(onComplete, false);
			yield break;
		}

		// マップチップのロード
		bool chipsLoaded = !NetworkManager.UseAssetBundle;
		// Without asset bundles the chips count as already loaded; otherwise all four asset kinds
		// for each distinct chip ID are requested in one async batch whose callback sets the flag.
		if(!chipsLoaded)
		{ 
			// Distinct drops repeated chip IDs so each asset path is requested once.
			List<int> chips = chipTextureNo.Distinct().ToList();
			List<string> chipPaths = chips
				.Select((int n) => { return GetMapChipPath(n); })
				.Concat(chips.Select((int n) => { return AssetModel.MapChip.GetAttributeTextureAssetPath(n); }))
				.Concat(chips.Select((int n) => { return AssetModel.MapChip.GetMiniMapTextureAssetPath(n); }))
				.Concat(chips.Select((int n) => { return AssetModel.MapChip.GetMiniMapLineTextureAssetPath(n); }))
				.ToList();

			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(chipPaths, Singleton<InGameManager>.I, (AssetsModel asset) =>
			{
				chipsLoaded = true;
			}));
		}

		// 属性テクスチャ作成
		attributeTexture = CreateTexture(mapChipXSize * 2, mapChipZSize * 2, new Color(0.0f, 0.0f, 0.0f, 1.0f));
		attributeTexture.name = "GroundAttribute";
		yield return null;

		// The attribute texture above starts opaque black and both minimap textures start white;
		// cells whose source texture is missing keep these colours.
		miniMapTexture = CreateTexture(mapChipXSize * miniMapPixelSize, mapChipZSize * miniMapPixelSize, new Color(1.0f, 1.0f, 1.0f, 1.0f));
		miniMapTexture.name = "MiniMap";
		yield return null;

		miniMapLineTexture = CreateTexture(mapChipXSize * miniMapLinePixelSize, mapChipZSize * miniMapLinePixelSize, new Color(1.0f, 1.0f, 1.0f, 1.0f));
		miniMapLineTexture.name = "MiniMapLine";
		yield return null;

		// Polls once per frame end until the async batch callback fires; the texture creation
		// above overlaps with the load.
		while (!chipsLoaded)
		{
			yield return new WaitForEndOfFrame();
		}

		// Source chips collected here are merged into insideObj's combined meshes and then
		// destroyed with their meshes, leaving only the combined objects.
		List<GameObject> combineObjs = new List<GameObject>();
		// フィールド地形作成
		GameObject insideObj = CreateInsideField(combineObjs);
		insideObj.transform.parent = transform;
		// is_add_collider defaults to true, so HIT_ materials in the inner field become
		// MeshCollider objects.
		CombineMeshs(insideObj);
		combineObjs.ForEach((GameObject obj) =>
		{
			if(obj.GetComponent<MeshFilter>() != null)
			{
				Mesh m = obj.GetComponent<MeshFilter>().sharedMesh;
				Object.Destroy(m);
			}
			Object.Destroy(obj);
		});
		combineObjs.Clear();
		yield return null;

		// フィールド地形外作成
		this.outsideSize = outsideSize;
		// The ring width is stored first so GetOutsideModelEdgePoints matches the built border; a
		// null result means the top-left corner chip was missing and aborts the whole setup.
		GameObject outSideObj = CreateOutsideField(outsideSize, combineObjs);
		if(outSideObj == null)
		{
			if(onComplete != null)
			{
				onComplete(false);
			}
			yield break;
		}

		outSideObj.transform.parent = transform;
		// Without colliders, CombineMeshs drops every submesh whose material name contains HIT_,
		// so the border only draws.
		CombineMeshs(outSideObj, false);
		combineObjs.ForEach((GameObject obj) =>
		{
			if(obj.GetComponent<MeshFilter>() != null)
			{
				Mesh m = obj.GetComponent<MeshFilter>().sharedMesh;
				Object.Destroy(m);
			}
			Object.Destroy(obj);
		});
		yield return null;

		// The texture passes run after the field is built and read the assets loaded above through
		// GetAssetModelImmediate.
		CreateAttributeTexture();
		yield return null;

		CreateMiniMapTexture(mapChipId);
		yield return null;

		SetupMapChipEffect();
		yield return null;

		Util.SafeInvoke(onComplete, true);
	}

	/// <summary>
	/// Coroutine that uses one prebuilt model instead of a chip grid and derives the shared size
	/// fields from its bounds; onComplete only ever receives true.
	/// </summary>
	public IEnumerator SetupFromModel(string modelName, System.Action<bool> onComplete)
	{
		Shader.SetGlobalColor("_BackGroundMulColor", Color.white);

		GameObject mdl = GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetPrefabAssetPath(modelName))) as GameObject;
		mdl.transform.parent = transform;
		mdl.transform.localPosition = Vector3.zero;

		// Layer and collider by object name: HIT_all objects get a MeshCollider on Stage,
		// HIT_chara objects one on StageCharaHit, and all others go to Stage without a collider. A
		// HIT_ object's MeshFilter supplies the collider mesh.
		foreach(Transform obj in mdl.GetComponentsInChildren<Transform>())
		{
			if(obj.name.Contains("HIT_all"))
			{
				//シューターの攻撃とマルチキル
				obj.gameObject.layer = LayerMask.NameToLayer("Stage");
				MeshCollider coll = obj.gameObject.AddComponent<MeshCollider>();
				coll.sharedMesh = obj.gameObject.GetComponent<MeshFilter>().sharedMesh;
			}
			else if(obj.name.Contains("HIT_chara"))
			{
				//マルチキルのみ
				obj.gameObject.layer = LayerMask.NameToLayer("StageCharaHit");
				MeshCollider coll = obj.gameObject.AddComponent<MeshCollider>();
				coll.sharedMesh = obj.gameObject.GetComponent<MeshFilter>().sharedMesh;
			}
			else
			{
				obj.gameObject.layer = LayerMask.NameToLayer("Stage");
			}
		}

		// World-space extents of Stage-layer colliders, which include the HIT_all colliders but
		// not the HIT_chara ones.
		float minCollX = float.PositiveInfinity;
		float maxCollX = float.NegativeInfinity;
		float minCollZ = float.PositiveInfinity;
		float maxCollZ = float.NegativeInfinity;
		foreach(Collider coll in mdl.GetComponentsInChildren<Collider>())
		{
			if(coll.gameObject.layer != LayerMask.NameToLayer("Stage"))
			{
				continue;
			}

			if(minCollX > coll.bounds.min.x)
			{
				minCollX = coll.bounds.min.x;
			}
			if(maxCollX < coll.bounds.max.x)
			{
				maxCollX = coll.bounds.max.x;
			}
			if(minCollZ > coll.bounds.min.z)
			{
				minCollZ = coll.bounds.min.z;
			}
			if(maxCollZ < coll.bounds.max.z)
			{
				maxCollZ = coll.bounds.max.z;
			}
		}

		// Half-size as the larger absolute extent, rounded up: colliders spanning x -18.3..20 give
		// 20, so GetRect's width of 40 covers a symmetric -20..20.
		mapChipXSize = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(minCollX), Mathf.Abs(maxCollX)));
		mapChipZSize = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(minCollZ), Mathf.Abs(maxCollZ)));
		yield return null;

		// Extents of Stage-layer meshes taken from sharedMesh.bounds, which are in each mesh's
		// local space rather than world space.
		float minMeshX = float.PositiveInfinity;
		float maxMeshX = float.NegativeInfinity;
		float minMeshZ = float.PositiveInfinity;
		float maxMeshZ = float.NegativeInfinity;
		foreach(MeshFilter mesh in mdl.GetComponentsInChildren<MeshFilter>())
		{
			if(mesh.gameObject.layer != LayerMask.NameToLayer("Stage"))
			{
				continue;
			}

			Bounds b = mesh.sharedMesh.bounds;
			if(minMeshX > b.min.x)
			{
				minMeshX = b.min.x;
			}
			if(maxMeshX < b.max.x)
			{
				maxMeshX = b.max.x;
			}
			if(minMeshZ > b.min.z)
			{
				minMeshZ = b.min.z;
			}
			if(maxMeshZ < b.max.z)
			{
				maxMeshZ = b.max.z;
			}
		}

		// The border ring is half the smaller gap between collider and mesh extents. E.g. mesh x
		// -30..28 around colliders -20..20 gives gaps 10 and 8, so outSideX is 4, and outsideSize
		// is the floor of the smaller of the x and z results.
		float outSideX = Mathf.Min(
				Mathf.Max(Mathf.Abs(minCollX - minMeshX), 0),
				Mathf.Max(Mathf.Abs(maxCollX - maxMeshX), 0)
				) / 2;
		float outsideZ = Mathf.Min(
				Mathf.Max(Mathf.Abs(minCollZ - minMeshZ), 0),
				Mathf.Max(Mathf.Abs(maxCollZ - maxMeshZ), 0)
				) / 2;
		outsideSize = Mathf.FloorToInt(Mathf.Min(outSideX, outsideZ));
		yield return null;

		// Hides any renderer carrying a material whose name ends in _ign; the rest keep drawing.
		foreach(MeshRenderer r in mdl.GetComponentsInChildren<MeshRenderer>())
		{
			foreach(Material m in r.sharedMaterials)
			{
				if(m == null) continue;
				int length = m.name.Length;
				if(m.name.LastIndexOf("_ign") == length - "_ign".Length)
				{
					r.enabled = false;
					break;
				}
			}
		}

		// This only swaps shaders by suffix; animated and projector materials are registered only
		// by SetupMaterials.
		ApplyMaterial();
		yield return null;
		string attributeTextureName = modelName;
		// The three textures are loaded by model name and instantiated, so the field owns copies
		// and OnDestroy destroys its attribute copy, not the loaded asset.
		attributeTexture = (Texture2D)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetAttributeTextureAssetPath(attributeTextureName)));
		yield return null;
		miniMapTexture = (Texture2D)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetMiniMapTextureAssetPath(attributeTextureName)));
		yield return null;
		miniMapLineTexture = (Texture2D)GameObject.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.MapModel.GetMiniMapLineTextureAssetPath(attributeTextureName)));
		yield return null;

		if(onComplete != null)
		{
			onComplete(true);
		}
	}

	/// <summary>
	/// Makes a w x h clamped bilinear texture filled with col. The loop names are swapped, with y
	/// walking the width and x the height, but SetPixel(y, x) still sets every pixel. Apply is left
	/// to the caller after pixels are stored.
	/// </summary>
	private Texture2D CreateTexture(int w, int h, Color col)
	{
		Texture2D tex = new Texture2D(w, h);
		tex.anisoLevel = 0;
		tex.filterMode = FilterMode.Bilinear;
		tex.wrapMode = TextureWrapMode.Clamp;
		for(int y = 0;y < w;y++)
		{
			for(int x = 0;x < h;x++)
			{
				tex.SetPixel(y, x, col);
			}
		}
		return tex;
	}

	/// <summary>
	/// The first line holds "x,z", and every later line holds comma-separated chip IDs filled
	/// row-major into an x*z list preset to -1, with spaces removed first. E.g. "2,2" then "1,2"
	/// and "3" gives [1, 2, 3, -1]. Null input returns null with sizes 0; a first line without
	/// exactly two fields returns an empty list, which SetupFromMapChip treats as failure.
	/// </summary>
	public static List<int> ParseMapChipData(string mapChipData, out int x_size, out int z_size)
	{
		List<int> chipTextureNo = new List<int>();

		if(mapChipData == null)
		{
			x_size = 0;
			z_size = 0;
			return null;
		}

		x_size = 0;
		z_size = 0;
		using(StringReader reader = new StringReader(mapChipData))
		{
			string line = reader.ReadLine();
			line = line.Replace(" ", string.Empty);
			string[] xz_size = line.Split(',');

			if(xz_size.Length != 2)
			{
				return chipTextureNo;
			}
			x_size = System.Convert.ToInt32(xz_size[0]);
			z_size = System.Convert.ToInt32(xz_size[1]);

			for(int j = 0;j < x_size;j++)
			{
				for(int k = 0;k < z_size;k++)
				{
					chipTextureNo.Add(-1);
				}
			}

			// mapIndex carries on across line breaks, so only the total order of IDs matters, not
			// how they are split over lines; cells past the last ID stay -1.
			int mapIndex = 0;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Replace(" ", string.Empty);
				string[] values = line.Split(',');
				for(int j = 0;j < values.Length;j++)
				{
					chipTextureNo[mapIndex] = System.Convert.ToInt32(values[j]);
					mapIndex++;
				}
			}
		}
		return chipTextureNo;
	}

	/// <summary>
	/// Instantiates one chip per non-negative cell at GetMapChipPos(column, row) under a new
	/// Stage-layer object; chips whose prefab is missing are skipped rather than failing the field.
	/// </summary>
	private GameObject CreateInsideField(List<GameObject> combineObjs)
	{
		// フィールド地形作成
		GameObject insideObj = new GameObject("Inside");
		insideObj.layer = LayerMask.NameToLayer("Stage");
		for(int i = 0;i < chipTextureNo.Count;i++)
		{
			if(0 <= chipTextureNo[i])
			{
				string mapChipPath = GetMapChipPath(chipTextureNo[i]);
				GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, i % mapChipXSize, i / mapChipXSize);
				if (mapChip == null) continue;
				mapChip.transform.parent = insideObj.transform;
				combineObjs.Add(mapChip);
			}
		}
		return insideObj;
	}

	/// <summary>
	/// Copies each chip's attribute texture into the field texture at 2 pixels per chip. Row 0
	/// lands at the top because texture y grows upward while GetMapChipPos puts row 0 at +z: in a
	/// 10x8 grid, cell 23 (column 3, row 2) goes to x 6, y 14-4 = 10. Missing textures leave the
	/// black fill.
	/// </summary>
	private void CreateAttributeTexture()
	{
		for(int i = 0;i < chipTextureNo.Count;i++)
		{
			if(0 <= chipTextureNo[i])
			{
				string path = AssetModel.MapChip.GetAttributeTextureAssetPath(chipTextureNo[i]);
				AssetModel am = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
				Texture2D texture = am != null ? am.asset as Texture2D : null;
				StorePixel(texture, attributeTexture, (i % mapChipXSize) * attributePixelSize, (mapChipZSize - 1) * attributePixelSize - (i / mapChipXSize) * attributePixelSize);
			}
		}
		attributeTexture.Apply();
	}

	/// <summary>
	/// Same placement as the attribute pass at 8 and then 4 pixels per chip, filling the minimap
	/// and its line map; each target gets Apply once after all copies.
	/// </summary>
	private void CreateMiniMapTexture(int mapId)
	{
		for(int i = 0;i < chipTextureNo.Count;i++)
		{
			if(0 <= chipTextureNo[i])
			{
				string path = AssetModel.MapChip.GetMiniMapTextureAssetPath(chipTextureNo[i]);
				AssetModel am = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
				Texture2D texture = am != null ? am.asset as Texture2D : null;
				StorePixel(texture, miniMapTexture, (i % mapChipXSize) * miniMapPixelSize, (mapChipZSize - 1) * miniMapPixelSize - (i / mapChipXSize) * miniMapPixelSize);
			}
		}
		miniMapTexture.Apply();

		for(int i = 0;i < chipTextureNo.Count;i++)
		{
			if(0 <= chipTextureNo[i])
			{
				string path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(chipTextureNo[i]);
				AssetModel am = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);
				Texture2D texture = am != null ? am.asset as Texture2D : null;
				StorePixel(texture, miniMapLineTexture, (i % mapChipXSize) * miniMapLinePixelSize, (mapChipZSize - 1) * miniMapLinePixelSize - (i / mapChipXSize) * miniMapLinePixelSize);
			}
		}
		miniMapLineTexture.Apply();
	}

	/// <summary>
	/// Looks up each cell's chip ID in MAP_CHIP_ID_EFFECT_ID_MAP and parents the spawned effect to
	/// the field so it moves with it.
	/// </summary>
	private void SetupMapChipEffect()
	{
		for(int i = 0;i < chipTextureNo.Count;i++)
		{
			int chipId = chipTextureNo[i];
			if(MAP_CHIP_ID_EFFECT_ID_MAP.ContainsKey(chipId))
			{
				int effectId = MAP_CHIP_ID_EFFECT_ID_MAP[chipId];
				Vector3 pos = GetMapChipPos(i % mapChipXSize, i / mapChipXSize);

				EffectController effectCtrl = Singleton<EffectManager>.I.Create(effectId, pos, Quaternion.identity);
				effectCtrl.Parent = this.transform;
				chipEffects.Add(effectCtrl);
			}
		}
	}
	/// <summary>
	/// Copies the whole source to the given lower-left corner; if either texture is null it does
	/// nothing. The block is src.width by src.height, not the per-chip pixel size, and GetPixels
	/// needs a readable source.
	/// </summary>
	private void StorePixel(Texture2D src, Texture2D dst, int dstStoreStartX, int dstStoreStartY)
	{
		if(src == null || dst == null) return;
		Color[] pixels = src.GetPixels(0, 0, src.width, src.height);
		dst.SetPixels(dstStoreStartX, dstStoreStartY, src.width, src.height, pixels);
	}

	/// <summary>
	/// Fills a ring outsideSize chips wide by repeating the nearest edge chip: cell (xCnt, zCnt)
	/// copies the grid cell at column clamp(xCnt, 0, X-1) and row clamp(zCnt, 0, Z-1). A 10x8 grid
	/// with outsideSize 5 has 20x18 positions minus the 80 inner ones, so 280 chips.
	/// </summary>
	private GameObject CreateOutsideField(int outsideSize, List<GameObject> combineObjs)
	{
		// フィールド地形外作成
		GameObject outSideObj = new GameObject("OutSide");
		outSideObj.layer = LayerMask.NameToLayer("Stage");
		for(int xCnt = -outsideSize;xCnt < mapChipXSize + outsideSize;xCnt++)
		{
			for(int zCnt = -outsideSize;zCnt < mapChipZSize + outsideSize;zCnt++)
			{
				// zCnt below 0 lies beyond row 0, which GetMapChipPos places at the +z edge, so
				// these cells reuse row 0.
				if(zCnt < 0)
				{
					// 最初の一列
					if(xCnt < 0)
					{
						// Unlike every other branch, a missing prefab here returns null for the
						// whole border, which SetupFromMapChip reports as failure.
						string mapChipPath = GetMapChipPath(chipTextureNo[0]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) return null;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
					else if(0 <= xCnt && xCnt <= mapChipXSize - 1)
					{
						string mapChipPath = GetMapChipPath(chipTextureNo[xCnt]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
					else if(mapChipXSize <= xCnt)
					{
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize - 1]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
				}
				else if(0 <= zCnt && zCnt <= mapChipZSize - 1)
				{
					// 中心のフィールド付近
					if(xCnt < 0)
					{
						// In the grid's own rows, cells left of the grid copy column 0 of the same
						// row, inner cells are left to CreateInsideField, and cells to the right
						// copy the last column.
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * zCnt]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
					else if(0 <= xCnt && xCnt <= mapChipXSize - 1)
					{
					}
					else if(mapChipXSize <= xCnt)
					{
						string mapChipPath = GetMapChipPath(chipTextureNo[(mapChipXSize) * zCnt + (mapChipXSize - 1)]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
				}
				else if(mapChipZSize <= zCnt)
				{
					// 最後の一列
					if(xCnt < 0)
					{
						// Rows past the last grid row reuse row Z-1; with X 10 and Z 8 the
						// bottom-right corner uses index 10*8-1 = 79.
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * (mapChipZSize - 1)]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
					else if(0 <= xCnt && xCnt <= mapChipXSize - 1)
					{
						string mapChipPath = GetMapChipPath(chipTextureNo[mapChipXSize * (mapChipZSize - 1) + xCnt]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
					else if(mapChipXSize <= xCnt)
					{
						string mapChipPath = GetMapChipPath(chipTextureNo[(mapChipXSize) * (mapChipZSize) - 1]);
						GameObject mapChip = CreateMapChip(Singleton<StageManager>.I.chips, mapChipPath, xCnt, zCnt);
						if (mapChip == null) continue;
						mapChip.transform.parent = outSideObj.transform;
						combineObjs.Add(mapChip);
					}
				}
			}
		}
		return outSideObj;
	}

	private string GetMapChipPath(int mapChipNo)
	{
		string mapChipPath = AssetModel.MapChip.GetPrefabAssetPath(mapChipNo);
		return mapChipPath;
	}

	/// <summary>
	/// Looks up the prefab in the shared StageManager chip cache, loading and caching it on a miss.
	/// A null result is cached too, so a missing prefab is looked up only once per path, and null
	/// is returned instead of an instance.
	/// </summary>
	private GameObject CreateMapChip(Dictionary<string, UnityEngine.Object> chips, string mapChipPath, int x, int y)
	{
		UnityEngine.Object baseObj;
		if(!chips.TryGetValue(mapChipPath, out baseObj))
		{
			AssetModel am = Singleton<ResourceManager>.I.GetAssetModelImmediate(mapChipPath, this);
			UnityEngine.Object obj = am != null ? am.asset : null;

			chips.Add(mapChipPath, obj);
			baseObj = obj;
		}

		if(baseObj != null)
		{
			return (GameObject.Instantiate(baseObj, GetMapChipPos(x, y), Quaternion.identity) as GameObject);
		}
		return null;
	}

	/// <summary>
	/// Chip centres sit 2 units apart with row 0 at +z. posX = -X + 1 + 2x, so a 10-wide grid runs
	/// from -9 at x 0 to 9 at x 9, and posZ = Z - 1 - 2y. Border indices outside 0..X-1 keep the
	/// same spacing.
	/// </summary>
	private Vector3 GetMapChipPos(int x, int y)
	{
		float posX = -0.5f * mapChipXSize * meter + 1 + x * 1 * meter;
		float posZ = 0.5f * mapChipZSize * meter - 1 - y * 1 * meter;
		return new Vector3(posX, 0.0f, posZ);
	}
	
	/// <summary>
	/// Town ground: an x by z checkerboard of two prefabs picked by (i + j) % 2, merged into this
	/// object without colliders. The source chips are then destroyed at once and one box collider
	/// is added. Positions are centred and, unlike GetMapChipPos, j grows toward +z: for x 4, i
	/// 0..3 gives -3, -1, 1, 3.
	/// </summary>
	public void SetupFromSizeForTown(int x, int z)
	{
		int i = 0;
		int j = 0;
		mapChipXSize = x;
		mapChipZSize = z;
		List<GameObject> chipObjects = new List<GameObject>();
		for(i = 0;i < mapChipXSize;i++)
		{
			for(j = 0;j < mapChipZSize;j++)
			{
				GameObject chipObject = GameObject.Instantiate(Resources.Load("MapChip/9000/Prefabs/mdl_bg_9000000" + ((i + j) % 2)), new Vector3((float)((i - 0.5f * (mapChipXSize - 1)) * meter), 0f, (float)((j - 0.5f * (mapChipZSize - 1)) * meter)), Quaternion.identity) as GameObject;
				chipObject.transform.parent = base.transform;
				chipObjects.Add(chipObject);
			}
		}
		this.CombineMeshs(base.gameObject, false);
		if(FieldModel.frp == null)
		{
			FieldModel.frp = delegate(GameObject chipObject)
			{
				if(chipObject.GetComponent<MeshFilter>() != null)
				{
					Mesh sharedMesh = chipObject.GetComponent<MeshFilter>().sharedMesh;
					// Only the reference on the filter is cleared before the object goes; the mesh
					// itself is not destroyed here.
					if(sharedMesh != null) chipObject.GetComponent<MeshFilter>().sharedMesh = null;
				}
				UnityEngine.GameObject.DestroyImmediate(chipObject);
			};
		}
		chipObjects.ForEach(FieldModel.frp);
		Util.GCCollect();
		BoxCollider boxCollider = base.gameObject.AddComponent<BoxCollider>();
		// The box is four times the field in x and z (4 chips give 4*2*4 = 32 units), 1 unit
		// thick, with its top at y 0.
		boxCollider.size = new Vector3((float)(mapChipXSize * meter * 2 * 2), 1f, (float)(mapChipZSize * meter * 2 * 2));
		boxCollider.center = new Vector3(0f, -0.5f, 0f);
	}
    
	/// <summary>
	/// Merges every child MeshFilter under root_obj in passes. Submeshes are grouped per material
	/// into batches under 65535 vertices, and each batch becomes one mesh classed as draw, all-hit
	/// or chara-hit by material name. Those meshes are packed again under the same limit into child
	/// objects registered on a new CombinedMesh. Returns null, with the CombinedMesh already added,
	/// if any renderer has an empty material slot.
	/// </summary>
	private CombinedMesh CombineMeshs(GameObject root_obj, bool is_add_collider = true)
	{
		CombinedMesh cm_mesh = root_obj.AddComponent<CombinedMesh>();
		List<CombineContainer> container = new List<CombineContainer>();
		// Filters with no mesh, no MeshRenderer, or a material count different from the submesh
		// count are skipped without error.
		foreach(MeshFilter mesh in root_obj.GetComponentsInChildren<MeshFilter>())
		{
			if(mesh == null)
			{
				continue;
			}
			if(mesh.sharedMesh == null)
			{
				continue;
			}
			MeshRenderer renderer = mesh.GetComponent<MeshRenderer>();
			if(renderer == null)
			{
				continue;
			}
			if(renderer.sharedMaterials != null)
			{
				if(renderer.sharedMaterials.Length != mesh.sharedMesh.subMeshCount)
				{
					continue;
				}
				for(int i = 0;i < mesh.sharedMesh.subMeshCount;i++)
				{
					if(renderer.sharedMaterials[i] == null)
					{
						return null;
					}
					// When colliders are not wanted, submeshes whose material name contains HIT_
					// are dropped here, so no collision objects are built later.
					if(!is_add_collider)
					{
						if(renderer.sharedMaterials[i].name.Contains("HIT_"))
						{
							continue;
						}
					}
					var inst = new CombineInstance();
					// The renderer's world matrix is baked into each instance, so merged vertices
					// are in world space and the later pass can use identity transforms.
					inst.transform = renderer.transform.localToWorldMatrix;
					inst.subMeshIndex = i;
					inst.mesh = mesh.sharedMesh;
					
					CombineContainer holder_container = null;
					foreach(var con in container)
					{
						if(con.material == renderer.sharedMaterials[i])
						{
							holder_container = con;
							break;
						}
					}
					if(holder_container == null)
					{
						holder_container = new CombineContainer();
						holder_container.material = renderer.sharedMaterials[i];
						holder_container.combines.Add(new CombineObject());
						container.Add(holder_container);
					}
					
					CombineObject holder_combine = null;
					foreach(var comb in holder_container.combines)
					{
						// 65535 keeps each batch within 16-bit mesh indices. A first batch comes
						// with every new container, and another is added once the mesh would push
						// every existing batch to the limit.
						if(comb.GetTotalVertexNum() + inst.mesh.vertexCount < 65535)
						{
							holder_combine = comb;
							break;
						}
					}
					if(holder_combine == null)
					{
						holder_combine = new CombineObject();
						holder_container.combines.Add(holder_combine);
					}
					holder_combine.instances.Add(inst);
				}
			}
		}
		
		
		List<Mesh> destroy_meshs = new List<Mesh>();
		List<CombineContainer2>[] containers = new List<CombineContainer2>[]
		{
			new List<CombineContainer2>(),
			new List<CombineContainer2>(),
			new List<CombineContainer2>()
		};
		foreach(var con in container)
		{
			foreach(var com in con.combines)
			{
				// Each batch merges into one submesh with its matrices applied; these intermediate
				// meshes are destroyed at the end after being copied into the final meshes.
				com.CombineMesh(true, true);
				destroy_meshs.Add(com.combinedMesh);

				// Material names containing HIT_allhit or HIT_charahit set the collision type;
				// everything else draws.
				CombineType combine_type = CombineType.Draw;
				if(con.material.name.Contains("HIT_allhit"))
				{
					combine_type = CombineType.CollisionAll;
				}
				else if(con.material.name.Contains("HIT_charahit"))
				{
					combine_type = CombineType.CollisionChara;
				}
				CombineContainer2 holder_container = null;
				int same_mat_index = -1;
				// A final container accepts the mesh whenever its vertex total stays under 65535,
				// whether or not it already holds the material; same_mat_index records a material
				// already present so it is not added twice.
				foreach(var con2 in containers[(int)combine_type])
				{
					same_mat_index = con2.mats.IndexOf(con.material);
					if(same_mat_index != -1)
					{
						if(con2.GetTotalVertexNum() + com.combinedMesh.vertexCount < 65535)
						{
							holder_container = con2;
							break;
						}
					}
					else
					{
						if(con2.GetTotalVertexNum() + com.combinedMesh.vertexCount < 65535)
						{
							holder_container = con2;
							break;
						}
					}
				}
				// New containers are named by type and running count, e.g. the third draw
				// container is Draw2.
				if(holder_container == null)
				{
					holder_container = new CombineContainer2();
					holder_container.combineType = combine_type;
					switch(holder_container.combineType)
					{
						case CombineType.Draw:
							holder_container.combinedObj = new GameObject("Draw" + containers[(int)combine_type].Count);
							break;
						case CombineType.CollisionAll:
							holder_container.combinedObj = new GameObject("HitAll" + containers[(int)combine_type].Count);
							break;
						case CombineType.CollisionChara:
							holder_container.combinedObj = new GameObject("HitChara" + containers[(int)combine_type].Count);
							break;
					}

					containers[(int)combine_type].Add(holder_container);

					same_mat_index = -1;
				}

				if(same_mat_index == -1)
				{
					holder_container.mats.Add(con.material);
					same_mat_index = holder_container.mats.Count - 1;
				}
				// Identity matrix, because world transforms were already baked in the first pass;
				// each batch mesh goes in as its submesh 0.
				var cInst = new CombineInstance();
				cInst.transform = Matrix4x4.identity;
				cInst.mesh = com.combinedMesh;
				
				cInst.subMeshIndex = 0;
				holder_container.instances.Add(cInst);
			}
		}
		foreach(var combine_conts in containers)
		{
			foreach(var combContainer in combine_conts)
			{
				// Draw objects never get a collider; collision objects get a MeshCollider and a
				// disabled renderer when is_add_collider is true.
				var add_collider = is_add_collider;
				if(combContainer.combineType == CombineType.Draw)
				{
					add_collider = false;
				}
				if(combContainer.combineType == CombineType.CollisionChara)
				{
					combContainer.combinedObj.layer = LayerMask.NameToLayer("StageCharaHit");
				}
				else
				{
					combContainer.combinedObj.layer = LayerMask.NameToLayer("Stage");
				}
				combContainer.combinedObj.transform.parent = root_obj.transform;
				MeshFilter filter = combContainer.combinedObj.AddComponent<MeshFilter>();
				filter.sharedMesh = new Mesh();
				// mergeSubMeshes false keeps one submesh per instance so they can take separate
				// materials; useMatrices false because the instances carry identity transforms.
				filter.sharedMesh.CombineMeshes(combContainer.instances.ToArray(), false, false);
				filter.sharedMesh.name = root_obj.name + "Mesh";
				
				MeshRenderer rend = combContainer.combinedObj.AddComponent<MeshRenderer>();
				List<Material> list_mats = new List<Material>();
				
				// Maps each material by name suffix. Water, sea, oil and _ign names are replaced
				// by the shared materials, while _opa, _cut, _hgt and _spe keep the material but
				// get the quality-dependent shader. Anything else is used as is. _wat is tested
				// before _wat2 safely because each test requires the match to end the name.
				foreach(var mat in combContainer.mats)
				{
					if(mat == null) continue;
					var length = mat.name.Length;
					if(mat.name.LastIndexOf("_ign") == length - 4)
					{
						list_mats.Add(sharedIgnoreMaterial);
					}
					else if(mat.name.LastIndexOf("_wat") == length - "_wat".Length)
					{
						list_mats.Add(sharedWaterMaterial);
					}
					else if(mat.name.LastIndexOf("_wat2") == length - "_wat2".Length)
					{
						list_mats.Add(sharedWaterMaterial2);
					}
					else if(mat.name.LastIndexOf("_wat3") == length - "_wat3".Length)
					{
						list_mats.Add(sharedWaterMaterial3);
					}
					else if(mat.name.LastIndexOf("_sea") == length - "_sea".Length)
					{
						list_mats.Add(sharedSeaMaterial);
					}
					else if(mat.name.LastIndexOf("_sea2") == length - "_sea2".Length)
					{
						list_mats.Add(sharedSeaMaterial2);
					}
					else if(mat.name.LastIndexOf("_opa") == length - "_opa".Length)
					{
						mat.shader = GetOpaqueShader();
						list_mats.Add(mat);
					}
					else if(mat.name.LastIndexOf("_cut") == length - "_cut".Length)
					{
						mat.shader = GetCutOutShader();
						list_mats.Add(mat);
					}
					else if(mat.name.LastIndexOf("_hgt") == length - "_hgt".Length)
					{
						mat.shader = GetHightFogShader();
						list_mats.Add(mat);
					}
					else if(mat.name.LastIndexOf("_oil") == length - "_oil".Length)
					{
						list_mats.Add(sharedOilMaterial);
					}
					else if(mat.name.LastIndexOf("_spe") == length - "_spe".Length)
					{
						mat.shader = GetSpecularShader();
						list_mats.Add(mat);
					}
					else if(mat.name.Contains("_watColoring")
						&& mat.name.LastIndexOf("_watColoring") == length - "_watColoring".Length)
					{
						list_mats.Add(sharedWaterMaterialColoring);
						if(mat.HasProperty("_WaterColor"))
						{
							if(sharedWaterMaterialColoring.HasProperty("_WaterColor"))
							{
								sharedWaterMaterialColoring.SetColor("_WaterColor", mat.GetColor("_WaterColor"));
							}
							if(sharedWaterMaterialColoring.HasProperty("_HighColor"))
							{
								sharedWaterMaterialColoring.SetColor("_HighColor", mat.GetColor("_HighColor"));
							}
							if(sharedWaterMaterialColoring.HasProperty("_Low2Color"))
							{
								sharedWaterMaterialColoring.SetColor("_Low2Color", mat.GetColor("_Low2Color"));
							}
						}
					}
					else
					{
						list_mats.Add(mat);
					}
				}
				
				rend.sharedMaterials = list_mats.ToArray();
				rend.materials = rend.sharedMaterials;
				
				if(add_collider)
				{
					MeshCollider collider = combContainer.combinedObj.AddComponent<MeshCollider>();
					collider.sharedMesh = combContainer.combinedObj.GetComponent<MeshFilter>().sharedMesh;
					
					//MeshRendererはOFF
					combContainer.combinedObj.GetComponent<MeshRenderer>().enabled = false;
				}
			}
		}
		
		// Registers each object on the CombinedMesh list matching its type.
		foreach(var combine_conts in containers)
		{
			foreach(var combContainer in combine_conts)
			{
				switch(combContainer.combineType)
				{
					case CombineType.Draw:
					cm_mesh.draw.Add(combContainer.combinedObj);
					break;
					case CombineType.CollisionAll:
					cm_mesh.hitAll.Add(combContainer.combinedObj);
					break;
					case CombineType.CollisionChara:
					cm_mesh.hitChara.Add(combContainer.combinedObj);
					break;
				}
			}
		}
		
		// The first-pass batch meshes are destroyed now that their data has been combined into the
		// final meshes.
		foreach(var de in destroy_meshs)
		{
			de.Clear();
			Object.DestroyImmediate(de, true);
		}
		
		return cm_mesh;
	}
    
	/// <summary>
	/// Field bounds in world units centred on the origin; a 10x8 grid gives Rect(-10, -8, 20, 16).
	/// </summary>
	public Rect GetRect()
	{
		float w = mapChipXSize * meter;
		float h = mapChipZSize * meter;
		return new Rect(-w * 0.5f, -h * 0.5f, w, h);
	}

	/// <summary>
	/// Indexes the three container lists in CombineMeshs; Max is not used as a type.
	/// </summary>
	private enum CombineType
	{
		Draw,
		CollisionAll,
		CollisionChara,
		Max
	};
	/// <summary>
	/// One batch of instances sharing a material, kept under 65535 total vertices by the caller.
	/// </summary>
	private class CombineObject
	{
		public Mesh combinedMesh = null;
		public List<CombineInstance> instances = new List<CombineInstance>();

		public int GetTotalVertexNum()
		{
			int total = 0;
			foreach(CombineInstance instance in instances)
			{
				total += instance.mesh.vertexCount;
			}
			return total;
		}
		public void CombineMesh(bool mergeSubMesh, bool useMatrices)
		{
			combinedMesh = new Mesh();
			combinedMesh.CombineMeshes(instances.ToArray(), mergeSubMesh, useMatrices);
		}
	};

	/// <summary>
	/// All first-pass batches for one source material.
	/// </summary>
	private class CombineContainer
	{
		public Material material;
		public List<CombineObject> combines = new List<CombineObject>();
	};
	/// <summary>
	/// One final output object from the second pass: mixed materials, one submesh per instance, one
	/// collision type.
	/// </summary>
	private class CombineContainer2
	{
		public CombineType combineType = CombineType.Draw;
		public GameObject combinedObj;
		public List<Material> mats = new List<Material>();
		public List<CombineInstance> instances = new List<CombineInstance>();
		public int GetTotalVertexNum()
		{
			int total = 0;
			foreach(CombineInstance instance in instances)
			{
				total += instance.mesh.vertexCount;
			}
			return total;
		}
	};

	/// <summary>
	/// The full shader when IsRenderingAll is set, otherwise the Low one; the cutout and height-fog
	/// getters follow the same rule.
	/// </summary>
	private Shader GetOpaqueShader()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			return opaqueShader;
		}
		else
		{
			return opaqueShaderLow;
		}
	}

	private Shader GetCutOutShader()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			return cutoutShader;
		}
		else
		{
			return cutoutShaderLow;
		}
	}

	private Shader GetHightFogShader()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			return hightFogShader;
		}
		else
		{
			return hightFogShaderLow;
		}
	}

	/// <summary>
	/// Returned regardless of quality, since there is no low variant.
	/// </summary>
	private Shader GetSpecularShader()
	{
		return specularShader;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Applies the quality setting to the shared water materials, then walks every child renderer
	/// to find animated surfaces by name, collect projector and fog materials, and reset the
	/// shaders of the rest. Name tests run from specific to general: WaterSurfaceJapan,
	/// WaterSurface3 and WaterSurfaceColoring are caught before the plain Water test, and
	/// SeaSurface2 before SeaSurface. It ends by pushing the field rect into the projector
	/// materials.
	/// </summary>
	public void SetupMaterials()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			sharedWaterMaterial.shader = waterShader;
			sharedWaterMaterial2.shader = waterShader;
			sharedWaterMaterial3.shader = waterShader;
			sharedWaterMaterialColoring.shader = waterShaderColoring;
		}
		else
		{
			sharedWaterMaterial.shader = waterShaderLow;
			sharedWaterMaterial2.shader = waterShaderLow;
			sharedWaterMaterial3.shader = waterShaderLow;
			sharedWaterMaterialColoring.shader = waterShaderColoringLow;
		}

		foreach(Renderer r in base.GetComponentsInChildren<Renderer>())
		{
			foreach(Material m in r.sharedMaterials)
			{
				if(m == null) continue;
				// Already registered projector and fog materials are skipped, so calling this
				// again after a quality change adds no duplicates.
				if(this.projectorMaterials.IndexOf(m) != -1)
				{
					continue;
				}
				if(this.hightFogMaterials.IndexOf(m) != -1)
				{
					continue;
				}
				bool is_other_process = false;
				if(m.name.Contains("WaterSurfaceJapan"))
				{
					is_other_process = true;
					this.water2 = m;
				}
				else if(m.name.Contains("WaterSurface3"))
				{
					is_other_process = true;
					this.water3 = m;
				}
				else if(m.name.Contains("WaterSurfaceColoring"))
				{
					is_other_process = true;
					this.waterColoring = m;
				}
				else if(m.name.Contains("Water"))
				{
					is_other_process = true;
					int length = m.name.Length;
					// Among Water materials, one ending in _watKeep gets its own slot; any other
					// fills water.
					if(m.name.Contains("_watKeep")
						&& m.name.LastIndexOf("_watKeep") == length - "_watKeep".Length)
					{
						waterKeep = m;
					}
					else
					{
						this.water = m;
					}
				}
				else if(m.name.Contains("SeaSurface2"))
				{
					is_other_process = true;
					this.sea2 = m;
				}
				else if(m.name.Contains("SeaSurface"))
				{
					is_other_process = true;
					this.sea = m;
				}
				else if(m.name.Contains("wave"))
				{
					is_other_process = true;
					this.wave = m;
				}
				else if(m.shader.name.Contains("Custom/Stage/OilSurface"))
				{
					is_other_process = true;
					if(m.name.Contains("Volcano_surface"))
					{
						this.volcano = m;
					}
					else
					{
						this.oil = m;
					}
				}
				else if(m.HasProperty("_StageRect"))
				{
					this.projectorMaterials.Add(m);
				}
				else if(m.HasProperty("_FlickTex"))
				{
					this.hightFogMaterials.Add(m);
				}
				// Animated materials keep their shaders; all others, projector and fog ones
				// included, go through SetShaders.
				if(!is_other_process)
				{
					SetShaders(m);
				}
			}
		}
		this.ResetProjectorRect();
	}

	/// <summary>
	/// Shader-only pass used by SetupFromModel. Suffixed materials get the quality-dependent shader
	/// and others go through SetShaders. Unlike SetupMaterials, it touches only the first shared
	/// water material and registers nothing for animation.
	/// </summary>
	public void ApplyMaterial()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			sharedWaterMaterial.shader = waterShader;
		}
		else
		{
			sharedWaterMaterial.shader = waterShaderLow;
		}

		foreach(Renderer r in base.GetComponentsInChildren<Renderer>())
		{
			foreach(Material m in r.sharedMaterials)
			{
				if(m == null) continue;
				var length = m.name.Length;
				if(m.name.LastIndexOf("_opa") == length - "_opa".Length)
				{
					m.shader = GetOpaqueShader();
				}
				else if(m.name.LastIndexOf("_cut") == length - "_cut".Length)
				{
					m.shader = GetCutOutShader();
				}
				else if(m.name.LastIndexOf("_hgt") == length - "_hgt".Length)
				{
					m.shader = GetHightFogShader();
				}
				else if(m.name.LastIndexOf("_spe") == length - "_spe".Length)
				{
					m.shader = GetSpecularShader();
				}
				else
				{
					SetShaders(m);
				}
			}
		}
	}

	/// <summary>
	/// Sets _LowColor to the midpoint of the stage environment's back and top colours, or to black
	/// without stage data or environment. E.g. back (0.2, 0.2, 0.4) and top (0.6, 0.6, 0.8) give
	/// (0.4, 0.4, 0.6). Projector and fog materials are left alone.
	/// </summary>
	public void UpdateMaterials(StageData stageData)
	{
		Color topColor = Color.black;
		Color backColor = Color.black;

		if(stageData != null)
		{
			GlobalDataManager.StageEnvironment env = StageManager.GetEnvironment(stageData);
			if(env != null)
			{
				topColor = env.topColor;
				backColor = env.backColor;
			}
		}

		foreach(Renderer r in base.GetComponentsInChildren<Renderer>())
		{
			foreach(Material m in r.sharedMaterials)
			{
				if(m == null) continue;
				if(projectorMaterials.IndexOf(m) != -1)
				{
					continue;
				}
				if(hightFogMaterials.IndexOf(m) != -1)
				{
					continue;
				}
				if(m.HasProperty("_LowColor"))
				{
					m.SetColor("_LowColor", Color.Lerp(backColor, topColor, 0.5f));
				}
			}
		}
	}

	/// <summary>
	/// Scales GetRect by meter again before handing it to the projector shaders: a 10x8 grid gives
	/// _StageRect (-20, -16, 40, 32). SetupMaterials and SetupProjectorTexture call it after sizes
	/// or textures change.
	/// </summary>
	public void ResetProjectorRect()
	{
		Rect rect = GetRect();
		Vector4 stageRect = new Vector4(rect.x * meter, rect.y * meter, rect.width * meter, rect.height * meter);
		foreach(Material m in this.projectorMaterials)
		{
			m.SetVector("_StageRect", stageRect);
		}
	}

	/// <summary>
	/// Materials with a suffix that CombineMeshs or the setup methods handle keep their shader. For
	/// the rest, any (Low) tag is stripped from the shader name to find the full shader, e.g.
	/// Custom/Foo(Low) becomes Custom/Foo. On low quality the (Low) variant replaces it when one
	/// exists; if no shader matches, the shader is unchanged.
	/// </summary>
	private void SetShaders(Material mat)
	{
		string name = mat.name;
		if(name.EndsWith("_opa") || name.EndsWith("_cut") || name.EndsWith("_hgt")
				|| name.EndsWith("_spe") || name.EndsWith("_wat") || name.EndsWith("_wat2")
				|| name.EndsWith("_wat3") || name.EndsWith("_watColoring"))
		{
			return;
		}

		//何故か何も付いていないシェーダーが使われていた場合
		{
			string org_shader_name = mat.shader.name.Replace("(Low)", string.Empty);
			Shader s = Shader.Find(org_shader_name);
			if(s != null)
			{
				mat.shader = s;
				if(!Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
				{
					Shader low_shader = Shader.Find(org_shader_name + "(Low)");
					if(low_shader != null)
					{
						mat.shader = low_shader;
					}
				}
			}
		}

		// The keyword swap keeps the on/off state restorable: low quality moves PROJECTOR_ON and
		// STAGE_FOG_ON to their backup names, and full quality re-enables them from the backups.
		// The backup keywords stay enabled after restoring.
		var keywords = mat.shaderKeywords;
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			if(keywords.Contains(PROJECTOR_BACKUP_KEYWORD))
			{
				mat.EnableKeyword(PROJECTOR_KEYWORD);
			}

			if(keywords.Contains(STAGE_FOG_BACKUP_KEYWORD))
			{
				mat.EnableKeyword(STAGE_FOG_KEYWORD);
			}
		}
		else
		{
			if(keywords.Contains(PROJECTOR_KEYWORD))
			{
				mat.DisableKeyword(PROJECTOR_KEYWORD);
				mat.EnableKeyword(PROJECTOR_BACKUP_KEYWORD);
			}

			if(keywords.Contains(STAGE_FOG_KEYWORD))
			{
				mat.DisableKeyword(STAGE_FOG_KEYWORD);
				mat.EnableKeyword(STAGE_FOG_BACKUP_KEYWORD);
			}
		}
	}

	/// <summary>
	/// Per-frame scrolling driven by TimeManager's DeltaTime3D. Water and sea advance 0.2 per unit
	/// and wrap at 5, one cycle per 25 units; the volcano advances 0.1 and wraps every 50.
	/// </summary>
	private void Update()
	{
		if(water != null || water2 != null || water3 != null || waterColoring != null
				|| waterKeep != null || sea != null || sea2 != null || wave != null || oil != null
				|| volcano != null)
		{
			waterOffset.x += 0.2f * Singleton<TimeManager>.I.DeltaTime3D;
			if(waterOffset.x > 5f)
			{
				waterOffset.x -= 5f;
			}

			if(volcano != null)
			{
				volcanoOffset.x += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
				if(volcanoOffset.x > 5f)
				{
					volcanoOffset.x -= 5f;
				}
			}

			waveOffset.y += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
			if(waveOffset.y > 5f)
			{
				waveOffset.y -= 5f;
			}

			if(water != null)
			{
				water.SetTextureOffset("_MainTex", waterOffset);
				water.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(water2 != null)
			{
				water2.SetTextureOffset("_MainTex", waterOffset);
				water2.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(water3 != null)
			{
				water3.SetTextureOffset("_MainTex", waterOffset);
				water3.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(waterColoring != null)
			{
				waterColoring.SetTextureOffset("_MainTex", waterOffset);
				waterColoring.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(waterKeep != null)
			{
				waterKeep.SetTextureOffset("_MainTex", waterOffset);
				waterKeep.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(sea != null)
			{
				sea.SetTextureOffset("_MainTex", waterOffset);
				sea.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(sea2 != null)
			{
				sea2.SetTextureOffset("_MainTex", waterOffset);
				sea2.SetTextureOffset("_NormalTex", waterOffset);
			}
			if(oil != null)
			{
				oil.SetTextureOffset("_Normal1Tex", waterOffset);
				// The second normal map moves on a circle through waterOffset.x/5 of a full turn,
				// so the angle reaches 360 degrees exactly when the offset wraps and the motion
				// stays continuous. At offset 1.25 it is 90 degrees, giving (1, 0).
				float sin = Mathf.Sin(waterOffset.x / 5f * 360f * Mathf.Deg2Rad);
				float cos = Mathf.Cos(waterOffset.x / 5f * 360f * Mathf.Deg2Rad);
				oil.SetTextureOffset("_Normal2Tex", new Vector2(sin, cos));
			}

			if(volcano != null)
			{
				volcano.SetTextureOffset("_Normal1Tex", volcanoOffset);
				float sin = Mathf.Sin(volcanoOffset.x / 5f * 360f * Mathf.Deg2Rad);
				float cos = Mathf.Cos(volcanoOffset.x / 5f * 360f * Mathf.Deg2Rad);
				volcano.SetTextureOffset("_Normal2Tex", new Vector2(sin, cos));
			}
		}

		// The wave offset advances only inside the block above, which always runs when wave is
		// set.
		if(wave != null)
		{
			wave.mainTextureOffset = waveOffset;
		}

		// Projector offsets wrap at 1 on each axis; [1] advances at half the rate of [0].
		_offsets[0] += this.projectorVelocity * Singleton<TimeManager>.I.DeltaTime3D;
		_offsets[1] += this.projectorVelocity * 0.5f * Singleton<TimeManager>.I.DeltaTime3D;
		if(_offsets[0].x > 1f)
			_offsets[0] -= new Vector2(1f, 0f);
		if(_offsets[0].y > 1f)
			_offsets[0] -= new Vector2(0f, 1f);
		if(_offsets[1].x > 1f)
			_offsets[1] -= new Vector2(1f, 0f);
		if(_offsets[1].y > 1f)
			_offsets[1] -= new Vector2(0f, 1f);

		foreach(Material m in this.projectorMaterials)
		{
			m.SetTextureOffset("_MainTex", _offsets[0]);
			m.SetTextureOffset("_ProjectorTex", _offsets[1]);
		}

		foreach(Material m in this.hightFogMaterials)
		{
			m.SetTextureOffset("_FlickTex", _offsets[1]);
		}
	}

	/// <summary>
	/// Releases what the field created and returns the shared materials it changed to neutral
	/// offsets and colours, since those changes would otherwise remain on every renderer using
	/// them.
	/// </summary>
	private void OnDestroy()
	{
		if(base.GetComponent<MeshFilter>())
		{
			Mesh m = base.GetComponent<MeshFilter>().sharedMesh;
			UnityEngine.GameObject.DestroyImmediate(m, true);
		}

		// Effects are handed back only while EffectManager is still valid; the list is cleared
		// either way.
		if(Singleton<EffectManager>.IsValid())
		{
			foreach(EffectController effectCtrl in chipEffects)
			{
				Singleton<EffectManager>.I.Destroy(effectCtrl);
			}
		}
		chipEffects.Clear();

		if(water != null)
		{
			water.SetTextureOffset("_MainTex", Vector2.zero);
			water.SetTextureOffset("_NormalTex", Vector2.zero);

			if(water.HasProperty("_LowColor"))
			{
				water.SetColor("_LowColor", Color.white);
			}
		}
		if(water2 != null)
		{
			water2.SetTextureOffset("_MainTex", Vector2.zero);
			water2.SetTextureOffset("_NormalTex", Vector2.zero);

			if(water2.HasProperty("_LowColor"))
			{
				water2.SetColor("_LowColor", Color.white);
			}
		}
		if(water3 != null)
		{
			water3.SetTextureOffset("_MainTex", Vector2.zero);
			water3.SetTextureOffset("_NormalTex", Vector2.zero);

			if(water3.HasProperty("_LowColor"))
			{
				water3.SetColor("_LowColor", Color.white);
			}
		}
		if(waterColoring != null)
		{
			waterColoring.SetTextureOffset("_MainTex", Vector2.zero);
			waterColoring.SetTextureOffset("_NormalTex", Vector2.zero);

			if(waterColoring.HasProperty("_LowColor"))
			{
				waterColoring.SetColor("_LowColor", Color.white);
			}

			if(waterColoring.HasProperty("_Low2Color"))
			{
				waterColoring.SetColor("_Low2Color", Color.white);
			}

			if(waterColoring.HasProperty("_HighColor"))
			{
				waterColoring.SetColor("_HighColor", Color.white);
			}

			if(waterColoring.HasProperty("_WaterColor"))
			{
				waterColoring.SetColor("_WaterColor", Color.white);
			}
		}
		if(waterKeep != null)
		{
			waterKeep.SetTextureOffset("_MainTex", Vector2.zero);
			waterKeep.SetTextureOffset("_NormalTex", Vector2.zero);
		}
		if(sea != null)
		{
			sea.SetTextureOffset("_MainTex", Vector2.zero);
			sea.SetTextureOffset("_NormalTex", Vector2.zero);
		}
		if(sea2 != null)
		{
			sea2.SetTextureOffset("_MainTex", Vector2.zero);
			sea2.SetTextureOffset("_NormalTex", Vector2.zero);
		}
		if(oil != null)
		{
			oil.SetTextureOffset("_MainTex", Vector2.zero);
			oil.SetTextureOffset("_Normal1Tex", Vector2.zero);
			oil.SetTextureOffset("_Normal2Tex", Vector2.zero);
		}
		if(wave != null)
		{
			wave.mainTextureOffset = Vector2.zero;
		}

		// Projector materials go back to a unit rect, zero offsets, no projector texture and alpha
		// 0.15 before the list is cleared.
		Vector4 stageRect = new Vector4(0f, 0f, 1f, 1f);
		foreach(Material m in this.projectorMaterials)
		{
			if(m == null) continue;
			m.SetVector("_StageRect", stageRect);
			m.SetTextureOffset("_MainTex", Vector2.zero);
			m.SetTextureOffset("_ProjectorTex", Vector2.zero);
			m.SetTexture("_ProjectorTex", null);
			m.SetFloat("_Alpha", 0.15f);
		}
		this.projectorMaterials.Clear();

		foreach(Material m in this.hightFogMaterials)
		{
			m.SetTextureOffset("_FlickTex", Vector2.zero);
		}
		this.hightFogMaterials.Clear();

		if(attributePlane != null)
		{
			Destroy(attributePlane);
			attributePlane = null;
		}
		if(attributeTexture)
		{
			Destroy(attributeTexture);
			attributeTexture = null;
		}
	}

	/// <summary>
	/// Maps a world position to the attribute texture: w = mapChipXSize*2 world units, so x in
	/// -w/2..w/2 becomes 0..1 and then a pixel. For a 10-wide grid, x 0 gives 0.5 and pixel 10 of
	/// 20. Returns white when no texture exists, and for textures from CreateTexture, positions
	/// past the edge read the clamped border.
	/// </summary>
	public Color32 GetAttributeColor(float x, float z)
	{
		if(attributeTexture != null)
		{
			float w = mapChipXSize * 2;
			float h = mapChipZSize * 2;

			float _x = (x + w * 0.5f) / w;
			float _y = (z + h * 0.5f) / h;
			return attributeTexture.GetPixel(Mathf.FloorToInt((attributeTexture.width) * _x), Mathf.FloorToInt((attributeTexture.height) * _y));
		}
		return Color.white;
	}

	/// <summary>
	/// Corners of the inner grid on the ground plane, in the order (-x,-z), (+x,-z), (-x,+z),
	/// (+x,+z).
	/// </summary>
	public Vector3[] GetInsideModelEdgePoints()
	{
		float w = mapChipXSize * meter;
		float h = mapChipZSize * meter;
		return new Vector3[]{
			new Vector3(-w * 0.5f, 0f, -h * 0.5f),
			new Vector3(w * 0.5f, 0f, -h * 0.5f),
			new Vector3(-w * 0.5f, 0f, h * 0.5f),
			new Vector3(w * 0.5f, 0f, h * 0.5f)
		};
	}

	/// <summary>
	/// The same corners widened by outsideSize chips on each side: a 10x8 grid with outsideSize 5
	/// gives x ±20 and z ±18.
	/// </summary>
	public Vector3[] GetOutsideModelEdgePoints()
	{
		float w = (mapChipXSize + outsideSize * 2) * meter;
		float h = (mapChipZSize + outsideSize * 2) * meter;
		return new Vector3[]{
			new Vector3(-w * 0.5f, 0f, -h * 0.5f),
			new Vector3(w * 0.5f, 0f, -h * 0.5f),
			new Vector3(-w * 0.5f, 0f, h * 0.5f),
			new Vector3(w * 0.5f, 0f, h * 0.5f)
		};
	}

	/// <summary>
	/// A null texture also sets a white colour with zero alpha so nothing is projected; the rect is
	/// refreshed either way.
	/// </summary>
	public void SetupProjectorTexture(Texture2D tex)
	{
		foreach(Material m in this.projectorMaterials)
		{
			m.SetTexture("_ProjectorTex", tex);
		}

		if(tex == null)
		{
			SetupProjectorColor(Color.white, 0f);
		}
		ResetProjectorRect();
	}

	public void SetupProjectorColor(Color color, float alpha)
	{
		foreach(Material m in this.projectorMaterials)
		{
			m.SetColor("_Color", color);
			m.SetFloat("_Alpha", alpha);
		}
	}

	/// <summary>
	/// Editor aid: red 10-unit posts at the inner corners, blue posts at the outer corners.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Vector3[] insidePoints = GetInsideModelEdgePoints();
		foreach(Vector3 point in insidePoints)
		{
			Gizmos.DrawLine(point, point + Vector3.up * 10f);
		}

		Gizmos.color = Color.blue;
		Vector3[] outsidePoints = GetOutsideModelEdgePoints();
		foreach(Vector3 point in outsidePoints)
		{
			Gizmos.DrawLine(point, point + Vector3.up * 10f);
		}
	}
}
