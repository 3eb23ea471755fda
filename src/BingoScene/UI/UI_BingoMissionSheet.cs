/*
 * Displays one bingo mission sheet: background and banner textures, the next-line and
 * sheet-completion reward icons, a grid of mission squares and two progress counters. A caller
 * passes preloaded assets to SetAssets, then sheet data to Apply, and uses SetButtonEnabled to
 * lock or unlock input. Button taps arrive through OnButton and are forwarded as events.
 * PlayClearMission and PlayLogoEffect are coroutines the caller yields on: the first stamps
 * cleared squares one at a time, the second shows a logo effect, and the tap receiver lets the
 * player dismiss looping effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_BingoMissionSheet : MonoBehaviour
{
	[SerializeField]
	private UIButton m_nextBingoRewardButton;

	[SerializeField]
	private BoxCollider m_nextBingoRewardCollider;

	[SerializeField]
	private UIButton m_completeBingoRewardButton;

	[SerializeField]
	private BoxCollider m_completeBingoRewardCollider;

	[SerializeField]
	private UITexture m_bgTexture;

	[SerializeField]
	private UITexture m_bannerTexture;

	[SerializeField]
	private UILabel m_sheetCount;

	[SerializeField]
	private UILabel m_bingoCount;

	[SerializeField]
	private UIGrid m_itemGrid;

	[SerializeField]
	private Transform m_nextRoot;

	[SerializeField]
	private Transform m_completeRoot;

	[SerializeField]
	private GameObject m_tapReceiver;

	[SerializeField]
	private Animator m_animator;

	public event Action onNextButton;

	public event Action onCompleteButton;

	public event Action<TownMissionModel.Param> onOpenConfirm;

	/// <summary>
	/// SetAssets clears this when the animation asset is not a RuntimeAnimatorController, which
	/// makes PlayOpen and PlayClose do nothing.
	/// </summary>
	private bool m_useAnimator = true;
	public void PlayOpen()
	{
		if (m_useAnimator)
		{
			m_animator.SetBool("Init", true);
			m_animator.SetBool("Close", false);
		}
	}

	public void PlayClose()
	{
		if (m_useAnimator)
		{
			m_animator.SetBool("Close", true);
		}
    }

	/// <summary>
	/// Kept so that squares created later by Apply get the same enabled state as the existing ones.
	/// </summary>
	bool m_buttonEnabled;

	public void SetAssets(AssetsModel assets, BingoInfoModel.SheetInfo info, bool useAnimator)
	{
		// assets must already hold the background and logo paths built by UI_BingoUtil, plus the
		// animation path when useAnimator is set.
		m_bgTexture.mainTexture = assets.results[UI_BingoUtil.GetBingoTexturePath(info.bgAsset)].asset as Texture;
		m_bannerTexture.mainTexture = assets.results[UI_BingoUtil.GetBingoTexturePath(info.logoAsset)].asset as Texture;

		if (useAnimator)
		{
			var controller = assets.results[UI_BingoUtil.GetBingoAnimationPath()].asset as RuntimeAnimatorController;
			m_animator.runtimeAnimatorController = controller;
			m_useAnimator = controller != null;
		}
		else
		{
			m_animator.runtimeAnimatorController = null;
			m_animator.enabled = false;
		}
	}

	void OnDestroy()
	{
		// Drops the texture references on destroy so the widgets stop referencing the loaded
		// textures.
		m_bgTexture.mainTexture = null;
		m_bannerTexture.mainTexture = null;
	}

	public void SetButtonEnabled(bool enabled)
	{
		m_buttonEnabled = enabled;

		m_nextBingoRewardButton.enabled = enabled;
		m_nextBingoRewardCollider.enabled = enabled;

		m_completeBingoRewardButton.enabled = enabled;
		m_completeBingoRewardCollider.enabled = enabled;

		for (int i = 0; i < m_itemList.Count; i++)
		{
			m_itemList[i].SetButtonEnabled(enabled);
		}
	}

    public void Apply(BingoInfoModel.SheetInfo info)
    {
		m_sheetInfo = info;
		// With no current line, the next-reward icon keeps what it showed before, or is never
		// created.
		var nextInfo = info.GetCurrentLineInfo();
		if (nextInfo != null)
		{
			SetIcon(ref m_nextIcon, nextInfo.mission, m_nextRoot);
		}

		SetIcon(ref m_completeIcon, info.sheetReward, m_completeRoot);

		if (m_itemList == null)
		{
			m_itemList = new List<UI_BingoMissionSheetItem>(9);
		}

		// Items are reused by index and created only when this sheet has more squares than the
		// list holds. For example, a first Apply with 9 squares creates 9 items, and a second
		// Apply with 9 reuses all of them.
		for (int i = 0; i < info.squareInfo.Count; i++)
		{
			if (i >= m_itemList.Count)
			{
				m_itemList.Add(CreateItem());
			}

			var item = m_itemList[i];
			item.Apply(info.squareInfo[i].mission);
			// New and reused items both take the current enabled state.
			item.SetButtonEnabled(m_buttonEnabled);
		}

		// Recomputes the grid layout so newly added children are placed.
		m_itemGrid.Reposition();

		// PROGRESS_TEXT colors the current value with an NGUI color tag, so 3 of 9 becomes
		// "[FFe84e]3[-]/9".
		m_sheetCount.text = string.Format(PROGRESS_TEXT, info.sheetCurrentNum, info.sheetMaxNum);
		m_bingoCount.text = string.Format(PROGRESS_TEXT, info.squareCurrentNum, info.squareInfo.Count);

		// PlayLogoEffect shows the tap receiver only while a looping effect is waiting.
		m_tapReceiver.TrySetActive(false);
    }

    /// <summary>
    /// アイテムをすべて破棄
    /// </summary>
    public void DestroyItem()
    {
        // Because the list is also emptied, the next Apply recreates every item.
        for (int i = 0; i < m_itemList.Count; i++)
        {
            GameObject.Destroy(m_itemList[i].gameObject);
        }
        m_itemList.Clear();
    }

	private List<UI_BingoMissionSheetItem> m_itemList = new List<UI_BingoMissionSheetItem>(9);
	private UI_PresentIcon m_completeIcon;
	
	private UI_PresentIcon m_nextIcon;

	private List<TownMissionModel.Param> m_misstions;

	private BingoInfoModel.SheetInfo m_sheetInfo;

	/// <summary>
	/// icon is passed by ref so the first call stores the created icon in the caller's field; later
	/// calls only repaint it.
	/// </summary>
	void SetIcon(ref UI_PresentIcon icon, TownMissionModel.Param param, Transform parent)
	{
		if (icon == null)
		{
			icon = UI_Util.CreateUI<UI_PresentIcon>(parent);
		}

		icon.SetPresent(UI_TownMissionIcon.ToIconInfo(param));
	}

	UI_BingoMissionSheetItem CreateItem()
	{
		var item = UI_Util.CreateUI<UI_BingoMissionSheetItem>(m_itemGrid.transform);
		// Each square reports its mission through OpenConfirm, which raises onOpenConfirm.
		item.SetClickEvent(OpenConfirm);
		return item;
	}

	void OpenConfirm(TownMissionModel.Param misstion)
	{
		Util.SafeInvoke(onOpenConfirm, misstion);
	}

	public void OnButton(GameObject button)
	{
		// Dispatch goes by the GameObject name set in the prefab, so a renamed button no longer
		// raises its event.
		switch (button.gameObject.name)
		{
			case "NextButton":
				OnNextButton();
				break;
            case "CompleteButton":
				OnCompleteButton();
                break;
			case "TapReceiver":
				OnTapReceiver();
				break;
		}
	}

	void OnNextButton()
	{
		Util.SafeInvoke(onNextButton);
	}

	void OnCompleteButton()
	{
		Util.SafeInvoke(onCompleteButton);
    }

	Action m_onTapReceiver;

	/// <summary>
	/// Invokes whichever End handlers PlayLogoEffect has currently subscribed.
	/// </summary>
	void OnTapReceiver()
	{
		Util.SafeInvoke(m_onTapReceiver);
	}

	static readonly string PROGRESS_TEXT = "[FFe84e]{0}[-]/{1}";

	public IEnumerator PlayClearMission(BingoInfoModel.SheetInfo info)
	{
		// Squares are stamped in index order, each one waiting for the previous stamp to finish.
		// The indexes must match the items Apply created for this sheet.
		for (int i = 0; i < info.squareInfo.Count; i++)
		{
			if (!info.squareInfo[i].IsCurrentClear())
			{
				continue;
			}
			bool endStampAnim = false;
			// The callback fires once the item's scale tween ends, before that item's follow-up
			// effect finishes.
			m_itemList[i].PlayClearMission(0.05f, ()=>{ 
				endStampAnim = true;
			});
			while (!endStampAnim)
			{
				yield return null;
			}
		}
	}

	public IEnumerator PlayLogoEffect(BingoEffectType type, bool isAutoEnd, float autoEndWait = 0)
	{
		// The effect is parented to this sheet, and its asset path comes from the sheet stored by
		// the last Apply.
		var effect = BingoEffectController.PlayEffect(type, transform, m_sheetInfo.ToAssetPath(type));
		//ループするエフェクトはここで押下待ち
        if (effect.HasLoopState)
        {
            m_tapReceiver.TrySetActive(true);
            // Subscribing End lets a tap on the receiver start the effect's closing animation.
            m_onTapReceiver += effect.End;
			//自動終了
            if (isAutoEnd)
            {
				// With autoEndWait 2 and no tap, the loop exits after 2 seconds and End is called.
				// A tap before then ends the effect early, and the IsPlaying check skips the extra
				// End.
				float time = Time.time + autoEndWait;
                while (time > Time.time && effect.IsPlaying)
                {
                    yield return null;
                }

                if (effect.IsPlaying)
                {
                    effect.End();
                }
            }

            while (effect.IsPlaying)
            {
                yield return null;
            }

            // Unsubscribes so later taps no longer reach this effect, which is destroyed next.
            m_onTapReceiver -= effect.End;
        }
        else
        {
            while (effect.IsPlaying)
            {
                yield return null;
            }
        }
		GameObject.Destroy(effect.gameObject);
	}
}
