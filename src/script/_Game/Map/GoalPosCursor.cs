/*
 * Draws the goal marker on the minimap as an edge arrow pointing toward a warp box. Each frame it
 * takes the box's world offset from the map's sampling point and scales it like the map texture.
 * It then rotates the offset by the map rotation and pushes it out to a fixed ring at 0.4 of the
 * map width. MiniMap.AddGoal must set both parents before the first Update runs.
 */
using UnityEngine;

public class GoalPosCursor : MonoBehaviour {

    public MiniMap parentMap;
    TouchWarpBox parentWarp;
    /// <summary>
    /// MiniMap assigns parentMap directly as well as through this property.
    /// </summary>
    public MiniMap ParentMap
    {
        get { return parentMap; }
        set { parentMap = value; }
    }

    public TouchWarpBox ParentWarp
    {
        get { return parentWarp; }
        set { parentWarp = value; }
    }

    private exSprite spr;

    protected Renderer m_renderer;

    // Use this for initialization
    void Start()
    {
        // Update reads spr with no null check, so the object needs an exSprite component.
        spr = GetComponent<exSprite>();
        m_renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        //表示・非表示制御
        spr.enabled = parentWarp.gameObject.activeInHierarchy;

        //位置更新
        if (!parentWarp.gameObject.activeInHierarchy) return;
        Vector3 dist = parentWarp.transform.position - parentMap.TargetPosition;
        // The world X/Z plane maps to the map's X/Y plane, and height is dropped.
        Vector3 temp = new Vector3(dist.x, dist.z, 0.0f);    //座標変換を行う
        Vector2 mapSize = parentMap.GetSize();                                          //マップの現在の大きさを得る
        float mapZoom = parentMap.GetAdjustedZoom();                                  //マップの現在のズームを得る
        temp.x *= (mapSize.x * mapZoom);                    //現在の縮尺に合わせた座標系に変換
        temp.y *= (mapSize.y * mapZoom);
        temp = Quaternion.Euler(0, 0, parentMap.SamplingRotation) * temp;               //座標をずらしてやる
        // Ring radius is half the map width times 0.8. A map 200 wide gives 80.
        float mapSizeX = mapSize.x * 0.5f * 0.8f;
        // A zero offset means the goal is at the sampling point; the cursor then keeps its last
        // position and rotation.
        if (temp.sqrMagnitude > 0.0f)
        {
            temp = temp.normalized * mapSizeX;
            // Atan2(-x, y) turns the sprite so its local up axis points along the direction to the
            // goal.
            spr.transform.rotation = Quaternion.Euler(0, 0, Mathf.Rad2Deg * Mathf.Atan2(-temp.x, temp.y));
            spr.transform.localPosition = new Vector3(Mathf.Clamp(temp.x, -mapSizeX, mapSizeX), Mathf.Clamp(temp.y, -mapSizeX, mapSizeX), -5.0f);
        }
        transform.localScale = Vector3.one;
    }

    public void SetVisible( bool isShow )
    {
        if( m_renderer != null )
        {
            m_renderer.enabled = isShow;
        }
    }
}
