/*
 * Shows a raid boss's level, HP gauge, icon, campaign stamp and a live countdown to its expiry,
 * and can spawn a RaidBossDestroyActView on top of itself. Each refresh goes through
 * UpdateRaidStatusView, called either from outside or from an UpdateRaidBossStatus model event.
 * Textures and prefabs are loaded through ResourceManager and applied in the load callback. The
 * destroy act starts only while isWaitingInRoom is true; invoking a match or leaving the room
 * clears that flag and ends any running act. SetViewManager must be called before the object is
 * destroyed, since OnDestroy unregisters from the manager, and Update refreshes the countdown
 * every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
    public class RaidStatusView : MonoBehaviour, IView
    {
        public const string AssetPath = "UI/Prefabs/Coop/RaidStatusView";
        private const string RaidIconAssetPath = "TexturesDL/CoopQuest/Raid/Icon/";
        private const string CampaignImgAssetPath = "Location/EventStamp/Prefab/CampaignStamp/";

        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UILabel hpLabel;
        [SerializeField]
        private UILabel maxHpLabel;
        [SerializeField]
        private UISlider hpGauge;
        [SerializeField]
        private UITexture iconTexture;
        [SerializeField]
        private UILabel expireAtLabel;

        /// <summary>
        /// Instance of the campaign stamp prefab; replaced whenever a new stamp loads.
        /// </summary>
        private GameObject campaignTextureObj;

        /// <summary>
        /// Set while a destroy act runs so TerminateUpdateStatus can end it; cleared in the act's
        /// finish callback.
        /// </summary>
        private RaidBossDestroyActView m_destroyActView = null;

        private ViewManager m_Manager;
        private string expireAtTimeStr = string.Empty;

        /// <summary>
        /// Name of the last requested icon, used to skip reloading the same texture.
        /// </summary>
        private string cacheIconName = string.Empty;

        /// <summary>
        /// Cleared by TerminateUpdateStatus and never set back within this class; gates
        /// CanShowDestroyAct.
        /// </summary>
        private bool isWaitingInRoom = true;
        /// <summary>
        /// Once false, later refreshes stop requesting the campaign stamp until
        /// ToggleShowCampaignImg(true) is called.
        /// </summary>
        private bool shouldShowCampaignImg = true;

        private Action onDestroySelfEvent;

        public void RegisterDestroyEvent(Action e)
        {
            // Handlers accumulate; all of them run once in OnDestroy and are then dropped.
            onDestroySelfEvent += e;
        }

        private void Update()
        {
            SetExpireAt();
        }

        private void OnDestroy()
        {
            m_Manager.Unregister(this);
            if (onDestroySelfEvent != null)
            {
                onDestroySelfEvent();
                onDestroySelfEvent = null;
            }
        }

        /// <summary>
        /// Returns the prefab loaded from Resources, not an instance, so the caller has to
        /// instantiate it; null when the asset is missing.
        /// </summary>
        public static GameObject CreatePrefab()
        {
            GameObject prefab = (GameObject)Resources.Load(AssetPath);
            if (prefab == null)
            {
                return null;
            }

            return prefab;
        }

        public void UpdateRaidStatusView(EventRaidBossData raidBoss, System.Action onComplete, System.Action onCompleteDestroyAct)
        {
            // Invalid status data blanks the fields and reports completion at once; otherwise
            // onComplete fires only after the assets have loaded.
            if (raidBoss.IsValidStatusData() == false)
            {
                ResetRaidStatusView();
                Util.SafeInvoke(onComplete);
            }
            else
            {
                SetRaidStatusView(raidBoss, onComplete);
            }

            // The destroy act is decided separately from the status branch, so it can run even
            // when the status data is invalid; onCompleteDestroyAct is called at once when no act
            // is shown.
            if (CanShowDestroyAct(raidBoss) == true)
            {
                CreateDestroyRaidBossAct(raidBoss.Data.destroyAct, onCompleteDestroyAct);
            }
            else
            {
                Util.SafeInvoke(onCompleteDestroyAct);
            }
        }

        public bool CanShowDestroyAct(EventRaidBossData raidBoss)
        {
            if (this.isWaitingInRoom == false)
            {
                return false;
            }

            if (raidBoss.IsValidDestroyActData() == false)
            {
                return false;
            }

            return true;
        }

        private void ResetRaidStatusView()
        {
            levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV);
            hpLabel.text = string.Empty;
            maxHpLabel.text = string.Empty;
            hpGauge.value = 1.0f;
            expireAtLabel.text = string.Empty;
            SetIconImg(null);

            ToggleShowCampaignImg(false);
        }

        private void SetRaidStatusView(EventRaidBossData raidBoss, System.Action onComplete)
        {
            levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + raidBoss.Data.status.level;
            // "{0:#,0}" groups thousands, e.g. 1234567 becomes "1,234,567" under a culture that
            // uses commas.
            hpLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HP) + " " + string.Format("{0:#,0}", raidBoss.Data.status.HP);
            maxHpLabel.text = string.Format("{0:#,0}", raidBoss.Data.status.MaxHP);
            float ratio = 1.0f;
            // Example: HP 2500 and MaxHP 10000 give 0.25. A MaxHP of 0 or below keeps the gauge
            // full at 1.0 with no division, and negative HP is clamped to 0.
            if (raidBoss.Data.status.MaxHP > 0)
            {
                ratio = (float)raidBoss.Data.status.HP / (float)raidBoss.Data.status.MaxHP;
            }
            if (ratio < 0)
            {
                ratio = 0;
            }
            this.hpGauge.value = ratio;
            this.expireAtTimeStr = raidBoss.Data.status.expiredAt;
            SetExpireAt();

            List<string> assetList = new List<string>();

            string iconNameFromServer = raidBoss.Data.status.icon;
            string iconPath = RaidIconAssetPath + raidBoss.Data.status.icon + ".png";
            // The icon is requested only when the server name is non-empty and differs from the
            // cached one; the cache is updated before the load finishes.
            if (string.Empty.Equals(iconNameFromServer) == false && cacheIconName.Equals(iconNameFromServer) == false)
            {
                cacheIconName = iconNameFromServer;
                assetList.Add(iconPath);
            }
            string eventIcon = raidBoss.Data.campaignImg;
            string campaignImgPath = CampaignImgAssetPath + raidBoss.Data.campaignImg + ".prefab";
            if (string.Empty.Equals(eventIcon) == false && shouldShowCampaignImg == true)
            {
                assetList.Add(campaignImgPath);
            }

            RequestAssetData(assetList, result =>
            {
                if (result == null)
                {
                    Util.SafeInvoke(onComplete);
                    return;
                }

                // An icon not requested this time is absent from the results, so the previous
                // texture stays unless the server sent an empty name, which clears it.
                if (IsValidAsset(iconPath, result))
                {
                    SetIconImg(result.results[iconPath].asset as Texture);
                }
                else if (string.Empty.Equals(iconNameFromServer))
                {
                    SetIconImg(null);
                }

                if (IsValidAsset(campaignImgPath, result))
                {
                    // The previous stamp is destroyed before the new instance replaces it.
                    if (campaignTextureObj != null)
                    {
                        Destroy(campaignTextureObj);
                    }
                    campaignTextureObj = (GameObject)Instantiate(result.results[campaignImgPath].asset);
                    // SetParent keeps the world position, so local position and scale are reset
                    // afterwards to place the stamp at this view's origin.
                    campaignTextureObj.transform.SetParent(this.transform);
                    campaignTextureObj.transform.localPosition = Vector3.zero;
                    campaignTextureObj.transform.localScale = Vector3.one;

                    ToggleShowCampaignImg(true);
                }
                else
                {
                    // With no stamp in this load, any existing stamp is hidden and
                    // shouldShowCampaignImg becomes false.
                    ToggleShowCampaignImg(false);
                }

                Util.SafeInvoke(onComplete);
            });
        }

        private bool IsValidAsset(string assetPath, AssetsModel result)
        {
            // A missing key and a null asset both count as not loaded.
            if (result.results.ContainsKey(assetPath) == false)
            {
                return false;
            }
            else if (result.results[assetPath].asset == null)
            {
                return false;
            }

            return true;
        }

        private void CreateDestroyRaidBossAct(CoopQuestModel.RaidBoss.DestroyAct destroyActData, System.Action onCompleteAct)
        {
            // Loaded synchronously from Resources; if the prefab or its RaidBossDestroyActView
            // component is missing, the method returns without calling onCompleteAct.
            GameObject prefab = (GameObject)Resources.Load(RaidBossDestroyActView.AssetPath);
            if (prefab == null)
            {
                return;
            }

            GameObject go = (GameObject)Instantiate(prefab);
            this.m_destroyActView = go.GetComponent<RaidBossDestroyActView>();
            if (this.m_destroyActView == null)
            {
                return;
            }
            m_destroyActView.transform.SetParent(this.transform);
            m_destroyActView.transform.localScale = Vector3.one;
            // Once the act's assets have loaded, the model is told the act was shown, and then the
            // animation starts; when it finishes, m_destroyActView is cleared and onCompleteAct
            // runs.
            m_destroyActView.SetupAsset(destroyActData, () =>
            {
                //VIEW -> MODEL
                m_Manager.SendViewEvent(
                    new CompleteShowRaidDestroyActEvent(),
                    ControllerFilter.All
                    );

                m_destroyActView.StartDestroyAct(() =>
                {
                    m_destroyActView = null;
                    onCompleteAct();
                });
            });
        }

        public void RecvModelEvent(ModelEventBase evBase)
        {
            switch(evBase.GetEventId())
            {
                case ModelEventId.UpdateRaidBossStatus:
                    {
                        UpdateRaidBossStatusEvent updateRaidBossStatusEvent = (UpdateRaidBossStatusEvent)evBase;
                        if (updateRaidBossStatusEvent.RaidBoss.IsValidData() == false)
                        {
                            // Destroying the object runs OnDestroy, which unregisters from the
                            // manager and fires the registered destroy handlers.
                            Destroy(this.gameObject);
                        }
                        else
                        {
                            if (updateRaidBossStatusEvent.RaidBoss.IsValidData() == false)
                            {
                                m_destroyActView = null;
                            }
                            // Model-driven refreshes pass empty callbacks, since nothing waits on
                            // them.
                            UpdateRaidStatusView(updateRaidBossStatusEvent.RaidBoss, () => { }, () => { });
                        }
                    }
                    break;

                case ModelEventId.InvokeMatchEvent:
                    {
                        InvokeMatchEvent ev = (InvokeMatchEvent)evBase;
                        // Only the Invoke status ends the updates; other statuses are ignored.
                        if (ev.Status == InvokeMatchEvent.StatusType.Invoke)
                        {
                            TerminateUpdateStatus();
                            break;
                        }
                    }
                    break;
                case ModelEventId.LeaveRoomEvent:
                    {
                        TerminateUpdateStatus();
                    }
                    break;
            }
        }
        public void SetViewManager(ViewManager viewManager)
        {
            m_Manager = viewManager;
        }

        private void TerminateUpdateStatus()
        {
            isWaitingInRoom = false;

            if (m_destroyActView != null)
            {
                // FinishDestroyAct calls the act's finish callback, which clears m_destroyActView,
                // and then destroys the act.
                m_destroyActView.FinishDestroyAct();
            }
        }

        private void RequestAssetData(List<string> assetList, System.Action<AssetsModel> onLoadAssetComplete)
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(assetList, this, result =>
            {
                // Under Unity's overloaded equality this is true once this component is destroyed;
                // the callback then gets null, which SetRaidStatusView treats as finished.
                if (this == null)
                {
                    Util.SafeInvoke(onLoadAssetComplete, null);
                    return;
                }

                if (result.Error == App.Network.Error.Success)
                {
                    onLoadAssetComplete(result);
                }
                else
                {
                    // Any error requests the same list again, with no limit on attempts.
                    RequestAssetData(assetList, onLoadAssetComplete);
                }
            });
        }

        private void SetIconImg(Texture tex)
        {
            this.iconTexture.mainTexture = tex;
            if (tex != null)
            {
                // The width follows the texture's aspect ratio at the widget's current height; for
                // example, height 100 and a 256x128 texture give width 200.
                this.iconTexture.width = iconTexture.height * tex.width / tex.height;
            }
        }

        private void SetExpireAt()
        {
            // An empty string means no expiry is known, and the label is blanked on every frame.
            if (string.Empty.Equals(expireAtTimeStr))
            {
                expireAtLabel.text = string.Empty;
                return;
            }

            DateTime expireAtTime = new DateTime();
            DateTimeOffset convertTime;
            // If parsing fails, expireAtTime keeps DateTime's default, the difference is negative
            // and the label ends up empty. The offset is dropped, and the clock time is compared
            // directly with the server time.
            if (DateTimeOffset.TryParse(expireAtTimeStr, out convertTime))
            {
                expireAtTime = convertTime.DateTime;
            }

            DateTime nowTime = Singleton<GlobalDataManager>.I.GetServerTime();
            TimeSpan time = new TimeSpan(expireAtTime.Ticks - nowTime.Ticks);
            int day = time.Days;
            int hour = time.Hours;
            int min = time.Minutes;
            int sec = time.Seconds;
            string result = string.Empty;
            // Once a larger unit is written, every smaller one follows even at zero: 1 day, 0 h, 5
            // min, 3 s writes all four parts, while 42 s alone writes only the seconds. After
            // expiry, all parts are zero or negative and the label is empty.
            if (day > 0)
            {
                result = result + day + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
            }
            if (!string.Empty.Equals(result) || hour > 0)
            {
                result = result + hour + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR);
            }
            if (!string.Empty.Equals(result) || min > 0)
            {
                result = result + min + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE);
            }
            if (!string.Empty.Equals(result) || sec > 0)
            {
                result = result + sec + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
            }
            expireAtLabel.text = result;
        }

        public void ToggleShowCampaignImg(bool isShow)
        {
            // The flag is stored even when no stamp exists yet, and it gates the next stamp
            // request in SetRaidStatusView.
            shouldShowCampaignImg = isShow;
            if (campaignTextureObj == null)
            {
                return;
            }
            campaignTextureObj.SetActive(isShow);
        }
    }
}
