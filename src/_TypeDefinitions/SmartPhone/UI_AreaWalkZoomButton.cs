/*
 * Shows a zoom toggle button whose image and action follow whether a given zoom-mode object is
 * active. While that object is active, a press calls onZoomOut; otherwise it calls onZoomIn. Setup
 * parents the button and loads both textures asynchronously, and Update keeps it hidden until then
 * and keeps the picture in step each frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class UI_AreaWalkZoomButton : MonoBehaviour
{
	public enum MyResourceType
	{
		zoom_in,
		zoom_out
	};
	static string[] MyResourceTypeFilePaths =
	{
		"TexturesDL/Area/WalkMode/btn_map_walk.png"
		,"TexturesDL/Area/WalkMode/btn_map_look.png"
	};

	Texture texBtnMapWalk;
	Texture texBtnMapLook;

    public UIButton button;
	public UITexture texButton;
	
    private bool isReady = false;

	private UI_AreaMenuButton active_parent = null;
	GameObject zoom_mode_parent = null;
	
	System.Action onZoomIn = null;
	System.Action onZoomOut = null;
	public void setOnZoomIn( System.Action func ) { this.onZoomIn = func; }
	public void setOnZoomOut( System.Action func ) { this.onZoomOut = func; }

	void Start()
	{
	}


    public void Setup( GameObject objParent, UI_AreaMenuButton in_active_parent = null, GameObject in_zoom_mode_parent = null, Action onComplete = null )
    {
        transform.parent = objParent.transform;
        transform.localScale = Vector3.one;

		active_parent = in_active_parent;
		zoom_mode_parent = in_zoom_mode_parent;

        StartCoroutine( Setup_Impl( onComplete ) );
    }

	public IEnumerator Setup_Impl( Action onComplete )
    {
		List<string> paths = new List<string>();
		for( int iFor = 0; iFor < MyResourceTypeFilePaths.Count(); ++iFor )
		{
			paths.Add( MyResourceTypeFilePaths[iFor] );
		}
		yield return this.StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this ) );
		// texBtnMapWalk takes the second path (btn_map_look) and texBtnMapLook takes the first.
		this.texBtnMapWalk = Singleton<ResourceManager>.I.Load( MyResourceTypeFilePaths[1] ) as Texture2D;
		this.texBtnMapLook = Singleton<ResourceManager>.I.Load( MyResourceTypeFilePaths[0] ) as Texture2D;

		// onComplete runs before isReady is set, so the button is still hidden during the
		// callback.
		if( onComplete != null )
        {
            onComplete();
        }

		this.isReady = true;
		this.texButton.gameObject.SetActive( true );
		if( null == this.active_parent ) {
			this.button.gameObject.SetActive( true );
		}

		yield return 0;
    }

    private void Update()
    {
		if( false == isReady )
		{
			this.button.gameObject.SetActive( false );
			this.texButton.gameObject.SetActive( false );
		}

		// With an active_parent, the button mirrors that object's own active flag every frame.
		// Without one, it is shown once in Setup_Impl.
		if( null != this.active_parent ) {
			this.button.gameObject.SetActive( this.active_parent.gameObject.activeSelf );
		}

		if( null != this.zoom_mode_parent ) {
			if( this.zoom_mode_parent.activeSelf ) {
				if( null != this.texBtnMapWalk ) {
					this.texButton.mainTexture = this.texBtnMapWalk;
					this.texButton.width = this.texBtnMapWalk.width;
					this.texButton.height = this.texBtnMapWalk.height;
				}
			} else {
				if( null != this.texBtnMapLook ) {
					this.texButton.mainTexture = this.texBtnMapLook;
					this.texButton.width = this.texBtnMapLook.width;
					this.texButton.height = this.texBtnMapLook.height;
				}
			}
		}
    }

    /// <summary>
    /// Does nothing when no zoom_mode_parent was given.
    /// </summary>
    private void OnButton( GameObject buttonObj )
    {
		if( null != this.zoom_mode_parent ) {
			if( this.zoom_mode_parent.activeSelf ) {
				if( null != this.onZoomOut ) {
					this.onZoomOut.Invoke();
				}
			} else {
				if( null != this.onZoomIn ) {
					this.onZoomIn.Invoke();
				}
			}
		}
    }
	public bool IsButtonEnable() {
		return this.button.gameObject.activeSelf;
	}
}
