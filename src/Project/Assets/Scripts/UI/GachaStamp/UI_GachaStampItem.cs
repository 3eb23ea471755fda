/*
 * Displays one stamp slot: its numbered background, artwork loaded asynchronously, a complete mark
 * and, while it is the current slot, a marker effect. Setup fills the slot from a section and an
 * optional description. IsInitialized turns true once the artwork request has answered, which lets
 * a parent wait before animating. PlayGetEffect runs a coroutine that swaps the marker for a get
 * effect and a sound and shrinks the complete mark, and IsPlayingGetEffect stays true until it
 * ends.
 */
using UnityEngine;
using System.Collections;

public class UI_GachaStampItem : MonoBehaviour 
{
	#region Field
	[SerializeField]
	private UITexture	m_ImgTexture	= null ;
	[SerializeField]
	private UISprite	m_SpriteBG		= null ;
	[SerializeField]
	private GameObject	m_CompleteMark	= null ;

	[SerializeField]
	private BoxCollider	m_ButtonColider	 ;

	public const int		WIDIT_SIZE_X = 90 ;
	public const int		WIDIT_SIZE_Y = 90 ;

	public	bool				IsCurrent = false ;

	private GachaStampSection	m_SectionData	 ;		// シートデータ
	private GachaStampDescription				m_Description ;

	private EffectController m_CurrentEffect = null;
	private EffectController m_GetEffect     = null;

	public const string GACHA_STAMP_EFFECT_SE	= "dl_gacha_stamp_get" ;

	private bool m_PlayEffectFlag = false;

	private bool						m_IsInitialized	= false ;

	public bool IsInitialized { get {return m_IsInitialized ;} }

	#endregion

	#region Method
	public void Setup( GachaStampSection data, GachaStampDescription dsc , int index, bool current )
	{
		m_SectionData = data;
		m_Description = dsc;

		// Without a description the collider is disabled, so the slot cannot be tapped.
		if( m_Description == null )
		{
			//		詳細無い場合はコライダー無効にする
			m_ButtonColider.enabled = false ;
		}
		else
		{
			//		詳細がある場合は有効
			m_ButtonColider.enabled = true ;
		}
		
		// index is 0-based within the sheet, so slot 0 uses stamp_number_01 and slot 9 uses
		// stamp_number_10.
		m_SpriteBG.spriteName = "stamp_number_"+( index + 1 ).ToString("D2");
		m_CompleteMark.SetActive( data.IsComplete );
		m_ImgTexture.color = data.IsComplete == false ? Color.white : Color.gray;
		IsCurrent = current ;

		// Artwork is requested only for a non-empty path; otherwise the slot counts as loaded at
		// once.
		if( data.img != "" && data.img != null )
		{
			m_IsInitialized	= false ;
			Singleton<ResourceManager>.I.LoadAsyncRequest( data.img + ".png", this, delegate (AssetModel asset) {

				// This is set before the destroyed check and whatever the error, so a parent
				// waiting on IsInitialized is not stalled by a failed or orphaned load.
				m_IsInitialized	= true ;

				if( this == null )
				{
					return ;
				}

				if( asset.error == (int)App.Network.Error.NO_ERROR )
				{
					m_ImgTexture.mainTexture = asset.asset as Texture2D ;
				}
			}) ;
		}
		else
		{
			m_IsInitialized	= true ;
		}
		CreateCurrentEffect();
	}

	private void CreateCurrentEffect()
	{
		if( IsCurrent && m_CurrentEffect == null ) 
		{
			m_CurrentEffect = Singleton<EffectManager>.I.Create( Def.EFFECT_UIID_CODE.GACHASTAMP_CURRENT );
			m_CurrentEffect.Parent = gameObject.transform;
			m_CurrentEffect.PlayDefault();
		}
	}

	private void CreateGetStampEffect()
	{
		m_GetEffect = Singleton<EffectManager>.I.Create( Def.EFFECT_UIID_CODE.GACHASTAMP_GET );
		m_GetEffect.Parent = gameObject.transform;
		m_GetEffect.Position = gameObject.transform.position;
		Util.SetEffectRendererQueue( m_GetEffect.transform, 4000 );
		m_GetEffect.PlayDefault();
	}

	//	====エフェクト動作部分====================================================
	public void OnDisable()
	{
		if( m_CurrentEffect != null )
		{
			Singleton<EffectManager>.I.Destroy( m_CurrentEffect, true );
		}
	}

