/*
 * Plain holder of three vectors, position, look and param, with no behaviour of its own.
 */
using UnityEngine;

public class AreaCameraMoveBackContext
{
    public Vector3 position;
    public Vector3 look;
    public Vector3 param;
}
