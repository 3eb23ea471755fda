/*
 * Pops a back-attack sprite from 1.5x to 1x local scale over 0.5 s, then fades its alpha to zero
 * over 0.5 s and destroys the GameObject. While parent is set, each frame it follows that
 * character's 2D screen position.
 */
using UnityEngine;

public class BackAttackFont : MonoBehaviour
{
	[SerializeField] exSprite spr;
	
	[HideInInspector]
	public Character parent;
	
	void Awake ()
	{
	}
	
	void Start ()
	{
		spr.transform.localScale = Vector3.one * 1.5f;
		iTween.ScaleTo( spr.gameObject 
					, iTween.Hash( 	"scale" , Vector3.one
								 	, "islocal" , true
									, "time" , 0.5f
									, "easetype" , iTween.EaseType.easeOutQuad
									, "oncomplete" , "OnCompleteMove"
									, "oncompletetarget" , gameObject
									)
		              );
		// The root is shrunk to 0.75 while the sprite's own local scale animates separately.
		transform.localScale = Vector3.one * 0.75f;
	}
	
	void Update ()
	{
		// parent is public and set from outside; if it is unset, the font stays where it was
		// spawned.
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

		// Alpha falls as v rises from 0 to 1; when that finishes, the object is destroyed rather
		// than returned to a cache.
		System.Action<float> func = delegate(float v)
    		{
    			Color c = spr.color;
    			c.a = 1f - v;
    			spr.color = c;
    		};
    	System.Action action = delegate()
    		{
    			Destroy( gameObject );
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
