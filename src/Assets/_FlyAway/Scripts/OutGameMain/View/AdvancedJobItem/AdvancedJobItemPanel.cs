/*
 * Builds a fixed 5×5 grid of slots cloned from a hidden template and shows how many are filled.
 * When the flash count is above zero, consecutive runs of that many slots are parented under
 * cloned TweenerGroup objects, and Update each frame lights the flash of the first run when all of
 * its slots are filled. SetCount switches slots at once; SetCountWithAnimate shows the current
 * count, then staggers pop-ins for the gained slots, shaking the panel and playing a sound as each
 * lands, and calls back when all finish. Destroying the panel destroys its clones.
 */
using UnityEngine;

public class AdvancedJobItemPanel : MonoBehaviour
{
    public const string AssetPath = "UI/Prefabs/AdvancedJobItem/AdvancedJobItemPanel";

    [SerializeField] GameObject m_OriginalItem;
    [SerializeField] GameObject m_OriginalFlashGroup;
    [SerializeField] Vector2 m_Offset;
    [SerializeField] UIPanel m_Panel;
    [SerializeField] GameObject m_ItemRoot;
    
    /// <summary>
    /// Starts as an empty array, not null, so SetCount does nothing rather than throw before
    /// Initialize builds the grid.
    /// </summary>
    private AdvancedJobItem[] m_ItemList = new AdvancedJobItem[0];
    private TweenerGroup[] m_FlashGroupList;
    
    /// <summary>
    /// The grid always has 25 slots; a count above 25 just fills them all.
    /// </summary>
    private const int MaxColumn = 5;
    private const int MaxRow = 5;
    private int m_FlashCount;

    /// <summary>
    /// Order matters: the flash count must be stored before SetupGrid reads it to decide grouping,
    /// and the grid must exist before SetCount.
    /// </summary>
    public void Initialize(int count, int layer,int flashCount)
    {
        m_FlashCount = flashCount;

        Util.SetLayerInChildren(transform, layer);
        SetupGrid();
        SetCount(count);
    }

    private void SetupGrid()
    {
        // The template is hidden so it never shows as a slot, and old clones are removed first so
        // a second Initialize doesn't stack grids.
        m_OriginalItem.SetActive(false);
        DestroyItems();

        int maxCount = MaxColumn * MaxRow;

        m_ItemList = new AdvancedJobItem[maxCount];

        int groupItemCount = -1;
        if (m_FlashCount > 0)
        {
            // This is the number of groups, not items: 25 slots with flash count 3 gives
            // ceil(25/3) = 9 groups, the last holding one slot.
            groupItemCount = Mathf.CeilToInt((float) maxCount / (float) m_FlashCount);
            m_FlashGroupList = CreateFlashGroup(groupItemCount);
        }
        else
        {
            m_FlashGroupList = new TweenerGroup[0];
        }

        int index = 0;
        // The outer loop sets y and the inner loop sets x, so index runs row by row: slot n sits
        // at x step n % 5 and y step n / 5.
        for (int i1 = 0; i1 < MaxColumn; i1++)
        {
            for (int j1 = 0; j1 < MaxRow; j1++)
            {
                var item = (GameObject)Instantiate(m_OriginalItem);
                var uiItem = item.GetComponent<AdvancedJobItem>();

                //座標を計算する
                float x = (m_Offset.x * j1);
                float y = (m_Offset.y * i1);

                if (m_FlashCount > 0)
                {
                    // Floor division keeps each run of flashCount consecutive slots in one group;
                    // e.g. with flash count 3, slot 7 goes to group 2.
                    var groupIndex = Mathf.FloorToInt((float)index / (float)m_FlashCount);
                    item.transform.SetParent(m_FlashGroupList[groupIndex].transform, false);
                }
                else
                {
                    item.transform.SetParent(m_ItemRoot.transform, false);
                }

                item.transform.localPosition = new Vector3(x, y, 0);
                item.SetActive(true);

                uiItem.Initialize();

                m_ItemList[index] = uiItem;

                index++;
            }
        }

        // Runs only after every slot has been parented under its group.
        for (int i = 0; i < m_FlashGroupList.Length; i++)
        {
            m_FlashGroupList[i].UpdateTweenerCache();
        }
    }

