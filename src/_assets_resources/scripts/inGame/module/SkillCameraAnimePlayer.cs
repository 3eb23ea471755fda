/*
 * Plays camera animations for skills through a single CameraAnimePlayer, created by Setup and
 * disabled until needed. SetupAnimation loads and instantiates each named camera asset once, keeps
 * it in a name list and makes it current. Play looks up an already loaded animation by name and
 * restarts the player with it. Stop halts playback and restores the camera transform, and every
 * public call except touch conversion does nothing until Setup has succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキルのカメラアニメを再生するためのクラス
/// </summary>
public class SkillCameraAnimePlayer
{
    private struct AnimeData {
        public string   name;
        public GameObject animObject;
    }

    private CameraAnimePlayer               _cameraAnimPlayer;
    /// <summary>
    /// Acts as a cache of instantiated animation objects; names are matched linearly and the first
    /// match wins.
    /// </summary>
    private List<AnimeData>                 _animeDataList = new List<AnimeData>();

    public SkillCameraAnimePlayer()
    {
    }

    private GameObject FindObject( string name ) {
        for ( int i=0; i<_animeDataList.Count; ++i ) {
            AnimeData data = _animeDataList[i];
            if ( data.name == name ) {
                return _animeDataList[i].animObject;
            }
        }

        return null;
    }

    public bool IsReady() {
        return _cameraAnimPlayer != null;
    }

    public void Setup()
    {
        // If the camera manager cannot add the component, the player stays null and every later
        // call returns early through IsReady.
        _cameraAnimPlayer = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
        if (_cameraAnimPlayer == null)
        {
            return;
        }

        // Auto destroy is turned off so the one component can be reused by every Play.
        _cameraAnimPlayer.IsAutoDestroy = false;
        _cameraAnimPlayer.enabled = false;
    }

    public void Play(string animName )
    {
        if ( !IsReady() ) {
            return;
        }

        GameObject oobj = FindObject( animName );
        if ( oobj == null ) {
            return;
        }

        // Stopping first restores the camera transform left by any running animation before the
        // new one is set.
        Stop();
        _cameraAnimPlayer.SetAnim(oobj);

        _cameraAnimPlayer.enabled = true;
        _cameraAnimPlayer.Play();
    }

    public void Stop()
    {
        // The enabled flag doubles as the playing flag, so Stop on an idle player skips the camera
        // restore.
        if ( !IsReady() ||
             !_cameraAnimPlayer.enabled ) {
            return;
        }

        _cameraAnimPlayer.Stop();
        _cameraAnimPlayer.ReturnBackCameraTransform();
        _cameraAnimPlayer.enabled = false;
    }


    public void SetupAnimation( string animName, Transform parent )
    {
        if (!IsReady() )
        {
            return;
        }

        // An animation that is already loaded is reused rather than instantiated again.
        GameObject animeObject = FindObject( animName );
        if ( animeObject != null ) {
            _cameraAnimPlayer.SetAnim(animeObject);
            return;
        }
        
        // A failed load or cast leaves the list and the current animation unchanged.
        animeObject = Object.Instantiate( Singleton<ResourceManager>.I.Load( AssetModel.SkillCamera.GetAssetPath( animName ))) as GameObject;
        if( animeObject == null)
        {
            return;
        }

        animeObject.transform.SetParent( parent );

        _animeDataList.Add( 
            new AnimeData() { 
                name = animName, 
                animObject = animeObject } );
		
        _cameraAnimPlayer.SetAnim(animeObject);
    }

	// CameraAnimePlayerにタッチ座標変換を丸投げしている箇所が複数箇所あるため、
	// ここもそうする必要がある
	public Vector3 ConvertTouchPosToStagePos (Vector2 touchPos)
	{
		// Unlike the other calls this does not check IsReady, so it needs Setup to have created
		// the player.
		return _cameraAnimPlayer.ConvertTouchPosToStagePos(touchPos);
	}

}
