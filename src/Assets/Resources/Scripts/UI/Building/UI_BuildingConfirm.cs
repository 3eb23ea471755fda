/*
 * Shows the confirmation dialog for constructing or upgrading a building at a given level and
 * reports yes or no through a callback. Open loads the master entry and level info, sets the
 * default carpenter count, and lays out the sub-panels through SetupMenu. It then scales the
 * dialog in and refreshes the NGUI panels it touches once the scale finishes. OK asks a second
 * question when the level costs crystals, then closes with true; cancel closes with false.
 * SetUseCarpenterNum recomputes the displayed build time, and SetTutorial adds or removes a finger
 * marker on the enable button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 施設建設/強化 確認
/// </summary>
public class UI_BuildingConfirm : MonoBehaviour
{
	/// <summary>
	/// ダイアログ.
	/// </summary>
	[SerializeField]
	private GameObject dialogObject;

    [SerializeField]
    private UISprite baseFrameSprite;

    /// <summary>
    /// 閉じるボタン.
    /// </summary>
    [SerializeField]
    private UIButton closeButton;

    /// <summary>
    /// 表示テキスト.
    /// </summary>
    [SerializeField]
    private UI_BuildingConfirmTitle confirmTitle;
    [SerializeField]
    private UI_BuildingConfirmInfo confirmInfo;
    [SerializeField]
    private UI_BuildingConfirmParam confirmParam;
    [SerializeField]
    public UI_BuildingConfirmCarpenter confirmCarpenter;
    [SerializeField]
    private UISprite resourceFrameSprite;
    [SerializeField]
	private UI_BuildingConfirmResource confirmResource;
    [SerializeField]
    private UI_BuildingConfirmItem confirmItem;
    [SerializeField]
	private UI_BuildingConfirmButton confirmButton;

    [SerializeField]
    private GameObject confirmCancelButtonObject;

    [SerializeField]
    private GameObject confirmEnableButtonObject;
    
    /// <summary>
    /// 改装かどうか.
    /// </summary>
    private bool isUpgrade;
	
    /// <summary>
    /// 施設のデータ.
    /// </summary>
    private BuildingModel.Param buildingData;

	/// <summary>
    /// 施設のレベルマスタ.
    /// </summary>
	private BuildingModel.BuildingInfo buildindInfo;

	/// <summary>
	/// コールバック委任者.
	/// </summary>
	private Action<bool> callbackDelegater;

    /// <summary>
    /// ResponsePanel Information.
    /// </summary>
    public UIPanel panel = null;

    // Finger.
    UI_Finger m_Finger = null;
    //ダイアログ用チュートリアル

    /// <summary>
    /// 施設ID.
    /// </summary>
    public int BuildingId { get; private set;  }

    /// <summary>
    /// 大工使用最大数
    /// </summary>
    private int useCarpenterNum = 1;
    /// <summary>
    /// Builds a key of the form bId_bLevel_bNum, for example "12_3_2", or returns an empty string
    /// when the next buildable entry is missing, the player's level is too low, or the count limit
    /// is reached.
    /// </summary>
    public static string GetBuildingItemSaveName(int id)
    {

        TownMasterModel.Buildable buildable = TownManager.I.GetActiveBuildableInfo(id);
        TownMasterModel.Buildable lowerBuildable = TownManager.I.GetLowerBuildableInfo(id);

        //次のレベルが見つからない.
        if (buildable == null || lowerBuildable == null) return string.Empty;

        //次のレベルがユーザーのレベル以下なら不可能.
        if (lowerBuildable.level > GlobalDataManager.I.m_Player.status.level) return string.Empty;

        //建設数が上限以上なら不可能.
        if (buildable.bNum <= TownManager.I.GetBuildingCount(id)) return string.Empty;

        return buildable.bId.ToString() + "_" + buildable.bLevel.ToString() + "_" + buildable.bNum.ToString();
    }

    /// <summary>
    /// 開いた.
    /// </summary>
    public void Open(int buildingId, int level, bool bUpgrade, Action<bool> onComplete)
	{
		// UIを表示.
        this.gameObject.SetActive(true);

		// データを設定.
        BuildingId = buildingId;
        this.callbackDelegater = onComplete;
        this.isUpgrade = bUpgrade;
        // The indexer throws if the id is absent from the master, and the level must exist in the
        // level list for later lookups to work.
        this.buildingData = GlobalDataManager.I.buildingMaster[buildingId];
        this.buildindInfo = this.buildingData.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);

        //初期値は最大許容数に設定.
        this.useCarpenterNum = TownManager.I.GetDefaultUseCarpenterNum(this.buildindInfo);

        this.SetupMenu(buildingData, buildindInfo, this.isUpgrade);

        //ダイアログはアニメしながら表示.
        dialogObject.transform.localScale = Vector3.zero;
        // The dialog scales from zero to full over 0.1 seconds. Afterwards the distinct panels
        // behind its drawn widgets are forced to update and rebuild so the laid-out content
        // displays correctly.
        iTween.ScaleTo(dialogObject, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.1f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", (Action)(() =>
            {
                var panels = new List<UIPanel>();
                foreach(var w in dialogObject.GetComponentsInChildren<UIWidget>())
                {
                    // Widgets with no draw call have no panel to refresh.
                    if (null == w.drawCall) continue;
                    if ( !panels.Contains(w.drawCall.panel) )
                    {
                        panels.Add(w.drawCall.panel);
                    }
                }
                this.confirmParam.LabelReposition();
                foreach (var panel in panels)
                {
                    panel.Update();
                    panel.SetDirty();
                    panel.Refresh();
                }
            })
        ));
   }

    /// <summary>
    /// メニューを設定.
    /// </summary>
    private void SetupMenu(BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade)
    {
        // The base frame is the four upper sections plus 20, and the resource frame is items plus
        // resources plus 60. A 10 unit gap separates them. For example, base 300 and resources 160
        // give a height of 470 and a top of 265.
        int height = 0;
        // ベースの高さを計算.
        int baseHeight = 0;
        baseHeight += this.confirmTitle.GetHeight(data, info);
        baseHeight += this.confirmInfo.GetHeight(data, info);
        baseHeight += this.confirmParam.GetHeight(data, info);
        baseHeight += this.confirmCarpenter.GetHeight(info);
        baseHeight += 20;

        // 高さを設定.
        this.baseFrameSprite.height = baseHeight;
        height += baseHeight;
        height += 10;

        // リソースの高さを計算.
        int resourceHeight = 0;
        resourceHeight += this.confirmItem.GetHeight(data, info);
        resourceHeight += this.confirmResource.GetHeight(data, info);
        resourceHeight += 60;
        
        // 高さを設定.
        this.resourceFrameSprite.height = resourceHeight;
        height += resourceHeight;

        
        Vector3 localPosition;
        float posY = height / 2.0f + 30;

        localPosition = this.baseFrameSprite.transform.localPosition;
        localPosition.y = posY;
        this.baseFrameSprite.transform.localPosition = localPosition;

        // Starts the resource frame 10 units below the base frame. In the example that is 265 -
        // 300 - 10 = -45, and the sections start 30 lower, at -75.
        float posY2 = this.baseFrameSprite.transform.localPosition.y - baseHeight - 10;

        localPosition = this.resourceFrameSprite.transform.localPosition;
        localPosition.y = posY2;
        this.resourceFrameSprite.transform.localPosition = localPosition;
        posY2 -= 30;

        // Each Setup moves its y value down by ref, so the call order sets the stacking order
        // within each frame.
        this.confirmTitle.Setup(ref posY, data, info, bUpgrade);
        this.confirmInfo.Setup(ref posY, data, info);
        this.confirmParam.Setup(ref posY, data, info);
        this.confirmCarpenter.Setup(ref posY, info, bUpgrade);
        this.confirmItem.Setup(ref posY2, data, info);
        this.confirmResource.Setup(ref posY2, data, info);
        this.confirmButton.Setup(ref posY2, data, info, bUpgrade);
        
        //改造以外は閉じるボタンOFF.
        if (bUpgrade)
        {
            // Only the upgrade form offers a close button.
            this.closeButton.gameObject.SetActive(true);
        }
        else
        {
            this.closeButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 閉じる.
    /// </summary>
	/// <param name="decision">If set to <c>true</c> decision.</param>
    public void Close(bool decision, bool isNeedNotifyClose = true)
    {
        dialogObject.transform.localScale = Vector3.one;

        this.gameObject.SetActive(false);
    
        if (null != this.callbackDelegater)
        {
            // コールバックが通知.
            if (isNeedNotifyClose == true)
            {
                // The callback is skipped when isNeedNotifyClose is false, so a caller can hide
                // the dialog silently.
                this.callbackDelegater.Invoke(decision);
            }
        }
    }

    /// <summary>
    /// キャンセルボタンについて
    /// </summary>
    private void OnButtonCancel()
    {
        this.Close(false);
    }
    
    /// <summary>
    /// OKボタンについて
    /// </summary>
    private void OnButtonOK()
    {
        //消費クリスタルがある場合は確認する.
        if (0 < this.buildindInfo.crystal)
        {
            // The message is filled with the dialog title and the crystal amount, and only Yes
            // closes.
            string message = string.Format( MessageManager.I.GetMessage(Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_CONFIRM), 
                                            this.confirmTitle.GetTitle(), 
                                            this.buildindInfo.crystal );

            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (r) =>
            {
                if (r == Dialog.Result.Yes)
                {
                    this.Close(true);
                }
            }, false);
        }
        else
        {
            this.Close(true);
        }
    }

    /// <summary>
    /// 大工倍率変更.
    /// </summary>
    /// <param name="num"></param>
    public void SetUseCarpenterNum( int num )
    {
        // 変更があればテキスト変更アニメーションを行う.
        if (num != this.useCarpenterNum)
        {
            // 大工を使用中であればアニメーションを行う.
            if (0 < num)
            {
                // The text animation plays only when the count changes to a positive value.
                this.confirmInfo.AnimationBuildText();
            }

            this.useCarpenterNum = num;
        }

        // 時間の算出.
        float time = (float)this.buildindInfo.time;

        bool isBoost = GlobalDataManager.I.m_Player.town.IsCampaignBoost();
        float boost = GlobalDataManager.I.m_Player.town.campaignBoostRate;

        if ( isBoost || 1 < num )
        {
            // ブーストがかかっている場合あるいは大工の人数倍率がかかっている場合は文字色を黄色にする.
            confirmInfo.ChangeTimeValueColor(Color.yellow);
        }
        else
        {
            confirmInfo.ChangeTimeValueColor(Color.white);
        }

        if (isBoost)
        {
            // For example, a boost rate of 0.2 leaves 80 percent of the time.
            time *= ( 1.0f - boost );   // 必要生産時間は、(1 - ブーストの割合).
        }

        // Only the calculation is clamped; useCarpenterNum keeps the value given.
        if( num < 1 )
        {
            //ゼロは許可しないので、1になおす.
            num = 1;
        }

        // Each extra carpenter cuts carpenterBoostRate of the time. For example, 600 with rate 0.1
        // and 3 carpenters gives 480, or 384 with a 0.2 boost. A negative result is clamped to 0.
        time *= ( 1.0f - ( num - 1 ) * GlobalDataManager.I.m_Player.town.carpenterBoostRate );  // 大工の倍率分減少する.
        if (0.0f > time)
        {
            time = 0.0f;
        }

		// The time is truncated to whole units for display.
		this.confirmInfo.SetRestTimeText((int)time);
    }

    /// <summary>
    /// 使用する大工数を取得する.
    /// </summary>
    /// <returns></returns>
    public int GetUseCarpenterNum()
    {
        return useCarpenterNum;
    }
	/// <summary>
	/// Creates the finger.
	/// </summary>
	/// <returns>The finger.</returns>
	/// <param name="parent">Parent.</param>
	UI_Finger CreateFinger(GameObject parent)
	{
		// Only one finger exists at a time, and it is placed at the local origin of the parent.
		DestroyFinger();
		GameObject finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		finger.transform.parent = parent.transform;
		finger.transform.localScale = Vector3.one;
		finger.transform.localPosition = Vector3.zero;
		m_Finger = finger.GetComponent<UI_Finger>();
		return m_Finger;
	}
	/// <summary>
	/// Destroies the finger.
	/// </summary>
	void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	bool IsTutorialEnable{ set; get; }
	public void SetTutorial( bool isTutorialEnable )
	{
		IsTutorialEnable = isTutorialEnable;
		if (IsTutorialEnable) 
		{
			// The marker is attached to the enable button object.
			CreateFinger(confirmEnableButtonObject);
		}
		else
		{
			DestroyFinger();
		}
	}
}
