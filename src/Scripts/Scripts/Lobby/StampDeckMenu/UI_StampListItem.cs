/*
 * Shows one stamp as a UI cell that can be pressed and dragged. Setup clears the data, cover and
 * NEW icon. SetStamp and RemoveStamp swap the data, and UpdateView shows the stamp's texture or
 * hides the widget when there is none. NGUI press and drag events become callbacks: m_OnPress on
 * press, and m_OnRelease on release with whether a drag happened in between.
 */
using System;
using UnityEngine;

// 스탬프 리스트 아이템 (장비 슬롯 / 보유 목록 공용)
public class UI_StampListItem : MonoBehaviour {

	#region[Inspector Variable]

	public GameObject m_Root;							//이동 연출용 루트

	[SerializeField]
	private UITexture m_StampTexture;					//스탬프 이미지

	[SerializeField]
	private GameObject m_Cover;							//장비중 커버

	[SerializeField]
	private GameObject m_NewIcon;						//NEW 아이콘

	[SerializeField]
	private int m_SlotNo = -1;							//장비 슬롯 번호 (보유 목록은 -1)

	#endregion[Inspector Variable]

	public Action<UI_StampListItem> m_OnPress;			//눌렀을때 콜백
	public Action<bool, UI_StampListItem> m_OnRelease;	//뗐을때 콜백 (드래그 여부, 아이템)

	private StampData.Param m_Data;
	private int m_ImageSize;
	private bool m_IsPressing;
	private bool m_IsDragging;

	public StampData.Param Data {
		get { return m_Data; }
	}

	public int SlotNo {
		get { return m_SlotNo; }
	}

	private void OnDestroy() {
		m_OnPress = null;
		m_OnRelease = null;
		m_Data = null;
	}

	public void Setup() {								//초기화
		m_Data = null;
		m_IsPressing = false;
		m_IsDragging = false;
		SetCoverEnable(false);
		SetNew(false);
		UpdateView();
	}

	public void SetStamp(StampData.Param data) {		//스탬프 데이타 셋팅
		m_Data = data;
		UpdateView();
	}

	public void RemoveStamp(bool playSE) {				//스탬프 해제
		m_Data = null;
		UpdateView();
		if( playSE ) {
			Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		}
	}

	public int GetStampId() {							//스탬프 번호 (없으면 -1)
		// A null data reference means an empty cell, reported as -1.
		return m_Data != null ? m_Data.stampId : -1;
	}

	public void SetImageSize(int size) {				//스탬프 이미지 사이즈 셋팅
		m_ImageSize = size;
		// The size is kept even when no texture widget is assigned, so GetImageSize still returns
		// it.
		if( m_StampTexture != null ) {
			m_StampTexture.width = size;
			m_StampTexture.height = size;
		}
	}

	public int GetImageSize() {
		return m_ImageSize;
	}

	public void SetCoverEnable(bool enable) {
		if( m_Cover != null ) {
			m_Cover.SetActive(enable);
		}
	}

	public void SetNew(bool enable) {
		if( m_NewIcon != null ) {
			m_NewIcon.SetActive(enable);
		}
	}

	private void UpdateView() {
		if( m_StampTexture == null ) {
			return;
		}
		Texture2D tex = (m_Data != null) ? m_Data.tex : null;
		m_StampTexture.mainTexture = tex;
		// The widget is disabled when there is no stamp or its tex is null, so an empty cell draws
		// nothing.
		m_StampTexture.enabled = (tex != null);
	}

	#region[NGUI Event]

	private void OnPress(bool isPressed) {
		if( isPressed ) {
			m_IsPressing = true;
			m_IsDragging = false;
			if( m_OnPress != null ) {
				m_OnPress(this);
			}
		} else if( m_IsPressing ) {
			m_IsPressing = false;
			if( m_OnRelease != null ) {
				m_OnRelease(m_IsDragging, this);
			}
			m_IsDragging = false;
		}
	}

	private void OnDrag(Vector2 delta) {
		// Drags count only between press and release: press, drag, release gives m_OnRelease(true,
		// this), while press then release gives false.
		if( m_IsPressing ) {
			m_IsDragging = true;
		}
	}

	#endregion[NGUI Event]
}
