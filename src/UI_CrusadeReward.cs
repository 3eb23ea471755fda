/*
 * Shows a two-tab reward popup for one event. Open records the event id and close callback, resets
 * the tab to None and requests the reward lists from the server. On success the floor and point
 * lists are stored, one row prefab per item is instantiated under each list root, and the Floor
 * tab is selected. On failure a Yes/No dialog either retries the request or switches to the Fatal
 * scene. ChangeTab disables the selected tab's button and shows only that tab's panel, and Close
 * runs the callback once if one was given, otherwise destroys the popup object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_CrusadeReward : MonoBehaviour
{
    /// <summary>
    /// None (-1) stands for no selected tab and is what Open resets to before the reward list
    /// arrives.
    /// </summary>
    public enum TabType
    {
        None = -1,

        Floor,
        Point,
    }

    [SerializeField]
    private UIButton m_FloorTabButton;
    [SerializeField]
    private UIButton m_PointTabButton;
    [SerializeField]
    private GameObject m_FloorObj;
    [SerializeField]
    private GameObject m_PointObj;
    [SerializeField]
    private GameObject m_FloorRewardList;
    [SerializeField]
    private GameObject m_PointRewardList;
    private List<GlobalDataManager.RewardItem> m_FloorRewardItems = new List<GlobalDataManager.RewardItem>();
    private List<GlobalDataManager.RewardItem> m_PointRewardItems = new List<GlobalDataManager.RewardItem>();

    private int m_eventId;

    private TabType m_TabType;
    
    private System.Action m_OnClose;

    public void Open( int eventId, System.Action onClose = null )
    {
        m_eventId = eventId;
        m_OnClose = onClose;
        // Resetting to None lets the ChangeTab(Floor) issued after a successful request pass
        // ChangeTab's same-tab check, even when the popup is reopened after the Floor tab was last
        // shown.
        m_TabType = TabType.None;

        ChangeTab( m_TabType );

        RequestRewardList( () => {

        } );
    }

    public void Close()
    {
        // The callback is cleared after one call, so a second Close falls through to destroying
        // this GameObject instead of running the callback again.
        if( m_OnClose != null )
        {
            m_OnClose();
            m_OnClose = null;
        }
        else
        {
            Object.Destroy( this.gameObject );
        }
    }

    private void ChangeTab( TabType tabType )
    {
        // Selecting the already active tab returns at once, so repeated clicks on the active tab
        // do not reset the buttons or panels.
        if( m_TabType == tabType )
        {
            return;
        }

        m_TabType = tabType;

        // Both buttons are first re-enabled and both panels hidden; the switch then disables only
        // the chosen tab's button and collider so it cannot be clicked while active. For None no
        // case matches, leaving both panels hidden.
        m_FloorTabButton.collider.enabled = m_FloorTabButton.isEnabled = true;
        m_PointTabButton.collider.enabled = m_PointTabButton.isEnabled = true;
        m_FloorObj.SetActive(false);
        m_PointObj.SetActive(false);
        switch (tabType)
        {
        case TabType.Floor:
            m_FloorTabButton.collider.enabled = m_FloorTabButton.isEnabled = false;
            m_FloorObj.gameObject.SetActive(true);
            break;
        case TabType.Point:
            m_PointTabButton.collider.enabled = m_PointTabButton.isEnabled = false;
            m_PointObj.gameObject.SetActive(true);
            break;
        }
    }

    private void RequestRewardList( System.Action onComplete = null )
    {
        CrusadeRewardModelSendParam param = new CrusadeRewardModelSendParam();
        param.eventId = m_eventId;

        // FrontalCollider is raised for the request and lowered at the end of the response
        // callback on both the error and success paths; a retry raises it again.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        Singleton<NetworkManager>.I.Request<CrusadeRewardModelSendParam, CrusadeRewardModel>(
            CrusadeRewardModel.URL, param,
            ( ret ) =>
            {
                App.Network.Error error = ret.Error;

                // On error, Yes calls RequestRewardList again with the same onComplete, so the
                // user can retry any number of times; No leaves for the Fatal scene.
                if( error != App.Network.Error.None )
                {
                    // error message
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, ( sel ) => {
                        if( sel == Dialog.Result.Yes )
                        {
                            // 再取得と再帰呼出し
                            this.RequestRewardList( onComplete );
                        }
                        else
                        {
                            SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                        }
                    } );
                }
                else
                {
                    // The stored lists are replaced by the server's lists and rows are built from
                    // them; this path does not remove rows built earlier, which the public
                    // Destroy*ListItem methods do.
                    m_FloorRewardItems = ret.result.floorRewards;
                    m_PointRewardItems = ret.result.pointRewards;
                    CreateFloorRewardList();
                    CreatePointRewardList();
                    ChangeTab(TabType.Floor);
                    if (onComplete != null) onComplete();
                }

                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            }, string.Empty );
    }

    public void DestroyFloorListItem()
    {
        // GetComponentsInChildren returns the root's own Transform plus every nested descendant,
        // so the root is skipped; Destroy is deferred to frame end and the array was collected
        // beforehand.
        foreach (Transform child in m_FloorRewardList.transform.GetComponentsInChildren<Transform>())
        {
            if (child == m_FloorRewardList.transform) continue;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Same as DestroyFloorListItem, for the point list root.
    /// </summary>
    public void DestroyPointListItem()
    {
        foreach (Transform child in m_PointRewardList.transform.GetComponentsInChildren<Transform>())
        {
            if (child == m_PointRewardList.transform) continue;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    private void CreateFloorRewardList()
    {
        // cnt is the row index; rows stack downward from y = 270 in steps of 130, so the third
        // item (cnt = 2) sits at 270 - 260 = 10.
        int cnt = 0;
        foreach (GlobalDataManager.RewardItem item in  m_FloorRewardItems)
        {
            GameObject item_obj = Instantiate(Resources.Load("UI/Prefabs/UI_RewardListItem")) as GameObject;
            item_obj.transform.parent = m_FloorRewardList.transform;
            item_obj.transform.localScale = Vector3.one;
            item_obj.transform.localPosition = Vector3.up * 270 + Vector3.down * 130 * cnt;
            cnt++;   
        }
    }
    
    /// <summary>
    /// Same layout as CreateFloorRewardList, parented under the point list root.
    /// </summary>
    private void CreatePointRewardList()
    {
        int cnt = 0;
        foreach (GlobalDataManager.RewardItem item in m_PointRewardItems)
        {
            GameObject item_obj = Instantiate(Resources.Load("UI/Prefabs/UI_RewardListItem")) as GameObject;
            item_obj.transform.parent = m_PointRewardList.transform;
            item_obj.transform.localScale = Vector3.one;
            item_obj.transform.localPosition = Vector3.up * 270 + Vector3.down * 130 * cnt;
            cnt++;
        }
    }

    /// <summary>
    /// Tab button handlers both route through ChangeTab, so the same-tab check applies to clicks.
    /// </summary>
    public void OnClickFloorTabButton()
    {
        ChangeTab( TabType.Floor );
    }

    public void OnClickPointTabButton()
    {
        ChangeTab( TabType.Point );
    }

    public void OnClickCloseButton()
    {
        this.Close();
    }


}
