/*
 * Renders the minimap by driving a material instance on the map texture. Each frame, the sampling
 * point, rotation and zoom are turned into UV offset, scale and a rotation parameter. It also
 * creates and tracks three kinds of overlay cursors: character cursors, a single goal cursor, and
 * one mark per solid collider of a placement object. Mark materials are pooled per color and
 * texture pair. Masking hides the map texture and every cursor together, and Cleanup or OnDestroy
 * destroys every spawned object. SetFieldSize, SetZoom and SetupFromStageMapCameraInfo configure
 * the values that Update and the cursors read through GetAdjustedZoom, GetSize, TargetPosition and
 * SamplingRotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ミニマップ情報を管理するクラス.
/// </summary>
public class MiniMap : MonoBehaviour
{
    [SerializeField]
    protected GameObject tex = null;

    [SerializeField]
    protected exSprite black;

    [SerializeField]
    protected exSprite maskIcon;

    public GameObject goalCursorRoot;

    /// <summary>
    /// ミニマップですよ
    /// </summary>
    private GoalPosCursor miniMapGoalPosCursor;


    /// <summary>
    /// Character cursors spawned by AddChara. Removal, visibility and Cleanup all search this list.
    /// </summary>
    private List<CharaPosCursor> miniMapCharaCursors = new List<CharaPosCursor>();
    /// <summary>
    /// Marks grouped by their placement object, so the whole group can be recolored, hidden or
    /// removed at once.
    /// </summary>
    private Dictionary<PlacementObject, List<PlacementColliderMark>> marks = new Dictionary<PlacementObject, List<PlacementColliderMark>>();

    /// <summary>
    /// Cursorのタイプ.
    /// </summary>
    public enum CursorType
    {
        User = 0,	//ユーザー
        Friend,		//ユーザーのフレンド
        Enemy,		//エネミー
    }

    //マップ要素
    [SerializeField]
    protected Vector3 targetPosition = Vector3.zero;	//サンプリングポイント

    [SerializeField]
    protected float samplingRotation = 0.0f;	//マップ回転

    /// <summary>
    /// m_AdjustedZoom caches a value derived from m_Zoom and m_FieldSize. Anything that changes
    /// either must clear m_IsCachedAdjustedZoom, as SetZoom and SetFieldSize do.
    /// </summary>
    private float m_Zoom = 1.0f;
    private Vector2 m_FieldSize = Vector2.one;
    private float m_AdjustedZoom = 1.0f;
    private bool m_IsCachedAdjustedZoom = false;

    //マップ作成時に得る情報
    protected Material mat;


    /// <summary>
    /// When the position is fixed, any assigned value is ignored and offsetPos is stored instead.
    /// Rotation works the same way with fixDegree.
    /// </summary>
    public Vector3 TargetPosition { get { return this.targetPosition; } set { this.targetPosition = this.m_IsUpdateOffset ? value : this.offsetPos; } }
    public float SamplingRotation { get { return this.samplingRotation; } set { this.samplingRotation = this.m_IsRotate ? value : this.fixDegree; } }


    [SerializeField]
    protected bool m_IsRotate = true;

    [SerializeField]
    protected bool m_IsUpdateOffset = true;

    [SerializeField]
    protected Vector3 offsetPos = Vector3.zero;

    protected bool m_IsMapMasking;

    [SerializeField]
    protected float fixDegree = 0;

    /// <summary>
    /// マップの初期化.
    /// </summary>
    private void Awake()
    {
        // renderer.material gives this map its own material instance, so the texture parameters
        // set later do not touch the shared asset.
        this.mat = this.tex.renderer.material;

        // Mark textures used by SetupMarkMaterial: circles for sphere and capsule colliders,
        // rectangles for boxes.
        this.m_RectMarkTexture = Resources.Load("MiniMap/pl_gauge") as Texture2D;
        this.m_CircleMarkTexture = Resources.Load("MiniMap/pl_circle") as Texture2D;
    }

    private void Update()
    {
        SetRotation(this.samplingRotation);
        // UV offset is the sampling point divided by the field size. With a field 200 wide and x
        // at 50, the U offset is 0.25.
        SetOffset(this.targetPosition.x / this.m_FieldSize.x, this.targetPosition.z / this.m_FieldSize.y);

        float adjustedZoom = GetAdjustedZoom();
        // Example: zoom 1 on a 100 by 400 field gives an adjusted zoom of 1/200. UV scale then
        // becomes 1/(0.005*100) = 2 across and 1/(0.005*400) = 0.5 down.
        SetScale(1f / (adjustedZoom * this.m_FieldSize.x), 1f / (adjustedZoom * this.m_FieldSize.y));

        // The goal cursor root turns with the map, so GoalPosCursor offsets stay lined up with the
        // rotated texture.
        this.goalCursorRoot.transform.localRotation = Quaternion.Euler(0f, 0f, this.samplingRotation);

        // マスクパラメータの送り込み
        if (this.tex != null && Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root2D != null)
        {
            float aspect = Singleton<CameraManager>.I.root2D.aspect;
            // The map's screen position, corrected for aspect, and the inverse of its total scale
            // are sent to every pooled mark material as _Adjust.
            Vector4 adjust = new Vector4(transform.position.x / aspect, transform.position.y, aspect / (transform.lossyScale.x * tex.transform.localScale.x), (1f / (transform.lossyScale.y * tex.transform.localScale.y)));
            for (int i = 0, max = this.m_MarkMaterialList.Count; i < max; ++i)
            {
                this.m_MarkMaterialList[i].SetVector("_Adjust", adjust);
            }
        }
    }

    /// <summary>
    /// A null info leaves the inspector settings unchanged.
    /// </summary>
    public void SetupFromStageMapCameraInfo(QuestGenerateModel.Stage.StageMapCameraInfo info)
    {
        if (info == null) return;

        // A zero flag lets the rotation or position follow later property writes; a nonzero flag
        // pins them to fixDegree or offsetPos.
        this.m_IsRotate = info.fixedDirection == 0;
        this.m_IsUpdateOffset = info.fixedPosition == 0;
        this.targetPosition = this.offsetPos = new Vector3(info.posX, 0f, info.posY);
        // Magnification is a percentage, so 150 becomes a zoom of 1.5.
        this.SetZoom(info.magnification / 100.0f);
        this.fixDegree = info.degree;
    }

    public void SetZoom(float zoom)
    {
        this.m_Zoom = zoom;
        this.m_IsCachedAdjustedZoom = false;
    }

    public void SetFieldSize(float x, float y)
    {
        this.m_FieldSize.Set(x, y);
        this.m_IsCachedAdjustedZoom = false;
    }

    public float GetAdjustedZoom()
    {
        if (this.m_IsCachedAdjustedZoom)
        {
            return this.m_AdjustedZoom;
        }
        // Zoom is divided by the geometric mean of the field sides. Zoom 2 on a 100 by 400 field
        // gives 2/200 = 0.01.
        this.m_AdjustedZoom = this.m_Zoom / Mathf.Sqrt(this.m_FieldSize.x * this.m_FieldSize.y);
        this.m_IsCachedAdjustedZoom = true;
        return this.m_AdjustedZoom;
    }

    /// <summary>
    /// ミニマップのテクスチャをセットする.
    /// </summary>
    /// <param name='map_tex'>
    /// マップそのものを表すテクスチャ.
    /// </param>
    /// <param name='map_line_tex'>
    /// マップの線.
    /// </param>
    public void SetTexture(Texture2D map_tex, Texture2D map_line_tex)
    {
        mat.SetTexture("_MainTex", map_tex);
        mat.SetTexture("_LineTex", map_line_tex);
    }

    /// <summary>
    /// ミニマップの回転をセットする.
    /// </summary>
    /// <param name='rot'>
    /// 回転角.
    /// </param>
    public void SetRotation(float rot)
    {
        mat.SetFloat("_Rotate", rot);
    }

    /// <summary>
    /// マップのとるべきオフセットをセットする.
    /// </summary>
    /// <param name='s'>
    /// S(いわゆるU).
    /// </param>
    /// <param name='t'>
    /// T(いわゆるV).
    /// </param>
    public void SetOffset(float s, float t)
    {
        mat.SetTextureOffset("_MainTex", new Vector2(s, t));
    }

    /// <summary>
    /// スケール(縮尺)をセットする.
    /// </summary>
    /// <param name='x'>
    /// 横.
    /// </param>
    /// <param name='y'>
    /// 縦.
    /// </param>
    public void SetScale(float x, float y)
    {
        mat.SetTextureScale("_MainTex", new Vector2(x, y));
    }

    public void SetBlindEffect(bool enable)
    {
        black.color = enable ? new UnityEngine.Color(0f, 0f, 0f, 0.8f) : new UnityEngine.Color(0f, 0f, 0f, 0f);
    }

    /// <summary>
    /// マップにカーソルを張り付ける.
    /// </summary>
    /// <param name='chara'>
    /// （ミニマップに反映する）キャラクター.
    /// </param>
    /// <param name='type'>
    /// 内側のカーソルタイプ.
    /// </param>
    public void AddChara(Character chara, CursorType type)
    {
        // Both arrays are indexed by CursorType. User and Friend share one prefab, and each type
        // gets its own Z depth so overlapping cursors stack in a fixed order.
        string[] cursorList = { "UserPosCursor", "UserPosCursor", "EnemyPosCursor" };
        float[] depthList = { -0.2f, -0.3f, -0.4f };

        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MiniMap/" + cursorList[(int)type]));
        CharaPosCursor cursor = obj.GetComponent<CharaPosCursor>();
        cursor.parentMap = this;
        cursor.ParentCharacter = chara;
        cursor.transform.parent = this.transform;

        cursor.transform.localPosition = new Vector3(0.0f, 0.0f, depthList[(int)type]);
        cursor.transform.localScale = Vector3.one;
        this.miniMapCharaCursors.Add(cursor);

        // The new cursor starts hidden if masking is already on.
        ApplyCurrentVisible(cursor);
    }

    public void AddGoal(TouchWarpBox box)
    {
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("MiniMap/GoalPosCursor"));
        GoalPosCursor cursor = obj.GetComponent<GoalPosCursor>();
        cursor.parentMap = this;
        cursor.ParentWarp = box;
        cursor.transform.parent = transform;
        cursor.transform.localPosition = Vector3.zero;
        cursor.transform.localScale = Vector3.one;
        // Only one goal cursor is tracked. A second AddGoal replaces the reference, and the
        // earlier cursor is no longer destroyed by Cleanup.
        miniMapGoalPosCursor = cursor;
        ApplyCurrentVisible(cursor);
    }

    public void AddPlacementObject( PlacementObject po )
    {
        Collider[] colliders = po.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders)
        {
            PlacementColliderMark mark = null;
            // Trigger colliders are skipped, and so are colliders whose physic material name
            // contains NoMap. Only box, sphere and capsule colliders get a mark.
            if (collider.isTrigger)
            {
                continue;
            }
            if (collider.sharedMaterial != null)
            {
                PhysicMaterial phMat = collider.sharedMaterial;
                if(phMat.name.Contains("NoMap"))
                {
                    continue;
                }
            }
            if (collider is BoxCollider)
            {
                mark = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
                mark.SetupBox(this, collider as BoxCollider);
            }
            else if (collider is SphereCollider)
            {
                mark = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
                mark.SetupSphere(this, collider as SphereCollider);
            }
            else if (collider is CapsuleCollider)
            {
                mark = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("MiniMap/PlacementColliderMark"))).GetComponent<PlacementColliderMark>();
                mark.SetupCapsule(this, collider as CapsuleCollider);
            }
            else
            {
                continue;
            }
            if (!marks.ContainsKey(po))
            {
                marks.Add(po, new List<PlacementColliderMark>());
            }
            SetupMarkMaterial(mark, Color.white);
            marks[po].Add(mark);
            ApplyCurrentVisible(mark);
            // Runs once for each mark created, so an object with three solid colliders receives
            // three calls.
            po.SetupMiniMap();
        }
    }

    /// <summary>
    /// Masking shows the mask icon in place of the map texture and hides every cursor. Turning it
    /// off reverses both.
    /// </summary>
    public void SetupMapMasking( bool isMask )
    {
        m_IsMapMasking = isMask;

        // マップに大きなテクスチャを貼った時のマスク
        if (maskIcon != null)
        {
            maskIcon.gameObject.SetActive(isMask);
        }

        if (this.tex != null)
        {
            this.tex.renderer.enabled = !isMask;
        }

        // 各カーソルの表示・非表示
        ApplyAllCursorCurrentVisible();
    }

    public void ApplyAllCursorCurrentVisible()
    {
        foreach( CharaPosCursor cursor in miniMapCharaCursors )
        {
            ApplyCurrentVisible( cursor );
        }

        ApplyCurrentVisible( miniMapGoalPosCursor );

        foreach( List<PlacementColliderMark> _marks in marks.Values )
        {
            foreach( PlacementColliderMark mark in _marks )
            {
                ApplyCurrentVisible( mark );
            }
        }
    }

    /// <summary>
    /// GoalPosCursor does not derive from MiniMapCursorBase, hence the separate overload below with
    /// the same logic.
    /// </summary>
    public void ApplyCurrentVisible( MiniMapCursorBase cursor )
    {
        if( cursor == null )
        {
            return;
        }
        
        if( m_IsMapMasking )
        {
            cursor.SetVisible( false );
        }
        else
        {
            cursor.SetVisible( true );
        }
    }

    public void ApplyCurrentVisible( GoalPosCursor cursor )
    {
        if( cursor == null )
        {
            return;
        }
        
        if( m_IsMapMasking )
        {
            cursor.SetVisible( false );
        }
        else
        {
            cursor.SetVisible( true );
        }
    }


    /// <summary>
    /// The size comes from the X and Y local scale of the texture object. GoalPosCursor and the
    /// cursor base multiply their offsets by it.
    /// </summary>
    public Vector2 GetSize()
    {
        Vector3 systematicSize = tex.transform.localScale;	//実際に使われる大きさ
        Vector2 size = new Vector2( systematicSize.x, tex.transform.localScale.y );		//マップの幅(実務用)

        return size;
    }

    /// <summary>
    /// Destroys every spawned cursor and mark and empties the tracking collections. The pooled mark
    /// materials stay until OnDestroy.
    /// </summary>
    public void Cleanup()
    {
        foreach( CharaPosCursor chara in miniMapCharaCursors )
        {
            UnityEngine.Object.Destroy( chara.gameObject );
        }
        miniMapCharaCursors.Clear();

        foreach( KeyValuePair<PlacementObject, List<PlacementColliderMark>> markKVP in marks )
        {
            foreach( PlacementColliderMark mark in markKVP.Value )
            {
                UnityEngine.Object.Destroy( mark.gameObject );
            }
            markKVP.Value.Clear();
        }
        marks.Clear();

        if(miniMapGoalPosCursor != null)
        {
            UnityEngine.Object.Destroy(miniMapGoalPosCursor.gameObject);
        }
        miniMapGoalPosCursor = null;
    }

    public void RemoveCharacter( Character chara )
    {
        // Only the first cursor for the character is removed. The break is required because the
        // list is modified inside the foreach.
        foreach( CharaPosCursor cursor in miniMapCharaCursors )
        {
            if( cursor.ParentCharacter == chara )
            {
                miniMapCharaCursors.Remove( cursor );
                UnityEngine.Object.Destroy( cursor.gameObject );
                break;
            }
        }
    }

    public void RemovePlacement( PlacementObject pobj )
    {
        if( !marks.ContainsKey( pobj ) )
        {
            return;
        }

        foreach( PlacementColliderMark mark in marks[pobj] )
        {
            UnityEngine.Object.Destroy( mark.gameObject );
        }

        marks.Remove( pobj );
    }

    //なにかが解放された時にそれに付随するメモリを解放する
    void OnDestroy()
    {
        // Parameters are reset to identity on the material instance before the reference is
        // dropped.
        Cleanup();
        if( mat != null )
        {
            mat.SetFloat( "_Rotate", 0.0f );
            mat.SetTextureOffset( "_MainTex", Vector2.zero );
            mat.SetTextureScale( "_MainTex", Vector2.one );
            mat = null;
        }

        // Pooled materials are instantiated by SetupMarkMaterial, so they have to be destroyed
        // here.
        for( int i = 0, max = m_MarkMaterialList.Count; i < max; ++i )
        {
            Destroy( m_MarkMaterialList[i] );
        }
        m_MarkMaterialList.Clear();
    }

    public void SetupPosition( bool isLeft )
    {
        // Places the map 141.5 units to one side of its parent, on the positive X side when isLeft
        // is true.
        if( isLeft ) 
        {
            transform.localPosition = new Vector3( 141.5f, transform.localPosition.y, transform.localPosition.z );   //マップの開始位置左
        }
        else 
        {
            transform.localPosition = new Vector3( -141.5f, transform.localPosition.y, transform.localPosition.z );   //マップの開始位置右
        }
    }

    public void SetMarkVisible(PlacementObject obj, bool isShow)
    {
        if( !marks.ContainsKey( obj ) )
        {
            return;
        }

        List<PlacementColliderMark> markList = marks[obj];
        for( int n = 0, max = markList.Count; n < max; ++n )
        {
            PlacementColliderMark markObj = markList[n];
            markObj.SetVisible( isShow );
        }
    }

    /// <summary>
    /// Only the first cursor matching the character is changed; null entries are skipped.
    /// </summary>
    public void SetCharaMarkVisible( Character chara, bool isShow )
    {
        for( int i = 0, max = miniMapCharaCursors.Count; i < max; ++i )
        {
            CharaPosCursor markObj = miniMapCharaCursors[i];
            if( markObj == null )
            {
                continue;
            }

            Character ch = markObj.ParentCharacter;
            if( ch == chara )
            {
                markObj.SetVisible( isShow );
                break;
            }
        }
    }

    /// <summary>
    /// Marks get a material for the new color and move to the forward Z depth so they draw in front
    /// of other marks.
    /// </summary>
    public void SetMarkColor( PlacementObject obj, Color c )
    {
        List<PlacementColliderMark> markList;
        if( !marks.TryGetValue(obj, out markList) )
        {
            return;
        }

        foreach( PlacementColliderMark mark in markList )
        {
            SetupMarkMaterial( mark, c );
            mark.SetPositionForward();
        }
    }

    /// <summary>
    /// One material per distinct color and texture pair, shared by every mark that uses that pair.
    /// </summary>
    private List<Material> m_MarkMaterialList = new List<Material>( 2 );
    private Texture2D m_RectMarkTexture;
    private Texture2D m_CircleMarkTexture;

    private void SetupMarkMaterial( PlacementColliderMark mark, Color color )
    {
        Texture texture = mark.IsCircle ? m_CircleMarkTexture : m_RectMarkTexture;
        // Reuses a pooled material whose color and texture match. Otherwise it clones the mark's
        // shared material and adds the clone to the pool.
        Material mat = m_MarkMaterialList.Find( (Material info) => {
            return info.color == color && info.mainTexture == texture;
        } );
        if( mat == null )
        {
            mat = Instantiate( mark.GetSharedMaterial() ) as Material;
            mat.mainTexture = texture;
            mat.color = color;
            m_MarkMaterialList.Add( mat );
        }
        mark.SetMaterial( mat );
    }
}
