/*
 * Runs the share-house invite screen: it hides the map's own controls, loads visitor info through
 * UI_ShareHouse2.RequestVisitorList, and shows random and premium invite buttons or their boost
 * buttons with countdowns. Invite and boost confirmations go through UI_ShareHouseMessageBox,
 * check the local event money, send the request, then deduct the cost from the global status and
 * push it back with SetSharehouseStatus. While a request is running, m_param is null, which idles
 * Update and every handler that checks it.
 */
using UnityEngine;
using System.Linq;

using Message;

public class UI_ShareHouse2Invite : MonoBehaviour
{
  [SerializeField] protected UILabel  m_randomInviteRemainText;
  [SerializeField] protected UILabel  m_premiumInviteRemainText;

  [SerializeField] protected GameObject m_randomInviteButton;
  [SerializeField] protected GameObject m_premiumInviteButton;
  [SerializeField] protected GameObject m_randomBoostButton;
  [SerializeField] protected GameObject m_premiumBoostButton;

  [SerializeField] protected UILabel m_eventMoney;

  UI_Area m_area;
  /// <summary>
  /// Visitor info from the server; null while loading or while an invite or boost request is
  /// running, and the handlers that check it do nothing then.
  /// </summary>
  ShareHouseInviteInfoModel.Param m_param;

  public void Open()
  {
    m_area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;

    // These map controls stay hidden until Close turns them back on.
    m_area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(false);
    m_area.m_MapInfo.m_Buttons.SetActive(false);
    if (m_area.m_MapInfo.m_LinkToWebList != null)
    {
      m_area.m_MapInfo.m_LinkToWebList.Hide();
    }

    ShareHouseInviteInfoModel.SendParam param = new ShareHouseInviteInfoModel.SendParam()
    { 
      areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId
    };

    // May call back at once with the cached value or later after a network round trip; until then
    // m_param stays null.
    UI_ShareHouse2.RequestVisitorList(param, ret =>
    {
      m_param = ret;
    });

    // All invite and boost buttons and countdown labels start hidden; Update turns the right ones
    // on once m_param arrives.
    m_randomInviteButton.SetActive(false);

    m_premiumInviteButton.SetActive(false);

    m_randomBoostButton.SetActive(false);

    m_premiumBoostButton.SetActive(false);

    m_randomInviteRemainText.gameObject.SetActive(false);

    m_premiumInviteRemainText.gameObject.SetActive(false);

    // Paired with the unsubscribe in OnDestroy; keeps the money label current while the screen is
    // open.
    Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += this.Setup;
    this.Setup();
  }

  private void Setup()
  {
    ShareHouseStatusModel.Param param = Singleton<GlobalDataManager>.I.ShareHouseStatus;
    if (null != param)
    {
      m_eventMoney.text = string.Format("{0:#,0}", param.eventMoney);
    }
  }

  protected void OnDestroy()
  {
    if (Singleton<GlobalDataManager>.IsValid() == true)
    {
      Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= this.Setup;
    }
  }

  protected void Update()
  {
    if (m_param == null) return;

    // Refreshes only while the invite button is hidden, so the countdown ticks every frame and
    // stops updating once the button shows.
    if (!m_randomInviteButton.activeSelf)
    {
      UpdateRandomInviteButton();
    }

    if (!m_premiumInviteButton.activeSelf)
    {
      UpdatePremiumInviteButton();
    }
  }

