/*
 * Shows a signed number that floats above a 3D object and fades. Show sets the text and colour and
 * starts ShowImp, which raises the label for 1.2 s, fades it during the last 0.2 s and then hides
 * it. While an owner is set, LateUpdate projects the owner's raised world position from the 3D
 * camera into the 2D UI camera. It also shrinks the label as the camera pulls back.
 */
using UnityEngine;
using System.Collections;

public class UI_TownAddValue : MonoBehaviour
{
	[SerializeField]
	private UILabel labelAddValue;

	private GameObject ownerObject;

	private float moveOffsetY;
	private float staticOffsetY;


	public void Show(GameObject owner, int value, Color valueColor, float offsetY = 4.0f)
	{
		// Stopping coroutines first makes a second Show restart the sequence instead of running
		// two at once.
		StopAllCoroutines();

		
		ownerObject = owner;

		// A value of 12 shows "+12", -5 shows "-5", and 0 shows "+0".
		labelAddValue.text = (0 <= value ? "+" : "-") + Mathf.Abs(value).ToString();
		labelAddValue.color = valueColor;
		staticOffsetY = offsetY;
		moveOffsetY = 0f;

		gameObject.SetActive(true);

		StartCoroutine(ShowImp());
	}


	private IEnumerator ShowImp()
	{
		iTween.Stop(labelAddValue.gameObject);

		// 上に移動
		iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
			"from", 0,
			"to", 2,
			"time", 1.2f,
			"onupdate", ((System.Action<float>)((v) =>
			{
				moveOffsetY = v;
			}))
		));
		// The fade starts at 1.0 s while the rise continues to 1.2 s; by then moveOffsetY has
		// reached about 1.67 of its 2 units.
		yield return new WaitForSeconds(1.0f);

		// フェードアウト
		iTween.ValueTo(labelAddValue.gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"time", 0.2f,
			"onupdate", ((System.Action<float>)((v) =>
			{
				var c = labelAddValue.color;
				c.a = v;
				labelAddValue.color = c;
			}))
		));
		yield return new WaitForSeconds(0.2f);

		Hide();
	}

	public void Hide()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);

		ownerObject = null;
	}


	void LateUpdate()
	{
		if (null == ownerObject)
		{
			return;
		}

		// カメラによってサイズが変わるので調整
		var currentTownCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		var currentPolar = currentTownCamera.GetCurrentModePolar();
		float scale = 1.0f;
		// Beyond half the maximum distance, the scale is that half divided by the current
		// distance, so at the full maximum distance the label is drawn at half size.
		if (TownCamera.kMaxDistance / 2.0f < currentPolar.d)
		{
			// 最大距離の半分より遠くに行ったらサイズを合わせる
			scale = (TownCamera.kMaxDistance / 2.0f) / currentPolar.d;
			transform.localScale = new Vector3(scale, scale);
		}
		else
		{
			transform.localScale = Vector3.one;
		}

		// カメラ追従。オフセット分の高さの位置を注視する
		Vector3 pos = ownerObject.transform.position;
		pos.y += (staticOffsetY + moveOffsetY);

		// World to viewport through the 3D camera, then viewport to world through the 2D camera,
		// puts the label over the owner on screen; z is then set to 0.
		Vector3 view = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(pos);
		pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(view);
		pos.z = 0;
		transform.position = pos;
	}
}
