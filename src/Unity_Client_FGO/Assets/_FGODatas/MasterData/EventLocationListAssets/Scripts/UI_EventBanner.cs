/*
 * Shows an event banner image on a simulated cloth and blows wind on that cloth while the event is
 * still running. Open assigns the texture, SetAnchor places the banner, and SetEnable starts or
 * stops WindCoroutine. SetEnable and the coroutine both compare EndDateUTC with the current UTC
 * time, and they raise OnEndDate once that time has passed. The shared m_bActivate flag keeps the
 * coroutine's loop running, so clearing it ends the loop at its next check. A button message
 * arriving at OnButton is passed on to OnClick together with this banner.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// イベントにバナー処理.
/// </summary>
public class UI_EventBanner : MonoBehaviour {

	[SerializeField] private ClothRenderer m_ClothRendererBannetImg = null;
	[SerializeField] InteractiveCloth m_InteractiveClothBanner = null;
	[SerializeField] private UITexture m_TextureTest = null;
	[SerializeField] private GameObject m_Button = null;
    /// <summary>
    /// ボタン通知.
    /// </summary>
    public Action<UI_EventBanner> OnClick = null;
    /// <summary>
    /// 終了通知.
    /// </summary>
    public Action OnEndDate = null;

    /// <summary>
    /// アクティベート状態.
    /// </summary>
    private bool m_bActivate = false;

    /// <summary>
    /// 終了時間.
    /// </summary>
    private DateTime endDateUtc;
	/// <summary>
	/// 終了時間.
	/// </summary>
	public DateTime EndDateUTC
	{
		get{ return endDateUtc; }
		set{ endDateUtc = value; }
	}

	/// <summary>
	/// TimeScaleCoeff.
	/// </summary>
	[SerializeField] private float m_TimeScale = 80;
	/// <summary>
	/// Yスケール.
	/// </summary>
	[SerializeField] private float m_YRange = 0.1f;
	/// <summary>
	/// Zスケール.
	/// </summary>
	[SerializeField] private float m_ZRange = 0.05f;

	/// <summary>
	/// 起動.
	/// </summary>
	/// <param name="tex"></param>
	public void Open(Texture2D tex)
	{

		// The same texture goes to both the cloth material and the UITexture; neither reference is
		// null-checked here, so both must be assigned before Open.
		m_ClothRendererBannetImg.material.mainTexture = tex;
		m_TextureTest.mainTexture = tex;
	}

    /// <summary>
    /// いい感じにアンカーをセットして、ページの中央上部に合うように調整.
    /// </summary>
    public void SetAnchor()
	{
		var w = Singleton<UIManager>.I.ScreenWidth;
		var h = Singleton<UIManager>.I.ScreenHeight;
		// The top inset is scaled by ScreenHeight / Screen.height, which turns it from device
		// pixels into UI units before it is subtracted from the height.
		var edge = Singleton<UIManager>.I.EdgeInsets.top * (Singleton<UIManager>.I.ScreenHeight / (float)Screen.height);
		// Content width is capped by the height ratio; e.g. width 1136 and height 640 give ratio
		// min(0.75, 0.563) = 0.563, contents width min(1136, ≈360) ≈ 360 and x ≈ 180.
		var ratio = Mathf.Min(0.75f, h / w);
		var contentsWidth = Mathf.Min(w, h * ratio);
		var contentsHeight = h - edge;

		var x = (float)(contentsWidth * 0.5f);
		var y = (float)(contentsHeight * 0.3f);

		this.gameObject.transform.localPosition = new Vector3(x, y, 0);
	}

	/// <summary>
	/// 期間外かどうか.
	/// </summary>
	public bool IsOver()
	{
		// The event is over once the end time is at or before now; an unset endDateUtc holds
		// DateTime's default value, so it counts as over at once.
		long eventTicks	= endDateUtc.Ticks - DateTime.UtcNow.Ticks;
		if (eventTicks <= 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 有効にする.
	/// </summary>
	/// <param name="bEnable">If set to <c>true</c> enable.</param>
	public void SetEnable(bool bEnable)
	{
		m_bActivate = bEnable;

		// The expiry check overrides the requested state: an ended event is never activated, and
		// OnEndDate fires instead, even when the call is meant to disable.
		if(IsOver())
		{
			m_bActivate = false;

			if(OnEndDate != null)
			{
				OnEndDate();
			}
			return ;
		}
		if (m_bActivate)
		{
			if(m_ClothRendererBannetImg != null)
			{
				m_ClothRendererBannetImg.enabled = false;
			}
			if( m_Button != null )
			{
				m_Button.gameObject.SetActive(bEnable);
			}

			// The coroutine is started by name, so the StopCoroutine call with the same string can
			// stop it; the cloth renderer stays hidden until the coroutine enables it.
			StartCoroutine("WindCoroutine");
		}
		else
		{
			if (m_ClothRendererBannetImg != null)
			{
				m_ClothRendererBannetImg.enabled = false;
			}

			if (m_Button != null)
			{
				m_Button.gameObject.SetActive(bEnable);
			}

			StopCoroutine("WindCoroutine");
		}
	}


	/// <summary>
	/// 風を吹かせるナウ.
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator WindCoroutine()
	{
		// The wind is zeroed for 0.2 s and then set to a steady -4 push on X for 1.2 s before the
		// renderer is shown.
		if (m_InteractiveClothBanner != null) m_InteractiveClothBanner.externalAcceleration = Vector3.zero;
		yield return new WaitForSeconds(0.2f);

		if (m_InteractiveClothBanner != null)m_InteractiveClothBanner.externalAcceleration = new Vector3 (-4, 0, 0);
		yield return new WaitForSeconds (1.2f);

		if(m_ClothRendererBannetImg != null)
		{
			m_ClothRendererBannetImg.enabled = true;
			m_ClothRendererBannetImg.gameObject.SetActive(false);
		}
		yield return new WaitForEndOfFrame ();
		if (m_ClothRendererBannetImg != null)
		{
			m_ClothRendererBannetImg.gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(0.5f);

		while(m_bActivate)
		{
			if(m_InteractiveClothBanner != null)
			{
				if(IsOver() == false)
				{
					// PingPong keeps the angle within 0–360 degrees, so randX sways between -4.4
					// and -2.4, while Y and Z stay within ±m_YRange and ±m_ZRange.
					float rad = Mathf.Deg2Rad * Mathf.PingPong(Time.time, 360);
					float randX = -4 + (Mathf.Cos(rad * m_TimeScale) + 0.6f);
					float randY = m_YRange * Mathf.Sin(rad * m_TimeScale);
					float randZ = m_ZRange * Mathf.Sin(rad * m_TimeScale);

					m_InteractiveClothBanner.externalAcceleration = new Vector3(randX, randY, randZ);
					yield return new WaitForFixedUpdate();
				}
				else
				{
					// Clearing the flag ends the loop after this physics step, so OnEndDate fires
					// once from here.
					m_bActivate = false;

					if(OnEndDate != null)
					{
						OnEndDate();
					}
					yield return new WaitForFixedUpdate();
				}

			}
			else
			{
				// Without a cloth component there is nothing to animate, so the loop ends.
				m_bActivate = false;
				yield return new WaitForFixedUpdate();
			}
		}
	}


	// Event Callback
	// ================================================
	void OnButton(GameObject buttonObj)
	{
        if (OnClick != null)
        {
            OnClick(this);
        }
    }


}
