/*
 * Builds and drives a horizontal carousel of area banners for one world. OpenImple walks the
 * owner's AreaList starting at the current or requested area, wrapping past the end and inserting
 * the previous and next world items once at the wrap point, then fades everything in. Each
 * LateUpdate, UpdateArrow swings an arrow sprite in proportion to the scroll speed, and
 * UpdateListItems scales and darkens items by their world-space x distance from the center.
 * UpdateListItems calls UpdateCenterItem only when the nearest item changes. m_itemList keeps
 * items in creation order, and UpdateCenterItem relies on that order to turn a list index back
 * into an area number.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UI_RuneDriverAreaSelectView : UI_RuneDriverViewBase
{
    [SerializeField]
    private UIScrollView m_ScrollView;
    [SerializeField]
    private UILabel m_LabalAreaTitle;
    [SerializeField]
    private UILabel m_LabalAreaMax;
    [SerializeField]
    private UILabel m_LabalAreaNum;
    [SerializeField]
    private GameObject m_ObjParent;
    [SerializeField]
    private UISprite m_SpriteTitleBG;
    [SerializeField]
    private UISprite m_SpriteAreaNumBG;
    [SerializeField]
    private UISprite m_SpriteAreaArrow;

    /// <summary>
    /// Index of the item last treated as centered, where -1 means none; OpenImple resets it to -1
    /// so the first frame that finds a near item always runs UpdateCenterItem.
    /// </summary>
    private int m_lastNearIndex = 0;
    /// <summary>
    /// Position in AreaList where the carousel starts; the first item built comes from this index,
    /// which is why UpdateCenterItem adds it back to a list index.
    /// </summary>
    private int m_indexOffset = 0;
    /// <summary>
    /// Scroll view local position from the previous frame, used by UpdateArrow to measure how far
    /// the list moved since then.
    /// </summary>
    private Vector3 m_prevScrollPos = Vector3.zero;
    private float m_ArrowSpeed;
    /// <summary>
    /// Accumulates while the list is scrolling and resets to 0 when it stops, so each swing of the
    /// arrow restarts from angle 0.
    /// </summary>
    private float m_ArrowTime;
    /// <summary>
    /// Owns the instantiated items; DestroyList destroys their GameObjects and empties it.
    /// </summary>
    private List<UI_RuneDriverAreaSelectItem> m_itemList = new List<UI_RuneDriverAreaSelectItem>();

    public override void Open(UI_RuneDriver owner, AreaModel.Param areaInfo)
    {
        base.Open(owner, areaInfo);
        OpenImple();
    }

    public override void OnDestroy()
    {
        DestroyList();
        base.OnDestroy();
    }

    /// <summary>
    /// Fades the items and the title and counter backgrounds from 1 to 0 over 0.1 seconds, and
    /// calls the base Close with the caller's callback only once that tween completes.
    /// </summary>
    public override void Close(System.Action oncomplete)
    {
        System.Action<float> onupdate = delegate(float val)
        {
            SetEventListItemAlpha(val);
        };

        System.Action oncompleteTween = delegate()
        {
            base.Close(oncomplete);
        };

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 0.1f,
            "onupdate", onupdate,
            "oncomplete", oncompleteTween
        ));
    }

    private void OpenImple()
    {
        m_indexOffset = 0;

        // The offset search runs only when a current area exists; otherwise the carousel starts at
        // index 0.
        AreaModel.Param curManA = Singleton<GlobalDataManager>.I.m_CurrentArea;
        int areaCount = m_Owner.AreaList.Count;
        if (curManA != null)
        {
            for (int i = 0; i < areaCount; i++)
            {
                var item = m_Owner.AreaList[i];
                // When m_areaInfo is set, a name match alone decides the offset, even for an area
                // IsShowArea would hide; otherwise the current area is used, but only if it is
                // shown.
                if (m_areaInfo != null)
                {
                    if (m_areaInfo.name == item.name)
                    {
                        m_indexOffset = i;
                        break;
                    }
                }
                else if (item.name == curManA.name && IsShowArea(item))
                {
                    m_indexOffset = i;
                    break;
                }
            }
        }

        // NOTE : ループ切り替えで前ワールド要素と次ワールド要素を先頭と末尾に配置するためにカウンターを初期値-1の状態からからスタートする
        int counter = m_indexOffset - 1;
        // Runs areaCount + 1 times so that counter, which goes from m_indexOffset to m_indexOffset
        // + areaCount, crosses areaCount exactly once. For example, with 4 areas and offset 2 the
        // order is areas 2, 3, prev world, next world, 0, 1, and the last pass only reaches the
        // break.
        for (var i = 0; i <= areaCount; ++i)
        {
            counter++;
            if (counter >= areaCount)
            {
                // NOTE : ループ付きの用途に応じて前ワールド要素を末尾に配置
                if (m_Owner.PrevWorldId > 0)
                {
                    UI_RuneDriverAreaSelectItem changeWorldItem = CreateAreaListItem();
                    changeWorldItem.gameObject.transform.parent = m_ObjParent.transform;
                    changeWorldItem.gameObject.transform.localScale = Vector3.one;
                    m_itemList.Add(changeWorldItem);
                    changeWorldItem.Open(UI_RuneDriverAreaSelectItem.ChangeWorldState.Prev, m_ScrollView, m_Owner.ChangePrevWorld);
                }

                // NOTE : ループ付きの用途に応じて次ワールド要素を先頭に配置
                if (m_Owner.NextWorldId > 0)
                {
                    UI_RuneDriverAreaSelectItem changeWorldItem = CreateAreaListItem();
                    changeWorldItem.gameObject.transform.parent = m_ObjParent.transform;
                    changeWorldItem.gameObject.transform.localScale = Vector3.one;
                    m_itemList.Add(changeWorldItem);
                    changeWorldItem.Open(UI_RuneDriverAreaSelectItem.ChangeWorldState.Next, m_ScrollView, m_Owner.ChangeNextWorld);
                }

                // NOTE : 前ワールド・エリア・次ワールド要素を末尾の先頭配置に作成した状態なのでカウンターから要素数分引いた値を取得
                counter -= areaCount;
            }

            // The extra last pass exists only to reach the wrap check when the offset is 0; it
            // must not build an area item, because counter has already wrapped back to the offset.
            if (i == areaCount)
            {
                break;
            }

            AreaModel.Param areaInfo = m_Owner.AreaList[counter];
            // Null and event areas are skipped, so m_itemList can hold fewer area items than
            // AreaList has entries.
            if (IsShowArea(areaInfo) == false)
            {
                continue;
            }

            UI_RuneDriverAreaSelectItem areaListItem = CreateAreaListItem();
            areaListItem.gameObject.transform.parent = m_ObjParent.transform;
            areaListItem.gameObject.transform.localScale = Vector3.one;
            m_itemList.Add(areaListItem);

            // Only the item for the area at the offset can play the new-area open effect, and only
            // while the global tutorial flag is pending.
            bool isNeedNewAreaOpenEffect = counter == m_indexOffset && Singleton<GlobalDataManager>.I.IsNeedNewStoryAreaOpenTutorial;
            areaListItem.Open(areaInfo, m_ScrollView, m_Owner.OnSelectArea, isNeedNewAreaOpenEffect, OnCompleteNewAreaOpenEffect);
        }

        // The max label counts every item built, including the previous and next world items.
        m_LabalAreaMax.text = m_itemList.Count.ToString();
        m_prevScrollPos = Vector3.zero;

        // Items start fully transparent so the 0.1 second tween below fades them in instead of
        // popping.
        SetEventListItemAlpha(0.0f);
        System.Action<float> onupdate = delegate(float val)
        {
            SetEventListItemAlpha(val);
        };
        System.Action oncompleteTween = delegate()
        {
            SetEventListItemAlpha(1.0f);
        };

        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", 0.1f,
            "onupdate", onupdate,
            "oncomplete", oncompleteTween
        ));
        m_lastNearIndex = -1;
    }

    private void SetEventListItemAlpha(float alpha)
    {
        for (int i = 0; i < m_itemList.Count; i++)
        {
            m_itemList[i].SetAlpha(alpha);
        }

        m_SpriteTitleBG.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        m_SpriteAreaNumBG.color = new Color(1.0f, 1.0f, 1.0f, alpha);
    }

    /// <summary>
    /// Loads the item prefab from Resources and instantiates a new copy on every call; the caller
    /// then parents and scales it.
    /// </summary>
    private UI_RuneDriverAreaSelectItem CreateAreaListItem()
    {
        GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_RuneDriverAreaSelectItem")) as GameObject;
        UI_RuneDriverAreaSelectItem item = go.GetComponent<UI_RuneDriverAreaSelectItem>();
        return item;
    }

    public void LateUpdate()
    {
        // Skips scroll tracking when nothing has been built, such as before Open or after
        // DestroyList.
        if (m_itemList == null || m_itemList.Count <= 0)
        {
            return;
        }

        UpdateArrow();
        UpdateListItems();
    }

    private void UpdateArrow()
    {
        // Horizontal movement since the last frame is clamped to ±90. A move under 5 units (square
        // below 25) counts as stopped, which keeps the arrow still against small jitter.
        float ScrollDelta = Mathf.Clamp(m_ScrollView.transform.localPosition.x - m_prevScrollPos.x, -90f, 90f);
        if (ScrollDelta * ScrollDelta < 25f)
        {
            ScrollDelta = 0f;
        }
        m_ArrowSpeed = ScrollDelta;
        if ((m_ArrowSpeed * m_ArrowSpeed) > 0f)
        {
            m_ArrowTime += Singleton<TimeManager>.I.DeltaTime3D;
            // Rotates the arrow about z by speed times sin(2π·time), so it swings once per time
            // unit with an amplitude equal to the delta; for example, a delta of 20 swings it
            // between -20 and +20 degrees.
            m_SpriteAreaArrow.transform.localEulerAngles = new Vector3(0f, 0f, m_ArrowSpeed * Mathf.Sin(m_ArrowTime * Mathf.PI * 2));
        }
        else
        {
            m_ArrowTime = 0f;
            m_SpriteAreaArrow.transform.localEulerAngles = Vector3.zero;
        }

        m_prevScrollPos = m_ScrollView.transform.localPosition;
    }

    private void UpdateListItems()
    {
        // Items at a distance of 100 or more are never chosen as nearest; if none is closer,
        // nearItemIndex stays -1.
        const float MaxDistance = 100f;
        float distanceFromCenter = MaxDistance;
        int nearItemIndex = -1;
        for (int i = 0; i < m_itemList.Count; i++)
        {
            UI_RuneDriverAreaSelectItem eventListItem = m_itemList[i];
            if (!eventListItem.gameObject.activeSelf)
            {
                continue;
            }
            // Distance is the absolute world-space x position, so the center of the carousel is
            // taken to be at world x = 0.
            float distance = Mathf.Abs(eventListItem.gameObject.transform.position.x);
            Vector3 targetScale;
            if (distance > 0.0f)
            {
                // Scale shrinks linearly as 1 - d/3: at d = 0.6 the item is drawn at 0.8, and at d
                // = 3 it reaches 0.
                targetScale = new Vector3(1.0f - 1.0f * distance / 3.0f, 1.0f - 1.0f * distance / 3.0f, 1.0f);
            }
            else
            {
                targetScale = Vector3.one;
            }
            eventListItem.gameObject.transform.localScale = targetScale;

            if (distance < distanceFromCenter)
            {
                nearItemIndex = i;
                distanceFromCenter = distance;
            }

            // The fade overlay alpha equals the distance, clamped to 0..1 inside SetFadeAlpha;
            // items within 0.01 of the center are fully uncovered.
            if (distance < 0.01f)
            {
                eventListItem.SetFadeAlpha(0.0f);
            }
            else
            {
                eventListItem.SetFadeAlpha(distance);
            }
        }

        if (nearItemIndex == m_lastNearIndex)
        {
            // 最近接アイテムに変更がなければなにもしない.
            return;
        }

        m_lastNearIndex = nearItemIndex;
        UpdateCenterItem(m_lastNearIndex);
    }

    /// <summary>
    /// Panel depth ranks the centered item at 12, its neighbors at 11 and the rest at 10, so nearer
    /// items draw on top. Neighbors wrap, so index 0 and the last index are adjacent. Only the
    /// center item shows its badge and supplies the title text.
    /// </summary>
    private void UpdateCenterItem(int centerItemIndex)
    {
        int nextIndex = ((centerItemIndex >= m_itemList.Count - 1 ? 0 : centerItemIndex + 1));
        int prevIndex = ((centerItemIndex < 1 ? m_itemList.Count - 1 : centerItemIndex - 1));

        for (int i = 0; i < m_itemList.Count; i++)
        {
            UI_RuneDriverAreaSelectItem eventListItem = m_itemList[i];
            if (i == centerItemIndex)
            {
                // Active the text of the center nearest. (Hide the other)
                eventListItem.SetPanelDepth(12);
                eventListItem.SetBadgeEnable(true);
                m_LabalAreaTitle.text = eventListItem.GetAreaName();
            }
            else if (i == nextIndex || i == prevIndex)
            {
                eventListItem.SetPanelDepth(11);
                eventListItem.SetBadgeEnable(false);
            }
            else
            {
                eventListItem.SetPanelDepth(10);
                eventListItem.SetBadgeEnable(false);
            }
        }

        // Turns the list index back into a 1-based number by adding the start offset and wrapping
        // once by the item count; for example, with 6 items and offset 2, index 5 gives 7, wraps
        // to 1 and shows 2.
        int centerItemNumber = centerItemIndex + m_indexOffset;
        int num = m_itemList.Count;
        if (centerItemNumber >= num)
        {
            centerItemNumber -= num;
        }
        m_LabalAreaNum.text = (centerItemNumber + 1).ToString();
    }

    /// <summary>
    /// The null check covers items whose GameObjects Unity has already destroyed.
    /// </summary>
    private void DestroyList()
    {
        for (int i = 0; i < m_itemList.Count; i++)
        {
            UI_RuneDriverAreaSelectItem item = m_itemList[i];
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        m_itemList.Clear();
    }

    /// <summary>
    /// An area is listed only if it is non-null and not an event area.
    /// </summary>
    private bool IsShowArea(AreaModel.Param areaInfo)
    {
        if (areaInfo == null)
        {
            return false;
        }

        if (areaInfo.IsEvent)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Forwards an item's effect-complete callback to the owner.
    /// </summary>
    private void OnCompleteNewAreaOpenEffect()
    {
        m_Owner.CompleteNewAreaOpenEffect();
    }
}
