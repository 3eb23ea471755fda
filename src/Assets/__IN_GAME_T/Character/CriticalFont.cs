/*
 * Pops a critical-hit sprite from 1.5x to 1x local scale over 0.5 s, then fades its alpha to zero
 * over another 0.5 s and returns the object through Release. While a parent Character is set, each
 * frame pins the object to that character's 2D screen position. The fade and the release are
 * chained through the first tween's oncomplete callback.
 */
using UnityEngine;

public class CriticalFont : CachedObject
{
	[SerializeField]
	exSprite exspr;
	protected Character parent;
	
	public override void Start ()
	{
		exspr.transform.localScale = Vector3.one * 1.5f;
		// Alpha is forced back to 1 because a reused cached object may still hold the zero alpha
		// left by its last fade.
		Color tempColor = exspr.color;
		tempColor.a = 1f;
		exspr.color = tempColor;

		iTween.ScaleTo( exspr.gameObject 
					, iTween.Hash( "scale" , Vector3.one
								 , "islocal" , true
								 , "time" , 0.5f
								 , "easetype" , iTween.EaseType.easeOutQuad
								 , "oncomplete" , "OnCompleteMove"
								 , "oncompletetarget" , gameObject
								 )
		              );

		transform.localScale = Vector3.one * 0.75f;
	}
	
	void Update ()
	{
		// With no parent the object stays where it was placed; z is zeroed so it sits on the 2D
		// plane.
		if( parent != null )
		{
			Vector3 pos = Singleton<CameraManager>.I.Get2DPosition( parent.transform.position );
			pos.z = 0;
			transform.position = pos;
		}
	}

	void OnCompleteMove ()
	{
		transform.rotation = Quaternion.identity;

		// v runs from 0 to 1, so alpha goes from 1 to 0; for example, v = 0.3 gives alpha 0.7.
		System.Action<float> func = delegate(float v)
    		{
    			Color c = exspr.color;
    			c.a = 1f - v;
    			exspr.color = c;
    		};
    	System.Action action = delegate()
    		{
    			Release();
    		};
    	iTween.ValueTo( gameObject
    				  , iTween.Hash(
    				  				"from" , 0f
    				  				, "to" , 1f
    				  				, "time" , 0.5f
    				  				, "onupdate" , func
    				  				, "oncomplete" , action 
    				  				)
    				  );
		
		
	}
}
