/*
 * Drives the share-house overlay on the area map and holds the static network requests that the
 * share-house screens share. Start picks each panel's open and close tweens and subscribes Setup
 * to status changes, so the money, people and date displays follow the global share-house status.
 * Each frame, Update plays the open or close tweens when visibility changes and refreshes the
 * new-mission badges. The button handlers ignore input while the map camera is under control or a
 * roulette is playing. The static Request methods share one retry pattern and a cached visitor
 * list in _inviteInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Message;

public class UI_ShareHouse2 : MonoBehaviour
{
  /// <summary>
  /// Each object must carry at least two UITweener components: Start treats the first as its open
  /// tween and the second as its close tween.
  /// </summary>
  [SerializeField] protected GameObject[]  m_uiBase;
  [SerializeField] protected UILabel       m_eventMoney;
  [SerializeField] protected UILabel       m_eventPeople;
  [SerializeField] protected GameObject    m_statusNew;
  [SerializeField] protected UILabel       m_statusNewCountLabel;
  [SerializeField] protected GameObject[]  m_sharehouseDate;
  [SerializeField] protected Animation     m_dateAnimation;

  protected List<UITweener> m_openTween  = new List<UITweener>();
  protected List<UITweener> m_closeTween = new List<UITweener>();

  /// <summary>
  /// Null until Setup first receives a status, and Update keeps the panel closed while it is null.
  /// </summary>
  ShareHouseStatusModel.Param m_status;
  UI_Area m_area;

  /// <summary>
  /// Last visibility applied to the tweens; starts false, so nothing plays until the panel first
  /// becomes visible.
  /// </summary>
  bool m_uiOpened;

  protected void Start()
  {
    // Component order on each object decides which tween opens and which closes, so reordering
    // components on the prefab swaps the animations.
    foreach (GameObject obj in m_uiBase) {
        UITweener[] tweens = obj.gameObject.GetComponents<UITweener>();
        m_openTween.Add(tweens[0]);
        m_closeTween.Add(tweens[1]);
    }

    // Subscribing before the first Setup call means later status changes also refresh the labels;
    // OnDestroy removes this handler.
    Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += this.Setup;
    this.Setup();
  }

  protected void OnDestroy()
  {
    if (Singleton<GlobalDataManager>.IsValid())
    {
      Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= this.Setup;
    }

    // Destroying the overlay also drops the cached visitor list, so the next RequestVisitorList
    // goes to the server.
    _inviteInfo = null;
  }

  private void Setup()
  {
    ShareHouseStatusModel.Param param = Singleton<GlobalDataManager>.I.ShareHouseStatus;
    if (param == null) return;

    // Re-read on every status change, so m_area follows whatever group OutGameManager has current
    // at that moment.
    m_area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;

    m_eventMoney.text = string.Format("{0:#,0}", param.eventMoney);
    m_eventPeople.text = string.Format("{0:#,0}", param.eventPeople);

    m_status = param;

    // The date is treated as 1-based and clamped into the array, so with three date objects a
    // value of 0 shows the first and 5 shows the third; with an empty array the loop below does
    // nothing.
    int index = Mathf.Clamp(param.shareHouseDate, 1, m_sharehouseDate.Length);
    for (int i = 0; i < m_sharehouseDate.Length; ++i)
    {
      m_sharehouseDate[i].SetActive(i == index - 1);
    }
  }

  protected void Update()
  {
    // Visible only when a status exists, the area is on the Map place, and no roulette is playing.
    bool opened = m_status != null
               && m_area
               && m_area.CurrentPlace == UI_Area.Place.Map
               && !(Singleton<OutGameManager>.IsValid()
               && Singleton<OutGameManager>.I.IsPlayingRoulette() == true);

    // Tweens are touched only on a change of visibility, so they restart once per transition and
    // not every frame.
    if (opened != m_uiOpened)
    {
      // Open tweens are enabled and replayed from the start only when opening; close tweens get
      // the mirror treatment below, and both kinds play forward.
      foreach (var tween in m_openTween) {
        tween.enabled = opened;
        if (!tween.enabled) continue;

        tween.ResetToBeginning();
        tween.PlayForward();
      }

      foreach (var tween in m_closeTween) {
        tween.enabled = !opened;
        if (!tween.enabled) continue;

        tween.ResetToBeginning();
        tween.PlayForward();
      }

      m_uiOpened = opened;
    }

    if (Singleton<GlobalDataManager>.IsValid() == true
      && Singleton<GlobalDataManager>.I.ShareHouseStatus != null)
    {
      // A mission counts as new while the server's last mission id differs from the one kept in
      // the common save data.
      bool isNew = Singleton<GlobalDataManager>.I.ShareHouseStatus.lastMissionId !=
                   Singleton<GlobalDataManager>.I.m_CommonSaveData.m_ShareHouseMissionLastId;

      // The active state is set only when it differs from the wanted value.
      if (m_statusNew.activeSelf != isNew)
      {
        m_statusNew.SetActive(isNew);
      }

      int count = Singleton<GlobalDataManager>.I.ShareHouseStatus.clearMissionNum;
      if (count > 0)
      {
        m_statusNewCountLabel.gameObject.SetActive(true);
        m_statusNewCountLabel.text = Singleton<GlobalDataManager>.I.ShareHouseStatus.clearMissionNum.ToString();
      }
      else
      {
        m_statusNewCountLabel.gameObject.SetActive(false);
      }
    } 

    if (m_area && m_area.AreaWVBtn != null)
    {
      // Runs every frame, so the area's web-view button stays hidden for as long as this overlay
      // exists.
      m_area.AreaWVBtn.SetHideFlag(true);
    }
  }

  protected void OnStatus()
  {
    // Same guard as the other handlers: input is ignored during camera control or a roulette.
    if (m_area.m_MapInfo.IsCameraControl()) return;
    if (Singleton<OutGameManager>.IsValid()
     && Singleton<OutGameManager>.I.IsPlayingRoulette() == true)
    {
      return;
    }

    UI_ShareHouseSns sns =
      Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseSns>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseSns");

    if (sns != null)
    {
      // The callback closes the top menu UI when the SNS screen finishes; it opens on the Mission
      // footer tab.
      sns.Open(() =>
        {
          Singleton<OutGameManager>.I.Menu.CloseUI();
        }, UI_ShareHouseSnsFooterButton.Type.Mission);
    }
  }

  protected void OnInvite()
  {
    if (m_area.m_MapInfo.IsCameraControl()) return;
    if (Singleton<OutGameManager>.IsValid()
     && Singleton<OutGameManager>.I.IsPlayingRoulette() == true)
    {
      return;
    }

    var invite = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2Invite>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInvite");
    invite.Open();
  }

  protected void OnHelp() {
    if (m_area.m_MapInfo.IsCameraControl()) return;
    if (Singleton<OutGameManager>.IsValid()
     && Singleton<OutGameManager>.I.IsPlayingRoulette() == true)
    {
      return;
    }

    if (m_area.AreaWVBtn != null)
    {
      m_area.AreaWVBtn.OnButton(gameObject);
    }
  }

  protected void OnTopView()
  {
    if (m_area.m_MapInfo.IsCameraControl()) return;
    if (Singleton<OutGameManager>.IsValid()
     && Singleton<OutGameManager>.I.IsPlayingRoulette() == true)
    {
      return;
    }

    // Uses the first model object that returns a non-null map camera transform; if none does, the
    // camera stays put.
    var target = m_area.m_modelObjects.Select(mo => mo.Value.GetMapCameraTransform()).FirstOrDefault(m => m != null);
    if (target != null)
    {
      m_area.m_MapInfo.MoveTo(target, 1.0f);
    }
  }

  //
  // ButtonDate
  //
  protected void OnButtonDate()
  {
    m_dateAnimation.Rewind();
    m_dateAnimation.Play();
  }

  /// <summary>
  /// Cached visitor and invite info shared by every caller: set by a boost or a visitor-list fetch,
  /// cleared by invite, renovation, a failed fetch or OnDestroy.
  /// </summary>
  static ShareHouseInviteInfoModel.Param _inviteInfo;

  /// <summary>リワードブースト課金します</summary>
  public static void RequestInviteBoost(ShareHouseInviteBoostModel.SendParam post, System.Action<ShareHouseInviteInfoModel> onComplete)
  {
    var error = string.Empty;
    // The request call gets an empty error string as its last argument.
    Singleton<NetworkManager>
        .I.Request<ShareHouseInviteBoostModel.SendParam, ShareHouseInviteInfoModel>(
          ShareHouseInviteBoostModel.URL,
          post,
          ret =>
          {
            // On success the fresh result replaces the cache, and onComplete receives the whole
            // response, not just its result.
            if (ret.Error == App.Network.Error.None) // OK
            {
              _inviteInfo = ret.result;
              Util.SafeInvoke(onComplete, ret);
            }
            else
            {
              //リトライボックス
              Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                {
                  if (sel == Dialog.Result.Yes)
                  {
                    RequestInviteBoost(post, onComplete);
                    return;
                  }
                  else
                  {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                  }
                  Util.SafeInvoke(onComplete, ret);
                });
              return;
            }
          },
          error);
  }

  /// <summary>モデルルーム用のギルティ商品を購入します</summary>
  public static void RequestBuyRenobationItem(ShareHouseBuyRenovationItemModel.SendParam post, System.Action onComplete)
  {
    var error = string.Empty;

    Singleton<NetworkManager>.I.Request<ShareHouseBuyRenovationItemModel.SendParam, ShareHouseBuyRenovationItemModel>(
      ShareHouseBuyRenovationItemModel.URL,
      post,
      ret =>
      {
        if (ret.Error == App.Network.Error.None) // OK
        {
          Util.SafeInvoke(onComplete);
        }
        else
        {
          //リトライボックス
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
            {
              if (sel == Dialog.Result.Yes)
              {
                RequestBuyRenobationItem(post, onComplete);
                return;
              }
              else
              {
                // After a refused retry the Fatal scene change is requested first, and onComplete
                // is still invoked with no arguments.
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
              }
              Util.SafeInvoke(onComplete);
            });
          return;
        }
      },
      error);
  }

  /// <summary>内装コーディネートセットを反映させます</summary>
  public static void RequestSetRenobationItem(ShareHouseRenovationModel.SendParam post, System.Action onComplete)
  {
    var error = string.Empty;

    Singleton<NetworkManager>.I.Request<ShareHouseRenovationModel.SendParam, ShareHouseRenovationModel>(
      ShareHouseRenovationModel.URL,
      post,
      ret =>
      {
        if (ret.Error == App.Network.Error.None) // OK
        {
          // A successful renovation drops the cached visitor info, so the next visitor-list
          // request fetches again.
          _inviteInfo = null;
          Util.SafeInvoke(onComplete);
        }
        else
        {
          //リトライボックス
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
            {
              if (sel == Dialog.Result.Yes)
              {
                RequestSetRenobationItem(post, onComplete);
                return;
              }
              else
              {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
              }
              Util.SafeInvoke(onComplete);
            });
          return;
        }
      },
      error);
  }
  /// <summary>招待します</summary>
  public static void RequestInvite(ShareHouseInviteModel.SendParam post, System.Action<ShareHouseInviteModel.Param> onComplete)
  {
    var error = string.Empty;

    Singleton<NetworkManager>.I.Request<ShareHouseInviteModel.SendParam, ShareHouseInviteModel>(
      ShareHouseInviteModel.URL,
      post,
      ret =>
      {
        if (ret.Error == App.Network.Error.None) // OK
        {
          // Clears the cache because an invite changes visitor data; onComplete gets only the
          // response's result.
          _inviteInfo = null;
          Util.SafeInvoke(onComplete, ret.result);
        }
        else
        {
          //リトライボックス
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
            {
              if (sel == Dialog.Result.Yes)
              {
                RequestInvite(post, onComplete);
                return;
              }
              else
              {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
              }
              // On a refused retry, callers receive null; UI_ShareHouse2Invite.Invite treats null
              // as failure and restores its previous state.
              _inviteInfo = null;
              Util.SafeInvoke(onComplete, (ShareHouseInviteModel.Param)null);
            });
          return;
        }
      },
      error);
  }

  /// <summary>来訪者リストを取得します</summary>
  public static void RequestVisitorList(ShareHouseInviteInfoModel.SendParam post, System.Action<ShareHouseInviteInfoModel.Param> onComplete)
  {
    // With a cached value, the callback runs immediately and synchronously, with no network
    // request.
    if (_inviteInfo != null)
    {
      Util.SafeInvoke(onComplete, _inviteInfo);
      return;
    }

    var error = string.Empty;
    Singleton<NetworkManager>
      .I.Request<ShareHouseInviteInfoModel.SendParam, ShareHouseInviteInfoModel>(
        ShareHouseInviteInfoModel.URL,
        post,
        ret =>
        {
          if (ret.Error == App.Network.Error.None) // OK
          {
            _inviteInfo = ret.result;
            Util.SafeInvoke(onComplete, ret.result);
          }
          else
          {
            //リトライボックス
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
              {
                if (sel == Dialog.Result.Yes)
                {
                  RequestVisitorList(post, onComplete);
                  return;
                }
                else
                {
                  SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
                // A refused retry clears the cache and hands null to the caller.
                _inviteInfo = null;
                Util.SafeInvoke(onComplete, (ShareHouseInviteInfoModel.Param)null);
              });
            return;
          }
        },
        error);
  }
}
