/*
 * Shows the selected character's information beside its 3D preview; Setup fills the name,
 * parameter and skill windows, loads the bust image and enters 3D mode. In 3D mode the bust is
 * tinted dark grey behind the model and the name window slides to rightX. In 2D mode the bust is
 * lit and drawn over the dimmed model, with the name window at leftX. ChangeDispMode toggles the
 * two modes, and SetupSimple hides everything for entries without a character.
 */
using System;
using UnityEngine;

public class UI_GachaCharaInformation : MonoBehaviour
{
	[SerializeField] private UISprite bg = null;

	public GameObject button;
	public UIPanel panel;
	public UITexture bastup;
	public UITexture modelView;
	public UISprite modelBasePlate;

	public UI_GachaCharaNameWindow nameWindow;
	public UI_GachaCharaParameterWindow parameter;
	public UI_GachaCharaSkillWindow skill;

	private bool is3D = true;

	public void Setup(GachaMaster.CardAd card)
	{
		nameWindow.panel = panel;
		nameWindow.Setup(card);
		parameter.Setup(card);
		skill.Setup(card);

		// The bust image is loaded synchronously, so it is assigned before the colour tween
		// starts.
		bastup.mainTexture = Singleton<ResourceManager>.I.Load(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, card.cId)) as Texture2D;

		is3D = true;
		SetupDisp3D(new Color(1, 1, 1, 0));
	}

	public void Hide()
	{
		bastup.alpha = 0;
		modelView.alpha = 0;
		nameWindow.Close();
	}

	public void SetupSimple()
	{
		nameWindow.Close();
		parameter.Close();
		skill.Close();
		bastup.gameObject.SetActive(false);
		modelView.gameObject.SetActive(false);
		modelBasePlate.gameObject.SetActive(false);
		button.transform.localPosition = new Vector3(0, -84, 0);
		bg.width = 220;
	}

	public void ChangeDispMode()
	{
		is3D = !is3D;
		if (is3D)
		{
			SetupDisp3D(new Color(1, 1, 1, 1));
		}
		else
		{
			SetupDisp2D();
		}
	}

	private void SetupDisp3D(Color startColor)
	{
		// Any existing colour tween is destroyed first so that only one TweenColor drives the bust
		// at a time.
		TweenColor to0 = bastup.gameObject.GetComponent<TweenColor>();
		if (to0 != null)
			UnityEngine.GameObject.Destroy(to0);

		to0 = bastup.gameObject.AddComponent<TweenColor>();
		to0.from = startColor;
		to0.to = new Color(0.23f, 0.23f, 0.23f, 1f);
		to0.duration = 0.5f;
		to0.SetStartToCurrentValue();
		to0.PlayForward();

		iTween.MoveTo(nameWindow.gameObject, iTween.Hash("x", nameWindow.rightX, "islocal", true, "time", 0.5f));

		modelView.color = new Color(1, 1, 1, 1);
		modelBasePlate.color = new Color(1, 1, 1, 1);
		// Depth order bust 4, plate 5, model 6 puts the model in front; SetupDisp2D reverses the
		// order.
		bastup.depth = 4;
		modelView.depth = 6;
		modelBasePlate.depth = 5;
	}
	private void SetupDisp2D()
	{
		TweenColor to0 = bastup.gameObject.GetComponent<TweenColor>();
		if (to0 != null)
			UnityEngine.GameObject.Destroy(to0);

		to0 = bastup.gameObject.AddComponent<TweenColor>();
		to0.from = new Color(0.23f, 0.23f, 0.23f, 1f);
		to0.to = new Color(1, 1, 1, 1);
		to0.duration = 0.5f;

		iTween.MoveTo(nameWindow.gameObject, iTween.Hash("x", nameWindow.leftX, "islocal", true, "time", 0.5f));

		modelView.color = new Color(0.23f, 0.23f, 0.23f, 1f);
		modelBasePlate.color = new Color(0.23f, 0.23f, 0.23f, 1f);
		bastup.depth = 6;
		modelView.depth = 5;
		modelBasePlate.depth = 4;
	}

	public void Close(Action onComplete)
	{
		TweenColor to0 = bastup.gameObject.GetComponent<TweenColor>();
		if (to0 != null)
			UnityEngine.GameObject.Destroy(to0);

		to0 = bastup.gameObject.AddComponent<TweenColor>();
		to0.from = new Color(1f, 1f, 1f, 0.5f);
		to0.to = new Color(1f, 1f, 1f, 0f);
		to0.duration = 0.5f;

		// onComplete runs right away, while the half-second fade has only just been set up.
		if (onComplete != null)
			onComplete();
	}
}
