/*
 * Talk screen variant on UI_TalkFullScreen. It crops character textures, uses a 1024x780 render
 * texture and spreads the side textures wider when the center texture is not a small character. It
 * logs a copy of each non-prologue talk item, stacked down from y 540. A small center character is
 * forced to depth 16, and the talk menu is loaded from a prefab with button index 2 hidden.
 */
using System;
using UnityEngine;
using Message;

public class UI_Talk_v2 : UI_TalkFullScreen
{
	protected const int 	CHARACTER_DEPTH_PRIORITY_FOWARD	= 16;
	private const string 	CHARACTER_SMALL_FOOTER 					= "_tanuki";
	private const string 	CHARACTER_SHORT_FOOTER		 			= "_s";
	private const string 	CHARACTER_MIDDLE_FOOTER 				= "_m";
	private const string 	CHARACTER_TALL_FOOTER 					= "_l";
	
	public float m_CharaOutOriginX = 250f;
	public float m_CharaInOriginX = 200f;
	
	public float m_CharaOutSlideX = 330f;
	public float m_CharaInSlideX= 280f;
	
	
	
	public override bool IsMiddleScreen()
	{
		return true;
	}
	public override void Open( string fileName , GameObject owner )
	{
		m_TextureC.mainTexture = null;
		this.ApplyCharacterPositionOffset();
		
		
		// UV height 720/728 drops the top 8 of 728 texel rows, since Unity UVs start at the
		// bottom.
		this.m_TextureC.uvRect = new Rect( 0.0f, 0.0f, 1.0f, (720.0f/728.0f) );
		this.m_TextureR.uvRect = new Rect( 0.0f, 0.0f, 1.0f, (720.0f/728.0f) );
		this.m_TextureL.uvRect = new Rect( 0.0f, 0.0f, 1.0f, (720.0f/728.0f) );
		
		base.Open(fileName, owner);
	}
	
	protected override void CreateRenderTexture()
	{
		DestroyRenderTexture();
		
		bgRenderTexture = new RenderTexture(1024, 780, 24, RenderTextureFormat.ARGB32);
	}
	protected override void SetCharacterTexture(Target target, TalkCharaType charaType, Texture texture, bool isSlide)
	{
		base.SetCharacterTexture(target, charaType, texture, isSlide);

		
		// Only a slide-in on the center target can change the center texture's kind, so only then
		// are offsets reapplied.
		if((true == isSlide))
		{
			if(target == Target.C)
			{
				this.ApplyCharacterPositionOffset();
			}
		}
	}
	
	protected override void OnCharaOut(Target target)
	{
		if(target == Target.C
		|| target == Target.ALL)
		{
			m_TextureC.mainTexture = null;
			this.ApplyCharacterPositionOffset();
		}
	}
	
	/// <summary>
	/// An empty center texture or a name containing the small suffix picks the origin values,
	/// anything else the slide values. With defaults, the left texture sits at x -200 and the right
	/// at 200, or at -280 and 280 for a full-size center character.
	/// </summary>
	protected void ApplyCharacterPositionOffset()
	{
		if(null == m_TextureC.mainTexture
		|| m_TextureC.mainTexture.name.Contains(CHARACTER_SMALL_FOOTER))
		{
			
			this.m_TestCharaOutX = m_CharaOutOriginX;
			this.m_TestCharaInX = m_CharaInOriginX;
		}
		else
		{
			this.m_TestCharaOutX = m_CharaOutSlideX;
			this.m_TestCharaInX = m_CharaInSlideX;
			
		}
		
		
		this.m_AdjustTextureL.transform.localPosition 
		= new Vector3( -m_TestCharaInX ,m_AdjustTextureL.transform.localPosition.y ,m_AdjustTextureL.transform.localPosition.z);
		
		this.m_AdjustTextureR.transform.localPosition 
		= new Vector3( m_TestCharaInX ,m_AdjustTextureR.transform.localPosition.y, m_AdjustTextureR.transform.localPosition.z);
		
	}
	
