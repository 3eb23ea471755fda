/*
 * Transform shortcuts for resetting local values, re-parenting, setting layers down the hierarchy
 * and changing one position, scale or rotation component through a copy, since Unity returns these
 * vectors by value.
 */
using UnityEngine;

/// <summary>
/// Transform の拡張メソッド
/// </summary>
public static class TransformExtension
{
	/// <summary>ローカルの位置・回転・スケールを初期値に戻す</summary>
	public static void ResetTransform(this Transform trans)
	{
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

	/// <summary>親を付け替えてローカルを初期値に戻す</summary>
	public static void SetParentAndReset(this Transform trans, Transform parent)
	{
		// Setting parent keeps the world pose, so the reset that follows is what leaves the object
		// at the parent's origin with identity rotation and unit scale.
		trans.parent = parent;
		trans.ResetTransform();
	}

	public static void SetParentAndReset(this Transform trans, GameObject parent)
	{
		// A null GameObject detaches the transform to the scene root before the reset.
		trans.SetParentAndReset(parent != null ? parent.transform : null);
	}

	public static void SetLayerInChildren(this Transform trans, string layerName)
	{
		trans.SetLayerInChildren(LayerMask.NameToLayer(layerName));
	}

	public static void SetLayerInChildren(this Transform trans, int layer)
	{
		trans.gameObject.layer = layer;
		// Every child, active or not, gets the layer recursively.
		foreach (Transform child in trans) child.SetLayerInChildren(layer);
	}

	public static void SetPositionY(this Transform trans, float y)
	{
		// Works in world space, unlike the local setters below.
		Vector3 pos = trans.position;
		pos.y = y;
		trans.position = pos;
	}

	public static void SetLocalPositionX(this Transform trans, float x)
	{
		Vector3 pos = trans.localPosition;
		pos.x = x;
		trans.localPosition = pos;
	}

	public static void SetLocalPositionY(this Transform trans, float y)
	{
		Vector3 pos = trans.localPosition;
		pos.y = y;
		trans.localPosition = pos;
	}

	public static void SetLocalPositionZ(this Transform trans, float z)
	{
		Vector3 pos = trans.localPosition;
		pos.z = z;
		trans.localPosition = pos;
	}

	public static void AddLocalPositionY(this Transform trans, float y)
	{
		trans.SetLocalPositionY(trans.localPosition.y + y);
	}

	public static void SetLocalScale(this Transform trans, float x, float y, float z)
	{
		trans.localScale = new Vector3(x, y, z);
	}

	public static void SetLocalScaleX(this Transform trans, float x)
	{
		Vector3 scale = trans.localScale;
		scale.x = x;
		trans.localScale = scale;
	}

	public static void AddEulerAnglesY(this Transform trans, float y)
	{
		// Uses the world eulerAngles rather than the local ones.
		Vector3 angles = trans.eulerAngles;
		angles.y += y;
		trans.eulerAngles = angles;
	}
}
