/*
 * Base class for minimap cursors that follow a world object. Subclasses call UpdatePosture with
 * the object. UpdatePosture first turns the cursor to the map rotation minus the object's yaw, and
 * skips that step when neither has changed. It then lets the subclass place the cursor, usually
 * from GetDistance2d. GetDistance2d converts the object's offset from the map's sampling point
 * into map-local coordinates. SetVisible only records isHide; subclasses decide how hiding is
 * shown.
 */
using UnityEngine;

public abstract class MiniMapCursorBase :MonoBehaviour
{

    #region field

    public MiniMap parentMap;
    public MiniMap ParentMap { get { return parentMap; } set { parentMap = value; } }
    protected bool isHide = false;
    /// <summary>
    /// Filled from the map size on the first GetDistance2d call and never refreshed, so later map
    /// resizes are not picked up.
    /// </summary>
    protected Vector2 spr_size;

    /// <summary>
    /// Rotation values from the last applied update, used to skip recomputing when nothing has
    /// turned.
    /// </summary>
    private float prevSamplingRotation;
    private Quaternion prevParentRotation;

    #endregion


    #region public method

    public virtual void SetVisible(bool isShow)
    {
        isHide = !isShow;
    }

    #endregion


    #region protected method

    protected void UpdatePosture(GameObject parent)
    {
        UpdatePostureAngle(parent);
        UpdatePosturePosition(parent);
    }

    protected abstract void SetRotation(Quaternion quaternion);

    protected abstract void UpdatePosturePosition(GameObject parent);

    #endregion

    #region private method

    private void UpdatePostureAngle(GameObject parent)
    {
        //if neither the parent nor the map has rotated, do nothing.
        if (prevParentRotation == parent.transform.rotation && prevSamplingRotation == parentMap.SamplingRotation)
            return;

        // Half of (map rotation minus object yaw) in radians. Sin and cos of this half-angle in Z
        // and W give a pure rotation about Z. With a map rotation of 90 and a yaw of 0, the cursor
        // turns 90 degrees.
        float debugRad = (-parent.transform.rotation.eulerAngles.y + parentMap.SamplingRotation) * Mathf.Deg2Rad/2;

        SetRotation(new Quaternion(0, 0, Mathf.Sin(debugRad), Mathf.Cos(debugRad)));

        prevParentRotation = parent.transform.rotation;
        prevSamplingRotation = parentMap.SamplingRotation;
    }

    private bool getSizeFlag = true;
    protected Vector3 GetDistance2d(GameObject parent)
    {
        if (getSizeFlag)
        {
            spr_size = parentMap.GetSize();                                          //マップの現在の大きさを得る
            getSizeFlag = false;
        }
        Vector3 dist = parent.transform.position - parentMap.TargetPosition;
        // As with the goal cursor, world X/Z becomes map X/Y, scaled by map size times adjusted
        // zoom, then rotated about Z by the map rotation.
        Vector3 temp = new Vector3(dist.x, dist.z, 0.0f);				//座標変換を行う
        
        float mapZoom = parentMap.GetAdjustedZoom();
	    temp.x *= (spr_size.x * mapZoom);			//現在の縮尺に合わせた座標系に変換
        temp.y *= (spr_size.y * mapZoom);

        float tempRad = (parentMap.SamplingRotation) * Mathf.Deg2Rad / 2;
        temp = new Quaternion(0, 0, Mathf.Sin(tempRad), Mathf.Cos(tempRad)) * temp;

        return temp;
    }

    #endregion
}