	public override void FocusDepth(Target target, bool isEnable)
	{
		
		// Disabling focus skips the base call and only reapplies the forced depth for a small
		// center character.
		if( true != isEnable)
		{
			this.CheckFourceFourcus();
			return;
		}
		
		
		base.FocusDepth(target, isEnable);
		
		this.CheckFourceFourcus();
	}
	
	protected override void OnAddTalkListItem(UI_TalkListItem talkItem)
	{
		
		// Prologue items are not logged and are placed at y 500 in the talk list.
		if( talkItem.mTalkType != TalkType.PROLOGUE)
		{
			
			GameObject logItem = (GameObject)GameObject.Instantiate(talkItem.gameObject);
			UI_TalkListItem logTalkItem = logItem.GetComponent<UI_TalkListItem>();
			logTalkItem.Setup(talkItem);
			logTalkItem.ShowImmediate();
			logTalkItem.SetupLogMode();
			m_LogListItems.Add(logTalkItem);
			
			logItem.transform.parent		= m_LogRoot.transform;
			logItem.transform.localScale	= Vector3.one;
			logItem.transform.localPosition	= Vector3.zero;
			
			UpdateLogTalkItemsAlignPos();
		}

		talkItem.gameObject.transform.parent		= m_TalkList.transform;
		talkItem.gameObject.transform.localScale	= Vector3.one;
		talkItem.gameObject.transform.localPosition = Vector3.zero;
		
		m_TalkListItems.Add(talkItem);
		
		if( talkItem.mTalkType == TalkType.PROLOGUE)
		{
			talkItem.transform.localPosition = new Vector3(0, 500f ,0f);
		}
		
		

	}
	
	protected override void UpdateLogTalkItemsAlignPos()
	{
		// Index of the newest log item; with fewer than two items nothing is realigned.
		int talkCount = m_LogListItems.Count - 1;
		if(talkCount <= 0)
		{
			return;
		}
		Vector3 currentPos = new Vector3(0, 540, 0);
		int currentBoundsSize = m_LogListItems[talkCount].GetItemSize();
		
		m_LogListItems[talkCount].AlignedLocalPosition = currentPos;
		
		for(int i = talkCount - 1; i >= 0; --i)
		{
			// Each older item sits below the newer one by the newer item's size; with newest size
			// 100 and next 80, positions are 540, 440 and 360.
			Vector3 nextPos = currentPos + Vector3.down * currentBoundsSize;
			m_LogListItems[i].AlignedLocalPosition = nextPos;
			currentBoundsSize = m_LogListItems[i].GetItemSize();
			currentPos = nextPos;
		}
	}
	
	protected override void CreateTakMenu()
	{
		// The prefab is loaded only once, while Setup and hiding button 2 run on every call.
		if(null == m_TalkMenu)
		{
			GameObject menuAsset = Instantiate(
				Resources.Load ("UI/Prefabs/UI_TalkMenu")) as GameObject;
			
			menuAsset.transform.parent = m_TalkMenuRoot;
			menuAsset.transform.localScale    = Vector3.one ;
			menuAsset.transform.localPosition = new Vector3( 0, 560f, 0 );
			
			m_TalkMenu =  menuAsset.GetComponent<UI_TalkMenu>();
		}
		
		m_TalkMenu.Setup( this );
		m_TalkMenu.SetButtonEnable(2, false);
	}
	
	/// <summary>
	/// Empty override, so calls have no effect on this screen.
	/// </summary>
	public override void ClearTalkList()
	{
		
	}
	
	
	public override void OnCharacterIn()
	{
		this.CheckFourceFourcus();
	}
	
	
	/// <summary>
	/// Only raises the depth for a small center character; it never lowers it back.
	/// </summary>
	public void CheckFourceFourcus()
	{
		if(null != m_TextureC.mainTexture)
		{
			if(m_TextureC.mainTexture.name.Contains(CHARACTER_SMALL_FOOTER))
			{
				m_TextureC.depth = CHARACTER_DEPTH_PRIORITY_FOWARD;
			}
		}
	}
}
