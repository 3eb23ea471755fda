/*
 * Fills a weapon detail panel. Setup passes the weapon to the name and parameter windows, then has
 * iTween step a value from 0 to 1 over half a second, calling OnUpdateOpen on each step to reveal
 * the model view.
 */
using System;
using UnityEngine;

public class UI_GachaWeaponInformation : MonoBehaviour
{
	[SerializeField]
	private UISprite bg;

	[SerializeField]
	private UISprite footerBg;

	public GameObject button;

	public UIPanel panel;

	public UITexture modelView;

	public UI_GachaWeaponNameWindow nameWindow;

	public UI_GachaWeaponParameterWindow parameter;

	public void Setup(GachaWeaponInfoModel.Param.Info.WeaponAd weapon)
	{
		this.nameWindow.Setup(weapon);
		this.parameter.Setup(weapon);
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"from",
			0f,
			"to",
			1f,
			"time",
			0.5f,
			"onupdate",
			"OnUpdateOpen",
			"easetype",
			iTween.EaseType.easeInQuad
		}));
	}

	private void OnUpdateOpen(float value)
	{
		// The 1E-05 floor keeps the UV height above zero; at value 0.5 the height is about 0.5 and
		// alpha is 0.5.
		this.modelView.uvRect = new Rect(0f, 0f, 1f, Mathf.Lerp(1E-05f, 1f, value));
		this.modelView.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), value);
	}

	/// <summary>
	/// Plays no closing animation; the callback runs at once.
	/// </summary>
	public void Close(Action onComplete)
	{
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public float Height
	{
		get
		{
			return 800f;
		}
	}
}
