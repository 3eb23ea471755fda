/*
 * Cycles a UITexture's tint through the hue wheel, and provides the HSV-to-RGB conversion that
 * LimitBreakGem also uses. StartRainbow replaces any running tween of the same name with a
 * one-second looping 0→1 tween. Each update of that tween becomes a hue of 0–360 at half
 * saturation and half value.
 */
using UnityEngine;

public class RainbowStarIcon : MonoBehaviour
{
	UITexture tex;

	const string tween_name_animation = "rainbowUpdate";
	
	public void StartRainbow()
	{
		Stop();
		iTween.ValueTo( gameObject,
							iTween.Hash("name",				tween_name_animation,
										"from",				0f,
										"to",				1f,
										"time",				1f,
										"looptype",			iTween.LoopType.loop,
										"onupdate",			"OnUpdateColor" ) ); 
	}
	
	public void Stop()
	{
		iTween.StopByName( gameObject, tween_name_animation );
	}
	
	void Awake()
	{
		if( tex == null )
		{
			tex = this.GetComponent<UITexture>();
		}
	}
	
	public void SetColor( Color color )
	{
		tex.color = color;
	}
	
	void OnUpdateColor( float value )
	{
		SetColor( HsvToRgb( value * 360f, 0.5f, 0.5f, 1f ) ); 
	}
	
	public static Color HsvToRgb(float h,float S,float V,float a)
	{
		//色相
		float H = h;
		while(H<0){ H+=360; };
		while(360<=H){ H-=360; };
		
		//明度が0以下なら
		if( V <= 0 )
		{
			return new Color( 0.0f, 0.0f, 0.0f, a);
		}
		//彩度が0以下なら
		if( S <= 0 )
		{
			return new Color( V, V, V, a);
		}
		
		// The hue wheel is split into six 60-degree sectors. For h 90, S 0.5, V 0.5: sector 1, f
		// 0.5, p 0.25, q 0.375, giving (0.375, 0.5, 0.25).
		float Hi = H / 60f;
		int Hii  = (int)Mathf.Floor(Hi);
		float f  = Hi - Hii;
		
		float p  = V * (1 - S);
		float q  = V * (1 - S * f);
		float t  = V * (1 - S * (1 - f) );
		
		switch( Hii )
		{
		case 0:
			return new Color( V, t, p ,a);
		case 1:
			return new Color( q, V, p ,a);
		case 2:
			return new Color( p, V, t ,a);
		case 3:
			return new Color( p, q, V ,a);
		case 4:
			return new Color( t, p, V ,a);
		case 5:
			return new Color( V, p, q ,a);
		// Indices 6 and -1 fall outside the wrapped range and reuse the formulas of sectors 0 and
		// 5.
		case 6:
			return new Color( V, t, p ,a);
		case -1:
			return new Color( V, p, q ,a);
		}
		
		//ここに来たらエラー
		return new Color(V,V,V,a);
	}
}
