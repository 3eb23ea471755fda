/*
 * Shows a colored frame along the four panel edges whose alpha follows effect_value. Blink starts
 * a looping iTween that drives effect_value through OnUpdateValue. Update hides the plates while
 * the value is zero or below; otherwise it moves them to the panel edges and applies colorFrame
 * with effect_value as alpha. The SetColorFrame methods choose only the RGB that is shown, because
 * Update overwrites the alpha every frame.
 */
using UnityEngine;

public class ScreenEffect_PlaceEffectGasDamage : MonoBehaviour
{
	private float effect_value;

	public UIPanel parentPanel;

	public exSprite plateTop;
	public exSprite plateBottom;
	public exSprite plateLeft;
	public exSprite plateRight;

	/// <summary>
	/// The alpha set here is replaced by effect_value before it is shown.
	/// </summary>
	Color colorFrame = new Color(1f, 1f, 1f, 0f);

	public void SetColorFrame(float r, float g, float b, float a)
	{
		SetColorFrame(new Color(r, g, b, a));
	}

	public void SetColorFrame(Color color)
	{
		colorFrame = color;
	}

	public void SetColorFrameAuto()
	{
		// Copies plateTop's current tint and clears its alpha.
		colorFrame = plateTop.color;
		colorFrame.a = 0;
	}

	public void Blink(float interval)
	{
		// Each loop ramps from 0.01 up to 1 over interval seconds; starting above zero keeps the
		// plates visible when the loop restarts.
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0.01f,
				"to", 1.0f,
				"time", interval,
				"easetype", iTween.EaseType.easeOutQuad,
				"looptype", iTween.LoopType.loop,
				"onupdate", "OnUpdateValue",
				"onupdatetarget", gameObject));
	}

	public float GetEffectValue()
	{
		return effect_value;
	}

	private void Awake()
	{
		plateTop.gameObject.SetActive(false);
		plateLeft.gameObject.SetActive(false);
		plateRight.gameObject.SetActive(false);
		plateBottom.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (parentPanel == null)
		{
			return;
		}
		
		float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
		float panelHeight = Singleton<InGameManager>.I.InGameUI.panelHeight;

		// Stays 0, and the frame stays hidden, until a Blink tween has updated it.
		if (effect_value > 0)
        {
			plateTop.gameObject.SetActive(true);
			plateLeft.gameObject.SetActive(true);
			plateRight.gameObject.SetActive(true);
			plateBottom.gameObject.SetActive(true);

			colorFrame.a = effect_value;

			if (plateTop != null)
			{
				// Top and bottom plates take their height from panelWidth, and side plates from
				// panelHeight; only the offset axis of each position is changed.
				plateTop.height = (int)panelWidth;
				Vector3 localPos = plateTop.transform.localPosition;
				localPos.y = panelHeight * 0.5f;
				plateTop.transform.localPosition = localPos;
				plateTop.color = colorFrame;
			}
			if (plateBottom != null)
			{
				plateBottom.height = (int)panelWidth;
				Vector3 localPos = plateBottom.transform.localPosition;
				localPos.y = panelHeight * -0.5f;
				plateBottom.transform.localPosition = localPos;
				plateBottom.color = colorFrame;
			}
			if (plateLeft != null)
			{
				plateLeft.height = (int)panelHeight;
				Vector3 localPos = plateLeft.transform.localPosition;
				localPos.x = (int)( panelWidth * -0.5f );
				plateLeft.transform.localPosition = localPos;
				plateLeft.color = colorFrame;
			}
			if (plateRight != null)
			{
				plateRight.height = (int)panelHeight;
				Vector3 localPos = plateRight.transform.localPosition;
				localPos.x = (int)( panelWidth * 0.5f );
				plateRight.transform.localPosition = localPos;
				plateRight.color = colorFrame;
			}
		}
		else
		{
			plateTop.gameObject.SetActive(false);
			plateLeft.gameObject.SetActive(false);
			plateRight.gameObject.SetActive(false);
			plateBottom.gameObject.SetActive(false);
		}
	}

	private void OnUpdateValue(float value)
	{
		effect_value = value;
	}

	public void OnCompleteRemove()
	{
		iTween.Stop(gameObject);
		Destroy(gameObject);
	}
}
