/*
 * Holds the widgets of one material entry, which UI_WeaponCustomMaterialDetail.Setup fills in.
 */
using UnityEngine;

public class UI_WeaponCustomMaterialDetailRune : MonoBehaviour
{
	public UISprite bg;
	public UISprite black;
	public UITexture rune;
	public UILabel needNum;
	public UILabel stockNum;

	void Start()
	{
	}

	void Update()
	{
	}
}
