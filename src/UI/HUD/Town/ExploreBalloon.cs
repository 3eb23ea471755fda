/*
 * A balloon tied to a town building that starts hidden and, when tapped, switches to the Explore
 * out-game scene. A tap is ignored when there is no target building, no valid TownManager, or the
 * manager's selected building is still moving.
 */
using UnityEngine;

/// <summary>
/// 探索の入口の上に出す風船 (探索からのお知らせがあるとき)
/// </summary>
public class ExploreBalloon : TownBalloonBase
{
    public override void SetUp( Building building, float offsetVal = 0.0f )
    {
        base.SetUp( building, offsetVal );
        // 生成直後に非表示を設定
        gameObject.SetActive(false);
    }

    //--------------------------------------------------------------------------------------
    //	Show()
    //	表示
    //	show: true:表示　false:非表示
    //--------------------------------------------------------------------------------------
    public void Show(bool show)
    {
        // Passing true still hides the balloon when no target building is set.
        gameObject.SetActive( targetBuilding != null && show );
    }

    // ボタン処理: 探索へ
    override protected void OnButton()
    {
        if ( targetBuilding == null || !Singleton<TownManager>.IsValid() )
        {
            return;
        }

        Building selectedBuilding = Singleton<TownManager>.I.GetTargetBuilding();

        // 建物の移動が終わってない場合は処理しない
        if( selectedBuilding != null && selectedBuilding.MoveStateMode != Building.MoveMode.None )
        {
            return;
        }

        SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
    }
}
