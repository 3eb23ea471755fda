/*
 * Keeps a balloon pinned above a building on screen and fades it in and out. On every LateUpdate
 * it takes a world point, either the building's viewPos child or the model 1.5 units up, converts
 * it through the 3D camera's viewport into the 2D UI camera's world space, and places the balloon
 * there. Show can swap in a balloon texture from TownManager's texture cache and start a looping
 * elastic scale pulse. It then sets the fade direction and looks up the building's viewPos.
 * Tapping calls the building's BuildingAction.
 */
using UnityEngine;
using System;

public class TownTargetBalloon : MonoBehaviour
{
    /// <summary>
    /// Cleared when a fade-out finishes, which stops the per-frame repositioning.
    /// </summary>
    public  Building    targetBuilding = null;  // 対象のバルーンのBuildingを取ってくる
    private float       alphaValue = 0.0f;
    private bool        bShow = false;
    private bool        bProcess = false;
    
    public UITexture ballonTexture;
    public string ballonImg;
    
    /// <summary>
    /// Marks the top of the building's model; Show resets and looks it up again each time the
    /// target changes.
    /// </summary>
    public GameObject viewPos;
    
    enum IconMode
    {
        None = 0,

        Default,
        New,
        Clear,

        MAX,
    }
    
    void Awake()
    {
        // The texture stays hidden until Show finds a cached balloon image for a target.
        ballonTexture.gameObject.SetActive(false);
    }
    
    //--------------------------------------------------------------------------------------
    //	update()
    //
    //--------------------------------------------------------------------------------------
    private void LateUpdate()
    {
        // If either the building or its model is missing, the balloon keeps its last position.
        if ( null != targetBuilding && null != targetBuilding.ModelObject )
        {
            Vector3 pos = Vector3.zero;
            // ビルボードの位置をビルの先端にする
            if ( viewPos != null )
            {
                pos = viewPos.gameObject.transform.position;
            }
            else
            {
                pos = targetBuilding.ModelObject.transform.position;
                // Without a viewPos marker, the anchor is 1.5 world units above the model's
                // origin.
                pos.y = pos.y + 1.5f;
            }
            // World to viewport gives normalized screen coordinates, such as (0.5, 0.5) for the
            // screen center, which the UI camera maps back to its own world space. The z value is
            // zeroed so the balloon lies on the UI plane.
            Vector3 t = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( pos );
            t = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( t );
            t.z = 0;
            transform.position = t;
        }
        
        // The fade works exactly as in the other town balloons: 0.2 per frame up to 1, or down to
        // 0 and then deactivation.
        if ( !bProcess )
        {
            return;
        }

        UpdateSpriteAlpha();

        if ( bShow )
        {
            if ( 1.0f <= alphaValue )
            {
                bProcess = false;
                return;
            }
            alphaValue += 0.2F;
        }
        else
        {
            if ( gameObject.activeInHierarchy )
            {
                if ( 0.0f >= alphaValue )
                {
                    gameObject.SetActive( false );
                    targetBuilding = null;
                    bProcess = false;
                    return;
                }
                alphaValue -= 0.2F;
            }
        }
    }
    //--------------------------------------------------------------------------------------
    //	UpdateSpriteAlpha()
    //	Spriteの透過率更新
    //--------------------------------------------------------------------------------------
    private void UpdateSpriteAlpha()
    {
        var sprites = GetComponentsInChildren<UISprite>();
        foreach( var sprite in sprites )
        {
            sprite.alpha = alphaValue;
        }
    }

    //--------------------------------------------------------------------------------------
    //	Show()
    //	表示
    //	show: true:表示　false:非表示
    //--------------------------------------------------------------------------------------
    public void Show(bool show, Building target = null)
    {
        // 吹き出しテクスチャがある場合は更新
        if ( target != null)
        {
            // The texture check runs before the same-state early return, so an already shown
            // balloon still gets the new image and a restarted pulse. A path missing from the
            // cache leaves the texture as it was.
            if (!string.IsNullOrEmpty(target.balloonTexturePath))
            {
                if (Singleton<TownManager>.I.m_TextureResources.ContainsKey(target.balloonTexturePath) == true)
                {
                    ballonTexture.mainTexture = Singleton<TownManager>.I.m_TextureResources[target.balloonTexturePath];
                    ballonTexture.gameObject.SetActive(true);
                    
                    Vector3 startSize = new Vector3(1.2f, 1.2f, 1.0f);
                    Vector3 endSize = new Vector3(1.0f, 1.0f, 1.0f);
                    
                    // The pulse runs on this balloon object without a sprite animation.
                    BalloonAnimation(startSize, endSize, this.gameObject, null);
                }
            }
        }
        

        // A repeated call with the same state returns here, so the target and viewPos are only
        // updated when the shown state changes.
        if ( show == bShow )
        {
            return;
        }

        gameObject.SetActive( true );

        if ( null != target )
        {
            targetBuilding = target;
            // The marker is searched at "<model name>/viewPos" under the building. viewPos is
            // cleared first so a marker from the previous building is never reused.
            var tmp = targetBuilding.ModelObject.gameObject.name;
            // ビルの先端を拾ってくる
            viewPos = null;
            if ( targetBuilding.gameObject.transform.Find(tmp + "/viewPos") != null )
            {
                viewPos = targetBuilding.gameObject.transform.Find(tmp + "/viewPos").gameObject;
            }
        }

        bProcess = true;
        bShow = show;

        if( show )
        {
            // アルファを最小化する
            alphaValue = 0;
        }
        else
        {
            // アルファを最大化する
            alphaValue = 1;
        }
    }
    
    // ボタン処理
    private void OnButton()
    {
        if ( targetBuilding == null )
        {
            return;
        }

        targetBuilding.BuildingAction();
    }

    // 表示状態の取得
    public bool IsShow()
    {
        return bShow;
    }
    
    /// <summary>
    /// Loops until stopped. The scale snaps to startScale and eases elastically to endScale over
    /// 0.75 s, then after a 1 s delay snaps back to startScale over 0.01 s, and that tween's
    /// completion starts the cycle again.
    /// </summary>
    public void BalloonAnimation(Vector3 startScale, Vector3 endScale, GameObject obj, UISpriteAnimation spriteAnimation)
    {
        // Stopping the named tween first keeps repeated Show calls from stacking several loops on
        // one object.
        iTween.StopByName(obj, "BalloonAnimation");

        Action callback = delegate ()
        {
            // Animationを使用していれば再始動させる.
            if (spriteAnimation != null)
            {
                // A sprite animation, when supplied, restarts at the start of each cycle.
                spriteAnimation.Reset();
            }
                
            Action complete = () => this.BalloonAnimation(startScale, endScale, obj, spriteAnimation);
            iTween.ScaleTo(
                obj,
                iTween.Hash(
                    "name", "BalloonAnimation",
                    "scale", startScale,
                    "islocal", true,
                    "time", 0.01f,
                    "delay", 1f,
                    "oncomplete", complete
                )
            );
        };

        obj.transform.localScale = startScale;
        iTween.ScaleTo(
            obj,
            iTween.Hash(
                "name", "BalloonAnimation",
                "scale", endScale,
                "islocal", true,
                "time", 0.75f,
                "easetype", iTween.EaseType.easeOutElastic,
                "oncomplete", callback
            )
        );
    }
}
