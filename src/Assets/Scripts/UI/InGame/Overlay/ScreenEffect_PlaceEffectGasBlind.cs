/*
 * Draws an overlay that leaves an open square window around the owner's on-screen position and
 * covers the rest of the panel with four edge plates, plus a center plate over the window. Awake
 * hides all five plates and Start reads the panel size. Each Update projects the owner into panel
 * pixels, derives the window size from sightDistance, lays out the plates around it and then shows
 * them. SetAlpha, SetColor and SetDefaultColor tint the top and center plate materials, and
 * OnUpdateEffect changes sightDistance.
 */
using UnityEngine;

public class ScreenEffect_PlaceEffectGasBlind : MonoBehaviour
{
	public UIPanel parentPanel;
	public Character owner;
	public GameObject plateTop;
	public GameObject plateBottom;
	public GameObject plateLeft;
	public GameObject plateRight;
	public GameObject plateCenter;
	public Color defaultColor;
	/// <summary>
	/// World distance to the owner's right whose projected length sets the window radius;
	/// OnUpdateEffect replaces it.
	/// </summary>
	float sightDistance = 30f;
	
	float panelWidth = 600;
	float panelHeight = 800; //画面高さのピクセル数

	private void Awake()
	{
		plateTop.SetActive(false);
		plateBottom.SetActive(false);
		plateLeft.SetActive(false);
		plateRight.SetActive(false);
		plateCenter.SetActive(false);
	}
	// Use this for initialization
	void Start()
	{
		if (parentPanel != null) {
			panelWidth = parentPanel.width;
			panelHeight = parentPanel.height;
			// Only the height is divided by the UI manager's ratio; the width is used as read.
			panelHeight /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (parentPanel == null)
		{
			return;
		}

		// Without an owner the window stays 256 pixels wide, centered on the panel.
		float sightLength = 256f;
		var pos = Vector3.zero;

		if (owner != null) {
			var center = owner.GetCenterPosition();
			var test = owner.GetCenterPosition() + Singleton<CameraManager>.I.root3D.transform.right * sightDistance;
			// The point goes from 3D world to screen, then from screen into the 2D camera's world;
			// multiplying by half the panel size turns a 2D world value of ±1 into the panel
			// edges.
			pos = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(center));
			pos.x = pos.x * (panelWidth / 2);
			pos.y = pos.y * (panelHeight / 2);
			var left = Singleton<CameraManager>.I.root2D.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.WorldToScreenPoint(test));
			left.x = left.x * (panelWidth / 2);
			left.y = left.y * (panelHeight / 2);
			left.z = pos.z;
			// The projected distance is the radius, so doubling gives the window width; a
			// 100-pixel radius gives sightLength 200.
			sightLength = Vector3.Distance(pos, left) * 2;
		}

		// The center plate is 5% larger than the window and truncated to whole pixels.
		plateCenter.transform.localScale = new Vector3((int)(sightLength * 1.05f), (int)(sightLength * 1.05f), plateCenter.transform.localScale.z);
		plateCenter.transform.localPosition = new Vector3(pos.x, pos.y, 0);

		//画面左上としたローカル座標系のリアルピクセル数で指定する
		float top = (panelHeight - sightLength) / 2 - pos.y;
		// With panelHeight 800, sightLength 200 and pos.y 0, top is 300 and the plate's y is 400 -
		// 300 + 150 = 250, midway between the window edge and the panel edge.
		plateTop.transform.localScale = new Vector3((int)panelWidth + 2, (int)top, plateTop.transform.localScale.z);
		plateTop.transform.localPosition = new Vector3(0, panelHeight / 2 - top + top / 2, 0);
		
		//画面左上としたローカル座標系のリアルピクセル数で指定する
		float bottom = (panelHeight - sightLength) / 2 + pos.y;
		// Mirrors the top plate: a positive pos.y shrinks the top gap and widens the bottom gap by
		// the same amount.
		plateBottom.transform.localScale = new Vector3((int)panelWidth + 2, (int)bottom, plateBottom.transform.localScale.z);
		plateBottom.transform.localPosition = new Vector3(0, -(panelHeight / 2 - bottom + bottom / 2), 0);
		
		float left2 = (panelWidth - sightLength) / 2 + pos.x;
		plateLeft.transform.localScale = new Vector3((int)panelHeight, (int)left2 + 2, plateLeft.transform.localScale.z);
		plateLeft.transform.localPosition = new Vector3(-(panelWidth / 2 - left2 + left2 / 2), 0, 0);
		
		float right = (panelWidth - sightLength) / 2 - pos.x;
		plateRight.transform.localScale = new Vector3((int)panelHeight, (int)right + 2, plateRight.transform.localScale.z);
		plateRight.transform.localPosition = new Vector3(panelWidth / 2 - right + right / 2, 0, 0);

		// Plates are shown only after this layout, so they never appear at their prefab sizes.
		plateTop.SetActive(true);
		plateBottom.SetActive(true);
		plateLeft.SetActive(true);
		plateRight.SetActive(true);
		plateCenter.SetActive(true);
	}


	public void SetAlpha(float alpha)
	{
		// Editing sharedMaterial changes every renderer that uses that material.
		Color topColor = plateTop.renderer.sharedMaterial.GetColor("_TintColor");
		topColor.a = alpha;
		plateTop.renderer.sharedMaterial.SetColor("_TintColor", topColor);
		plateCenter.renderer.sharedMaterial.SetColor("_TintColor", topColor);
	}

	public void SetColor(Color color, bool bSetAlpha = false)
	{
		float alpha = color.a;//エフェクト強度
		// RGB is halved and the alpha is kept; (1, 0.5, 0, 0.8) becomes (0.5, 0.25, 0, 0.8). When
		// bSetAlpha is false, the top plate's current alpha is used instead.
		color *= 0.5f;//ColorPickerとTintColorのスケールの違い
		color.a = alpha;
		if(!bSetAlpha) {
			color.a = plateTop.renderer.sharedMaterial.GetColor("_TintColor").a;
		}

		plateTop.renderer.sharedMaterial.SetColor("_TintColor", color);
		plateCenter.renderer.sharedMaterial.SetColor("_TintColor", color);
	}

	public void SetDefaultColor()
	{
		plateTop.renderer.sharedMaterial.SetColor("_TintColor", defaultColor);
		plateCenter.renderer.sharedMaterial.SetColor("_TintColor", defaultColor);
	}

	private void OnUpdateEffect(float value)
	{
		sightDistance = value;
	}

	public void OnCompleteRemove()
	{
		// Tweens on this object are stopped before it is destroyed.
		iTween.Stop(gameObject);
		Destroy(gameObject);
	}
}
