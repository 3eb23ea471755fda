/*
 * Relays two callbacks to subscribers: OnCountdown and OnEnableCountdownSkip each pass this
 * component to their action, and do nothing when that action is unset.
 */
using UnityEngine;

// カウントダウンキャラ

public class CountdownCharaEvent : MonoBehaviour
{
	public System.Action<CountdownCharaEvent> OnCountdownAction;	// カウントダウン時
	public System.Action<CountdownCharaEvent> OnEnableCountdownSkipAction;	// カウントダウンスキップ有効時

	// カウントダウン
	public void OnCountdown()
	{
		if (OnCountdownAction != null)
		{
			OnCountdownAction(this);
		}
	}

	public void OnEnableCountdownSkip()
	{
		if( OnEnableCountdownSkipAction != null)
		{
			OnEnableCountdownSkipAction(this);
		}
	}
}
