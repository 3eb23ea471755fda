/*
 * Darkens a UI panel except for a window around the owner character. Four black boards fill the
 * gaps around a centre board scaled to circleSize. Each frame that parentPanel is set, it projects
 * the owner's centre, and a point sightDistance ahead along the flattened camera forward, from the
 * 3D camera into root2D space. It then scales both by half the panel size and sizes the window
 * from their distance, with a minimum of 270.
 */
using UnityEngine;

public class DarknessScreenEffect : MonoBehaviour
{	
	// 最小の大きさ。
	private const float minCircleSize = 270f;
	
	public UIPanel parentPanel;
	public Character owner;
	
	// 黒一色の板。
	[SerializeField] GameObject blackTop;
	[SerializeField] GameObject blackBottom;
	[SerializeField] GameObject blackLeft;
	[SerializeField] GameObject blackRight;
	
	// 視界サイズに応じて大きさが変わる黒い板。
	[SerializeField] GameObject blackCenter;
	
	// パネルの幅。
	private float panelWidth = 600;
	
	// パネルの高さ。
	private float panelHeight = 800;
	
	// 視野の距離。
	public float sightDistance = 1.5f;
	
	// 視野の大きさ。
	public float circleSize = 256;
	
	void Start()
	{	
		// パネルサイズを取得。
		if (parentPanel != null)
		{
			panelWidth = parentPanel.width;
			panelHeight = parentPanel.height;	
		}

		// Runs once even without a panel, in that case using the default 600 by 800 size.
		UpdateCircle();
	}
	
	void Update()
	{
		// パネルが見つからなかったら、
		if (parentPanel == null)
		{
			return;
		}	
		
		UpdateCircle();
	}
	
	/// <summary>
	/// 視界を更新。
	/// </summary>
	private void UpdateCircle()
	{
		Vector3 centerPos = Vector3.zero;
		
		if (owner != null)
		{
			// キャラクターの座標。
			Vector3 charaPos = owner.GetCenterPosition();
			// Flattened camera forward, so the sight point lies ahead in the view's horizontal
			// direction.
			Vector3 cameraVec = Singleton<CameraManager>.I.root3D.transform.forward;
			cameraVec.y = 0;
			cameraVec.Normalize();
			
			// キャラクターから見える位置。
			Vector3 visibleStartPos = owner.GetCenterPosition() + (cameraVec * sightDistance);

			// ３Ｄ座標から２Ｄ座標へ変換。
			centerPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(charaPos));
			// Scales root2D coordinates by half the panel size, e.g. x 0.5 on a 600-wide panel
			// gives 150.
			centerPos.x = centerPos.x * (panelWidth / 2);
			centerPos.y = centerPos.y * (panelHeight / 2);

			Vector3 tempPos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(visibleStartPos));
			tempPos.x = tempPos.x * (panelWidth / 2);
			tempPos.y = tempPos.y * (panelHeight / 2);
			tempPos.z = centerPos.z;
			// Window size is twice the distance to the sight point; e.g. 100 gives 200, which the
			// check below raises to 270.
			circleSize = Vector3.Distance(centerPos, tempPos) * 2;
		}

		// サイズ補正。
		if (circleSize < minCircleSize)
		{
			circleSize = minCircleSize;
		}

		// The centre board is 5% larger than the window and truncated to whole units.
		blackCenter.transform.localScale = new Vector3((int)(circleSize * 1.05f), (int)(circleSize * 1.05f), blackCenter.transform.localScale.z);
		blackCenter.transform.localPosition = new Vector3(centerPos.x, centerPos.y, 0);

		// Fills from the panel top down to the window top: height 800, window 300 and centre y 50
		// give 200, placed at y 300 so it spans 200 to 400.
		float topScale = ((panelHeight - circleSize) / 2) - centerPos.y;
		blackTop.transform.localScale = new Vector3((int)panelWidth + 2, (int)topScale, blackTop.transform.localScale.z);
		blackTop.transform.localPosition = new Vector3(0, panelHeight / 2 - topScale + (topScale / 2), 0);
		
		// Mirror case: with the same numbers the bottom board is 300 tall at y -250, spanning -400
		// to -100, the window's lower edge.
		float bottomScale = ((panelHeight - circleSize) / 2) + centerPos.y;
		blackBottom.transform.localScale = new Vector3((int)panelWidth + 2, (int)bottomScale, blackBottom.transform.localScale.z);
		blackBottom.transform.localPosition = new Vector3(0, -(panelHeight / 2 - bottomScale + (bottomScale / 2)), 0);
		
		float leftScale = ((panelWidth - circleSize) / 2) + centerPos.x;
		// Side boards put the panel height in the x scale and the gap width, plus 2, in the y
		// scale.
		blackLeft.transform.localScale = new Vector3((int)panelHeight, (int)leftScale + 2, blackLeft.transform.localScale.z);
		blackLeft.transform.localPosition = new Vector3(-(panelWidth / 2 - leftScale + (leftScale / 2)), 0, 0);
		
		float rightScale = ((panelWidth - circleSize) / 2) - centerPos.x;
		blackRight.transform.localScale = new Vector3((int)panelHeight, (int)rightScale + 2, blackRight.transform.localScale.z);
		blackRight.transform.localPosition = new Vector3(panelWidth / 2 - rightScale + (rightScale / 2), 0, 0);
	}

	public void SetAlpha(float alpha)
	{	
		// Writes sharedMaterial colours, so every renderer using these materials changes; the
		// other boards' materials are not set here.
		Color col = blackTop.renderer.sharedMaterial.color;
		col.a = alpha;
		blackTop.renderer.sharedMaterial.color = col;
			
		Color col2 = blackCenter.renderer.sharedMaterial.color;
		col2.a = alpha;
		blackCenter.renderer.sharedMaterial.color = col2;
	}

	private void OnUpdateDarkness(float value)
	{		
		// Only the sight distance changes; the window resizes on the next Update.
		sightDistance = value;
	}

	// Complete.
	void OnCompleteRemove()
	{
		// Destroys the whole GameObject, boards included.
		Object.Destroy(gameObject);
	}
	
}
