/*
 * Tests whether a point lies inside a polygon on the XZ plane; transform positions are projected
 * by dropping y.
 */
using UnityEngine;

public class PlaneArea
{
	public static bool CheckInsidePos(Transform[] pointTrans, Transform checkTrans)
	{
		int num = pointTrans.Length;
		Vector2[] array = new Vector2[num];
		for (int i = 0; i < num; i++)
		{
			array[i] = new Vector2(pointTrans[i].position.x, pointTrans[i].position.z);
		}
		Vector2 target = new Vector2(checkTrans.position.x, checkTrans.position.z);
		return CheckInsidePos(array, target);
	}

	public static bool CheckInsidePos(Vector2[] point, Vector2 target)
	{
		int num = point.Length;
		for (int i = 0; i < num; i++)
		{
			Vector2 vector = point[i];
			Vector2 rhs = ((i != num - 1) ? point[i + 1] : point[0]);
			Vector2 lhs = rhs - vector;
			Vector2 rhs2 = target - vector;
			// A positive Util.Cross on any edge rejects the point. Zero, for example a point on an
			// edge, counts as inside, and an empty polygon returns true.
			float f = Util.Cross(lhs, rhs2);
			if (f > 0f)
			{
				return false;
			}
		}
		return true;
	}
}
