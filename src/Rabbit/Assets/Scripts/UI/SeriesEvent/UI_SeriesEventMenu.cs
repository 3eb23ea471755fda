/*
 * Opens the series-event menu. It first downloads the event's assets, then builds a scrolling list
 * of news links and event entries skinned with the event's atlas. While loading, the list and
 * close button are hidden and a frontal collider blocks input. A failed download offers a retry or
 * moves to the Fatal scene. Event entries that want a first effect and have not been seen yet are
 * recorded as viewed in the save data, hidden, then revealed one at a time by centering on each.
 * Input turns on only after this. Cached resources are unloaded on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニュー画面
/// </summary>
public class UI_SeriesEventMenu : MonoBehaviour {
    [SerializeField]
    private GameObject m_listRootObj;
    [SerializeField]
    private UISprite m_flameSprite;
    [SerializeField]
    private UISprite m_titleSpriteRight;
    [SerializeField]
    private UISprite m_titleSpriteLeft;
    [SerializeField]
    private UISprite m_titleTextSprite;
    [SerializeField]
    private UIGridCustom m_ListRootGrid;
    [SerializeField]
    private UICenterOnChild m_centerOnChild;
    [SerializeField]
    private UIScrollView m_scrollView;
    [SerializeField]
    private GameObject m_scrollOffset;

    [SerializeField]
    private UILabel m_titleLabel;

    [SerializeField]
    private Collider m_closeButtonCollider;

    [SerializeField]
    private GameObject m_noItemLabel;

    [SerializeField]
    private float m_autoScrollAmount = 0.8f;

    private System.Action m_onClose;

    public void Open(SeriesEventModel.Param info, SeriesEventModel.SaveData saveData, System.Action onClose) {
        // The close callback is stored first because SetupListItems hands it to every event item.
        m_onClose = onClose;

        // The list stays hidden until SetupFlame reactivates it, and the close button stays
        // disabled until SetAllInputEnable runs.
        m_listRootObj.SetActive(false);
        m_closeButtonCollider.enabled = false;

        this.DownloadResources(
            info,
            _info => {
                this.SetupList(_info, saveData);
            }
        );
    }

    private void DownloadResources(SeriesEventModel.Param info, System.Action<SeriesEventModel.Param> onComplete) {
        // Taps are blocked during the download. The block is lifted in the callback before either
        // the success or the error branch runs.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<ResourceManager>.I.LoadAsyncRequest(
            info.GetAssetPaths(), this,
            delegate (AssetsModel assets) {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                if (assets.Error == App.Network.Error.NONE) {
                    onComplete(info);
                } else {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo, assets.Error,
                        delegate (Dialog.Result ans) {
                            if (ans == Dialog.Result.Yes) {
                                // A retry calls DownloadResources again with the same info and
                                // callback, which sets the frontal collider again.
                                this.DownloadResources(info, onComplete);  // リトライ
                            } else {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                }
            },
            true, false, true
        );
    }

    private void SetupList(SeriesEventModel.Param info, SeriesEventModel.SaveData saveData) {
        // The atlas's UIAtlas component is shared by the frame sprites and every list item.
        UIAtlas atlas = (Singleton<ResourceManager>.I.Load(info.GetAtlasPath()) as GameObject).GetComponent<UIAtlas>();
        // タイトル
        m_titleLabel.text = info.title;
        // 外枠と背景の設定
        this.SetupFlame(atlas, string.IsNullOrEmpty(info.title));
        // 子ペジ部分の表示
        this.SetupListItems(info, atlas, saveData);
    }

    private void SetupFlame(UIAtlas atlas, bool isNeedTitleTextImage) {
        m_flameSprite.atlas = atlas;
        m_flameSprite.spriteName = "mflame";
        m_titleSpriteRight.atlas = atlas;
        m_titleSpriteRight.spriteName = "mtitle";
        m_titleSpriteLeft.atlas = atlas;
        m_titleSpriteLeft.spriteName = "mtitle";
        if (isNeedTitleTextImage) {
            m_titleTextSprite.atlas = atlas;
            m_titleTextSprite.spriteName = "mtitle_text";
            m_titleTextSprite.MakePixelPerfect();
        }
        m_titleSpriteRight.MakePixelPerfect();
        m_titleSpriteLeft.MakePixelPerfect();

        // The list root is shown only after the frame has been skinned.
        m_listRootObj.SetActive(true);
    }

    private void SetupListItems(SeriesEventModel.Param info, UIAtlas atlas, SeriesEventModel.SaveData saveData) {
        List<ISeriesEventMenuItem> items = new List<ISeriesEventMenuItem>(info.newsUrlList.Count + info.eventList.Count);
        List<UI_SeriesEventMenuItemEvent> newItems = new List<UI_SeriesEventMenuItemEvent>();

        // With no entries at all, the no-item label is shown and only the close button is enabled,
        // since no items exist.
        if ((info.newsUrlList.Count + info.eventList.Count) == 0) {
            m_noItemLabel.SetActive(true);
            this.SetAllInputEnable(true, null);
            return;
        }

        // News entries are created and added to items before any event entries.
        for (var i = 0; i < info.newsUrlList.Count; i++) {
            var newsUrlInfo = info.newsUrlList[i];
            var newsUrlItem = this.CreateListItem<UI_SeriesEventMenuItemWebView>(
                newsUrlInfo,
                "UI/Prefabs/SeriesEvent/UI_SeriesEventMenuItemWebView",
                atlas
            );
            items.Add(newsUrlItem);
        }

        for (var i = 0; i < info.eventList.Count; i++) {
            var eventInfo = info.eventList[i];
            var eventItem = this.CreateListItem<UI_SeriesEventMenuItemEvent>(
                eventInfo,
                "UI/Prefabs/SeriesEvent/UI_SeriesEventMenuItemEvent",
                atlas
            );
            items.Add(eventItem);
            // Each event item gets the menu's close callback, so following its link closes the
            // menu.
            eventItem.onClose = m_onClose;

            // An entry counts as new when it wants a first effect and its link type and id are not
            // in the save data. It is added to viewedLinkItems at once, so a later Open with the
            // same save data treats it as seen.
            if (eventInfo.IsNeedFirstEffect() && !saveData.IsItemViewed(eventInfo.linkType, eventInfo.linkId)) {
                newItems.Add(eventItem);
                SeriesEventModel.SaveData.LinkItemData linkData = new SeriesEventModel.SaveData.LinkItemData(
                    eventInfo.linkType,
                    eventInfo.linkId
                );
                saveData.viewedLinkItems.Add(linkData);
                // New entries start inactive and are revealed by PlayNewItemEffect.
                eventItem.gameObject.SetActive(false);
            }
        }
        // The grid is repositioned once, after all children exist.
        m_ListRootGrid.Reposition();
        if (newItems.Count > 0) {
            this.StartCoroutine(
                this.PlayNewItemEffect(newItems, delegate() {
                    this.SetAllInputEnable(true, items);
                })
            );
        } else {
            // When there are no news entries and no new-item effect runs, the scroll offset is
            // lowered by 150 local units.
            if (info.newsUrlList.Count == 0) {
                Vector3 position = m_scrollOffset.transform.localPosition;
                position.y = position.y - 150;
                m_scrollOffset.transform.localPosition = position;
            }
            
            this.SetAllInputEnable(true, items);
        }
    }

    private T CreateListItem<T>(SeriesEventModel.IInfo info, string prefabPath, UIAtlas atlas) where T : MonoBehaviour, ISeriesEventMenuItem {
        // The prefab is loaded from Resources. Its root must carry a T component, which is then
        // opened with the info and skinned.
        GameObject itemObj = (GameObject)Instantiate(Resources.Load(prefabPath));
        T item = itemObj.GetComponent<T>();
        item.Open(info);
        item.SetAtlas(atlas);
        TransformExtension.SetParentAndReset(item.transform, m_ListRootGrid.transform);
        return item;
    }

    private System.Collections.IEnumerator PlayNewItemEffect(List<UI_SeriesEventMenuItemEvent> newItemList, System.Action onComplete) {
        bool effectFinished = false;

        // An invisible frontal collider blocks input for the whole reveal sequence.
        Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(true);
        m_centerOnChild.enabled = true;
        for (var i = 0; i < newItemList.Count; i++) {
            effectFinished = false;
            var item = newItemList[i];
            // onFinished is replaced on each pass. When centering on the current item ends, it
            // activates that item at zero scale and starts its first effect.
            m_centerOnChild.onFinished = () => {
                item.gameObject.SetActive(true);
                item.transform.SetLocalScale(0, 0 ,0);
                this.StartCoroutine(item.PlayFirstEffect(() => {
                    effectFinished = true;
                }));
            };
            m_centerOnChild.CenterOn(item.transform);
            // The loop waits frame by frame for the item's effect to report completion, then
            // pauses 0.3 seconds. This makes the items play strictly one after another.
            while (!effectFinished) {
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
        }
        Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(false);
        // After the last item, the view scrolls by m_autoScrollAmount, 0.8 by default.
        m_scrollView.Scroll(m_autoScrollAmount);
        m_centerOnChild.enabled = false; // 以降の遷移でCenterOnChildが実行されないように
        onComplete();
    }

    private void SetAllInputEnable(bool enable, List<ISeriesEventMenuItem> items) {
        m_closeButtonCollider.enabled = enable;
        // With items null, only the close button's collider changes.
        if (items != null) {
            for (var i = 0; i < items.Count; i++) {
                items[i].SetInputEnable(enable);
            }
        }
    }

    private void OnClose() {
        m_onClose();
    }

    public void OnDestroy() {
        // キャッシュを解放 (使われていないもののみ)
        if (Singleton<ResourceManager>.IsValid()) {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }
}
