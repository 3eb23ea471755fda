/*
 * Draws an edge-of-screen marker for a TouchWarpBox that is off screen. Each frame it projects the
 * box's world position through the 3D camera. It hides the sprite when that point lies inside the
 * inset screen rectangle or behind the camera. Otherwise it clamps the point to the screen border,
 * places the sprite through the 2D camera and turns it toward the box's forward direction.
 * ParentWarp must be set before the first Update, because Update reads it directly.
 */
using UnityEngine;

public class WarpPosCursor : MonoBehaviour {
	
	private TouchWarpBox parentWarp = null;				// 親オブジェクト
	
	private UISprite spr = null;						// 表示するスプライト
	
	private float maxSize;								// スプライトの最大サイズ
	
	// アクセスプロパティ
	public TouchWarpBox ParentWarp
	{
		get
		{
			return parentWarp;
		}
		
		set
		{
			parentWarp = value;
		}
	}
	
	// Use this for initialization
	void Start () {
		spr = GetComponent<UISprite>();
		
		// InGameUIのradarRootオブジェクトの子に設定
		transform.parent = Singleton<InGameManager>.I.InGameUI.radarRoot.transform;
		
		// Setting transform.parent keeps the world transform, which changes the local scale, so
		// the scale is reset to one after reparenting.
		transform.localScale = Vector3.one;		// 大きさを(1, 1, 1)に設定
		
		// スプライトの最大サイズの更新
		maxSize = Mathf.Max(spr.width, spr.height) * 0.5f;
		
		// 色の点滅の追加
		TweenColor c = gameObject.AddComponent<TweenColor>();
		// The alpha ping-pongs between opaque cyan and fully transparent cyan every half second,
		// which makes the marker blink.
		c.from = Color.cyan;
		c.to = new Color(c.from.r, c.from.g, c.from.b, 0);
		c.duration = 0.5f;
		c.style = UITweener.Style.PingPong;
	}
	
	// Update is called once per frame
	void Update () {
		
		// 表示位置更新
		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position);
		
		// 画面内にある場合、またはカメラ後ろにある場合は非表示
		if (0.0f + maxSize < pos.x && pos.x < Screen.width - maxSize
		 && 0.0f + maxSize < pos.y && pos.y < Screen.height - maxSize || pos.z < 0)
		{
			// Because && binds tighter than ||, the sprite hides when the point is inside the
			// inset rectangle or when it is behind the camera (z < 0). With a width of 1280 and
			// maxSize 32, x counts as inside only between 32 and 1248.
			spr.enabled = false;
		}
		else
		{
			// 画面の矩形内に収める
			pos.z = 0;
			// pos keeps the unclamped screen point so the direction can be measured from it.
			// visiblePos is the copy that gets clamped.
			Vector3 visiblePos = pos;
			if (visiblePos.x > Screen.width - maxSize)
			{
				// Clamping example: with x at 1500, a width of 1280 and maxSize 32, x becomes
				// 1248.
				visiblePos.x = Screen.width - maxSize;
			}
			else if (visiblePos.x < 0.0f + maxSize)
			{
				visiblePos.x = 0.0f + maxSize;
			}
			if (visiblePos.y < 0 + maxSize)
			{
				visiblePos.y = 0 + maxSize;
			}
			else if (visiblePos.y > Screen.height - maxSize)
			{
				visiblePos.y = Screen.height - maxSize;
			}
			
			// Without a 2D camera the sprite keeps its earlier position and enabled state.
			if (Singleton<CameraManager>.I.root2D != null)
			{
				spr.transform.position = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(visiblePos);
				
				// 前方を向いてレーダー上の位置と比較して回転させる
				Vector3 warpForward = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parentWarp.transform.position + parentWarp.transform.forward);
				// A point one unit in front of the box is projected too, so the screen-space
				// difference gives the way the box faces.
				warpForward.z = 0.0f;
				
				Vector3 direction = warpForward - pos;
				spr.enabled = true;
				// Atan2(-x, y) measures the angle from screen up. A direction of (1,0) gives -90
				// degrees, which turns the sprite's up axis to point right.
				spr.transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(-direction.x, direction.y));
			}
		}
	}
	
	void LateUpdate() {
		
	}
}
