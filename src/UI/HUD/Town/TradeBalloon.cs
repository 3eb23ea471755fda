/*
 * Shows the trade shop balloon over a building. It is hidden right after base setup and stays
 * hidden until Show(true) is called with a target set. On every LateUpdate it projects the model's
 * position, raised by offset, through the 3D and UI cameras to place itself. A tap opens either
 * the full trade list or the shop for this building, depending on a TownManager flag.
 */
using UnityEngine;

public class TradeBalloon : TownBalloonBase
{
    public override void SetUp( Building building, float offsetVal = 0.0f )
    {
        // Base setup runs first, and the balloon is deactivated afterwards, so it stays invisible
        // until Show(true).
        base.SetUp( building, offsetVal );
        // 生成直後に非表示を設定
        gameObject.SetActive(false);
    }
    
    //--------------------------------------------------------------------------------------
    //	update()
    //
    //--------------------------------------------------------------------------------------
    private void LateUpdate()
    {
        if ( null != targetBuilding && null != targetBuilding.ModelObject )
        {
            Vector3 pos = targetBuilding.ModelObject.transform.position;
            // The height offset comes from the base class field; the camera conversion then works
            // as in the other town balloons.
            pos.y = pos.y + offset;
            Vector3 t = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint( pos );
            t = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint( t );
            t.z = 0;
            transform.position = t;
        }
    }
    
    //--------------------------------------------------------------------------------------
    //	Show()
    //	表示
    //	show: true:表示　false:非表示
    //--------------------------------------------------------------------------------------
    public void Show(bool show)
    {
        // Without a target the balloon is always hidden, even when show is true.
        if ( targetBuilding == null )
        {
            gameObject.SetActive( false );
        }
        else
        {
            gameObject.SetActive( show );
        }
    }

    // ボタン処理
    override protected void OnButton()
    {
        if ( targetBuilding == null )
        {
            return;
        }
        
        if (!Singleton<TownManager>.IsValid()){return;}

        Building selectedBuilding = Singleton<TownManager>.I.GetTargetBuilding();

        // 建物の移動が終わってない場合は処理しない
        if( selectedBuilding != null && selectedBuilding.MoveStateMode != Building.MoveMode.None )
        {
            return;
        }

        if ( this.targetBuilding != null )
        {
            // The flag chooses the full trade list; otherwise the shop is opened by this
            // building's Info.bId. Both menus receive a callback that clears the building
            // selection.
            if (Singleton<TownManager>.I.Data.isOpenShopTradeListAll)
        {
            Singleton<OutGameManager>.I.Menu.OpenTradeShopAll ( () =>  {
                Singleton<TownManager>.I.CancelSelectBuilding();
            } );
        }
        else
        {
            Singleton<OutGameManager>.I.Menu.OpenTradeShop( this.targetBuilding.Info.bId, () => {
                Singleton<TownManager>.I.CancelSelectBuilding();
            } );
        }
        }
        
    }
}
