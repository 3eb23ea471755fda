/*
 * Shows one unit as a face icon in a board list and turns raw press, release and drag input into
 * click, long-press, release and drag-out callbacks. A press sets three flags, and Update times
 * how long it is held. Whichever of click, long press or release fires first clears the flags, so
 * one press yields at most one of those events. Open loads the card's image and mask textures
 * asynchronously. UnloadResource releases those textures and drops all callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TextAsset = UnityEngine.TextAsset;

public class UI_BoardUnitListItem : MonoBehaviour {

    [SerializeField]
	public GameObject m_Root;

	[SerializeField]
    private UI_FaceIcon m_FaceIcon;

	[SerializeField]
	private Collider m_Collider;

	[SerializeField]
	private CardModel.Param.ImageKind m_ImageKind;

	[SerializeField]
	private GameObject m_RotationJoint;

	public float m_PressTimeMax = 0.75f;

	public UnitModel.Param m_Unit;

	/// <summary>
	/// m_IsCallEvent marks a press that still owes an event; m_IsDragging records a drag-out so the
	/// release can report it.
	/// </summary>
	private bool m_IsPressing = false;
	private bool m_IsDragging = false;
	private bool m_IsCallEvent = false;

	public Action<UI_BoardUnitListItem> m_OnClick;
	public Action<UI_BoardUnitListItem> m_OnPress;
	public Action<UI_BoardUnitListItem> m_OnLongPress;
	public Action<bool, UI_BoardUnitListItem> m_OnRelease;
	public Action<UI_BoardUnitListItem> m_OnDragOut;

	public float m_PressTimer = 0.0f;

	int m_iconCardId = 0;
	List<string> m_AssetPaths;
	private void Update()
	{
		// The timer grows only while pressing and resets to zero otherwise. Once it passes
		// m_PressTimeMax (0.8 s held against 0.75, say), a long press is raised. If a long-press
		// handler is set, that call clears m_IsPressing, which zeroes the timer on the next frame.
		m_PressTimer = (m_IsPressing == false) ? 0.0f : m_PressTimer + Time.deltaTime;
		if (m_PressTimer > m_PressTimeMax)
		{
			OnLongPressButton();
		}
	}

	public void Open( UnitModel.Param unit, bool isShowMark, UI_Board board) {
		m_Unit = unit;
		//  有効化されているスキルがあるかもしれないので、一度スキルをアタッチしなおして数値を最新にしておく
		m_Unit.SetupPassiveSkill( false );

		if ( m_FaceIcon != null ){
			IconUpdate(board);
		}
	}

	private void IconUpdate(UI_Board board)
	{
		// Skips reloading when the same card is already shown; the retry path resets m_iconCardId
		// to 0 to get past this check.
		if(m_iconCardId == m_Unit.Card.cardId) return;
		m_iconCardId = m_Unit.Card.cardId;


		var paths = new List<string>()
		{
			m_Unit.Card.GetImagePath(m_ImageKind),
			m_Unit.Card.GetIconMaskPath(),
		};

		// The icon stays hidden until both textures arrive. The results are keyed by the same two
		// paths: index 0 is the image and index 1 is the mask.
		m_FaceIcon.gameObject.SetActive(false);
		m_AssetPaths = paths;

		Singleton<ResourceManager>.I.LoadAsyncRequest ( 
			paths,
			board,
			( assets ) => {
				if (assets.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								m_iconCardId = 0;
								IconUpdate(board);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					return;
				}

				AssetModel imageAsset = assets.results[paths[0]];
				if (imageAsset == null)
				{
					return;
				}

				AssetModel mustAsset = assets.results[paths[1]];
				if (mustAsset == null)
				{
					return;
				}

				// アイコンのセットアップ
			if ( m_FaceIcon != null ){
				m_FaceIcon.Setup( imageAsset.asset as Texture2D, mustAsset.asset as Texture2D, -1, -1  );
				m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
				m_FaceIcon.SetEvol(m_Unit.Card.evolveStep);
				m_FaceIcon.SetRare(m_Unit.Card.rarity);
					m_FaceIcon.gameObject.SetActive(true);
				}
			},  
			true
		);
	}

	public void SetTouchEnable( bool enable ) {
		m_Collider.enabled = enable;
	}

	public void SetColorEnable( bool enable ) { 
		m_FaceIcon.SetCharaColor( enable ? Color.white : Color.gray );
	}

	public void OnButton(GameObject buttonObj)
	{
		if (m_IsCallEvent && m_OnClick != null)
		{
			m_OnClick(this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}
	public void OnPressButton(GameObject buttonObj)
	{
		// During the tutorial, presses are ignored. Because m_IsCallEvent then stays false, click,
		// long-press and release do nothing either.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return;
		}

		m_IsPressing = true;
		m_IsDragging = false;
		m_IsCallEvent = true;

		if (m_OnPress != null)
		{
			m_OnPress(this);
		}
	}

	public void OnLongPressButton()
	{
		if (m_IsCallEvent && m_OnLongPress != null)
		{
			m_OnLongPress(this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}

	public void OnReleaseButton(GameObject buttonObj)
	{
		if (m_IsCallEvent && m_OnRelease != null)
		{
			m_OnRelease(m_IsDragging, this);

			m_IsPressing = false;
			m_IsDragging = false;
			m_IsCallEvent = false;
		}
	}

	private void OnDragOut()
	{
		if (m_IsPressing && !m_IsDragging && m_OnDragOut != null)
		{
			m_OnDragOut(this);
			
			m_IsPressing = false;
			// Only pressing is cleared here. m_IsCallEvent stays set, so the later release still
			// fires, with isDragging true.
			m_IsDragging = true;
		}
	}

	public void UnloadResource() {

		if (m_FaceIcon != null){
		// アイコンを破棄する
		m_FaceIcon.UnloadResource();
		DestroyImmediate(m_FaceIcon);
			m_FaceIcon = null;
		}

		if (m_AssetPaths != null && m_AssetPaths.Count > 0)
		{
			Singleton<ResourceManager>.I.Unload( m_AssetPaths, this );
			m_AssetPaths.Clear();
			m_AssetPaths = null;
		}

		m_Unit = null;
		m_OnClick = null;
		m_OnDragOut = null;
		m_OnLongPress = null;
		m_OnPress = null;
		m_OnRelease = null;
	}
}