	public void OnDestroy()
	{
		if( m_CurrentEffect != null )
		{
			Singleton<EffectManager>.I.Destroy( m_CurrentEffect, false );
		}

		if( Singleton<ResourceManager>.IsValid() ) {
			Singleton<ResourceManager>.I.Unload( this );
		}
	}


	/// <summary>
	/// Keeps the marker attached each frame: it recreates the marker if it is missing while the
	/// slot is current, follows this slot's world position, resets the scale, draws it in front of
	/// the background sprite and restarts it once its object goes inactive.
	/// </summary>
	public void Update()
	{
		//	現在地なのにエフェクトがまだ無い場合は生成する
		if( IsCurrent && m_CurrentEffect == null )
		{
			CreateCurrentEffect();
		}

		if( m_CurrentEffect != null )
		{
			m_CurrentEffect.Position = gameObject.transform.position;
			m_CurrentEffect.LocalScale = Vector3.one;
			Util.SetEffectRendererQueue( m_CurrentEffect.transform, Util.GetFrontRendererQueue( m_SpriteBG ) );
			if( m_CurrentEffect.gameObject.activeSelf == false )
			{
				m_CurrentEffect.PlayDefault();
			}
		}
	}
	//	====エフェクト動作部分====================================================



	/// <summary>
	/// 管理ID
	/// </summary>
	public int GetSectionID()
	{
		return m_SectionData.id ;
	}

	public void PlayGetEffect()
	{
		StartCoroutine( GetEffect() ) ;
	}

	private	IEnumerator GetEffect()
	{
		// The flag is raised first, so IsPlayingGetEffect is true for the whole sequence,
		// including the waits below.
		m_PlayEffectFlag = true ;

		// 現在エフェクト非表示
		if( m_CurrentEffect != null )
		{
			// Clearing IsCurrent stops Update from recreating the marker after it is destroyed.
			IsCurrent = false ;
			Singleton<EffectManager>.I.Destroy( m_CurrentEffect, false );
			Destroy( m_CurrentEffect.gameObject );
		}

		// エフェクト再生
		CreateGetStampEffect();
		Singleton<SoundManager>.I.PlaySplitSE( GACHA_STAMP_EFFECT_SE ) ;

	
		m_CompleteMark.SetActive( true ) ;

		UISprite			compSprite		= m_CompleteMark.GetComponent<UISprite>() ;
		// The mark starts at 1000 square, and the tween below shrinks both sides to 100 in 0.125
		// seconds, truncating each frame's value to int.
		compSprite.width	= 1000 ;
		compSprite.height	= 1000 ;

		// 小さくしてバウンド.
		iTween.ValueTo (m_CompleteMark.gameObject, iTween.Hash (
			"name", "MoveDecelerate",
			"from", 1000f,
			"to", 100f,
			"time", 0.125f,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", new iTween.OnUpdateDelegate((float value) => {
				compSprite.width	= (int)value ;
				compSprite.height	= (int)value ;
			})
			) );

		// iTween adds this component for the tween and removes it when the tween finishes; Unity's
		// destroyed-object equality then makes tw compare as null, which ends the wait.
		var tw = m_CompleteMark.GetComponent<iTween>() ;
		while( tw != null ) {
			yield return 0;
		}

		// Next the coroutine waits for the get effect object to deactivate, then for another 0.1
		// seconds, before it clears the flag.
		while( m_GetEffect != null && m_GetEffect.gameObject.activeSelf ) {
			yield return 0;
		}

		yield return new WaitForSeconds( 0.1f ) ;
		m_PlayEffectFlag = false ;
	}

	public bool IsPlayingGetEffect()
	{
		return m_PlayEffectFlag ;
	}

	//	====command====================
	/// <summary>
	/// 説明ダイアログ開く
	/// </summary>
	public void OpenDescriptionDialog()
	{
		// The dialog is parented at the UI camera's local origin rather than inside the sheet.
		GameObject				itemObj			= GameObject.Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaStampDescription") ) as GameObject ;
		itemObj.transform.parent				= Singleton<UIManager>.I.UICamera.transform ;
		itemObj.transform.localPosition			= Vector3.zero ;
		itemObj.transform.localScale			= Vector3.one ;
		
		UI_GachaStampDescription	stampDescription	= itemObj.GetComponent<UI_GachaStampDescription>() ;

		stampDescription.Open( m_Description ) ;
	}



	//	全体仕切り
	public void OnButton( GameObject obj )
	{
		OpenDescriptionDialog() ;
	}
	#endregion
}
