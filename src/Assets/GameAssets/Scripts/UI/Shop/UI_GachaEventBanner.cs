/*
 * Shows one gacha banner. Setup stores the model and the tap handler, sets the texture from the
 * preloaded asset and sizes it by m_sizeConstraint, then fits the collider to it and chooses the
 * term labels by whether there is a caution. A tap passes this banner to the handler, and Height
 * gives bar plus texture height for layout.
 */
using UnityEngine;
using System;

public class UI_GachaEventBanner : MonoBehaviour
{
	[SerializeField]
	private UISprite spriteBar;

	[SerializeField]
	private UITexture textureBanner;

	[SerializeField]
	private BoxCollider boxCollider;

	[SerializeField]
	private UILabel m_termWithCaution;
	[SerializeField]
	private UILabel m_termWithoutCaution;
	[SerializeField]
	private UILabel m_caution;

	public IGachaBannerModel model { get; private set; }

	/// <summary>
	/// ボタンクリックイベント
	/// </summary>
	private Action<UI_GachaEventBanner> m_OnButton;

	public void Setup(UI_GachaEventBanner.IGachaBannerModel model, AssetsModel assets, Action<UI_GachaEventBanner> onClick)
	{
		this.model = model;
		this.m_OnButton = onClick;

		// The texture must already be in assets.results under model.PathBannerImg.
		this.Setup(assets.results[model.PathBannerImg]);

		// One of two term labels is shown: the with-caution label when Caution is non-empty,
		// otherwise the plain one.
		var hasCaution = !string.IsNullOrEmpty(model.Caution);
		this.m_termWithCaution.gameObject.SetActive(hasCaution);
		this.m_termWithoutCaution.gameObject.SetActive(!hasCaution);
		this.m_caution.gameObject.SetActive(hasCaution);
		this.m_termWithCaution.text = model.Term;
		this.m_termWithoutCaution.text = model.Term;
		this.m_caution.text = model.Caution;
	}

	private void Setup(AssetModel asset)
	{
		this.gameObject.SetActive(true);
		Texture2D tex = asset.asset as Texture2D;
		// Example: a 600x200 texture gives 3, so WIDTH with a widget width of 600 sets the height
		// to 200, and HEIGHT with a height of 100 sets the width to 300.
		float aspect = (float)tex.width / (float)tex.height;	// アスペクト比
		this.textureBanner.mainTexture = tex;
		// BOTH has no case, so the widget keeps its current size.
		switch (m_sizeConstraint)
		{
			case SizeConstraint.NONE:
				// なにもしない
				this.textureBanner.MakePixelPerfect();
				break;
			case SizeConstraint.WIDTH:
				// 高さを計算
				this.textureBanner.height = Mathf.RoundToInt(this.textureBanner.width / aspect);
				break;
			case SizeConstraint.HEIGHT:
				// 幅を計算
				this.textureBanner.width = Mathf.RoundToInt(this.textureBanner.height * aspect);
				break;
		}

		if (this.boxCollider != null && this.textureBanner != null)
		{
			// 一番上のコライダーをテクスチャの高さを書き換えるタイミングで調整
			var center = new Vector3(0, -this.textureBanner.localSize.y / 2f + this.textureBanner.transform.localPosition.y, 0);
			var size = new Vector3(this.textureBanner.localSize.x, this.textureBanner.localSize.y, 1);
			this.boxCollider.gameObject.SetActive(true);
			this.boxCollider.center = center;
			this.boxCollider.size = size;
		}
	}

	public void SetEnableHit(bool isEnable)
	{
		if (this.boxCollider != null)
		{
			this.boxCollider.enabled = isEnable;
		}
	}

	public void Close()
	{
		this.gameObject.SetActive(false);
	}

	public float Height
	{
		get
		{
			return this.spriteBar.height + this.textureBanner.height;
		}
	}

	public void SetBannerColor(Color color)
	{
		this.textureBanner.color = color;
	}

	public void SetActiveTimeIndicator(bool flg)
	{
		// hasCaution is false until Setup has set a model.
		var hasCaution = this.model != null && !string.IsNullOrEmpty(this.model.Caution);
		this.m_termWithCaution.gameObject.TrySetActive(flg && hasCaution);
		this.m_termWithoutCaution.gameObject.TrySetActive(flg && !hasCaution);
		this.m_caution.gameObject.SetActive(flg && hasCaution);
	}

	/// <summary>
	/// buttonObj is unused; the handler always receives this banner.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		if (this.m_OnButton != null)
		{
			this.m_OnButton(this);
		}
	}

	//***************************************
	// inner types
	//***************************************
	public interface IGachaBannerModel
	{
		string PathBannerImg { get; }
		GachaMaster.LINK_TYPE LinkType { get; }
		string NewsLinkUrl { get; }
		string Term { get; }
		string Caution { get; }
	}

	private enum SizeConstraint{
		NONE,	// ピクセルパーフェクト
		WIDTH,	// 幅を固定
		HEIGHT,	// 高さを固定
		BOTH,
	}
	[SerializeField]
	private SizeConstraint m_sizeConstraint;
}
