/*
 * Holds one roulette section's parameters and the 3D reward model shown on its board, parented
 * under m_ItemRoot on the StageAction layer. Setup(info) loads the model from the reward path,
 * finds the board's aura child by name, switches the board material to an add-colour shader and
 * scales the model to fit a maximum bounding box. The second Setup overload takes a ready-made
 * item at a fixed 0.6 scale. The Play methods tint the material's _Color (light, post-light or
 * black), toggle the aura and spawn effects. SetSubItem and ExChangeItem swap between the main and
 * secondary models.
 */
using UnityEngine;

/// <summary>
/// ドカーンのセクションを制御・保持するクラス
/// </summary>
public class UI_RouletteSection : MonoBehaviour
{
	public int ID
	{
		get
		{
			// Returns -1 until a Setup overload has stored parameters.
			if( m_Param != null )
			{
				return m_Param.id;
			}

			return -1;
		}
	}

	/// <summary>
	/// 表示すべき対象(枠とアイテムをひとまとめにしてるので、Item.gameObjectそのまま利用するとサンプリングしてしまう)
	/// </summary>
	/// <value>The item.</value>
	public GameObject Item
	{
		get
		{
			return m_Item;
		}

		private set
		{
			m_Item = value;
		}
	}

    /// <summary>
    /// オーラエフェクト
    /// </summary>
    public GameObject AuraEffect
    {
        get { return m_Effect; }
    }

    /// <summary>
    /// 大当たりタイプか？
    /// </summary>
    public bool IsBigHit
    {
        get
        {
            // Returns false before Setup.
            return m_Param != null && m_Param.type == RouletteModel.Section.Type.BIG_HIT;
        }
    }

    /// <summary>
    /// Null until one of the Setup overloads runs.
    /// </summary>
    private RouletteModel.Section m_Param;    // 保持するドカーンのセクションパラメータ

    [SerializeField]
    private GameObject m_ItemRoot;

    /// <summary>
    /// Tint used by PlayPickAnim. PlayPreReleaseAnim uses PostLightColor, while Setup(info) and
    /// PlayReleaseAnim use NormalColor (black).
    /// </summary>
    [SerializeField]
    private Color LightColor = new Color(0.25f , 0.25f, 0.25f, 1f);

    [SerializeField]
    private Color PostLightColor = new Color(0.1f, 0.1f, 0.1f, 1f);

    private readonly Color NormalColor = Color.black;
	
    [SerializeField]
	private Vector3 MaxBBSize = new Vector3(0.4f, 0.4f, 0.4f);
	
	[SerializeField]
    private Vector3 BaseScale = new Vector3(0.6f ,0.6f , 0.6f);
    
	[SerializeField]
    private Quaternion WeaponRotate = Quaternion.Euler(-45f , 0f , 90f);

    private GameObject m_Item;
    private GameObject m_ItemSub;
    /// <summary>
    /// Found by name in Setup(info) and stays null when no matching child exists, so every use
    /// checks for null.
    /// </summary>
    private GameObject m_Effect;        // 始めアクティブで表示されるエフェクト

    private string m_ItemPath;        // モデルパス

    /// <summary>
    /// 初期化
    /// </summary>
    public void Setup(RouletteModel.Section info)
    {
        m_Param = info;

        // モデルのロード
        string path = GetRewardModelPath();

        // If the load fails, no model is attached, but the shader and colour are still set below.
        GameObject item = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;

        // A board named "board3", for example, looks for a child named "poly_3".
        string name = this.name.Replace("board", string.Empty);
        Transform effTr = this.transform.FindChild("poly_" + name);

        if (effTr != null)
        {
            m_Effect = effTr.gameObject;
            //レイヤー
            m_Effect.gameObject.layer = (LayerMask.NameToLayer("StageAction"));
        }

        //画像の取得と初期化
        this.gameObject.renderer.material.shader = Shader.Find("Custom/Opaque Add Color");
        this.gameObject.renderer.material.SetColor("_Color", NormalColor);

        if (item != null)
        {
            this.Item = item;
            this.Item.transform.parent = m_ItemRoot.transform;
            this.Item.transform.localPosition = Vector3.zero;

            if (info.reward.PresentType == PresentModel.Param.TypeIndex.Weapon)
            {
                // 武器モデルは形状が少し特殊なので回転補正をかける
                this.Item.transform.localRotation = this.WeaponRotate;
            }
            else
            {
                this.Item.transform.localRotation = Quaternion.identity;
            }

            // Runs after parenting and rotation, so the world-space bounds used for the fit
            // reflect m_ItemRoot's transform.
            this.Item.transform.localScale = this.CalculateScale(this.Item);

			Util.SetLayerInChildren(this.Item.transform, "StageAction");

        }
    }

