/*
 * Detail popup for one gacha stamp reward. It sets the title and text, then loads a large item
 * texture, an item model, or a weapon model asynchronously and shows it. A shown model spins
 * around its Y axis every frame while its root is active. Placement values are picked in Open and
 * applied when the load finishes. Loaded resources are released through ResourceManager when the
 * popup is destroyed.
 */
using UnityEngine;

public class UI_GachaStampDescription : UI_GachaStampDialogBase
{
	#region プロパティ

	[SerializeField]
	private UILabel		m_TitleLabel;		//!< タイトル

	[SerializeField]
	private UILabel		m_DescriptionLabel;	//!< 説明文

	[SerializeField]
	private UITexture	m_TextureImg;		//!< 読み込むリソース

	[SerializeField]
	private Transform	m_ModelRoot;		//!< 3Dモデル表示位置


	private Vector3 m_ModelPos = Vector3.zero;		//!< 3Dモデルのオフセット座標
	private Vector3 m_ModelRotation = Vector3.zero;	//!< 3Dモデルのオイラー角
	private Vector3 m_ModelScale = Vector3.zero;	//!< 3Dモデルの拡大率

	#endregion

	#region 関数

	public void Open(GachaStampDescription desc)
	{
		m_TitleLabel.text = desc.title;
		m_DescriptionLabel.text = desc.desc;

		// リソースの表示/非表示
		m_TextureImg.mainTexture = null;
		// Texture and model display are mutually exclusive by resType; any other value hides both.
		m_TextureImg.enabled = desc.resType == (int)GachaStampDescription.ResourceType.Texture;
		m_ModelRoot.gameObject.SetActive(desc.resType == (int)GachaStampDescription.ResourceType.Model3D);

		// パスを求める
		string path = string.Empty;
		// The item id is checked before the weapon id; if neither is positive, the path stays
		// empty and the stored placement values are left unchanged.
		if (desc.itemId > 0)
		{
			if (desc.resType == (int)GachaStampDescription.ResourceType.Texture)
			{
				path = ItemModel.GetLargeImagePath(desc.itemId);
			}
			else
			{
				m_ModelPos = Vector3.zero;
				m_ModelRotation = Vector3.zero;
				m_ModelScale = new Vector3(350.0f, 350.0f, 350.0f);
				path = ItemModel.GetModelPath(desc.itemId);
			}
		}
		else if (desc.weaponId > 0)
		{
			m_ModelPos = new Vector3(-80.0f, -40.0f, 0.0f);
			m_ModelRotation = new Vector3(330.0f, 90.0f, 270.0f);
			m_ModelScale = new Vector3(500.0f, 500.0f, 500.0f);
			path = WeaponModel.GetModelPath(desc.weaponId, false);
		}

		// isModel is the opposite of the texture flag, so every non-Texture type, including a
		// weapon, loads as a model.
		LoadRequest(path, !m_TextureImg.enabled);
		
		Open();
	}

	public void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	
	public void Update()
	{
		// 非表示だったら何もしない
		if (!m_ModelRoot.gameObject.activeSelf)
		{
			return;
		}
		
		// 回転させる
		var angle = m_ModelRoot.eulerAngles;
		// Turns 35 degrees per second whatever the frame rate.
		angle.y = angle.y + 35.0f * Time.deltaTime;
		m_ModelRoot.eulerAngles = angle;
	}

	private void LoadRequest(string path, bool isModel)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
		{
			// Unity's overloaded == is true after destruction, so a callback that arrives late
			// does nothing.
			if (this == null)
			{
				return;
			}
			
			if (asset.Error != App.Network.Error.NONE)
			{
				// Each error result sends the same request again.
				LoadRequest(path, isModel);
				return;
			}
			
			if (isModel)
			{
				GameObject obj = (GameObject)Instantiate(asset.asset);
				obj.transform.parent = m_ModelRoot;
				obj.transform.localPosition = m_ModelPos;
				// This sets the world rotation, not the rotation relative to m_ModelRoot.
				obj.transform.eulerAngles = m_ModelRotation;
				obj.transform.localScale = m_ModelScale;
				
				Util.SetLayerInChildren(obj.transform, LayerMask.NameToLayer("SystemGUI"));
			}
			else
			{
				m_TextureImg.mainTexture = (Texture2D)asset.asset;
			}
		}, true, false, true);
	}
	
	#endregion	// 関数
}
