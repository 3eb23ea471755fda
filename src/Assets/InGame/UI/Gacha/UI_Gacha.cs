/*
 * Runs the gacha screen's requests and the UI around them. A weapon draw is sent to the server and
 * its result is applied to the shared player data, and gacha info is fetched, then images are
 * loaded and an unread news page is shown before the page opens. Tutorial prompts are placed with
 * one talk bubble and one pointing finger, each held in a field and replaced on every create. The
 * class also opens the shop, purchase and revival or ticket list dialogs, and routes button
 * presses by GameObject name. Most requests raise the common FrontalCollider while in flight and
 * report back through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Gacha : UIController {
    /// <summary>
    /// onComplete gets two flags. The first is true only for a success or ERR_CRYSTAL_USED_ERR,
    /// after the result has been applied. The second is true only for ERR_TICKET_GACHA_EXE_INVALID.
    /// The collider is raised first so the screen takes no input until a branch below finishes.
    /// </summary>
    void RequestExeGachaWeapon(MainGachaType type, GachaWeaponInfoModel.Param.Info gachaMaster, Action<bool, bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        RequestWeaponGachaExeImpl(type, gachaMaster, ret =>
        {
            switch (ret.Error)
            {
                // A crystal shortage offers a purchase. Whether or not the player buys, the draw
                // is reported as not done, so the caller must start it again.
                case global::App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), result =>
                    {
                        if (result == Dialog.Result.Yes)
                        {
                            OpenPurchaseUI((bool bPurchased) =>
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                onComplete(false, false);
                            });
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            onComplete(false, false);
                        }
                    });
                    break;
                // ERR_CRYSTAL_USED_ERR falls through to the success case, so its result is applied
                // just like a normal draw.
                case global::App.Network.Error.ERR_CRYSTAL_USED_ERR:
                case global::App.Network.Error.None:
                    m_GachaWeaponResult = ret.result;
                    // A result without gachaMaster keeps the previous lastWeaponGachaInfo.
                    // Campaign info is still refreshed on whichever object is held.
                    if (ret.result.gachaMaster != null)
                    {
                        this.lastWeaponGachaInfo = ret.result.gachaMaster;
                    }
                    this.lastWeaponGachaInfo.UpdateCampaignInfo(ret.result.campaignGachaInfo);
                    m_GachaWeaponInfo.UpdateCampaignInfo(gachaMaster.id, ret.result.campaignGachaInfo);
                    // A negative crystal value in the result leaves the local crystal count
                    // unchanged. Zero or more overwrites it.
                    if (m_GachaWeaponResult.crystal >= 0)
                    {
                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaWeaponResult.crystal;
                    }
                    Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaWeaponResult.presentNum;

                    if (ret.result.items != null)
                    {
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    }

                    // The last presentCnt weapons in the list are not added to stock. For example,
                    // 10 weapons with presentCnt 3 gives idxBase 7, so indices 0 to 6 are added
                    // and 7 to 9 are skipped.
                    var idxBase = m_GachaWeaponResult.weapons.Count() - m_GachaWeaponResult.presentCnt;
                    foreach (var x in m_GachaWeaponResult.weapons.Select((v, i) => new
                    {
                        v = v,
                        i = i
                    }))
                    {
                        if (x.i < idxBase)
                        {
                            Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(x.v);
                        }
                    }
                    // Decks are rebuilt after the stock changes, and then the top menu is
                    // refreshed to show the new values.
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    onComplete(true, false);
                    break;
                // When the client is out of date, Yes opens the store page. Either answer lowers
                // the collider and reports failure.
                case global::App.Network.Error.ERR_GACHA_EXE_OUT_OF_VERSION:
                    var br = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_REQUEST_VERSION_UP);

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, br, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            Native.launchMyselfMarket();
                        }

                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onComplete(false, false);
                    });
                    break;
                // The server's own message is shown. The second flag set to true tells the caller
                // the ticket draw was rejected.
                case global::App.Network.Error.ERR_TICKET_GACHA_EXE_INVALID:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.ErrorMsg, sel =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        onComplete(false, true);
                    });
                    break;
                // For any other error, Yes repeats the whole request with the same arguments and
                // callback, so retries nest without limit. No drops to the fatal scene.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestExeGachaWeapon(type, gachaMaster, onComplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// At most one talk bubble exists because any existing one is destroyed first. The prefab is
    /// loaded from Resources, parented, and its scale reset so the parent's scale does not carry
    /// over.
    /// </summary>
    UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
        DestroySimpleTalk();
        GameObject wk = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        wk.transform.parent = parent.transform;
        wk.transform.localScale = Vector3.one;
        m_SimpleTalk = wk.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    /// <summary>
    /// Safe to call when nothing is open, and it clears the field so the next create starts fresh.
    /// </summary>
    void DestroySimpleTalk() {
        if (m_SimpleTalk != null) {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Same single-instance pattern as the talk bubble. The local position is zeroed so the finger
    /// sits at the parent's origin.
    /// </summary>
    GameObject CreateFinger(GameObject parent) {
        DestroyFinger();
        m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        m_Finger.transform.parent = parent.transform;
        m_Finger.transform.localScale = Vector3.one;
        m_Finger.transform.localPosition = Vector3.zero;
        return m_Finger;
    }

    void DestroyFinger() {
        if (m_Finger != null) {
            Destroy(m_Finger);
            m_Finger = null;
        }
    }

    /// <summary>
    /// Three independent tutorial checks for the character gacha top. If both talk conditions hold,
    /// the deck talk replaces the first one, because CreateSimpleTalk destroys any existing bubble.
    /// </summary>
    void TutorialGachaCharaTop() {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()) {
            if (m_ObjectListItems.Count > 0) {
                // Only the first list entry gets a finger, and only if it carries a
                // UI_GachaCharaCrystal. That finger belongs to the item, not to m_Finger.
                UI_GachaCharaCrystal crystal = m_ObjectListItems[0].GetComponent<UI_GachaCharaCrystal>();
                if (crystal != null) {
                    crystal.CreateFinger();
                }
            }
            // The save flag is written only in the close callback, so the talk appears again until
            // the player actually closes it.
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_chara_top")) {
                UI_SimpleTalk st = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
                {
                    UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
                    pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_CHARA_GACHA_EXEC);
                    pi.SetCharacter(10400010);
                    oi.m_PageInfos.Add(pi);
                }
                st.Open(oi, () => {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_chara_top");
                    DestroySimpleTalk();
                });
            }
        }
        // While the weapon tutorial is active, m_Finger points at the switch-to-weapon button.
        // Otherwise any existing finger is removed.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()) {
            CreateFinger(m_ButtonGachaWeapon.gameObject);
        } else {
            DestroyFinger();
        }
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckEditTutorial()) {
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_deck")) {
                UI_SimpleTalk st = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
                {
                    UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
                    pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_DECK_GOTO_DECK_1);
                    pi.SetCharacter(10400010);
                    oi.m_PageInfos.Add(pi);
                }
                st.Open(oi, () => {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_deck");
                    DestroySimpleTalk();
                });
            }
        }
    }

    /// <summary>
    /// Mirror of the character version. The weapon talk uses its own save flag and the Baron NPC.
    /// </summary>
    void TutorialGachaWeaponTop() {
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial()) {
            if (m_ObjectListItems.Count > 0) {
                UI_GachaWeaponCrystal crystal = m_ObjectListItems[0].GetComponent<UI_GachaWeaponCrystal>();
                if (crystal != null) {
                    crystal.CreateFinger();
                }
            }
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_top")) {
                UI_SimpleTalk st = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo oi = new UI_SimpleTalk.OpenInfo();
                {
                    UI_SimpleTalk.PageInfo pi = new UI_SimpleTalk.PageInfo();
                    pi.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_WEAPON_GACHA_EXEC);
                    pi.SetCharacter(CardModel.Param.NPCIndex.Baron);
                    oi.m_PageInfos.Add(pi);
                }
                st.Open(oi, () => {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_top");
                    DestroySimpleTalk();
                });
            }
        }
        // While the character exec tutorial is active, the finger points at the
        // switch-to-character button.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial()) {
            CreateFinger(m_ButtonGachaChara.gameObject);
        } else {
            DestroyFinger();
        }
    }

    /// <summary>
    /// The shop is parented to the system GUI camera. On close it destroys itself and forwards only
    /// jewelPurchased to m_PurchasedCallback, and the itemBought flag is not used.
    /// </summary>
    void OpenItemShop()
    {
        var itemShopObj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemShop")) as GameObject;
        itemShopObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        itemShopObj.transform.localScale = Vector3.one;
        itemShopObj.transform.localPosition = Vector3.zero;
        var itemShop = itemShopObj.GetComponent<UI_ItemShop>();
        itemShop.m_OnClose = (itemBought, jewelPurchased) =>
        {
            Destroy(itemShopObj);
            if (m_PurchasedCallback != null)
            {
                m_PurchasedCallback(jewelPurchased);
            }
        };
    }

    /// <summary>
    /// On close the dialog is destroyed, then m_PurchasedCallback and then onComplete each receive
    /// the purchase flag, in that order. Both are optional.
    /// </summary>
    void OpenPurchaseUI(Action<bool> onComplete = null)
    {
        var purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
        purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
        purchaseObj.transform.localScale = Vector3.one;
        purchaseObj.transform.localPosition = Vector3.zero;
        UI_Purchase purchase = purchaseObj.GetComponent<UI_Purchase>();
        purchase.m_OnClose = (bool bPurchased)=>
        {
            Destroy(purchase.gameObject);
            if (m_PurchasedCallback != null)
            {
                m_PurchasedCallback(bPurchased);
            }
            if (onComplete != null)
            {
                onComplete(bPurchased);
            }
        };
    }

    /// <summary>
    /// Dispatch uses the pressed object's name, so names must match the scene objects exactly. A
    /// name not listed here does nothing.
    /// </summary>
    public void OnButton(GameObject buttonObj) {
        string talkName = buttonObj.name;

        switch (talkName)
            {
                case "Button Top Back":
                {
                    // Back closes any open common dialogs first and leaves the scene only when
                    // none is open.
                    if (Singleton<UIManager>.I.CommonUI.IsOpenDialog())
                    {
                        Singleton<UIManager>.I.CommonUI.CloseAll();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                    }
                    break;
                }
                case "Button Chara Result Back":
                {
                    // Returns to the top page of the current gacha kind, reloading its info. Any
                    // other state does nothing.
                    switch (m_state)
                    {
                        case State.CharacterGacha:
                            ReloadAndOpenCharaGachaTop();
                            break;
                        
                        case State.WeaponGacha:
                            ReloadAndOpenWeaponGachaTop();
                            break;
                    }
                    break;
                }
                case "Button Items":
                {
                    // アイテムショップを開く
                    OpenItemShop();
                }
                break;

                case "Button Purchase":
                {
                    // ジュエル購入ページを開く
                    OpenPurchaseUI();
                }
                break;

                // Top
                
                case "Button Switch Chara Gacha":
                {
                    // Switching from the top always resets to the normal gacha with id 0.
                    LoadAndOpenCharaGachaTop(MainGachaType.Normal, 0);
                }
                break;

                case "Button Switch Weapon Gacha":
                {
                    LoadAndOpenWeaponGachaTop(MainGachaType.Normal, 0);
                }
                break;

                case "Button Switch Rivival Gacha":
                {
                    ShowRevivalList();
                }
                break;
                case "Button Switch Ticket Gacha":
                {
                    ShowTicketList();
                }
                break;
                case "Button Gacha Rate Info":
                {
                    OpenGachaRate();
                }
                break;

                // A tap on the acting page stops the looping sound effect, then skips or advances
                // the draw presentation depending on the state.
                case "Page Acting":
                {
                    Singleton<SoundManager>.I.StopSELoop();

                    switch (m_state) {
                        case State.CharacterGacha:
                            // For a multi-draw character gacha, a tap only sets the skip flag. For
                            // a single draw, the result opens once the effect has ended or the
                            // last skip is set, and otherwise the tap sets the skip flag.
                            if (1 < CurrentGachaMaster.num) {
                                m_bSkipChara = true;
                            } else {
                                if (m_bEndCharaGachaEffect || m_bSkipCharaLast) {
                                    OpenGachaResultPage();
                                } else {
                                    m_bSkipChara = true;
                                }
                            }
                            break;
                        case State.WeaponGacha:
                        {
                            // A weapon tap goes straight to the result page. The multi page is
                            // used when the last drawn gacha's num is above 1.
                            if (this.lastWeaponGachaInfo.num > 1)
                            {
                                OpenGachaWeaponResultMultiPage();
                            }
                            else
                            {
                                OpenGachaWeaponResultPage();
                            }
                        }
                        break;
                    }

                }
                break;
            }
    }

    /// <summary>
    /// The stamp detail view is built once, hidden, under the top page. Its close handler only
    /// deactivates it, so the same instance can be shown again.
    /// </summary>
    private void CreateGachaStampDialog()
    {
        GameObject wk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaStampDetailView"));
        wk.transform.parent = m_PageTop.transform;
        wk.transform.localPosition = Vector3.zero;
        wk.transform.localScale = Vector3.one;
        gachaStampDetailView = wk.GetComponent<UI_GachaStampDetailView>();

        gachaStampDetailView.m_OnClose = () =>
        {
            gachaStampDetailView.gameObject.SetActive(false);
        };

        wk.SetActive(false);
    }

    /// <summary>
    /// The stamp confirm dialog is parented to this controller and starts hidden. No close handler
    /// is set here.
    /// </summary>
    void CreateGachStampConfirmDialog()
    {
        GameObject wk = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaStampConfirmDialog"));
        wk.transform.parent = transform;
        wk.transform.localPosition = Vector3.zero;
        wk.transform.localScale = Vector3.one;
        m_GachaStampConfirmDialog = wk.GetComponent<UI_GachaStampConfirmDialog>();
        wk.SetActive(false);
    }

    /// <summary>
    /// The previous list dialog is destroyed before a new one is built. Character gacha info takes
    /// precedence over weapon info, and each is paired with its own loaded image set. If neither
    /// has revival gachas, nothing opens.
    /// </summary>
    private void ShowRevivalList()
    {
        if (m_revivalDialog != null)
        {
            Destroy(m_revivalDialog);
        }

        GachaRevivalModel revival = null;
        AssetsModel assets = null;
        if (m_GachaInfo != null && m_GachaInfo.HasRevivalGacha)
        {
            revival = m_GachaInfo.revivalGachaInfo;
            assets = m_AssetsGachaCharaImg;
        }
        else if (m_GachaWeaponInfo != null && m_GachaWeaponInfo.HasRevivalGacha)
        {
            revival = m_GachaWeaponInfo.revivalGachaInfo;
            assets = m_AssetsGachaWeaponImg;
        }

        if (revival != null && assets != null)
        {
            // The chosen tab is remembered even when no gacha was picked, so the list reopens on
            // the same tab next time.
            Action<UI_GachaTab.TabState, GachaRevivalGachaModel> onClose = (tab, gacha) =>
        {
            this.m_lastSelectedRevivalTab = tab;
            if (gacha == null) { return; }
                if (gacha.Type == GachaRevivalGachaModel.GachaType.Chara) {
                    LoadAndOpenCharaGachaTop(MainGachaType.Revival, gacha.id);
                } else {
                    LoadAndOpenWeaponGachaTop(MainGachaType.Revival, gacha.id);
                }
            };

            OpenRevivalList(revival, this.m_lastSelectedRevivalTab, assets, onClose);
        }
    }

    /// <summary>
    /// Shares the dialog field and OpenRevivalList with the revival list but keeps its own
    /// remembered tab. A selected gacha opens with MainGachaType.Ticket.
    /// </summary>
    private void ShowTicketList()
    {
        if (m_revivalDialog != null)
        {
            Destroy(m_revivalDialog);
        }

        GachaRevivalModel ticket = null;
        AssetsModel assets = null;
        if (m_GachaInfo != null && m_GachaInfo.HasTicketGacha)
        {
            ticket = m_GachaInfo.ticketGachaInfo;
            assets = m_AssetsGachaCharaImg;
        }
        else if (m_GachaWeaponInfo != null && m_GachaWeaponInfo.HasTicketGacha)
        {
            ticket = m_GachaWeaponInfo.ticketGachaInfo;
            assets = m_AssetsGachaWeaponImg;
        }

        if (ticket != null && assets != null)
        {
            Action<UI_GachaTab.TabState, GachaRevivalGachaModel> onClose = (tab, gacha) =>
            {
                this.m_lastSelectedTicketTab = tab;
                if (gacha == null) { return; }
                if (gacha.Type == GachaRevivalGachaModel.GachaType.Chara) {
                    LoadAndOpenCharaGachaTop(MainGachaType.Ticket, gacha.id);
                } else {
                    LoadAndOpenWeaponGachaTop(MainGachaType.Ticket, gacha.id);
                }
            };

            OpenRevivalList(ticket, this.m_lastSelectedTicketTab, assets, onClose);
        }
    }

    /// <summary>
    /// SetParent with false keeps the prefab's local transform under the menu instead of preserving
    /// its world position.
    /// </summary>
    private void OpenRevivalList(GachaRevivalModel revival, UI_GachaTab.TabState initialTab, AssetsModel assets, Action<UI_GachaTab.TabState, GachaRevivalGachaModel> onClose)
    {
        m_revivalDialog = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaRevivalListDialog"));
        m_revivalDialog.transform.SetParent(Singleton<OutGameManager>.I.Menu.transform, false);
        UI_GachaRevivalListDialog dialog = m_revivalDialog.GetComponent<UI_GachaRevivalListDialog>();
        dialog.Open(revival, initialTab, assets, onClose);
    }
    
    /// <summary>
    /// The rate page URL is the app host plus gachaRateUrl, passed through ReplaceUrl before
    /// opening. No close callback is given.
    /// </summary>
    void OpenGachaRate()
    {
        string url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + gachaRateUrl);
        Singleton<NotificationManager>.I.Open(url, null);
    }
    
    public void OpenNormalWeaponGachaTop()
    {
        LoadAndOpenWeaponGachaTop(MainGachaType.Normal, 0);
    }

    public void OpenNormalCharaGachaTop()
    {
        LoadAndOpenCharaGachaTop(MainGachaType.Normal, 0);
    }

    /// <summary>
    /// The page opens only after the info request and all of its loading have finished, and then
    /// onComplete is called.
    /// </summary>
    private void LoadAndOpenCharaGachaTop(MainGachaType type, int gachaId, Action onComplete = null)
    {
        RequestGachaInfo(type, gachaId, () =>
        {
            OpenCharaGachaPage(type, gachaId);
            Util.SafeInvoke(onComplete);
        });
    }

    /// <summary>
    /// Reloads using the current gacha type and selected id, so a return from results shows the
    /// same gacha.
    /// </summary>
    private void ReloadAndOpenCharaGachaTop(Action onComplete = null)
    {
        LoadAndOpenCharaGachaTop(m_mainGachaType, selectGachaId, onComplete);
    }

    /// <summary>
    /// The info request always passes execGachaId 0. On success the proxy runs only after resources
    /// and news are done: it calls the caller's callback, then lowers the collider, then runs a
    /// collection.
    /// </summary>
    private void RequestGachaInfo(MainGachaType type, int gachaId, Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        RequestCharaGachaInfoImpl(type, gachaId, 0, ret =>
        {
            Action proxyOnComplete = () =>
            {
                onComplete();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                Util.GCCollect();
            };

            switch (ret.Error)
            {
                case global::App.Network.Error.None:
                    // Footer and banner data, the info model and, when present, the item stock are
                    // all replaced from this response before loading starts.
                    Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
                    Singleton<GlobalDataManager>.I.SetItemShopBannerData(ret.result.itemShopBannerData);
                    m_GachaInfo = ret.result;
                    if (ret.result.items != null)
                    {
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    }

                    // The ticket rejection time is updated only when the server sent a date.
                    if(!string.IsNullOrEmpty(ret.serverDate)) {
                        UpdateTicketRejectionTime(Util.DateAtomToDateTime(ret.serverDate));
                    }

                    StartCoroutine(LoadResourceAndShowNews(ret.result, proxyOnComplete));
                    break;
                default:
                    // Yes retries with the same arguments. No lowers the collider and moves to the
                    // fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestGachaInfo(type, gachaId, onComplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Waits on two flags, one frame per loop. The resource flag is set only after the character
    /// data and then the images have loaded. The news flag starts true, so the wait covers news
    /// only when an unread URL exists.
    /// </summary>
    System.Collections.IEnumerator LoadResourceAndShowNews(GachaInfoModel.Param gachaInfo, Action onComplete)
    {
        bool completeResource = false;
        Singleton<CharacterManager>.I.RequestLoadGachaAllChara(gachaInfo, assets =>
        {
            LoadAllGachaCharaImg(gachaInfo, () =>
            {
                completeResource = true;
            });
        });

        bool completeNews = true;
        string newsUrl = gachaInfo.newsUrl;
        // The URL is marked read before the page opens, so it is shown at most once even if the
        // page is not closed normally.
        if (!string.IsNullOrEmpty(newsUrl) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(newsUrl))
        {
            completeNews = false;
            Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(newsUrl);
            Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + newsUrl, x =>
            {
                completeNews = true;
            });
        }

        while (!completeResource || !completeNews)
        {
            yield return null;
        }

        onComplete();
    }

    /// <summary>
    /// Only MainGachaType.Ticket uses the ticket endpoint. Every other type goes to the default URL
    /// with the same parameter.
    /// </summary>
    private static void RequestCharaGachaInfoImpl(MainGachaType type, int gachaId, int execGachaId, Action<GachaInfoModel> onComplete)
    {
        var param = new GachaInfoSendParam { id = gachaId, execGachaId = execGachaId };
        switch (type)
        {
            default:
                Singleton<NetworkManager>.I.Request(GachaInfoModel.URL, param, onComplete);
                break;
            case MainGachaType.Ticket:
                Singleton<NetworkManager>.I.Request(GachaInfoModel.URL_TICKET, param, onComplete);
                break;
        }
    }

    /// <summary>
    /// A ticket draw also sends the visible tickets among the cost item's ids. Every other type
    /// sends the plain gacha parameter.
    /// </summary>
    private static void RequestCharaGachaExeImpl(MainGachaType type, GachaMaster gachaMaster, Action<GachaExeModel> onComplete)
    {
        switch (type)
        {
            default:
                Singleton<NetworkManager>.I.Request(GachaExeModel.URL, GachaExeSendParam.Create(gachaMaster), onComplete);
                break;
            case MainGachaType.Ticket:
                Singleton<NetworkManager>.I.Request(GachaExeModel.URL_TICKET, TicketGachaExeSendParam.Create(gachaMaster, GetVisibleTickets(gachaMaster.costItem.iIds)), onComplete);
                break;
        }
    }

    /// <summary>
    /// Does nothing if the resource manager is no longer valid. Otherwise it releases each loaded
    /// key held by this owner, then drops the model so a later load starts empty.
    /// </summary>
    void UnloadAssetsGachaCharaImg() {
        if (!Singleton<ResourceManager>.IsValid()) { return; }
        if (m_AssetsGachaCharaImg != null) {
            foreach (string key in m_AssetsGachaCharaImg.results.Keys) {
                Singleton<ResourceManager>.I.Unload(key, this);
            }
            m_AssetsGachaCharaImg.results.Clear();
            m_AssetsGachaCharaImg = null;
        }
    }

    /// <summary>
    /// Previous images are released first. The path list gathers each gacha's banner, button,
    /// balloon, free-gacha top button and cost item image, then revival and ticket images, ticket
    /// item icons and the purchase banner.
    /// </summary>
    void LoadAllGachaCharaImg(GachaInfoModel.Param gachaInfo, Action onComplete) {
        UnloadAssetsGachaCharaImg();

        List<string> loadList = new List<string>();
        foreach (GachaMaster gacha in gachaInfo.gachaMasterList) {
            if (!string.IsNullOrEmpty(gacha.PathBannerImg)) {
                loadList.Add(gacha.PathBannerImg);
            }
            // The button image is added when buttonImg is set, and the path added is
            // PathButtonImg.
            if (!string.IsNullOrEmpty(gacha.buttonImg)) {
                loadList.Add(gacha.PathButtonImg);
            }
            if (!string.IsNullOrEmpty(gacha.PathBalloonImg)) {
                loadList.Add(gacha.PathBalloonImg);
            }
            if (gacha.FreeGachaInfo != null && !string.IsNullOrEmpty(gacha.FreeGachaInfo.PathButtonTopImg)) {
                loadList.Add(gacha.FreeGachaInfo.PathButtonTopImg);
            }
            if (gacha.costItem != null) {
                loadList.Add(gacha.costItem.GetImagePath());
            }
        }
        if (gachaInfo.revivalGachaInfo != null)
        {
            loadList.AddRange(gachaInfo.revivalGachaInfo.gachaList.Select(gacha => gacha.PathRevivalImg).Where(path => !string.IsNullOrEmpty(path)));
        }
        if (gachaInfo.ticketGachaInfo != null)
        {
            loadList.AddRange(gachaInfo.ticketGachaInfo.gachaList.Select(gacha => gacha.PathRevivalImg).Where(path => !string.IsNullOrEmpty(path)));

            // Ticket ids are flattened and de-duplicated before building icon paths. For example,
            // ticket gachas with ids [5, 7] and [7] yield icons for 5 and 7 once each. Other paths
            // are not de-duplicated.
            loadList.AddRange(gachaInfo.ticketGachaInfo.gachaList.Select(gacha => gacha.ticketIds).SelectMany(tId => tId).Distinct().Select(tId => ItemModel.GetImagePath(tId)));
        }

        if (!string.IsNullOrEmpty(gachaInfo.PurchaseBannerPath))
        {
            loadList.Add(gachaInfo.PurchaseBannerPath);
        }

        // The loaded model replaces m_AssetsGachaCharaImg before onComplete runs, so callers see
        // the new images.
        Singleton<ResourceManager>.I.LoadAsyncRequest(loadList, this, (assetsModel) => {
            m_AssetsGachaCharaImg = assetsModel;
            onComplete();
        }, true, false, true);
    }
}
