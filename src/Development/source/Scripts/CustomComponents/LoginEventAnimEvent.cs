/*
 * Forwards sound-name and effect-id requests to handlers an owner assigns. When no handler is set,
 * each call does nothing.
 */
using System;
using UnityEngine;

public class LoginEventAnimEvent : MonoBehaviour
{
    public Action<string> OnSePlayEvent;
    public Action<int> OnEffectPlayEvent;

	public void PlaySE(string seName){
        if (OnSePlayEvent != null) {
            OnSePlayEvent(seName);
        }
	}

    public void PlayEffect(int efId) {
        if(OnEffectPlayEvent != null) {
            OnEffectPlayEvent(efId);
        }
    }
}
