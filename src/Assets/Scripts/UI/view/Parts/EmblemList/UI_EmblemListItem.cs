/*
 * One emblem row: it shows the text, grade sprite and image of an EmblemModel.Info and toggles its
 * own selection marker on click. It reports the emblem to the callback given to Setup, or null
 * when deselected. m_path holds the loaded image path, so the image reloads only when the emblem
 * changes.
 */
using System;
using UnityEngine;

public class UI_EmblemListItem : MonoBehaviour
{
	[SerializeField] private UITexture m_TextureEmblem;
	[SerializeField] private UILabel m_LabelText;
	[SerializeField] private UISprite m_SpriteGrade;
	[SerializeField] private GameObject m_SelectObject;

	private Action<EmblemModel.Info> m_onSelect;
	private EmblemModel.Info m_emblemInfo;

	private string m_path = string.Empty;

	/// <summary>
	/// 0 when no emblem is bound, matching the id the list treats as no emblem.
	/// </summary>
	public int EmblemId { get { return m_emblemInfo == null ? 0 : m_emblemInfo.emblemId; } }

	private void Destroy()
	{
		UnloadEmblem();
	}

	public void Setup(EmblemModel.Info emblem, bool isSelect, Action<EmblemModel.Info> onSelect)
	{
		m_emblemInfo = emblem;
		m_onSelect = onSelect;

		m_LabelText.text = emblem.comment;
		m_SpriteGrade.spriteName = emblem.SpriteGradeName;

		SetSelect(isSelect);

		var imagePath = emblem.LargeImagePath;

		// Rebinding the same emblem keeps its texture; a new path releases the old one first.
		if (m_path != imagePath)
		{
			UnloadEmblem();
			m_path = imagePath;
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_path, this, (asset) =>
			{
				if (this == null) return;

				Texture2D tex = asset.asset as Texture2D;
				if (tex != null)
				{
					m_TextureEmblem.gameObject.SetActive(true);
					m_TextureEmblem.mainTexture = tex;
				}
			}, true, false, true);
		}
	}

	private void OnButton(UnityEngine.Object obj)
	{
		bool isActive = m_SelectObject.gameObject.activeSelf;
		SetSelect(!isActive);
		// Deselecting passes null, which the list treats as clearing the selection.
		Util.SafeInvoke(m_onSelect, !isActive ? m_emblemInfo : null);
	}

	public void UnloadEmblem()
	{
		if (!string.IsNullOrEmpty(m_path))
		{
			m_TextureEmblem.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_path, this);
			m_TextureEmblem.gameObject.TrySetActive(false);
		}
		// Emptied in every case so the next Setup loads again.
		m_path = string.Empty;
	}

	public void SetSelect(bool isSelect)
	{
		m_SelectObject.gameObject.TrySetActive(isSelect);
	}
}
