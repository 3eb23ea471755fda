/*
 * Places a balloon icon over a building in the 2D UI. SetUp stores the building and a height
 * offset, then picks either a texture loaded asynchronously from the building's balloon image or a
 * sprite that SetSprite fills in later. LateUpdate follows the building every frame, and OnButton
 * passes the building to OnPressed.
 */
using UnityEngine;
using System;

/// <summary>
/// 建物上の吹き出しUI基底クラス
/// </summary>
public class TownBalloonBase : MonoBehaviour
{
	[SerializeField] private UITexture iconTexture = null;
	[SerializeField] private UISprite iconSprite = null;

	/// <summary>
	/// World-space height added to the model's y before projecting, which lifts the balloon above
	/// the building.
	/// </summary>
	protected float offset = 3;

	protected Building targetBuilding;

	public Action<Building> OnPressed;

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="building"></param>
	public virtual void SetUp(Building building,float offsetVal){
		targetBuilding = building;
		offset = offsetVal;

		// 表示を初期化
		if (iconTexture != null) {
			iconTexture.gameObject.SetActive(false);
		}
		if (iconSprite != null) {
			iconSprite.gameObject.SetActive(false);
		}

		// 建物ごとの設定があった場合はその画像を設定
		if (iconTexture != null && !string.IsNullOrEmpty(targetBuilding.Data.balloonImg)) {
			// アイコン
			Singleton<ResourceManager>.I.LoadAsyncRequest(targetBuilding.Data.GetBalloonPath(targetBuilding.Data.balloonImg),this,delegate(AssetModel asset) {
				// If the load yields nothing, the texture stays hidden.
				if (asset == null || asset.asset == null) {
					return;
				}

				iconTexture.mainTexture = asset.asset as Texture2D;
				iconTexture.gameObject.SetActive(true);
			}, true, false, true);
		} else {
			if (iconSprite != null) {
				// スプライトの場合必要な時点で設定するので何もせず有効にするだけ
				iconSprite.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// スプライトの設定
	/// </summary>
	/// <param name="name"></param>
	public virtual void SetSprite(string name, Vector3 scale, UIAtlas atlas = null){
		if (iconSprite != null) {
			// アトラスが引数でセットされていたらセットしてから表示する
			if (atlas != null) {
				iconSprite.atlas = atlas;
			}
			iconSprite.spriteName = name;
			iconSprite.transform.localScale = scale;
		}
	}

	protected virtual void LateUpdate() {
		if (null == targetBuilding || null == targetBuilding.ModelObject) {
			return;
		}

		Vector3 pos = targetBuilding.ModelObject.transform.position;
		pos.y = pos.y + offset;
		// Projects the world point to viewport coordinates (0 to 1) of the 3D camera, then maps
		// them to world space of the 2D camera; z is set to 0 to keep the balloon on the UI plane.
		Vector3 viewTmp = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
		Vector3 worldTmp = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(viewTmp);
		worldTmp.z = 0;
		transform.position = worldTmp;
	}

	protected virtual void OnButton()
	{
		if(OnPressed != null){
			OnPressed(targetBuilding);
		}
	}
}
