/*
 * Shows the current floor text for an infinite-dungeon run and plays a treasure-get logo effect.
 * Each frame, Update hides the root while a common dialog is open outside coop or once the mission
 * has finished. Otherwise it places the floor panel by the handedness setting and the values given
 * to SetFloor, then resizes the label background. GetPreLoadPaths lists the prefabs to load ahead.
 * PlayTreasureGetEffect spawns the effect, and IsPlayingTreasureEffect polls its animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_InGameInfiniteDungeon : MonoBehaviour
{
    public enum PushedButton
    {
		Close,
		Option,
		Retire,
	}
	
	private const string PATH_TREASURE_GET_PATH = "Logo/Prefabs/Dungeon/logo_dungeon_01.prefab";
    
    [SerializeField]
	private GameObject rootObj = null;
	[SerializeField]
	private GameObject objFloorRoot = null;
	
	[SerializeField]
	private UITexture spriteFloorIcon = null;
	[SerializeField]
	private UILabel floorLabel = null;
	[SerializeField]
	private Transform getTreasureRoot = null; 
	[SerializeField]
	private exSpriteBorder bgSprite = null; 
	[HideInInspector]
    public Action onComplete;

    /// <summary>
    /// Set only through SetFloor. Until it is called, the text is empty and the offset is zero.
    /// </summary>
    private string FloorText = string.Empty;
    private float OffsetX = 0f;

		private GameObject m_TreasureGetEffect = null;
	
	public static List<string> GetPreLoadPaths()
	{
		List<string> List = new List<string>();
		
		List.Add( PATH_TREASURE_GET_PATH );
		List.Add( "Logo/Prefabs/Dungeon/logo_dungeon_next.prefab" );
		return List;
	}
    
    public void Open(Action inOnComplete)
    {
        onComplete = inOnComplete;
        Setup();
    }

    public void Setup()
    {
		
    }

	void Update()
    {
        bool coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !coop)
        {
			rootObj.gameObject.SetActive(false);
			return;
		}

        if (Singleton<InGameManager>.I.IsMissionFinished())
        {
			rootObj.gameObject.SetActive(false);
			return;
		}
		
		rootObj.gameObject.SetActive( true );
		
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			var v = objFloorRoot.transform.localPosition;
			// magic num
			v.x = 70f - (FloorText.Length - 4) * 40f - OffsetX;
			objFloorRoot.transform.localPosition = v;
		}
		else
		{
			var v = objFloorRoot.transform.localPosition;
			v.x = -220f + OffsetX;
			objFloorRoot.transform.localPosition = v;
		}
		
		updateFloor();
	}

	private void updateFloor()
	{
		var stage = Singleton<StageManager>.I.CurrentStage;

		// When the label differs from FloorText, the label is rewritten from the current stage's
		// floor data. The background then grows 38 units and shifts 18 units for each character
		// beyond four.
		if( floorLabel.text != FloorText )
		{
			floorLabel.text = stage.data.dFloor.txt;
			
			// Example: length 6 gives floorNum 2, so the background sits at x 92 with width 306. A
			// length of 4 keeps it at x 56 with width 230.
			int floorNum = floorLabel.text.Length - 4;
			float posX = floorNum * 18f;
			float widhtX = floorNum * 38f;
			
			bgSprite.transform.localPosition = new Vector3( 56f + posX, 0, 0 );
			bgSprite.width = 230 + widhtX;
		}
	}

	public void SetFloor(string floorText, float offset_x)
	{
		FloorText = floorText;
        OffsetX = offset_x;
	}
	
	public void PlayTreasureGetEffect()
	{
		// Each call makes a new instance, and the field keeps only the latest one.
		m_TreasureGetEffect = ( GameObject )Instantiate( Singleton< ResourceManager >.I.Load( PATH_TREASURE_GET_PATH ) );
		m_TreasureGetEffect.transform.parent = getTreasureRoot;
		m_TreasureGetEffect.transform.localPosition = Vector3.zero;
		m_TreasureGetEffect.transform.localScale = new Vector3( 700f, 700f, 700f );
		
		Util.SetLayerInChildren( m_TreasureGetEffect.transform, "WCAT_UI" );
		
		Shader shader = Shader.Find("Unlit/Transparent Zwrite");
		
		// Includes inactive children. Setting the shader on sharedMaterial changes every renderer
		// that uses those materials.
		Renderer[] renderers = m_TreasureGetEffect.transform.GetComponentsInChildren< Renderer >(true);
		foreach( var renderer in renderers )
		{
			renderer.sharedMaterial.shader = shader;
		}
	}
	
	public bool IsPlayingTreasureEffect()
	{
		// False when no effect has been spawned yet.
		return m_TreasureGetEffect != null && m_TreasureGetEffect.animation.isPlaying;
	}
    
    public void Close(Action onComplete)
    {
        // Only invokes the callback, and a null callback is ignored.
        if(onComplete != null)
            onComplete();
    }
}
