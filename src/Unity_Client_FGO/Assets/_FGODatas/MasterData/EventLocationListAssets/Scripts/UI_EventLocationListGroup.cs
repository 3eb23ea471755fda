/*
 * Builds one collapsible event group in the event location list. Open splits the given items into
 * subgroups by SubGroupName, sorts and stacks the subgroups, and shows the shortest remaining
 * time. Tapping the banner, cover or toggle button flips m_IsOpened and runs PlayAnimation. That
 * coroutine plays every child UITweener, scrolls the list while opening, and reports the drawer's
 * growth through GetHeightOffset so the owning select info can move the other groups. BeginSlide
 * switches to the open look when opening starts, and EndSlide restores the closed look when
 * closing ends. The group's sort keys and quest markers are the minimum or aggregate of its
 * items'.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using SortTypeEvent = ConfigModel.Param.SortTypeEvent;


/// <summary>
/// イベント場所リストのグループクラス.
/// </summary>
public class UI_EventLocationListGroup : UI_EventLocationListItem
{
    /// <summary>
    /// Vertical gap added after each subgroup when the subgroups are stacked.
    /// </summary>
    private static readonly float SubGroupMargin = 22;
    /// <summary>
    /// Added to the summed subgroup heights to give the drawer height.
    /// </summary>
    private static readonly float HeightOffset = 108;
    /// <summary>
    /// Drawer heights up to this value report no offset; only the part above it counts.
    /// </summary>
    private static readonly float HeightMargin = 130;
    /// <summary>
    /// Seconds spent scrolling the list while opening or closing; the tweens themselves run on
    /// their own durations.
    /// </summary>
    private static readonly float OpenAnimationTime = 0.4f;
    private static readonly float CloseAnimationTime = 0.15f;

    [SerializeField] private UILabel m_GroupNameLabel;
    [SerializeField] private UILabel m_TimeLabel;
    [SerializeField] private UISprite m_DrawerSprite;
    [SerializeField] private Transform m_DrawerBG;
    [SerializeField] private UISprite m_CompleteSprite;
    [SerializeField] private UISprite m_BannerBG;
    [SerializeField] private UISprite m_CoverBG;
    [SerializeField] private GameObject m_Grid;
    [SerializeField] private UISprite m_NewBGSprite;
    [SerializeField] private UISpriteAnimation m_NewShineSprite;
    [SerializeField] private TweenHeight m_DrawerTween;
    [SerializeField] private GameObject m_ClearedSprite;

    /// <summary>
    /// This is the target state; it is flipped before the animation starts.
    /// </summary>
    private bool m_IsOpened = false;
    public bool IsPlaying { get; set; }

    private float m_DrawerHeight;
    /// <summary>
    /// Only the first item's parent is recorded, and Clear returns every item to it.
    /// </summary>
    private Transform m_ItemParentPrev;
    private List<UI_EventLocationListItem> m_ItemList = new List<UI_EventLocationListItem>();
    private List<UI_EventLocationListSubGroup> m_SubGroupList = new List<UI_EventLocationListSubGroup>();
    private float m_HeightOffset = 0;
    private UI_Area.EventSelectInfo m_SelectInfo = null;
    private bool m_IsQuestNew = false;
    private bool m_IsQuestCompleteAll = false;
    private bool m_IsQuestClearedAll = false;

    // tweenerはインスペクタから参照させず
    // Open時に子から集めて使う
    private List<UITweener> m_TweenerList = new List<UITweener>();

    /// <summary>
    /// グループのプレハブを作成します.
    /// </summary>
    /// <returns>作成したゲームオブジェクト</returns>
    public static GameObject CreateGroupPrefab(Transform parent)
    {
        // プレハブを生成して初期化
        var prefab = Instantiate(Resources.Load("UI/Prefabs/UI_EventLocationListGroup")) as GameObject;
        prefab.transform.SetParentAndReset(parent);

        return prefab;
    }
    /// <summary>
    /// 開きます.
    /// </summary>
    /// <param name="selectInfo">イベント選択情報</param>
    /// <param name="itemList">アイテムのリスト</param>
    /// <param name="groupName">グループ名</param>
    /// <param name="isDefaultOpen">デフォルトで開くかどうか</param>
    public void Open(UI_Area.EventSelectInfo selectInfo, List<UI_EventLocationListItem> itemList, string groupName, bool isDefaultOpen)
    {
        // 一旦綺麗に
        Clear();

        m_SelectInfo = selectInfo;
        m_GroupNameLabel.text = groupName;
        IsPlaying = false;

        // Itemの設定
        if (itemList.Count > 0)
        {
            m_ItemList.AddRange(itemList);

            // 親はItemの親を見る
            m_ItemParentPrev = itemList[0].transform.parent;
        }

        // サブグループに属するItemのリストを作る
        // サブグループのリストを取得
        var sunGroupNameList = new List<string>();
        // Distinct subgroup names are kept in first-seen order; e.g. items named A, B, A give
        // subgroup A holding the first and third items, then subgroup B.
        for (int i = 0, max = itemList.Count; i < max; i++)
        {
            var item = itemList[i];
            if (!sunGroupNameList.Contains(item.SubGroupName))
            {
                sunGroupNameList.Add(item.SubGroupName);
            }
        }

        for (int i = 0, max = sunGroupNameList.Count; i < max; i++)
        {
            var subGroupName = sunGroupNameList[i];
            var subGroupItemList = itemList.FindAll(it => it.SubGroupName == subGroupName);
            var prefab = UI_EventLocationListSubGroup.CreatePrefab(m_Grid.transform);
            var subGroup = prefab.GetComponent<UI_EventLocationListSubGroup>();
            subGroup.Open(subGroupItemList, subGroupName);
            m_SubGroupList.Add(subGroup);
        }

        // ソート
        UpdateSortParameter();
        // Sorting with the saved event sort type also stacks the subgroups and sets
        // m_DrawerHeight, which SlideImmediate uses below.
        SortSubGroup(Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.eventType);

        // 時間を成形（最も残時間が短いものを1つ表示する）
        RestTime = int.MaxValue;
        var limitInfo = string.Empty;
        for (int i = 0, max = m_ItemList.Count; i < max; i++)
        {
            var item = m_ItemList[i];
            item.gameObject.TrySetActive(true);
            if (item.EventLocation != null && RestTime > item.EventLocation.restTime)
            {
                RestTime = item.EventLocation.restTime;
                limitInfo = item.EventLocation.limitTimeInfo;
            }
        }
        if (string.IsNullOrEmpty(limitInfo))
        {
            m_TimeLabel.gameObject.TrySetActive(false);
        }
        else
        {
            m_TimeLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EVENTLIST_TIMELIMIT), limitInfo);
        }

        // Tweenerの登録
        m_TweenerList.Clear();
        // Tweeners are collected after the subgroups exist, and inactive ones are included, so the
        // tweeners under m_Grid are part of the list.
        m_TweenerList.AddRange(GetComponentsInChildren<UITweener>(true));

        // 最初の開閉
        m_IsOpened = isDefaultOpen;
        SlideImmediate(isDefaultOpen);
    }


    /// <summary>
    /// 表示をリセットします.
    /// </summary>
    private void Clear()
    {
        // 場所の情報アイテムの親を元に戻す
        for (int i = 0, max = m_ItemList.Count; i < max; i++)
        {
            UI_EventLocationListItem item = m_ItemList[i];
            // Entries whose objects were already destroyed are skipped.
            if (item != null)
            {
                item.transform.parent = m_ItemParentPrev;
            }
        }
        m_ItemList.Clear();

        // サブグループを消す
        for (int i = 0, max = m_SubGroupList.Count; i < max; i++)
        {
            GameObject.Destroy(m_SubGroupList[i].gameObject);
        }
        m_SubGroupList.Clear();
    }


    /// <summary>
    /// 非アクティブになったらTweenを全て止めます.
    /// </summary>
    private void OnDisable()
    {
        StopAnimation();

        // An interrupted PlayAnimation never reaches its own IsPlaying = false, so the flag is
        // cleared here.
        IsPlaying = false;
    }


    /// <summary>
    /// 破棄されたら内部のリストを明示的にクリアします.
    /// </summary>
    private void OnDestroy()
    {
        Clear();
    }


    // ============================================================


    /// <summary>
    /// ボタンイベントです.
    /// </summary>
    /// <param name="buttonObject">ボタンオブジェクト</param>
    private void OnButton(GameObject buttonObject)
    {
        // Buttons are matched by GameObject name, so renaming these children in the prefab stops
        // the toggle from working.
        switch (buttonObject.name)
        {
            case "BannerBG":
            case "CoverBG":
            case "ToggleButton":
                OnChange();
                break;
        }
    }


    // ============================================================


    /// <summary>
    /// 切り替え時の処理です.
    /// </summary>
    private void OnChange()
    {
        // Toggling is ignored until Open has supplied select info, and also while the select info
        // reports any group animation playing, so two animations never overlap.
        if (m_SelectInfo == null || m_SelectInfo.IsPlayingEventListGroupAnimation()) return;

        Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0);

        // 切り替え → 開閉処理
        Switch();
        // The flag has already flipped, so Slide receives the new target state.
        Slide(m_IsOpened);
    }


    // ============================================================


    /// <summary>
    /// 開閉状態を切り替えます.
    /// </summary>
    private void Switch()
    {
        m_IsOpened = !m_IsOpened;
    }


    /// <summary>
    /// 指定した開閉状態になるようにアニメーションをします.
    /// </summary>
    /// <param name="isOpen">開くかどうかのフラグ</param>
    private void Slide(bool isOpen)
    {
        StartCoroutine(PlayAnimation(isOpen));
    }


    /// <summary>
    /// 指定した開閉状態になるようにアニメーションなしで即座に変更します.
    /// </summary>
    /// <param name="isOpen">開くかどうかのフラグ</param>
    private void SlideImmediate(bool isOpen)
    {
        BeginSlide(isOpen);

        // 引っ張りなしでTweenのみで即時適用
        m_DrawerTween.to = (int)m_DrawerHeight;
        for (int i = 0, max = m_TweenerList.Count; i < max; i++)
        {
            // durationを0にして即時適用
            var duration = m_TweenerList[i].duration;
            m_TweenerList[i].duration = 0;
            m_TweenerList[i].Play(isOpen);
            // The original duration is restored, so later animated slides still use the prefab
            // durations.
            m_TweenerList[i].duration = duration;
        }

        // 高さオフセットと位置をアップデート
        m_HeightOffset = Mathf.Max(0, m_DrawerTween.value - HeightMargin);
        if (m_SelectInfo != null)
        {
            m_SelectInfo.UpdatePosition();
        }

        EndSlide(isOpen);
    }


    // 他グループの移動あり.
    /// <summary>
    /// 開閉状態になるようにアニメーションを調整しながら実行します.
    /// </summary>
    /// <param name="isOpen">開くかどうかのフラグ</param>
    /// <returns></returns>
    IEnumerator PlayAnimation(bool isOpen)
    {
        // Without select info nothing animates and IsPlaying stays false.
        if (m_SelectInfo == null) yield break;

        IsPlaying = true;

        BeginSlide(isOpen);

        // Tween全開放（見た目はここで引っ張りが開始される
        m_DrawerTween.to = (int)m_DrawerHeight;
        for (int i = 0, len = m_TweenerList.Count; i < len; i++)
        {
            var t = m_TweenerList[i];
            t.Play(isOpen);
        }

        // スクロールバーの動きを止める
        m_SelectInfo.m_scrollView.DisableSpring();

        // 移動アニメーションの時間を計算
        float animationTime = CloseAnimationTime;
        if (isOpen)
        {
            animationTime = OpenAnimationTime;
        }

        // 1フレーム単位で移動量を計算して更新
        float time = 0;
        // Time advances by TimeManager's UI delta each frame, so the last pass can run slightly
        // past animationTime; val is clamped to 1.
        while (time <= animationTime)
        {
            if (isOpen)
            {
                // グループの現状場距離と移動量
                Transform panelTransform = m_SelectInfo.m_EventLocationList.transform;
                Vector3 localPosition = panelTransform.localPosition;
                float from = localPosition.y;
                // The target puts the panel's y at 380 minus the group's y, and delta is
                // recomputed from the current position every frame. E.g. from 100 toward 300 at
                // val 0.25, the list moves 50. Clamping at zero means opening only scrolls one
                // way.
                float to = 380 - transform.localPosition.y;
                float delta = Mathf.Max(0, to - from);

                // 割合を計算して移動量を求める.
                float val = Mathf.Min(1, time / animationTime);
                m_SelectInfo.m_scrollView.MoveRelative(new Vector3(0, delta * val, 0));
            }
            // The offset is refreshed every frame from the tween's current value, so the other
            // groups follow the drawer as it grows or shrinks.
            m_HeightOffset = Mathf.Max(0, m_DrawerTween.value - HeightMargin);
            if (m_SelectInfo != null)
            {
                m_SelectInfo.UpdatePosition();
            }

            time += Singleton<TimeManager>.I.DeltaTimeUI;
            yield return null;
        }

        // When closing, the banner look returns only after the scroll time has passed.
        EndSlide(isOpen);

        IsPlaying = false;
    }


    /// <summary>
    /// アニメーションを停止します.
    /// </summary>
    private void StopAnimation()
    {
        // コルーチンを全て止める
        StopAllCoroutines();

        for (int i = 0, max = m_TweenerList.Count; i < max; i++)
        {
            // 現在実行中の描画などを止めてアプデで予想外の挙動を起こさないようにする
            m_TweenerList[i].enabled = false;
        }
    }


    // ============================================================


    /// <summary>
    /// ソートパラメータを更新します.
    /// </summary>
    public void UpdateSortParameter()
    {
        // With no items or no subgroups, the previous sort keys are kept.
        if (m_ItemList.Count == 0 || m_SubGroupList.Count == 0)
        {
            // 一つもないならソートしない
            return;
        }

        // サブグループ
        for (int i = 0, max = m_SubGroupList.Count; i < max; i++)
        {
            var item = m_SubGroupList[i];
            item.UpdateSortParameter();
        }

        // ここから下は自分で指定したItemのうち、パラメータが最小のものを自身のソートパラメータにするだけ
        RecommendOrder = m_ItemList.Min(it => it.RecommendOrder);
        StatusOrder = m_ItemList.Min(it => it.StatusOrder);
        LastPlayed = m_ItemList.Min(it => it.LastPlayed);
        Popular = m_ItemList.Min(it => it.Popular);
    }


    // ============================================================


    /// <summary>
    /// サブグループをソートします.
    /// </summary>
    /// <param name="type">ソート方法の種類</param>
    public void SortSubGroup(SortTypeEvent type)
    {
        var comparer = UI_EventLocationListSubGroup.CreateComparer(type);
        m_SubGroupList.Sort(comparer);
        // Positions are recomputed after every sort, because the stacking order follows the list
        // order.
        ResetSubGroupPosition();
    }


    /// <summary>
    /// サブグループの位置をリセットします.
    /// 順番は必要に応じて事前にソートをかけてください.
    /// </summary>
    private void ResetSubGroupPosition()
    {
        float localPosition = 0;
        float height = 0;
        for (int i = 0, max = m_SubGroupList.Count; i < max; i++)
        {
            UI_EventLocationListSubGroup subGroup = m_SubGroupList[i];

            float y = localPosition;
            subGroup.transform.localPosition = new Vector3(0, y, 0);

            float itemHeight = subGroup.GetHeight();
            // Subgroups stack downward from y = 0. With heights 100 and 80 they sit at 0 and -122,
            // the total is 224, and m_DrawerHeight is floor(224 + 108) = 332.
            localPosition -= itemHeight + SubGroupMargin;
            height += itemHeight + SubGroupMargin;
        }

        m_DrawerHeight = Mathf.Floor(height + HeightOffset);
    }


    // ============================================================


    /// <summary>
    /// クエストのステータスをセットします.
    /// </summary>
    /// <param name="eventNum">イベント番号</param>
    public override void UpdateQuestStatus(int eventNum)
    {
        // Complete-all and cleared-all start true and new starts false, so an empty group counts
        // as complete with nothing new.
        m_IsQuestCompleteAll = true;
        m_IsQuestClearedAll = true;
        m_IsQuestNew = false;
        for (int i = 0, max = m_ItemList.Count; i < max; i++)
        {
            var item = m_ItemList[i];
            item.UpdateQuestStatus(eventNum);

            m_IsQuestCompleteAll = m_IsQuestCompleteAll && item.IsQuestComplete();
            // An item counts toward cleared-all if it is either cleared or complete.
            m_IsQuestClearedAll = m_IsQuestClearedAll && (item.IsQuestCleared() || item.IsQuestComplete());
            m_IsQuestNew = m_IsQuestNew || item.IsQuestNew();
        }

        // The cleared marker shows only when not every quest is complete and none is new, so the
        // group shows at most one of the cleared and complete markers.
        m_IsQuestClearedAll = m_IsQuestClearedAll && !m_IsQuestCompleteAll && !m_IsQuestNew;
        LastPlayed = m_ItemList.Min(it => it.LastPlayed);

        // タブが閉じている状態なら閉じた状態のバナーにステータスを反映させる
        if (!m_IsOpened)
        {
            m_CompleteSprite.gameObject.TrySetActive(m_IsQuestCompleteAll);
            m_NewBGSprite.gameObject.TrySetActive(m_IsQuestNew);
            m_NewShineSprite.gameObject.TrySetActive(m_IsQuestNew);
            m_ClearedSprite.TrySetActive(m_IsQuestClearedAll);

            // new表記の点滅ループを開始する
            if (m_IsQuestNew)
            {
                NewAnimation(m_NewBGSprite.gameObject, m_NewShineSprite);
            }
        }
    }
    /// <summary>
    /// リソースの読込を開始します.
    /// </summary>
    public override void BeginLoadResoureces()
    {
        for (int i = 0, max = m_ItemList.Count; i < max; i++)
        {
            m_ItemList[i].BeginLoadResoureces();
        }
    }


    /// <summary>
    /// 引っ張りを考慮した現在の高さを返します.
    /// </summary>
    /// <returns></returns>
    public override float GetHeightOffset()
    {
        return m_HeightOffset;
    }


    // ============================================================


    /// <summary>
    /// 開き始めるときの表示を反映させます.
    /// </summary>
    /// <param name="isOpen">開くかどうかのフラグ</param>
    private void BeginSlide(bool isOpen)
    {
        // Opening switches to the drawer look at the start, so the contents are visible while the
        // drawer grows; closing changes nothing here and waits for EndSlide.
        if (isOpen)
        {
            m_Grid.TrySetActive(isOpen);
            m_BannerBG.enabled = !isOpen;
            m_CoverBG.gameObject.TrySetActive(isOpen);
            m_DrawerSprite.gameObject.TrySetActive(isOpen);
            m_TimeLabel.gameObject.TrySetActive(!isOpen);
            m_NewBGSprite.gameObject.TrySetActive(!isOpen);
            m_CompleteSprite.gameObject.TrySetActive(!isOpen);
            m_ClearedSprite.TrySetActive(!isOpen);

            foreach (var item in m_ItemList)
            {
                if (item.IsQuestNew())
                {
                    item.SetupNewIcon();
                }
            }
        }
    }


    /// <summary>
    /// 閉じ終わったときの表示を反映させます.
    /// </summary>
    /// <param name="isOpen">開くかどうかのフラグ</param>
    private void EndSlide(bool isOpen)
    {
        // Closing restores the banner and its markers from the flags last computed by
        // UpdateQuestStatus.
        if (!isOpen)
        {
            m_Grid.TrySetActive(isOpen);
            m_BannerBG.enabled = !isOpen;
            m_CoverBG.gameObject.TrySetActive(isOpen);
            m_DrawerSprite.gameObject.TrySetActive(isOpen);
            m_TimeLabel.gameObject.TrySetActive(!isOpen);
            m_NewBGSprite.gameObject.TrySetActive(m_IsQuestNew);
            m_CompleteSprite.gameObject.TrySetActive(m_IsQuestCompleteAll);
            m_ClearedSprite.TrySetActive(m_IsQuestClearedAll);

            if (m_IsQuestNew)
            {
                NewAnimation(m_NewBGSprite.gameObject, m_NewShineSprite);
            }
        }

    }
}
