/*
 * Base dialog that pops m_Root from zero to full scale over 0.2 seconds on Open and, on any
 * button, shrinks it back before destroying the whole GameObject.
 */
using UnityEngine;

public class UI_GachaStampDialogBase : MonoBehaviour
{
	#region Field
	[SerializeField]
	protected Transform			m_Root	 ;
	#endregion

	#region Method
	//	Roorを拡大して開く
	public void Open()
	{
		m_Root.localScale = Vector3.zero;
		iTween.ScaleTo(m_Root.gameObject, iTween.Hash(
			"scale" 	, Vector3.one,
			"islocal"	, true,
			"time"		, 0.2f,
			"easetype"	, iTween.EaseType.easeOutQuad
			) );
	}

	//	Rooを縮小して閉じる
	private void Close()
	{
		// When the shrink ends, iTween calls OnCompleteClose by name on this GameObject, so
		// renaming that method stops the destroy.
		iTween.ScaleTo( m_Root.gameObject, iTween.Hash(
			"scale" 	, Vector3.zero,
			"islocal"	, true,
			"time"		, 0.2f,
			"easetype"	, iTween.EaseType.easeOutQuad,
			"oncomplete", "OnCompleteClose", "oncompletetarget", gameObject
			) );
	}

	public void OnCompleteClose()
	{
		Destroy( gameObject ) ;
	}

	//	ボタン処理
	public void OnButton( GameObject obj )
	{
		Close() ;
	}
	#endregion
}
