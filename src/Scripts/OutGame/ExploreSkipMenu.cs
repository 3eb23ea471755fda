/*
 * Drives a modal menu that lets the player finish a running explore early by spending crystals.
 * Open stores the target explore and an optional callback, refreshes the labels and scales the
 * dialog in. While the menu is open, Update recomputes the crystal cost each frame and relabels
 * when the cost changes. Once the remaining time or cost reaches zero, it shows a notice that
 * closes the menu. The action button goes through a confirmation and a second crystal check, then
 * either offers the purchase screen or hides the menu and reports (true, cost). Close reports
 * (false, 0) and clears the callback.
 */
using UnityEngine;
using System;

public class ExploreSkipMenu : MonoBehaviour
{
    [SerializeField]
    GameObject dialogObject = null;
    [SerializeField]
    UILabel titleLabel;
    [SerializeField]
    UILabel msgLabel;
    [SerializeField]
    UIButton actionButton;
    [SerializeField]
    UIButton closeButton;
    [SerializeField]
    UILabel cristalValueLabel;

    /// <summary>
    /// Gates Update, Close and both click handlers; nothing reacts until Open sets it.
    /// </summary>
    bool bOpen = false;
    /// <summary>
    /// Cost last written to the labels; Update compares against it so labels are rewritten only
    /// when the rounded cost changes.
    /// </summary>
    int cristalNum = 0;
    UserExploreModel.Param targetExplore = null;
    Action<bool,int> completeCallback = null;
    /// <summary>
    /// True while the Yes/No confirmation is showing, so Close can dismiss it.
    /// </summary>
    bool bOpenDialog = false;
    /// <summary>
    /// Keeps the finish notice from being opened again on every frame while it is still showing.
    /// </summary>
    bool bOpenFinishDialog = false;

    void Start ()
    {
    }
	
    void Update ()
    {
        if(!bOpen)
        {
            return;
        }

        int costCristal = GetNeedCristal();
        // A non-positive remaining time or cost means the explore has already ended, so the menu
        // closes once the notice is answered.
        if(GetConstructionRemainingTime().Ticks <= 0 || costCristal <= 0)
        {
            if(!bOpenFinishDialog)
            {
                bOpenFinishDialog = true;
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
                                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_ALREADY), 
                                                           (s) =>
                                                           {
                                                               Close();
                                                               bOpenFinishDialog = false;
                                                           });
            }
        }
        else if(cristalNum != costCristal)
        {
            UpdateInfo();
        }
    }

    public void Open(UserExploreModel.Param target, Action<bool,int> onComplete = null)
    {
        if(target == null)
        {
            // A null target is rejected before any state changes.
            throw new Exception();
        }

        targetExplore = target;
        completeCallback = onComplete;

        titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_NOW);

        UpdateInfo();
        actionButton.collider.enabled = actionButton.isEnabled = true;
        closeButton.collider.enabled = closeButton.isEnabled = true;

        this.gameObject.SetActive(true);
        bOpen = true;

        // The dialog grows from zero to full size over 0.1 seconds; panels under it are refreshed
        // when the tween completes.
        dialogObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(dialogObject, iTween.Hash("scale", Vector3.one, "islocal", true, 
                                                 "time", 0.1f, "easetype", iTween.EaseType.linear, 
                                                 "oncomplete", (Action)delegate()
                                                 {
                                                     foreach(var panel in dialogObject.GetComponentsInChildren<UIPanel>())
                                                     {
                                                         panel.Refresh();
                                                     }
                                                 }));
    }

    public void Close()
    {
        if(!bOpen)
        {
            return;
        }

        // A pending confirmation is answered with No, whose handler then only clears bOpenDialog.
        if(bOpenDialog)
        {
            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
        }
        bOpenDialog = false;
        bOpen = false;
        this.gameObject.SetActive(false);

        // The callback is reported as cancelled with a cost of zero and then dropped.
        if(completeCallback != null)
        {
            completeCallback(false,0);
        }
        completeCallback = null;
    }

    TimeSpan GetConstructionRemainingTime()
    {
        if(targetExplore == null)
        {
            return new TimeSpan(0);
        }

        // No target or no end date counts as zero time left, which Update treats as already
        // finished.
        if(string.IsNullOrEmpty(targetExplore.endDate))
        {
            return new TimeSpan(0);
        }

        // The span is measured against UtcNow, so endDate is read as a UTC time; after the end
        // moment the span turns negative.
        var endDate = DateTime.Parse(targetExplore.endDate);
        var now = DateTime.UtcNow;
        return endDate - now;
    }

    public int GetNeedCristal()
    {
        if(targetExplore == null)
        {
            return 0;
        }

        // Rounds up, so any started block of crystalPerSecondsExplore seconds costs a full
        // crystal. With 125 seconds left and 60 seconds per crystal, 125/60 ≈ 2.08 gives 3. A past
        // end date yields zero or less.
        return (int)Math.Ceiling(GetConstructionRemainingTime().TotalSeconds / Singleton<GlobalDataManager>.I.crystalPerSecondsExplore);
    }

    void UpdateInfo()
    {
        cristalNum = GetNeedCristal();
        cristalValueLabel.text = cristalNum.ToString();
        msgLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_CONFIRM_1),cristalNum);
        // The action button is enabled only when the player holds at least cristalNum crystals.
        actionButton.collider.enabled = actionButton.isEnabled = cristalNum <= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
    }

    void OnClickAction()
    {
        if(!bOpen)
        {
            return;
        }

        bOpenDialog = true;
        // Reads the current cost directly rather than the cached cristalNum.
        var msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_CONFIRM_2), GetNeedCristal());
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (r) =>
                                                   {
                                                       bOpenDialog = false;
                                                       if(r == Dialog.Result.Yes)
                                                       {
                                                           // Checked again after Yes because the balance or the
                                                           // cost may have changed while the confirmation was
                                                           // showing.
                                                           if(GetNeedCristal() > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
                                                           {
                                                               Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                                                                                                          Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), 
                                                                                                          (result) =>
                                                                                                          {
                                                                                                              if(result == Dialog.Result.Yes)
                                                                                                              {
                                                                                                                  // The purchase screen sits under the system GUI
                                                                                                                  // camera and destroys itself on close whether or not
                                                                                                                  // a purchase was made; this menu stays open behind
                                                                                                                  // it.
                                                                                                                  var purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                                                                                                  purchaseObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                                                                                                  purchaseObj.transform.localScale = Vector3.one;
                                                                                                                  purchaseObj.transform.localPosition = Vector3.zero;
                                                                                                                  UI_Purchase purchase = purchaseObj.GetComponent<UI_Purchase>();
                                                                                                                  purchase.m_OnClose = (bool bPurchased) => {
                                                                                                                      Destroy(purchase.gameObject);
                                                                                                                  };
                                                                                                              }
                                                                                                          });
                                                           }
                                                           else
                                                           {
                                                               // On success the menu hides and the callback
                                                               // receives true with the cost at this moment.
                                                               this.gameObject.SetActive(false);
                                                               
                                                               if(completeCallback != null)
                                                               {
                                                                   completeCallback(true,GetNeedCristal());
                                                               }
                                                           }
                                                       }
                                                   });
    }

    void OnClickClose()
    {
        if(!bOpen)
        {
            return;
        }

        Close();
    }
}