	/// <summary>
	/// スケールを計算して返す
	/// </summary>
	private Vector3 CalculateScale(GameObject item)
	{
		// アイテムモデルのバウンディングボックスの大きさから比率を計算する
		Renderer[] renderers = item.GetComponentsInChildren<Renderer>(true);
		// A model with no renderers keeps its prefab scale, and BaseScale is not applied.
		if( renderers.Length <= 0 )
		{
			return item.transform.localScale;
		}
		
		Bounds bb = this.CalculateBounds(renderers);
		
		// Each factor only shrinks. With extents (0.8, 0.2, 0.4) and a limit of 0.4, x becomes 0.5
		// and y and z stay 1, because dz is 0 and not above 0. So s is 0.5 and the result is 0.3
		// on every axis.
		float dx = bb.extents.x - this.MaxBBSize.x;
		float x = 1;
		if( dx > 0 )
		{
			x = this.MaxBBSize.x / bb.extents.x;
		}
		
		float dy = bb.extents.y - this.MaxBBSize.y;
		float y = 1;
		if( dy > 0 )
		{
			y = this.MaxBBSize.y / bb.extents.y;
		}
		
		float dz = bb.extents.z - this.MaxBBSize.z;
		float z = 1;
		if( dz > 0 )
		{
			z = this.MaxBBSize.z / bb.extents.z;
		}
		
		// Taking the smallest factor for all axes keeps the model's proportions.
		float s = Mathf.Min(x, y);
		s = Mathf.Min(s, z);

		return new Vector3(s * this.BaseScale.x, s * this.BaseScale.y, s * this.BaseScale.z);
	}

    /// <summary>
    /// モデル全体のバウンディングボックスを計算する
    /// </summary>
    private Bounds CalculateBounds(Renderer[] renderers)
    {
        if (renderers == null || renderers.Length <= 0)
        {
            return default(Bounds);
        }

        // Starts from the first renderer's box instead of default(Bounds), so the world origin is
        // not pulled into the result.
        Bounds bb = new Bounds(renderers[0].bounds.center, renderers[0].bounds.size);

        for (int i = 1; i < renderers.Length; i++)
        {
            Renderer r = renderers[i];
            Bounds other = r.bounds;
            bb.Encapsulate(other);
        }

        return bb;
    }

    
    /// <summary>
    /// Textureを設定する
    /// </summary>
    public void SetTexture(Texture tex)
    {
        if (tex != null)
        {
            this.gameObject.renderer.material.mainTexture = tex;
        }
    }

