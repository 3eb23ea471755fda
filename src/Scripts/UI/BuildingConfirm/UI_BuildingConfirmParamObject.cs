/*
 * One label slot on a parameter page. It holds the sprites and labels for either a
 * before-and-after pair or a single value, and it fades the alpha of its background sprite.
 * ParamType records which layout the slot was last filled for, and the page fades only the slots
 * whose type matches its own.
 */
using UnityEngine;

public class UI_BuildingConfirmParamObject : MonoBehaviour {
	public enum ParamViewType {
		None,
		Default,
		Wide,
		Production,

	}

	public UISprite NameSprite;
	public GameObject NowObject;
	public GameObject UpObject;
	public UILabel PrevLabel;
	public UILabel NextLabel;
	public UILabel NowLabel;
	public UISprite BackGround;
	public UISprite ArrowSprite;

	public UIGridCustom LabelGrid;
	public UISprite LabelIcon;
	public GameObject LabelIconRoot;

	ParamViewType paramType;
	public ParamViewType ParamType {
		set{
			paramType = value;
		}
		get{
			return paramType;
		}
	}

	TweenAlpha tweenAlpha;
	/// <summary>
	/// Sets the alpha to 0 or 1 at once and pins any existing tween's from and to at that value, so
	/// the tween holds it.
	/// </summary>
	public void SetVisible(bool flag) {
		StopTween();
		int alpha = flag ? 1 : 0;
		BackGround.alpha = alpha;
		if (tweenAlpha != null) {
			tweenAlpha.from = alpha;
			tweenAlpha.to = alpha;
		}
		BackGround.UpdateVisibility(flag);
	}
	/// <summary>
	/// A negative fromAlpha starts the fade from the tween's current value, so an interrupted fade
	/// carries on without a jump.
	/// </summary>
	public void ParamTweenAlpha(float fromAlpha, float toAlpha, float duration) {
		StopTween();
		tweenAlpha = TweenAlpha.Begin(BackGround.gameObject, duration, toAlpha);
		if (fromAlpha < 0) {
			fromAlpha = tweenAlpha.value;
		}
		SetTweenAlphaToFrom(fromAlpha, toAlpha);
		tweenAlpha.name = "BuildingParamAlpha";
	}

	public void StopTween() {
		iTween.StopByName(BackGround.gameObject, "BuildingParamAlpha");
	}

	void SetTweenAlphaToFrom(float fromValue, float toValue) {
		tweenAlpha.from = fromValue;
		tweenAlpha.to = toValue;
	}
}
