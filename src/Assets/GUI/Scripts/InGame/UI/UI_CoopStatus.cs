/*
 * Shows a vertical list of status rows for the other players in a coop session. Open activates the
 * panel and creates one row from a prefab for each occupied slot except the local player's,
 * stacking the rows downward from a fixed offset. A row calls RemoveItem when its player leaves,
 * which destroys that row and slides the remaining rows up to close the gap. Close destroys every
 * row but does not change the panel's own active state.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_CoopStatus : MonoBehaviour
{
    [SerializeField]
    private List<UI_CoopStatusItem> m_CoopStatusItems = new List<UI_CoopStatusItem>();

    private const int ITEM_BASE_OFFSET  = 235;  // 先頭オフセット
    private const int ITEM_HEIGHT       =  95;  // アイテム高さ


    public void Init()
    {
        this.gameObject.SetActive(false);
    }

    public bool IsEnable()
    {
        return this.gameObject.activeInHierarchy;
    }

    public void Open()
    {
        this.gameObject.SetActive(true);

        CreateItem();
    } 

    private void CreateItem()
    {
        // Creates no rows when the CoopManager singleton is absent or the session is not coop.
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if ( false == isCoop )
            return;

        //============================================
        //      自分以外の連携プレイヤインスタンス作成
        //============================================
        int createCount = 0;
        foreach (var slot in Singleton<CoopManager>.I.SlotList)
        {
            if (null == slot.clientInfo)                            continue;
            var client = slot.clientInfo;

            // 自分は表示しない
            if (client.accessId == Singleton<CoopManager>.I.GetLocalAccessId())     continue;

            var go = Instantiate(Resources.Load("UI/Prefabs/UI_CoopStatusItem")) as GameObject;
            go.transform.parent         = this.gameObject.transform;
            go.transform.localScale     = Vector3.one;
            // The row index sets the y offset: the third row created (createCount 2) sits at -(235
            // + 95 * 2) = -425.
            go.transform.localPosition  = Vector3.down * (ITEM_BASE_OFFSET + ITEM_HEIGHT * createCount);

            var item = go.GetComponent<UI_CoopStatusItem>();
            item.Owner = this;
            item.Open(client);
            m_CoopStatusItems.Add(item);
            createCount++;
        }
    }

    //==========================================================
    //      インゲーム離脱時に確実に破棄するのでその時に呼ぶ
    //==========================================================
    public void Close()
    {
        foreach (var go in m_CoopStatusItems )
        {
            Destroy(go.gameObject);
        }

        m_CoopStatusItems.Clear();
    }

    public void RemoveItem(UI_CoopStatusItem item)
    {
        Destroy(item.gameObject);
        // Destroy takes effect at the end of the frame, so the item can still be removed from the
        // list afterwards and the list then reflects the remaining rows.
        m_CoopStatusItems.Remove(item);

        // 再度ポジション更新
        UpdateItemPositions();
    }

    private void UpdateItemPositions()
    {
        int count = 0;
        foreach(var status in m_CoopStatusItems)
        {
            // Each remaining row moves to the slot of its new list index over half a second; after
            // the first row is removed, the old second row glides from -330 to -235.
            var newPos = -( ITEM_BASE_OFFSET + ITEM_HEIGHT * count );
            iTween.MoveTo(status.gameObject, iTween.Hash
            ("y", newPos
                , "islocal", true
                , "time", 0.5f
                , "easetype", iTween.EaseType.linear
           ));

            count++;
        }
    }
}
