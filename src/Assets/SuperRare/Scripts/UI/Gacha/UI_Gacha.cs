/*
 * Builds and runs the character gacha top page. OpenCharaGachaPage resets state, sets up the
 * header, tabs and banners, destroys the previously spawned items, and stacks new banners and
 * gacha entries downward on m_PanelGacha, tracking every spawned object in m_ObjectListItems.
 * Master entries are grouped into single and eleven-pull pairs, and each pair is shown by one
 * UI_GachaCharaCrystal whose button calls RequestCharaGacha. RequestCharaGacha checks crystal and
 * ticket stock, opens a shortage or confirmation dialog (the stamp variant when stamp info
 * exists), runs the gacha and opens the matching effect page. After a purchase,
 * OnPurchaseInCharaGacha reloads the page and shows the ticket list if visible gacha tickets were
 * gained.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Gacha : UIController
{
    /// <summary>
    /// 課金完了時のイベント
    /// </summary>
    /// <param name="purchased">課金完了したか</param>
    void OnPurchaseInCharaGacha(bool purchased)
    {
        // Cancelled purchases, and purchases made while the top page is not active in the
        // hierarchy, cause no reload.
        if (!purchased || !m_PageTop.activeInHierarchy)
        {
            return;
        }

        // 今の所持チケット情報を退避
        List<ItemModel.Param> oldItems = GlobalDataManager.I.m_Player.stockItems;

        // 全てをぶんまわす（\^O^)/
        this.ReloadAndOpenCharaGachaTop(delegate ()
        {
            // Without a ticket gacha there is no ticket list to open, so the comparison is
            // skipped.
            if (!m_GachaInfo.HasTicketGacha) { return; }

            // 一旦リロードしたので新たにチケット情報を取得
            List<ItemModel.Param> newItems = GlobalDataManager.I.m_Player.stockItems;

            // 変更前後で差分が無ければおしまい
            List<ItemModel.Param> oldTickets = GetVisibleTickets(oldItems.Where(i => i.ItemType_ == ItemModel.Param.ItemType.GACHA_TICKET)).ToList();
            List<ItemModel.Param> newTickets = GetVisibleTickets(newItems.Where(i => i.ItemType_ == ItemModel.Param.ItemType.GACHA_TICKET)).ToList();

            // Removes every new ticket that an old ticket with the same id already matched or
            // exceeded. Example: old {id 5 x2}; new {id 5 x3, id 7 x1} leaves both, because 3 > 2
            // and id 7 is new, while new {id 5 x2} leaves nothing. Anything remaining is therefore
            // a gained ticket.
            newTickets.RemoveAll(newTicket => oldTickets.Exists(oldTicket => (oldTicket.iId == newTicket.iId && oldTicket.num >= newTicket.num)));
            if (newTickets.Count > 0)
            {
                // The ticket list opens only when at least one ticket id is new or has a higher
                // count than before.
                ShowTicketList();
            }
        });
    }

    /// <summary>
    /// ガチャトップ画面を開く
    /// </summary>
    void OpenCharaGachaPage(MainGachaType type, int gachaId)
    {
        // Registers the purchase handler, so a purchase started from this page runs the
        // reload-and-compare flow in OnPurchaseInCharaGacha.
        m_PurchasedCallback = new System.Action<bool>(OnPurchaseInCharaGacha);

        this.m_state = State.None;
        // スタンプガチャ対応用
        this.selectGachaId = gachaId;
        // selectGachaId and m_mainGachaType are later passed to RequestGachaInfo when
        // RequestCharaGacha has to reload outdated stamp info.
        this.m_mainGachaType = type;

        // メインガチャのタブ
        var tabType = UI_GachaTab.TabState.Chara;
        // Only Revival and Ticket map to their own tabs; every other type keeps the Chara tab
        // chosen above.
        switch (type)
        {
            case MainGachaType.Revival: tabType = UI_GachaTab.TabState.Revival; break;
            case MainGachaType.Ticket: tabType = UI_GachaTab.TabState.Ticket; break;
        }
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true, null);

        // 下のキャラゾーンを消したせいで、左下のLinkが押せなくなった対応
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // The top page is shown and the acting page hidden, which is the state
        // OnPurchaseInCharaGacha checks for.
        m_PageTop.SetActive(true);
        m_PageActing.SetActive(false);

        m_ObjGachaBG.SetActive(true);
        m_AnimGachaBG.Play("loop");
        m_ObjGachaWeaponBG.SetActive(false);

        // プリズム利用歴紹介ボタン
        m_GachaRateButton.SetActive(false);
        // プリズム利用歴のボタンの名称が設定されていたら
        if (!string.IsNullOrEmpty(m_GachaInfo.rateUrl))
        {
            // The rate button appears only when a rate URL is set. In that case the terms rune
            // block further down is skipped, so the two never show together.
            m_GachaRateButton.SetActive(true);
            m_GachaRateLabel.text = m_GachaInfo.rateWard;
            gachaRateUrl = m_GachaInfo.rateUrl;
        }

        // Chara and Weapon tabs are always visible; Revival and Ticket flags are OR-ed in only
        // when m_GachaInfo has those gachas.
        UI_GachaTab.TabFlag tabvisible = UI_GachaTab.TabFlag.Chara | UI_GachaTab.TabFlag.Weapon;
        if (m_GachaInfo.HasRevivalGacha) { tabvisible |= UI_GachaTab.TabFlag.Revival; }
        if (m_GachaInfo.HasTicketGacha) { tabvisible |= UI_GachaTab.TabFlag.Ticket; }
        m_header.SetVisibleTab(tabvisible);
        m_header.SetTab(tabType);

        m_header.LoadItemShopBanner();
        m_header.LoadPurchaseBanner(this.m_GachaInfo.PurchaseBannerPath, this.m_GachaInfo.newsUrl, this.m_AssetsGachaCharaImg);

        // Starts as an empty array so RefreshTicketLimitAlert receives zero ids rather than null
        // when there is no ticket gacha info.
        int[] opentickets = new int[0];
        if (m_GachaInfo.ticketGachaInfo != null)
        {
            // Flattens the ticket ids of every ticket gacha and drops duplicates; for example,
            // gachas with ids {3,4} and {4,5} give {3,4,5}.
            opentickets = m_GachaInfo.ticketGachaInfo.gachaList.Select(gacha => gacha.ticketIds).SelectMany(tId => tId).Distinct().ToArray();
        }

        m_header.RefreshTicketLimitAlert(opentickets);
        m_header.ChangeRevivalButtonImage(m_GachaInfo.isEnablePromotionRevival);

        // リストクリア
        foreach (GameObject item in m_ObjectListItems)
        {
            // Objects from the previous build are destroyed before rebuilding, so reopening the
            // page does not stack a second copy of the list.
            UnityEngine.Object.Destroy(item);
        }
        m_ObjectListItems.Clear();

        // y is the local top edge for the next item; it starts at 0 and becomes more negative as
        // each item's height is subtracted.
        float y = 0f;

        // This first pass places only Top-placement banners that have an image, so they sit above
        // every gacha entry.
        foreach (GachaMaster gachaMaster in m_GachaInfo.gachaMasterList)
        {
            // 画像がない場合はバナーではない
            if (string.IsNullOrEmpty(gachaMaster.PathBannerImg))
            {
                continue;
            }

            if (gachaMaster.AdPlacementType != GachaMaster.AD_PLACEMENT_TYPE.Top) {
                continue;
            }

            // CreateBanner returns 0 when the banner image is not loaded, so y does not move,
            // though the empty banner is still tracked.
            y -= this.CreateBanner(gachaMaster, y);
        }

        var gachaPairList = new List<GachaMaster[]>();     // 二次元配列
        // マスタ情報を、x1,x10でペアを組むように配列化する
        for (int loopIndex = 0, loopLength = m_GachaInfo.gachaMasterList.Count; loopIndex < loopLength; loopIndex++)
        {
            var paramIndex = loopIndex;
            // A num 1 entry directly followed by a num 11 entry forms one pair. Example: nums
            // [1,11,1,11] give two full pairs, [11,1] gives [null,11] and [1,null], and [1,1,11]
            // gives [1,null] and [1,11].
            if (m_GachaInfo.gachaMasterList[loopIndex].num == 1 && (
                paramIndex + 1 < loopLength
                && m_GachaInfo.gachaMasterList[loopIndex + 1].num == 11
                ))
            {
                // 今見ているガチャマスタと、一個後ろのガチャマスタを配列に格納する
                gachaPairList.Add(new GachaMaster[]{
                    m_GachaInfo.gachaMasterList[paramIndex]             // x1
                    , m_GachaInfo.gachaMasterList[paramIndex + 1]       // x10
                });

                // 次のループで再チェックしないでいいようにindexを一つ進めておく
                loopIndex++;
            }
            else
            {
                // 引数のガチャマスタが未格納で一人にしかなっていない
                var gachaMaster = m_GachaInfo.gachaMasterList[paramIndex];
                // Any entry that is not num 1 goes into the second slot, whatever its count.
                if (gachaMaster.num == 1)
                {
                    // 1のほうだけ
                    gachaPairList.Add(new GachaMaster[]{
                        gachaMaster             // x1
                        ,null   // x10
                    });
                }
                else {
                    // 10のほうだけ
                    gachaPairList.Add(new GachaMaster[]{
                        null                    // x1
                        ,gachaMaster            // x10
                    });
                }
            }
        }

        // Only the first entry gets voice playback; the flag is cleared at the end of each
        // iteration.
        bool isPlayVoice = true;

        for (int i = 0, gachaPairCount = gachaPairList.Count; i < gachaPairCount; ++i)
        {
            var gachaPair = gachaPairList[i];
            var gachax1 = gachaPair[0];
            // By construction every pair has at least one non-null slot, so gachaMaster below is
            // never null.
            var gachax10 = gachaPair[1];

            // それぞれの情報から、処理に使うための情報を取得する
            var gachaMaster = (gachax1 != null) ? gachax1 : gachax10;

            // Banners marked ImmediatelyAbove are placed directly above their own pair, using the
            // x1 master when present and otherwise the x10 master.
            if (!string.IsNullOrEmpty(gachaMaster.PathBannerImg) && gachaMaster.AdPlacementType == GachaMaster.AD_PLACEMENT_TYPE.ImmediatelyAbove) {
                y -= this.CreateBanner(gachaMaster, y);
            }

            var prefabName = "UI/Prefabs/Gacha/UI_GachaCharaCrystal";
            // The crystal prefab is the default. The Catora prefab is used only when an x1 entry
            // exists and is not a crystal gacha, so an x10-only pair always gets the crystal
            // prefab.
            if (gachax1 != null && !(gachax1.isCrystalGacha))
            {
                prefabName = CatoraCharaGachaPrefabPath;
            }

            var item = Instantiate(Resources.Load(prefabName)) as GameObject;
            // Both prefabs must carry a UI_GachaCharaCrystal component, because Setup and the
            // handlers below are called on it without a null check.
            var charaCrystal = item.GetComponent<UI_GachaCharaCrystal>();

            // add to list
            this.m_ObjectListItems.Add(item);
            item.transform.parent = m_PanelGacha.transform;
            item.transform.localScale = Vector3.one;
            // Each entry is parented to the scroll panel at scale one, with its top at the current
            // y.
            item.transform.localPosition = new Vector3(0f, y, 0f);

            // Stamp info is looked up only by the x10 entry's id, while the convert-ticket info is
            // looked up from the whole pair.
            charaCrystal.Setup(new UI_GachaCharaCrystal.Config{
                gm1 = gachax1,
                gm11 = gachax10,
                gs = gachax10 != null ? m_GachaInfo.GetGachStampInfo(gachax10.id) : null,
                assets = m_AssetsGachaCharaImg,
                convertTicketInfo = m_GachaInfo.FindConvertTicketInfo(gachaPair),
                reloadAction = () =>
                {
                    this.ReloadAndOpenCharaGachaTop();
                }
            });

            // Success needs no handling here, because RequestCharaGacha opens the effect page
            // itself. A failure flagged shouldReload rebuilds the page through
            // ReloadAndOpenCharaGachaTop.
            charaCrystal.m_OnButton = delegate(GachaMaster selected)
            {
                this.selectGachaMaster = selected;
                this.RequestCharaGacha(selected, delegate (bool success, bool shouldReload)
                {
                    if (!success)
                    {
                        if (shouldReload)
                        {
                            this.ReloadAndOpenCharaGachaTop();
                        }
                    }
                });
            };

            // Tutorial gachas get no stamp detail handler. For other gachas, taps are ignored
            // while the entry has no stamp model.
            if (!gachaMaster.IsTutorialGacha)
            {
                // ガチャスタンプは向こうへ行くかも
                charaCrystal.m_OnButtonStampDetail = delegate (UI_GachaCharaCrystal crystal)
                {
                    if (crystal.m_GachaStampModel == null)
                    {
                        return;
                    }

                    gachaStampDetailView.gameObject.SetActive(true);
                    gachaStampDetailView.Open(crystal.m_GachaStampModel);
                };
            }

            // キャラ背景表示処理
            var isLastOne = (i == (gachaPairCount - 1));
            // The last entry is told it is at the bottom of the list, which drives its background
            // sprite.
            charaCrystal.SetupSpriteBottom(isLastOne);

            charaCrystal.IsPlayVoice = isPlayVoice;
            y -= charaCrystal.GetHeight();
            // Each entry advances y by its height plus a 30-unit gap. For example, an entry 200
            // high placed at -100 puts the next one at -330.
            y -= 30f;
            // Entries, like banners, stay inactive while the list is built and are all activated
            // together below.
            item.SetActive(false);

            isPlayVoice = false;
        }
        // The count covers banners as well as entries, so the footer and terms appear whenever
        // anything was spawned.
        if (this.m_ObjectListItems.Count > 0)
        {
            // 一気にOn
            this.m_ObjectListItems.ForEach(x=>x.SetActive(true));

            // 利用規約（レアドロップ率）が設定されていたら表示
            if (string.IsNullOrEmpty(m_GachaInfo.rateUrl))
            {
                // The terms rune block is appended below the last entry only when no rate URL was
                // set above.
                GameObject objTerms = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsRune")) as GameObject;
                m_ObjectListItems.Add(objTerms);
                objTerms.transform.parent = m_PanelGacha.transform;
                objTerms.transform.localScale = Vector3.one;
                objTerms.transform.localPosition = new Vector3(0f, y, 0f);

                // The terms text and link are applied only when termsRune text exists; otherwise
                // the prefab is left as loaded.
                if (!string.IsNullOrEmpty(m_GachaInfo.termsRune))
                {
                    UI_GachaTermsRune uiterms = objTerms.GetComponent<UI_GachaTermsRune>();
                    if (null != uiterms)
                    {
                        uiterms.SetTerms(true, m_GachaInfo.termsRune, m_GachaInfo.linkWard, m_GachaInfo.linkUrl);
                    }
                }

                // The block's height is subtracted whether or not terms were applied.
                y -= objTerms.GetComponent<UI_GachaTermsRune>().Height;
            }
            // The 30-unit gap before the footer link is added in both cases.
            y -= 30f;

            // The footer link is always the last item, and y is not advanced after it.
            GameObject objFooterLink = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
            m_ObjectListItems.Add(objFooterLink);
            objFooterLink.transform.parent = m_PanelGacha.transform;
            objFooterLink.transform.localScale = Vector3.one;
            objFooterLink.transform.localPosition = new Vector3(0f, y, 0f);

            m_LabelNotFound.gameObject.SetActive(false);
        }
        else
        {
            // ガチャが一件も無い場合
            m_LabelNotFound.gameObject.SetActive(true);      // メッセージを表示
        }

        // The scroll view is reset only after all items are positioned and active.
        ResetScrollView();

        // チュートリアルガチャの挙動対応
        this.TutorialGachaCharaTop();
    }

    /// <summary>
    /// ガチャバナーを作成し、生成したバナーの高さを返す。
    /// 画像が正しく読み込まれなかった等の理由で、表示されない場合は0が返る。
    /// </summary>
    /// <param name="gachaMaster">Gacha master.</param>
    float CreateBanner(GachaMaster gachaMaster, float y)
    {
        // Stays 0 when the banner image is not among the loaded assets, so the caller does not
        // advance y.
        float height = 0f;
        
        GameObject itemBanner = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
        // The banner is tracked even when it never gets set up, so it is destroyed on the next
        // rebuild and activated with the rest.
        m_ObjectListItems.Add(itemBanner);
        itemBanner.transform.parent = m_PanelGacha.transform;
        itemBanner.transform.localPosition = new Vector3(0f, y, 0f);
        itemBanner.transform.localScale = Vector3.one;
        
        UI_GachaEventBanner crystalBanner = itemBanner.GetComponent<UI_GachaEventBanner>();

        //  ヒット判定用の箱表示判定処理
        if (gachaMaster.LinkType == GachaMaster.LINK_TYPE.NONE)
        {
            // The hit box is disabled only for banners with LINK_TYPE.NONE; every other link type
            // can be tapped.
            crystalBanner.SetEnableHit(false);
        }
        else
        {
            crystalBanner.SetEnableHit(true);
        }

        // Setup and height depend on the asset results containing this banner's image path;
        // otherwise the banner stays blank with height 0.
        if (m_AssetsGachaCharaImg != null && m_AssetsGachaCharaImg.results.ContainsKey(gachaMaster.PathBannerImg))
        {
            crystalBanner.Setup(gachaMaster, m_AssetsGachaCharaImg, this.OnCharaGachaBanner);
            height = crystalBanner.Height;
        }
        
        // The banner stays hidden until OpenCharaGachaPage activates all list items at once.
        itemBanner.SetActive(false);

        return height;
    }

    /// <summary>
    /// ガチャバナーを選択した時に呼ばれる。
    /// バナーに設定されたターゲットに対して、選択された旨のコールバックを送信する。
    /// </summary>
    /// <param name="banner">バナー.</param>
    void OnCharaGachaBanner(UI_GachaEventBanner banner)
    {
        var linkType = banner.model.LinkType;
        // Only NEWS links act, by opening the banner's news URL; every other link type does
        // nothing.
        if (linkType == GachaMaster.LINK_TYPE.NEWS)
        {
            Singleton<NotificationManager>.I.Open(banner.model.NewsLinkUrl);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// onComplete receives (success, shouldReload); every path below reports through it except the
    /// stamp reload, which hands it to the retried call.
    /// </summary>
    void RequestCharaGacha(GachaMaster gachaMaster, System.Action<bool, bool> onComplete, 
        int nextPrice = -1, int nextID = -1)
    {
        // prismchk selects the crystal flow below; any other gacha goes to the Catora request.
        this.prismchk = gachaMaster.isCrystalGacha;

        //-----------------------------------
        // プリズム
        //-----------------------------------
        if (this.prismchk)
        {
            //-----------------------------------
            // クリスタルが足りるか判定し、足りない場合は課金ポップアップ
            //-----------------------------------
            var shorteCrystal = gachaMaster.crystalNum > GlobalDataManager.I.m_Player.status.crystal;
            // Tickets are short when the required count exceeds the total of visible tickets
            // matching any of the cost item's ids. For example, a cost of 10 with 7 held makes
            // this true.
            var shortstage = (gachaMaster.costItem != null && gachaMaster.costItem.num > GetVisibleTickets(gachaMaster.costItem.iIds).GetTotalCount());
            // Either shortage shows a dialog and returns without running the gacha.
            if (shorteCrystal || shortstage)
            {
                // チケットが足りねぇなら買わないの一択
                Dialog.Type dialogType = shortstage ? Dialog.Type.OK : Dialog.Type.YesNo;
                // When a cost item exists, the ticket shortage message replaces the crystal
                // purchase message.
                string message = GetCharaGachaShortageMessage(gachaMaster);
                // Only Yes on a YesNo dialog opens the purchase UI. Every path reports (false,
                // false), so the button handler does not reload the page.
                System.Action<Dialog.Result> callback = delegate(Dialog.Result s) {
                    // ポップアップ閉じて、通常処理に戻る
                    if (m_GachaStampConfirmDialog != null && m_GachaStampConfirmDialog.gameObject.activeInHierarchy)
                    {
                        m_GachaStampConfirmDialog.gameObject.SetActive(false);
                    }

                    if(dialogType == Dialog.Type.YesNo && s == Dialog.Result.Yes)
                    {
                        // YESが押されたなら課金画面を開くだけ
                        this.OpenPurchaseUI(delegate(bool bPurchased) {
                            Util.SafeInvoke(onComplete, false, false);
                        });
                    }
                    else
                    {
                        Util.SafeInvoke(onComplete, false, false);
                    }
                };

                // スタンプ処理があるか判定
                if (m_GachaInfo.IsGachaStamp(gachaMaster.id))
                {
                    // スタンプ情報を更新されていなかった時
                    GachaStampModel gachaStampInfo = m_GachaInfo.GetGachStampInfo(gachaMaster.id);
                    // A stamp page past MaxPage means the stamp info is out of date. The gacha
                    // info is fetched again, and the same request is retried with the same master
                    // and callback.
                    if (gachaStampInfo.CurrentPage > gachaStampInfo.MaxPage)
                    {
                        // リロード
                        this.RequestGachaInfo(m_mainGachaType, selectGachaId, delegate() {
                            RequestCharaGacha(gachaMaster, onComplete);
                        });
                        return;
                    }

                    // The shortage variant of the stamp dialog runs with no stamp effect, unlike
                    // the confirmation variant below.
                    m_GachaStampConfirmDialog.IsExecuteEffect = false;
                    m_GachaStampConfirmDialog.OpenDialog(gachaStampInfo, dialogType, message, callback, false);
                }
                else
                {
                    // スタンプ処理が無い場合
                    Singleton<UIManager>.I.CommonUI.OpenDialog(dialogType, message, callback, false);
                }

                return;
            }

            // CurrentGachaMaster is set only after stock is confirmed sufficient.
            this.CurrentGachaMaster = gachaMaster;

            // A tutorial gacha costing no crystals runs immediately, with no confirmation.
            if ((0 >= gachaMaster.crystalNum) && gachaMaster.IsTutorialGacha)
            {
                // チュートリアルガチャの場合は直でガチャを回す
                this.RequestExeGacha(
                    this.m_mainGachaType,
                    gachaMaster,
                    delegate(bool ret, bool shouldReload)
                    {
                        if (ret)
                        {
                            // ガチャ演出
                            OpenCharaGachaEffectPage(gachaMaster);
                        }

                        // onComplete and the top menu refresh run whether or not the gacha
                        // succeeded.
                        Util.SafeInvoke(onComplete, ret, shouldReload);
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                    });
            }
            else
            {
                //-----------------------------------
                // 確認ポップアップを開く
                //-----------------------------------
                string message = GetCharaGachaConfirmMessage(gachaMaster);
                System.Action<Dialog.Result> callback = delegate(Dialog.Result sel) {
                    if (sel == Dialog.Result.Yes)
                    {
                        // はいが押された時
                        this.RequestExeGacha(
                            this.m_mainGachaType,
                            gachaMaster,
                            delegate(bool ret, bool shouldReload)
                            {
                                if (ret)
                                {
                                    // The effect page and menu refresh are bundled so they can run
                                    // either at once or after the stamp effect.
                                    System.Action action = delegate() {
                                        // ガチャ演出
                                        OpenCharaGachaEffectPage(gachaMaster);
                                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                                    };

                                    // If the stamp dialog is still open, its stamp effect plays
                                    // first and then runs the action.
                                    if (m_GachaStampConfirmDialog != null && m_GachaStampConfirmDialog.gameObject.activeInHierarchy)
                                    {
                                        GachaStampModel gachaStampInfo = m_GachaInfo.GetGachStampInfo(gachaMaster.id);
                                        m_GachaStampConfirmDialog.GachaStampEffect(gachaStampInfo, action);
                                    }
                                    else
                                    {
                                        // スタンプが無い場合は即行ガチャ
                                        action();
                                    }
                                }
                                else
                                {
                                    if (m_GachaStampConfirmDialog != null && m_GachaStampConfirmDialog.gameObject.activeInHierarchy)
                                    {
                                        // On failure, the stamp dialog is given a completion
                                        // handle that deactivates it, and is then closed with No.
                                        m_GachaStampConfirmDialog.m_CompleteHandle = delegate(Dialog.Result result) {
                                            m_GachaStampConfirmDialog.gameObject.SetActive(false);
                                        };
                                        m_GachaStampConfirmDialog.Close(Dialog.Result.No);
                                    }
                                }

                                // onComplete is reported for both results, right after the success
                                // or failure handling above.
                                Util.SafeInvoke(onComplete, ret, shouldReload);
                            });
                    }
                    else
                    {
                        // A No answer hides any open stamp dialog and reports (false, false).
                        if (m_GachaStampConfirmDialog != null && m_GachaStampConfirmDialog.gameObject.activeInHierarchy)
                        {
                            m_GachaStampConfirmDialog.gameObject.SetActive(false);
                        }

                        Util.SafeInvoke(onComplete, false, false);
                    }
                };

                // スタンプ情報がある場合は確認ダイアログも変更
                if (m_GachaInfo.IsGachaStamp(gachaMaster.id))
                {
                    // スタンプ情報を更新されていなかった時
                    GachaStampModel gachaStampInfo = m_GachaInfo.GetGachStampInfo(gachaMaster.id);
                    // This is the same outdated-stamp reload and retry as in the shortage path.
                    if (gachaStampInfo.CurrentPage > gachaStampInfo.MaxPage)
                    {
                        // リロード
                        this.RequestGachaInfo(m_mainGachaType, selectGachaId, delegate() {
                            RequestCharaGacha(gachaMaster, onComplete);
                        });
                        return;
                    }

                    // The confirmation variant enables the stamp effect, which the success path
                    // above plays through GachaStampEffect.
                    m_GachaStampConfirmDialog.IsExecuteEffect = true;
                    m_GachaStampConfirmDialog.OpenDialog(gachaStampInfo, Dialog.Type.YesNo, message, callback, false);
                }
                else
                {
                    // スタンプ処理が無い場合
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, callback, false);
                }
            }
        }
        //-----------------------------------
        // 正しいガチャタイプはキャトラレ
        //-----------------------------------
        else
        {
            // キャトラレガチャのリクエストへ
            RequestCharaCatoraGacha(gachaMaster, onComplete);
        }

    }

    private static string GetCharaGachaShortageMessage(GachaMaster gachaMaster)
    {
        // The crystal purchase message is the default; a cost item makes the ticket shortage
        // message take precedence.
        string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY);       // クリスタル不足の旨のメッセージ
        if (gachaMaster.costItem != null)
        {
            message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_TICKET_SHORTAGE), gachaMaster.costItem.name);
        }
        return message;
    }

    private static string GetCharaGachaConfirmMessage(GachaMaster gachaMaster)
    {
        // The crystal confirmation formats cost, gacha name and current crystals, in that order.
        string message = string.Format(
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM_2),
                gachaMaster.crystalNum,
                gachaMaster.name,
                GlobalDataManager.I.m_Player.status.crystal
            );
        // Ticket gachas use the ticket confirmation, with the visible ticket total as the held
        // count.
        if (gachaMaster.costItem != null)
        {
            GachaCostItem costItem = gachaMaster.costItem;
            message = string.Format(
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_TICKET_CONFIRM),
                    costItem.name,
                    costItem.num,
                    gachaMaster.name,
                    GetVisibleTickets(costItem.iIds).GetTotalCount()
                );
        }

        // CampaignDesc
        if (!string.IsNullOrEmpty(gachaMaster.CampaignDesc))
        {
            // A campaign description is appended after a blank line.
            message = message + "\n\n" + gachaMaster.CampaignDesc;
        }
        return message;
    }

    void OpenCharaGachaEffectPage(GachaMaster gachaMaster)
    {
        // Count 1 opens the single effect page; 11 and every other count open the multi effect
        // page.
        switch (gachaMaster.num)
        {
            case 1:
                OpenGachaEffectPage();
                break;
            case 11:
                OpenGachaMultiEffectPage();
                break;
            default:
                OpenGachaMultiEffectPage();
                break;
        }
    }

    /// <summary>
    /// ガチャ演出ページを開く
    /// </summary>

    void OpenGachaEffectPage()
    {
        // The effect page opens inside a coroutine on this component, so it continues over later
        // frames after this method returns.
        StartCoroutine(OpenGachaEffectPage_Impl());
    }
}
