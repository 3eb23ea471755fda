/*
 * Drives a material's _Power shader float as a warp effect, one step every intervalTime seconds in
 * a coroutine. Forward play ramps the step from 0 toward rotateSpeedMax by rotateSpeedAcc per
 * step, fires onComplete once power reaches startOnCompleteLimit, then climbs at full speed to
 * powerMax. Reverse play falls from powerMax at a constant step until power is at or below 0, then
 * fires onComplete. Both paths share the public power field.
 */
using UnityEngine;
using System;
using System.Collections;

public class Tornade : MonoBehaviour
{
    public float power;
    public float rotateSpeedAcc = 0.01f;
    public float rotateSpeedMax = 0.5f;
    public float intervalTime = 0.03f;
	public float startOnCompleteLimit = 15;
    public float powerMax = 20;

	[SerializeField] private Material m_mat;

	private MotionBlur m_blurComponent;

	private int	m_powerPropertyId;
	
	private void Awake()
	{
		// Caching the property id avoids a string lookup on every SetFloat.
		m_powerPropertyId	= Shader.PropertyToID("_Power");
	}
	
	private void SetupShader()
	{
		// An inspector-assigned material takes priority; otherwise Renderer.material supplies this
		// renderer's own instance.
		if(m_mat == null){m_mat = this.GetComponent<Renderer>().material;}
	}

	public void Play( bool isReverse , Action onComplete )
	{
		if( isReverse )
		{
			PlayReverseWarpEffect(onComplete);
		}
		else
		{
			PlayWarpEffect(onComplete);
		}
	}

	private void PlayWarpEffect( Action onComplete )
	{
		this.StartCoroutine(PlayWarpEffect_Impl( onComplete ));
	}

	private IEnumerator PlayWarpEffect_Impl( Action onComplete )
	{
		SetupShader();

		var rotateSpeed = 0f;
		
		power = 0;
		
		// With the defaults, speed grows 0.01 per step for about 50 steps, adding about 12.75, and
		// roughly 5 more steps at 0.5 pass 15. So onComplete fires after about 55 steps, or
		// roughly 1.65 s.
		while (power < startOnCompleteLimit) 
		{
			if(rotateSpeed < rotateSpeedMax)
			{
				rotateSpeed += rotateSpeedAcc;
			}
			power += rotateSpeed;
		
			m_mat.SetFloat(m_powerPropertyId, power);
		
			yield return new WaitForSeconds(intervalTime);
		}

        Util.SafeInvoke( onComplete );

        rotateSpeed = rotateSpeedMax;

        // Power can overshoot powerMax by up to one step before the loop stops.
        while (power < powerMax) 
		{
		    power += rotateSpeed;
			
			m_mat.SetFloat(m_powerPropertyId, power);
			
			yield return new WaitForSeconds(intervalTime);
		}

        
		
		yield break;
	}

	private void PlayReverseWarpEffect( Action onComplete )
	{
		this.StartCoroutine(PlayReverseWarpEffect_Impl( onComplete ));
	}

	private IEnumerator PlayReverseWarpEffect_Impl( Action onComplete )
	{
		SetupShader();
		
		var rotateSpeed = rotateSpeedMax;
		
		power = powerMax;
		
		// With defaults this takes 40 steps of 0.5; the last value written may be slightly below
		// zero.
		while (power > 0) 
		{	
			power -= rotateSpeed;
			
			m_mat.SetFloat(m_powerPropertyId, power);
			
			yield return new WaitForSeconds(intervalTime);
		}

        Util.SafeInvoke( onComplete );
		
		yield break;
	}
}
