/*
 * Daily login bonus screen: Open starts the OpenImp coroutine, Update keeps the global light
 * direction aligned with the 3D camera each frame, and Close destroys the spawned daily objects
 * and logo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// デイリーログインボーナス
/// </summary>
public partial class UI_DailyBonus : MonoBehaviour
{
	[SerializeField]
	private GameObject objectRoot;
	[SerializeField]
	private List<GameObject> dailyObjectRoots;
	[SerializeField]
	private Animation dailyAnimation;
	[SerializeField]
	private Animation cameraAnimation;

	// Ref
	[SerializeField]
	private Camera camera3D;

	private GameObject dailyLogoObject;
	private List<GameObject> dailyObjects = new List<GameObject>();

	public virtual void Open(DailyBonusModel.Param info, Action onComplete)
	{
		StartCoroutine(OpenImp(info, onComplete));
	}

	void Update()
	{
		if (null != this.camera3D)
		{
			// A fixed view-space direction is rotated by the camera's rotation into world space,
			// and w is 0 so it is passed as a direction.
			Vector3 light = new Vector3(-0.45f, 0.25f, -1.0f);
			light = this.camera3D.transform.rotation * light;

			Singleton<GraphicsManager>.I.lightDirection = new Vector4(light.x, light.y, light.z, 0f);
		}
	}

	//ルーン
	private bool IsItemRune(DailyBonusModel.LoginBonusInfo info)
	{
		// Only entries with type 8 can qualify. For them, the sixth digit from the right of iId
		// decides the result.
		if (info.type != 8)
		{
			return false;
		}

		bool result = false;
		// Example: iId 1234567 gives 1234567 / 100000 = 12, and 12 % 10 = 2, so it counts as a
		// match.
		int item_type = info.iId / 100000 % 10;
		switch (item_type)
		{
			case 1://ルーン
			case 2://記憶のかけら
				result = true;
				break;

			default:
				break;
		}
		return result;
	}

	public void Close()
	{
		foreach (var obj in dailyObjects)
		{
			Destroy(obj);
		}
		dailyObjects.Clear();

		if (dailyLogoObject != null)
		{
			Destroy(dailyLogoObject);
		}
	}
}