    private TweenerGroup[] CreateFlashGroup(int groupCount)
    {
        m_OriginalFlashGroup.SetActive(false);

        var ret = new TweenerGroup[groupCount];
        for (int i = 0; i < groupCount; i++)
        {
            var instance = (GameObject)GameObject.Instantiate(m_OriginalFlashGroup);
            instance.transform.SetParent(m_ItemRoot.transform,false);
            instance.SetActive(true);
            var group = instance.GetComponent<TweenerGroup>();
            ret[i] = group;
        }
        return ret;
    }

    public void SetPanelDepth(int depth)
    {
        m_Panel.depth = depth;
    }

    public void SetCount(int count)
    {
        for (int i = 0; i < m_ItemList.Length; i++)
        {
            // Slots 0 to count - 1 are filled; a count of zero or below empties every slot.
            bool isExist = (i + 1) <= count;
            m_ItemList[i].SetStatus(isExist);
        }
    }

    public void SetCountWithAnimate(int currentCount, int nextCount, System.Action onComplete)
    {
        // The starting count is shown at once so only the gained slots animate.
        SetCount(currentCount);
        
        StartCoroutine(_SetCountAnimation(currentCount, nextCount, onComplete));
    }
    

    private System.Collections.IEnumerator _SetCountAnimation(int currentCount, int nextCount, System.Action onComplete)
    {
        int animateCount = 0;
        float delay = 0;

        for (int i = 0; i < m_ItemList.Length; i++)
        {
            // Slots whose 1-based position lies in (current, next] animate; e.g. current 3, next 6
            // animates indices 3, 4 and 5 with delays 0, 0.4 and 0.8 s.
            bool isNeedAnim = ((i + 1) > currentCount) && ((i + 1) <= nextCount);
            if (!isNeedAnim)
                continue;

            var item = m_ItemList[i];

            System.Action complete = () =>
            {
                // Every pop-in decrements the counter shared through the closure; the loop below
                // waits for it to reach zero.
                animateCount--;

                iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.02f, "y", 0.02f, "time", 0.2f));
                Singleton<SoundManager>.I.Play(SoundManager.SE.magic_hit_large);
            };

            item.SetExistWithAnimation(0.2f, delay,complete);
            animateCount++;

            delay += 0.4f;
        }

        // If next does not exceed current, nothing was started and onComplete runs without waiting
        // a frame.
        while (animateCount > 0)
            yield return null;
        
        Util.SafeInvoke(onComplete);
    }

    void Update()
    {
        UpdateFlash(m_FlashCount);
    }

    /// <summary>
    /// Only slots 0 to flashCount - 1 are examined: checkGroup first changes at i = flashCount - 1,
    /// so exactly one run is judged per frame; with a flash count of zero the loop does nothing.
    /// </summary>
    private void UpdateFlash(int flashCount)
    {
        int currentGroup = 0; 
        int surplusCount = 0;

        for (int i = 0; i < flashCount; i++)
        {
            bool isExist = !m_ItemList[i].IsEmpty;
            surplusCount += isExist ? 1 : 0;

            int checkGroup = (i + 1) / flashCount;
            if (currentGroup != checkGroup)
            {
                // surplusCount counts filled slots in the run, so the run flashes only when every
                // slot in it is filled.
                bool flashOn = surplusCount >= flashCount;
                int startIndex = currentGroup * flashCount;
                for (int n = startIndex; n < startIndex + flashCount; n++)
                {
                    m_ItemList[n].SetFlash(flashOn);
                }

                currentGroup = checkGroup;
                surplusCount = 0;
            }
        }
    }
    
    private void OnDestroy()
    {
        DestroyItems();
    }

    /// <summary>
    /// DestroyImmediate removes the clones in the same frame, before SetupGrid builds replacements;
    /// both arrays are then nulled so a repeat call skips them.
    /// </summary>
    private void DestroyItems()
    {
        if (m_ItemList != null)
        {
            for (int i = 0; i < m_ItemList.Length; i++)
            {
                DestroyImmediate(m_ItemList[i].gameObject);
            }
            m_ItemList = null;
        }

        if (m_FlashGroupList != null)
        {
            for (int i = 0; i < m_FlashGroupList.Length; i++)
            {
                DestroyImmediate(m_FlashGroupList[i].gameObject);
            }
            m_FlashGroupList = null;
        }
    }
}