  public void UpdateRandomInviteButton()
  {
    // A positive remaining time means the invite is still on cooldown: the boost button and a
    // "next time" label replace the invite button.
    var nextTime = m_param.people.GetInviteRemainingTime();
    if (nextTime.TotalSeconds > 0)
    {
      m_randomInviteButton.SetActive(false);
      m_randomBoostButton.SetActive(true);

      m_randomInviteRemainText.gameObject.SetActive(true);
      m_randomInviteRemainText.text = Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_HOW_LONG_NEXT_TIME) + TownManager.GetRemainingTimeString(nextTime);
    }
    else
    {
      m_randomInviteButton.SetActive(true);
      m_randomBoostButton.SetActive(false);

      m_randomInviteRemainText.gameObject.SetActive(false);
    }
  }

  private void UpdatePremiumInviteButton()
  {
    // Same cooldown logic as the random invite, using the premium remaining time and premium
    // widgets.
    var nextTime = m_param.people.GetPremiumInviteRemainingTime();
    if (nextTime.TotalSeconds > 0)
    {
      m_premiumInviteButton.SetActive(false);
      m_premiumBoostButton.SetActive(true);

      m_premiumInviteRemainText.gameObject.SetActive(true);
      m_premiumInviteRemainText.text = Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_HOW_LONG_NEXT_TIME) + TownManager.GetRemainingTimeString(nextTime);
    }
    else
    {
      m_premiumInviteButton.SetActive(true);
      m_premiumBoostButton.SetActive(false);

      m_premiumInviteRemainText.gameObject.SetActive(false);
    }
  }

  public void OnClickHelp()
  {
    if (m_param == null) return;

    Singleton<NotificationManager>.I.Open(m_param.people.helpUrl);
  }

	public void OnButtonCancel()
  {
    if (m_param == null) return;

    Close();
  }

  /// <summary>
  /// Closes the top menu UI and restores the map controls hidden in Open.
  /// </summary>
  private void Close()
  {
    Singleton<OutGameManager>.I.Menu.CloseUI();

    m_area.m_MapInfo.m_AreaBalloon.gameObject.SetActive(true);
    m_area.m_MapInfo.m_Buttons.SetActive(true);
    if (m_area.m_MapInfo.m_LinkToWebList != null)
    {
      m_area.m_MapInfo.m_LinkToWebList.Show();
    }
  }

  public void OnButtonRenovation()
  {
    // This screen is closed first, so the renovation screen replaces it instead of stacking on
    // top.
    Singleton<OutGameManager>.I.Menu.CloseUI();

    var renovation = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2Renovation>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseRenovation");
    renovation.Open();
  }

  public void OnButtonVisitor()
  {
    // Map controls are restored before the SNS screen opens on its visitor-list tab.
    Close();

    UI_ShareHouseSns sns =
      Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseSns>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseSns");
    sns.Open(() =>
      {
        Singleton<OutGameManager>.I.Menu.CloseUI();
      }, UI_ShareHouseSnsFooterButton.Type.VisitorList);
  }

  public void OnButtonInviteRandom()
  {
    if (m_param == null) return;

    // The type is left at its default here; the premium path sets it to 1.
    ShareHouseInviteModel.SendParam param = new ShareHouseInviteModel.SendParam()
    {
      useMoney = m_param.people.inviteNeedMoney,
      areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId
    };

    Invite( UI_ShareHouseMessageBox.Type.RandomInvite, param, m_param.people.inviteNeedMoney );
  }

  public void OnButtonInvitePremium()
  {
    if (m_param == null) return;

    if(!m_param.people.enablePremiumInvite)
    {
      var msgBox = UI_ShareHouseMessageBox.Open( UI_ShareHouseMessageBox.Type.MessageBox, null, null );
      // If any required item is not owned, the layout message is shown; if every item is owned,
      // the message says no new character can visit.
      msgBox.SetMessage(!m_param.people.items.All(i => i.have) ? 
        Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_NO_GOOD_LAYOUT) :
        Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_CANT_VISIT_NEW_CHARACTER));
      msgBox.SetTitle(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_INVITATION_CHARACTER));
      return;
    }

    ShareHouseInviteModel.SendParam param = new ShareHouseInviteModel.SendParam() 
    {
      type = 1,
      useMoney = m_param.people.invitePremiumNeedMoney,
      areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId
    };

    Invite( UI_ShareHouseMessageBox.Type.PremiumInvite, param, m_param.people.invitePremiumNeedMoney );
  }

  private void Invite( UI_ShareHouseMessageBox.Type type, ShareHouseInviteModel.SendParam post, int money )
  {
    // Runs only when the player confirms the cost box opened at the end of this method.
    System.Action onClick = () =>
    {
      var status = Singleton<GlobalDataManager>.I.ShareHouseStatus;

      // Checked against the locally held status, for example 500 money against a cost of 800 shows
      // the not-enough-money box and sends nothing.
      if(status.eventMoney < money)
      {
        var msgBox = UI_ShareHouseMessageBox.Open( UI_ShareHouseMessageBox.Type.MessageBox, null, null );
        msgBox.SetMessage(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_NOT_ENOUGH_MONEY));
        msgBox.SetTitle(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_INVITATION_CHARACTER));
        return;
      }

      post.nowMoney = status.eventMoney;

      var waitBox = UI_ShareHouseMessageBox.Open(UI_ShareHouseMessageBox.Type.None, null,null);

      // Clearing m_param blocks repeat clicks and Update during the request; on failure (null
      // result) the previous value is put back.
      var prevParam = m_param;
      m_param = null;

      UI_ShareHouse2.RequestInvite(post, ret => 
      {
        Destroy(waitBox.gameObject);

        if(ret == null)
        {
          m_param = prevParam;
          return;
        }

        // The local status is updated without refetching; for example 10 current plus 3 added
        // people gives eventPeople 13.
        status.eventMoney -= money;
        status.eventPeople = ret.nowPeople + ret.addPeople;

        Singleton<GlobalDataManager>.I.SetSharehouseStatus(status);

        Singleton<OutGameManager>.I.Menu.CloseUI();
        var inviteResult = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2InviteResult>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInviteResult");
        // When the result screen is done, the area scene is reloaded if the server asks for it;
        // otherwise a fresh invite screen opens.
        inviteResult.Open(ret, () =>
            {
              if(ret.IsAreaReload)
              {
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
              }
              else
              {
                var invite = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouse2Invite>("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseInvite");
                invite.Open();
              }
            });
      });
    };

    var box = UI_ShareHouseMessageBox.Open( type, onClick, null );
    box.SetCost(money);
  }

  public void OnButtonBoost() 
  {
    if (m_param == null) return;

    // A cost of zero or less means no boost is offered, so the click is ignored.
    int cost = m_param.people.GetBoostMoney();
    if (cost <= 0) return;

    UI_ShareHouseMessageBox.Open( UI_ShareHouseMessageBox.Type.BoostInvite, () =>
    {
      var status = Singleton<GlobalDataManager>.I.ShareHouseStatus;
      if(status.eventMoney < cost)
      {
        var msgBox = UI_ShareHouseMessageBox.Open( UI_ShareHouseMessageBox.Type.MessageBox, null, null );
        msgBox.SetMessage(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_NOT_ENOUGH_MONEY));
        msgBox.SetTitle(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_INVITATION_CHARACTER));
        return;
      }

      ShareHouseInviteBoostModel.SendParam param = new ShareHouseInviteBoostModel.SendParam() 
      {
        areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId,
        useMoney = cost,
        nowMoney = status.eventMoney,
      };

      // Cleared during the request; the response result becomes the new m_param, and Update
      // redraws the buttons from it.
      m_param = null;
      UI_ShareHouse2.RequestInviteBoost( param, ret => 
      {
        m_param = ret.result;
        // The cost is deducted locally from the status captured before the request, then written
        // back to the global status.
        status.eventMoney -= cost;
        
        Singleton<GlobalDataManager>.I.SetSharehouseStatus( status );

        var msgBox = UI_ShareHouseMessageBox.Open( UI_ShareHouseMessageBox.Type.MessageBox, null, null );
        msgBox.SetTitle(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_INVITATION_CHARACTER));
        msgBox.SetMessage(Singleton<MessageManager>.I.GetMessage(Common_msg.HARDCODE_UI_SH_CAN_INVITE_CHARACTER));
      } );

    }, null ).SetCost( cost );
  }
}