    /// <summary>
    /// 枠からはみでる用のエフェクトを生成する
    /// </summary>
    public void CreateEffect(int eId)
    {
        // Needs a positive id and an aura object. The new effect is placed beside the aura, with
        // the aura's local rotation.
        if (eId > 0 && AuraEffect != null)
        {
            string path = AssetModel.Effect.GetAssetPath(eId);

            GameObject obj = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(path)) as GameObject;

            if (obj != null)
            {
                obj.transform.SetParent(AuraEffect.gameObject.transform.parent.transform);
                obj.transform.localRotation = AuraEffect.transform.localRotation;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                obj.SetActive(true);
				Util.SetLayerInChildren(obj.transform, LayerMask.NameToLayer("StageAction"));
			}
        }
    }

    /// <summary>
    /// 抽選の時にセットアップする
    /// </summary>
    public void Setup(RouletteModel.Section info, GameObject item)
    {
        // Unlike Setup(info), this skips bounds fitting and uses a fixed 0.6 scale.
        if (item != null)
        {
            this.Item = item;
            this.Item.transform.parent = m_ItemRoot.transform;
            this.Item.transform.localPosition = Vector3.zero;
            this.Item.transform.rotation = Quaternion.identity;
            // This follows the world rotation set above, so the rotation that remains is identity
            // relative to m_ItemRoot.
            this.Item.transform.localRotation = Quaternion.identity;
            this.Item.transform.localScale = Vector3.one * 0.6f;
			Util.SetLayerInChildren(this.Item.transform, "StageAction");
		}

        //画像の取得と初期化
        this.gameObject.renderer.material.shader = Shader.Find("Custom/Opaque Add Color");
        // Resets the tint to black and hides the aura. m_Param is assigned only after this.
        this.PlayReleaseAnim();
        m_Param = info;
    }


    /// <summary>
    /// 武器の時にセットアップする
    /// 　大当たり時に2個目の当たり外れグラフィックを入れる
    /// </summary>
    public void SetSubItem(GameObject obj)
    {
        if (obj != null)
        {
            m_ItemSub = obj;
            m_ItemSub.transform.parent = m_ItemRoot.transform;
            m_ItemSub.transform.localPosition = Vector3.zero;
            m_ItemSub.transform.rotation = Quaternion.identity;
            m_ItemSub.transform.localRotation = Quaternion.identity;
            m_ItemSub.transform.localScale = Vector3.one * 0.6f;
			Util.SetLayerInChildren(m_ItemSub.transform, "StageAction");
			// Starts hidden until ExChangeItem(true) shows it in place of Item.
			m_ItemSub.SetActive(false);
        }
    }

    /// <summary>
    /// 報酬モデルのアセットパスを取得する
    /// </summary>
    public string GetRewardModelPath()
    {
        // Stays empty when there are no parameters or no reward.
        string path = string.Empty;

        if (m_Param != null && m_Param.reward != null)
        {
            path = RouletteModel.GetRewardModelPath(m_Param.reward);
        }

        return path;
    }

    /// <summary>
    /// ドカーンモデルの入れ替え
    /// </summary>
    public void ExChangeItem(bool subFlag)
    {
        // Does nothing unless both the main and the secondary model are set.
        if (this.Item == null || m_ItemSub == null)
        {
            return;
        }

        this.Item.SetActive(!subFlag);
        m_ItemSub.SetActive(subFlag);
    }


    /// <summary>
    /// 事前にエフェクト再生を開始する
    /// </summary>
    public void PlayPickAnim(int effectId)
    {
		this.gameObject.renderer.material.SetColor("_Color", LightColor);
		EffectController effect = Singleton<EffectManager>.I.Create(effectId , this.m_ItemRoot.transform);
		Util.SetLayerInChildren(effect.transform, LayerMask.NameToLayer("StageAction"));
		if (m_Effect != null)
        {
            m_Effect.SetActive(true);
        }

    }

    public void PlayPreReleaseAnim()
    {
        // A dimmer tint than PlayPickAnim uses, and the aura is hidden again.
        this.gameObject.renderer.material.SetColor("_Color", PostLightColor);

        if (m_Effect != null)
        {
            m_Effect.SetActive(false);
        }
    }

    public void PlayReleaseAnim()
    {
        this.gameObject.renderer.material.SetColor("_Color", NormalColor);

        if (m_Effect != null)
        {
            m_Effect.SetActive(false);
        }
    }


    public void PlayHitAnim(int hitEffectId, int floatEffectId)
    {
		EffectController effect = Singleton<EffectManager>.I.Create(hitEffectId, this.m_ItemRoot.transform);
		Util.SetLayerInChildren(effect.transform, LayerMask.NameToLayer("StageAction"));

		EffectController effect1 = Singleton<EffectManager>.I.Create(floatEffectId , this.m_ItemRoot.transform);
        if (effect1 != null)
        {
			// The second effect is marked unmanaged and stays under m_ItemRoot.
			effect1.isManaged = false;
            effect1.transform.parent = this.m_ItemRoot.transform;
			Util.SetLayerInChildren(effect1.transform, LayerMask.NameToLayer("StageAction"));
        }
    }
}
