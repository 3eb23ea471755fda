/*
 * Lazily finds the child UITexture on each call and resizes it as a square, swaps its texture or
 * sets its alpha; when no UITexture is found, each call does nothing.
 */
using UnityEngine;


public class SplashObject : MonoBehaviour {

	protected UITexture image;

	public void SetSize( int size )
	{
		if(image == null){
			image = GetComponentInChildren<UITexture>();
		}
		
		if( image != null ){
			image.width = size;
			image.height = size;
		}
	}

	public void SetTexture( Texture2D tex )
	{
		if(image == null){
			image = GetComponentInChildren<UITexture>();
		}

		if( image != null ){
			image.mainTexture = tex;
		}
	}

	public void SetAlpha( float alpha )
	{
		if(image == null){
			image = GetComponentInChildren<UITexture>();
		}
		
		if( image != null ){
			// The colour stays white, so only the transparency changes the texture's look.
			image.color = new Color( 1,1,1, alpha );
		}
	}
}
