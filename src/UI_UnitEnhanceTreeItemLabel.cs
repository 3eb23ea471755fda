/*
 * Keeps a node's label over its item on screen. Each frame it projects the item through the item's
 * camera into viewport space and back out through the label's own camera. It scales the label by
 * the zoom rate, its height on screen and scaleEnd, and hides the background once the scale
 * reaches zero.
 */
using UnityEngine;

public class UI_UnitEnhanceTreeItemLabel : MonoBehaviour
{
	public Camera parentCamera;
	public UI_UnitEnhanceTreeItem parent;
	public UISprite bg;
	public UILabel  text;

	private float zoomRate = 1;
	public float scaleEnd = 1.0f;

	public int m_ExBoardSlot=-1;

	private void Start()
	{
		// Text over 20 characters gets one line break at index 20, and the background height
		// doubles to fit it.
		if( text != null && text.text.Length > 20 )
		{
			string tt = text.text;
			text.text = tt.Insert( 20 , System.Environment.NewLine );
			if( bg != null )
			{
				bg.height *= 2;
			}
		}
	}

	private void Update()
	{
		Vector3 vecie = parent.parentCamera.WorldToViewportPoint( parent.transform.position );
		Vector3 pos = this.parentCamera.ViewportToWorldPoint( vecie );
		pos.z = 0;	// アイテムは前面に表示するので＞ラベルのみ後方へ持っていく
		transform.position = pos;

		// zoomRate 0.5 gives 1.2; any rate below about 0.286 gives a negative value, which later
		// clamps to 0.
		float zoomScale = Mathf.Lerp( -1.6f , 4f , zoomRate );
		vecie.z = 0;
		// Items in the lower half of the viewport keep full size, and the scale shrinks to 0 at
		// the top; y = 0.75 halves it.
		float heightScale = 1 - Mathf.Clamp01( ( vecie.y - 0.5f ) * 2);
		zoomScale *= heightScale;

		zoomScale *= scaleEnd;

		zoomScale = Mathf.Max( 0 , zoomScale );

		// ラベルを非表示にしたい
		if( zoomScale <= 0 )
		{
			bg.gameObject.SetActive(false);
			transform.localScale = Vector3.one * zoomScale;
		}
		else
		{
			bg.gameObject.SetActive(true);
			// Widens the background to the text width plus 8 units of padding on each side.
			bg.width = text.width + 16;
			transform.localScale = Vector3.one * zoomScale;
		}
	}

	public void SetZoomRate( float rate )
	{
		zoomRate = rate;
	}

	public void SetLookPos( Vector3 pos )
	{

	}
}
