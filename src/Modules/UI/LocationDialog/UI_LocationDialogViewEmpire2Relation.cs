/*
 * Shows one of up to three chapter images for a location, with chapter buttons and pinch zoom.
 * OnOpen adds a touch controller for pinching and loads the chapter given by the dialog page; the
 * chapter buttons request other chapters. Each load raises the common UI's frontal collider. When
 * the forward alpha and scale tween finishes, the new texture is set, the tween plays back and the
 * collider is lowered.
 */
using System.IO;
using UnityEngine;

public class UI_LocationDialogViewEmpire2Relation : UI_LocationDialogViewBase
{
	[BindObject("anchor/panel/anchor")]						private Transform				m_TextureRoot;				// テクスチャの親(拡大縮小用)
	/// <summary>
	/// The three texture bindings share one path, and each receives a different component from the
	/// same object.
	/// </summary>
	[BindObject("anchor/panel/anchor/texture")]				private UITexture				m_Texture;					// 表示を行うテクスチャ
	[BindObject("anchor/panel/anchor/texture")]				private TweenAlpha				m_TweenAlpha;				// 表示中のアニメーション
	[BindObject("anchor/panel/anchor/texture")]				private TweenScale				m_TweenScale;				// 表示中のアニメーション
	[BindObject("anchor/panel/header/button (chapter 1)")]	private UIButton				m_ButtonChapter1;			// 解放済みチャプター(1)
	[BindObject("anchor/panel/header/button (chapter 2)")]	private UIButton				m_ButtonChapter2;			// 解放済みチャプター(2)
	[BindObject("anchor/panel/header/button (chapter 3)")]	private UIButton				m_ButtonChapter3;			// 解放済みチャプター(3)
	[BindObject("anchor/panel/header/button light (chapter 1)")] private UISprite			m_SpriteChapter1;			// 選択中チャプター(1)
	[BindObject("anchor/panel/header/button light (chapter 2)")] private UISprite			m_SpriteChapter2;			// 選択中チャプター(2)
	[BindObject("anchor/panel/header/button light (chapter 3)")] private UISprite			m_SpriteChapter3;			// 選択中チャプター(3)

	private Texture		m_DownloadTexture	= null;
	private UI_TouchController	m_TouchController;
	private LocationModel.DialogInfo.RelationInfo	m_Info;


	/// <summary>
	/// 開く
	/// </summary>
	public override void OnOpen()
	{
		m_Info = m_Location.dialogInfo.imgInfo;

		m_TouchController					= gameObject.AddComponent<UI_TouchController>();
		m_TouchController.SetTouchArea(UI_TouchController.AreaType.All);
		m_TouchController.SetPinchHandler(OnPinch);

		RequestAndSetChapter(m_Info.dialogPage);
	}

	/// <summary>
	/// 古いテクスチャを破棄
	/// </summary>
	public override void OnClose()
	{
		Singleton<ResourceManager>.I.Unload(this);
	}

	/// <summary>
	/// ボタン
	/// </summary>
	protected virtual void OnButton(GameObject sender)
	{
		int				selectChapter		= 0;
		// Only the text after the last slash in the name counts. An unknown name leaves chapter 0,
		// which RequestAndSetChapter ignores.
		string			name				= Path.GetFileName(sender.name);

		switch(name)
		{
		case "button (chapter 1)":
			selectChapter					= 1;
			break;
		case "button (chapter 2)":
			selectChapter					= 2;
			break;
		case "button (chapter 3)":
			selectChapter					= 3;
			break;
		}

		RequestAndSetChapter(selectChapter);
	}

	/// <summary>
	/// ピンチ中
	/// </summary>
	protected virtual void OnPinch(float duration)
	{
		// Adds duration divided by Screen.width to the uniform scale and clamps it to 0.5–1. For
		// example, from 1.0 a value of -270 on a 1080-wide screen gives 0.75.
		float		scaleRatio				= m_TextureRoot.localScale.x;

		scaleRatio							+= duration / Screen.width;
		scaleRatio							= Mathf.Clamp(scaleRatio, 0.5f, 1.0f);
		m_TextureRoot.localScale			= new Vector3(scaleRatio, scaleRatio, 1f);
	}

	/// <summary>
	/// ボタン数判定
	/// </summary>
	private void SetupButton(int chapter)
	{
		SetupButtonDirect(1, chapter, m_ButtonChapter1, m_SpriteChapter1);
		SetupButtonDirect(2, chapter, m_ButtonChapter2, m_SpriteChapter2);
		SetupButtonDirect(3, chapter, m_ButtonChapter3, m_SpriteChapter3);
	}

	/// <summary>
	/// ボタン押下判定
	/// </summary>
	private void SetupButtonDirect(int index, int chapter, UIButton button, UISprite sprite)
	{
		// The selected chapter shows only its highlight sprite, other chapters up to dialogPage
		// show their button, and later ones show neither. With dialogPage 2 and chapter 1
		// selected, chapter 2's button shows and chapter 3 is hidden.
		bool		state1				= false;
		bool		state2				= false;

		if(index == chapter)
		{
			state2						= true;
		}
		else if(index <= m_Info.dialogPage)
		{
			state1						= true;
		}

		button.gameObject.SetActive(state1);
		sprite.gameObject.SetActive(state2);
	}

	/// <summary>
	/// 画像を要求し、登録
	/// </summary>
	private void RequestAndSetChapter(int chapter)
	{
		if(chapter <= 0) { return; }

		SetupButton(chapter);

		// Chapters are 1-based while dialogImgName is 0-based, so chapter must not exceed the
		// array length.
		string		dialogName			= m_Info.dialogImgName[chapter - 1];
		string		dialogPath			= AssetModel.Location.Dialog.GetRelationAssetPath(dialogName);
		Singleton<ResourceManager>.I.LoadAsyncRequest(dialogPath, this, OnCompleteRequest, true, false, true);
		// The collider stays raised until OnCompleteRequest fails or OnCompleteTween runs.
		Singleton<UIManager>.I.CommonUI.FrontalCollider		= true;
	}

	/// <summary>
	/// 画像読み込み完了
	/// </summary>
	private void OnCompleteRequest(AssetModel asset)
	{
		if(asset == null
		|| asset.asset == null
		|| (m_DownloadTexture = asset.asset as Texture) == null)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
			return;
		}

		m_TweenAlpha.PlayForward();
		m_TweenScale.PlayForward();
		// The last argument registers the handler as one-shot, so repeated loads do not stack
		// handlers.
		EventDelegate.Add(m_TweenAlpha.onFinished, OnCompleteTween, true);		
	}

	/// <summary>
	/// トゥイーン終了
	/// </summary>
	private void OnCompleteTween()
	{
		m_Texture.mainTexture							= m_DownloadTexture;
		// Keeps the image's aspect ratio at the widget's current width. For example, a 1024x512
		// image on a 600-wide widget gives a height of 300.
		m_Texture.height								= (int)((float)m_Texture.width / (float)m_DownloadTexture.width * (float)m_DownloadTexture.height);
		m_Texture.transform.localPosition				= Vector3.zero;
		m_TweenAlpha.PlayReverse();
		m_TweenScale.PlayReverse();
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
	}
}
