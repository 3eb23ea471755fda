/*
 * Builds a list of daily recommended town locations from one info record. Setup stores the record
 * and positions the panel, then UpdateView hides every item. UpdateView then reuses list entries
 * by index or instantiates the prefab for missing ones, and stacks the items downward while
 * growing the background to fit. Each item's click callback reads the stored record's linkList at
 * that item's index to change scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タウンミッション用 街の案内表示.
/// 
/// </summary>
public class UI_TownMissionDailyLocation : MonoBehaviour
{
    [SerializeField] public GameObject m_DailyLocationRoot;
    [SerializeField] public GameObject m_RecommendListRoot;
    [SerializeField] public UISprite m_RecommendMissionBG;
    [SerializeField] private List<UI_TownMissionRecommendItem> m_DailyMissionItemList;

    /// <summary>
    /// Fixed header height added to the total height of the stacked items.
    /// </summary>
    private readonly int RECOMMEND_BG_HEAD_HEIGHT = 68;
    private readonly string RECOMMEND_ITEM_PREFAB_PATH = "UI/Prefabs/UI_TownMissionRecommendItem";

    private TownMissionListModel.Param.RecommendDailyInfo info;


    public void Setup(TownMissionListModel.Param.RecommendDailyInfo info,UnityEngine.Vector3 pos)
    {
        this.transform.localPosition = pos;
        this.info = info;
        this.UpdateView(info);
    }

    void UpdateView(TownMissionListModel.Param.RecommendDailyInfo info)
    {
        this.DisableActive();

        if (m_DailyLocationRoot != null)
        {
            if (info != null)
            {
                // The prefab is loaded once per view update, before the loop.
                var prefab = (GameObject)Resources.Load(RECOMMEND_ITEM_PREFAB_PATH);
                Vector3 baseVector = Vector3.zero;
                for (int i = 0; i < info.targetLocations.Length; i++)
                {
                    UI_TownMissionRecommendItem recommend = null;

                    // An existing entry at index i is reused. Otherwise a new instance is created
                    // and appended, so the next update reuses it.
                    if (m_DailyMissionItemList != null && m_DailyMissionItemList.Count > i && m_DailyMissionItemList[i] != null) {
                        recommend = m_DailyMissionItemList[i];
                    } else if (m_RecommendListRoot != null && prefab != null) {
                        var obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

                        if(obj != null)
                        {
                            recommend = obj.GetComponent<UI_TownMissionRecommendItem>();
                            if (recommend != null)
                            {
                                recommend.transform.parent = m_RecommendListRoot.transform;
                                recommend.transform.localScale = Vector3.one;
                                m_DailyMissionItemList.Add(recommend);
                            }
                        }
                    }

                    if (recommend != null)
                    {
                        // targetLocations and linkList are read at the same index. The callback
                        // captures recommend and reads its Index only when clicked.
                        recommend.Setup(i, info.targetLocations[i], info.linkList[i], baseVector, () => { ChangeSceneBymission(recommend.Index); });
                        recommend.gameObject.SetActive(true);
                        baseVector.y -= recommend.HEIGTH;
                    }            
                }
                if (m_RecommendMissionBG != null)
                {
                    // baseVector.y is the negative total height. For example, three items 80 high
                    // give -240, so the background is 240 + 68 = 308.
                    m_RecommendMissionBG.height = ((int)baseVector.y * -1) + RECOMMEND_BG_HEAD_HEIGHT;
                }
                m_DailyLocationRoot.gameObject.SetActive(true);
            }
            else
            {
                m_DailyLocationRoot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 非アクティブ化.
    /// </summary>
    void DisableActive()
    {
        // Every item is hidden first, so items beyond a shorter new list stay hidden after the
        // update.
        if (m_DailyMissionItemList != null && m_DailyMissionItemList.Count > 0)
        {
            for (int i = 0; i < m_DailyMissionItemList.Count; i++)
            {
                if (m_DailyMissionItemList[i] != null && m_DailyMissionItemList[i].gameObject != null)
                {
                    m_DailyMissionItemList[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// シーン遷移実行.
    /// </summary>
    /// <param name="index"></param>
    void ChangeSceneBymission(int index)
    {
        // An index outside linkList does nothing. The mission id passed is always 0.
        if (info == null || info.linkList == null)
        {
            return;
        }
        var list = info.linkList;
        if (index > -1 && index < list.Count)
        {
            TownMissionModel.ChangeSceneByMission(list[index].linkType, list[index].linkValues, 0);
        }
    }
}
