/*
 * Drives one bingo mission sheet view. SetAssets supplies the banner texture and an optional
 * animator. Apply fills the reward icons, a grid of square items ordered by position, and the
 * progress labels from a SheetInfo. OnButton routes presses by GameObject name to the public
 * events that the owner subscribes to. The coroutines PlayClearMission, ShowRewardDialog,
 * PlayLineEffect and PlayLogoEffect each yield until their animation callback or dialog close
 * fires, so a caller can chain them. Items are reused across Apply calls until DestroyItem clears
 * them, and PlayLogoEffect reads the m_SheetInfo saved by Apply, so Apply must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MonsterBook;
using System.Linq;

public class UI_MonsterBingoMissionSheet : MonoBehaviour
{
	[SerializeField]
	private UIButton				m_NextBingoRewardButton;
	[SerializeField]
	private BoxCollider				m_NextBingoRewardCollider;
	[SerializeField]
	private UIButton				m_CompleteBingoRewardButton;
	[SerializeField]
	private BoxCollider				m_CompleteBingoRewardCollider;
	[SerializeField]
	private UITexture				m_BannerTexture;
	[SerializeField]
	private UILabel                 m_SheetCount;
	[SerializeField]
	private UILabel                 m_BingoCount;
	[SerializeField]
	private UIGrid					m_ItemGrid;
	[SerializeField]
	private Transform				m_NextRoot;
	[SerializeField]
	private Transform				m_CompleteRoot;
	[SerializeField]
	private GameObject				m_TapReceiver;
	[SerializeField]
	private Animator				m_Animator;
	[SerializeField]
	private UISprite				m_ReverseOrnament;
	[SerializeField]
	private UISprite				m_BgDifficulty;
	[SerializeField]
	private UILabel					m_LabelDifficulty;

	[SerializeField]
	private UIButton                m_CloseButton;
	[SerializeField]
	private BoxCollider				m_CloseButtonCollider;

	public event Action				m_OnNextButton;
	public event Action				m_OnCompleteButton;
	public event Action<UI_MonsterBingoMissionSheetItem> m_OnOpenDetail;
	public event Action				m_OnClose;
	private bool					m_ButtonEnabled;
	private UI_PresentIcon			m_CompleteIcon;
	private UI_PresentIcon			m_NextIcon;
	/// <summary>
	/// Items are kept across Apply calls, and index i holds the i-th square by ascending position,
	/// so the coroutines below can address squares by index.
	/// </summary>
	private List<UI_MonsterBingoMissionSheetItem> m_ItemList	 = new List<UI_MonsterBingoMissionSheetItem>(9);
	private List<TownMissionModel.Param> m_Misstions;
	/// <summary>
	/// PlayLogoEffect adds effect.End to this delegate while a looping effect is showing, so a tap
	/// on the receiver ends that effect.
	/// </summary>
	private Action					m_OnTapReceiver;
	/// <summary>
	/// SetAssets clears this when the loaded asset is not a RuntimeAnimatorController; PlayOpen and
	/// PlayClose then leave the animator alone.
	/// </summary>
	private bool					m_UseAnimator					= true;
	private BingoInfoModel.SheetInfo m_SheetInfo;

	/// <summary>
	/// Colors the current value with NGUI markup; for example 3 and 9 give "[FFe84e]3[-]/9".
	/// </summary>
	private static readonly string	PROGRESS_TEXT = "[FFe84e]{0}[-]/{1}";

	private void Awake()
	{
		// Negates the x scale once per instance, which mirrors the ornament horizontally.
		var scale = m_ReverseOrnament.transform.localScale;
		scale.x *= -1;
		m_ReverseOrnament.transform.localScale = scale;
	}

	public void PlayOpen()
	{
		if(m_UseAnimator) 
		{
			m_Animator.SetBool("Init", true);
			m_Animator.SetBool("Close", false);
		}
	}

	public void PlayClose()
	{
		if(m_UseAnimator) 
		{
			m_Animator.SetBool("Close", true);
		}
	}

	public void SetAssets(AssetsModel assets, BingoInfoModel.SheetInfo info, bool useAnimator)
	{
		// The texture is read from assets.results with a key built from info.logoAsset, so it must
		// already be loaded.
		m_BannerTexture.mainTexture = assets.results[UI_BingoUtil.GetBingoTexturePath(info.logoAsset)].asset as Texture;

		if (useAnimator)
		{
			var animator = assets.results[UI_BingoUtil.GetBingoAnimationPath()].asset as RuntimeAnimatorController;
			m_Animator.runtimeAnimatorController = animator;
			m_UseAnimator = animator != null;
		}
		else
		{
			m_Animator.runtimeAnimatorController = null;
			m_Animator.enabled = false;
		}
	}

	private void OnDestroy()
	{
		m_BannerTexture.mainTexture = null; 
	}

	public void SetButtonEnabled(bool enabled)
	{
		// The stored flag lets Apply give items created later the same enabled state.
		m_ButtonEnabled = enabled;
		m_NextBingoRewardButton.enabled = enabled;
		m_NextBingoRewardCollider.enabled = enabled;
		m_CompleteBingoRewardButton.enabled = enabled;
		m_CompleteBingoRewardCollider.enabled = enabled;

		for (int i = 0, end = m_ItemList.Count; i < end; i++)
		{
			m_ItemList[i].SetButtonEnabled(enabled);
		}

		m_CloseButton.enabled = enabled;
		m_CloseButtonCollider.enabled = enabled;
	}

	public void Apply(BingoInfoModel.SheetInfo info)
	{
		m_SheetInfo = info;

		// When there is no current line reward, the next-reward icon is neither created nor
		// updated.
		var nextLineReward = info.GetCurrentLineInfo();
		if (nextLineReward != null) // ビンゴまでの報酬
		{
			SetIcon(ref m_NextIcon, nextLineReward.mission, m_NextRoot);
		}
		// SetIcon creates the icon on the first call and only refreshes it afterwards.
		SetIcon(ref m_CompleteIcon, info.sheetReward, m_CompleteRoot);

		// アイテムの生成
		if (m_ItemList == null)
		{
			m_ItemList = new List<UI_MonsterBingoMissionSheetItem>(9);
		}

		// Sorting a copy leaves info.squareInfo in its own order; subtracting the positions sorts
		// them ascending.
		List<BingoInfoModel.SquareInfo> sortedSquareInfo = new List<BingoInfoModel.SquareInfo>(info.squareInfo);
		sortedSquareInfo.Sort((x, y) => x.position - y.position);

		for (int i = 0, end = sortedSquareInfo.Count; i < end; i++)
		{
			// A new item is created only when this sheet has more squares than the existing items;
			// surplus items from an earlier, larger sheet are not removed here.
			if (i >= m_ItemList.Count)
			{
				m_ItemList.Add(this.CreateItem());
			}

			var item = m_ItemList[i];

			var squareInfo = sortedSquareInfo[i];

			item.Apply(squareInfo.mission, squareInfo);
			item.SetStampSprite(this.m_SheetInfo.bingoAssetInfo.stampImg);
			item.SetCoverSprite(this.m_SheetInfo.bingoAssetInfo.lineSquareImg);
			item.SetButtonEnabled(m_ButtonEnabled);
		}

		m_ItemGrid.Reposition();
		m_BgDifficulty.SetSprite( info.sheetNamePlateImg, false );
		m_LabelDifficulty.text	    = info.sheetName;
		// The sheet label shows the current sheet over the maximum; the bingo label shows
		// squareCurrentNum over the total square count.
		m_SheetCount.text           = string.Format(PROGRESS_TEXT, info.sheetCurrentNum, info.sheetMaxNum);
		m_BingoCount.text           = string.Format(PROGRESS_TEXT, info.squareCurrentNum, info.squareInfo.Count);

		// The tap receiver stays hidden until PlayLogoEffect shows it for a looping effect.
		m_TapReceiver.TrySetActive(false);
	}

	/// <summary>
	/// Destroys the item objects and empties the list, so the next Apply creates fresh items.
	/// </summary>
	public void DestroyItem()
	{
		for (int i = 0, end = m_ItemList.Count; i < end; i++)
		{
			Destroy(m_ItemList[i].gameObject);
		}

		m_ItemList.Clear();
	}

	/// <summary>
	/// The ref parameter lets the caller's field take the icon created on the first call.
	/// </summary>
	private void SetIcon(ref UI_PresentIcon icon, TownMissionModel.Param param, Transform parent)
	{
		if (icon == null)
		{
			icon = UI_Util.CreateUI<UI_PresentIcon>(parent);
		}
		icon.SetPresent(UI_TownMissionIcon.ToIconInfo(param), 0);
	}

	private UI_MonsterBingoMissionSheetItem CreateItem()
	{
		UI_MonsterBingoMissionSheetItem item = UI_Util.CreateUI<UI_MonsterBingoMissionSheetItem>(m_ItemGrid.transform);
		item.SetClickEvent(this.OpenDetail);
		return item;
	}

	private void OpenDetail(UI_MonsterBingoMissionSheetItem item)
	{
		m_OnOpenDetail.SafeInvoke(item);
	}

	public void OnButton(GameObject button)
	{
		// Names other than the four listed are ignored.
		switch (button.gameObject.name)
		{
			case "NextButton":
				this.OnNextButton();
				break;
			case "CompleteButton":
				this.OnCompleteButton();
				break;
			case "TapReceiver":
				this.OnTapReceiver();
				break;
			case "CloseButton":
				this.OnClose();
				break;
		}
	}
	private void OnNextButton()
	{
		m_OnNextButton.SafeInvoke();
	}

	private void OnCompleteButton()
	{
		m_OnCompleteButton.SafeInvoke();
	}

	private void OnTapReceiver()
	{
		m_OnTapReceiver.SafeInvoke();
	}

	private void OnClose()
	{
		m_OnClose.SafeInvoke();
	}

	/// <summary>
	/// Index i of squareInfoList selects m_ItemList[i], the i-th square by position. Stamps play
	/// one at a time, and each callback must fire before the next cleared square starts.
	/// </summary>
	public IEnumerator PlayClearMission(List<BingoInfoModel.SquareInfo> squareInfoList)
	{
		for (int i = 0, len = squareInfoList.Count; i < len; i++)
		{
			if (!squareInfoList[i].IsCurrentClear())
			{
				continue;
			}

			bool endStampAnim = false;
			m_ItemList[i].PlayClearMission(0.05f, () =>
			{
				endStampAnim = true;
			});

			while (!endStampAnim)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// For each currently cleared square, creates a reward dialog under parent, waits for its close
	/// callback, destroys it, and pauses 0.25 s before the next one.
	/// </summary>
	public IEnumerator ShowRewardDialog(List<BingoInfoModel.SquareInfo> squareInfoList, Transform parent)
	{
		for (int i = 0, len = squareInfoList.Count; i < len; i++)
		{
			var squareInfo = squareInfoList[i];
			if (!squareInfo.IsCurrentClear())
			{
				continue;
			}

			bool closed = false;

			var dialog = UI_Util.CreateUI<UI_MonsterBingoRewardDialog>(parent);
			var monsterInfo = MonsterBookHelper.MonsterData.ToMonsterBookInfo(squareInfo.addInfo.monsterData);
			dialog.Open(monsterInfo, squareInfo.mission, () =>
			{
				closed = true;
			});

			while (!closed)
			{
				yield return null;
			}

			Destroy(dialog.gameObject);

			yield return new WaitForSeconds(0.25f);
		}
	}

	/// <summary>
	/// Collects line indices 0 through 7 for which IsBingo(i, true) holds, then plays each line's
	/// effect in turn.
	/// </summary>
	public IEnumerator PlayLineEffect(BingoInfoModel.SheetInfo info)
	{
		List<int> nowBingoLines = new List<int>();
		for (int i = 0; i < 8; i++)
		{
			if(info.IsBingo(i, true))
			{
				nowBingoLines.Add(i);
			}
		}
		bool isCompletePlay = false;

		for(int i = 0, len = nowBingoLines.Count; i < len; i++) 
		{
			int lineIndex = nowBingoLines[i];
			var squares = info.GetSquaresFromLine(lineIndex);

			isCompletePlay = false;
			// count starts at the line's square count, and each finished item effect decrements
			// it. Reaching zero sets isCompletePlay, which releases the wait so the next line can
			// start.
			int count = squares.Length;
			for (int j = 0; j < 3; ++j) 
			{
				m_ItemList[squares[j]].PlayLineEffect(delegate
				{
					count--;
					if (count == 0)
					{
						isCompletePlay = true;
					}
				});
			}
			while(!isCompletePlay) 
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Plays the effect on this transform with the asset path from m_SheetInfo. For a looping
	/// effect with isAutoEnd, the effect ends after autoEndWait seconds unless it stopped earlier;
	/// with the defaults (true, 0) it ends on the first check. With isAutoEnd false, only a tap
	/// ends it.
	/// </summary>
	public IEnumerator PlayLogoEffect(
		BingoEffectType type, 
		bool isAutoEnd = true, 
		float autoEndWait = 0
	)
	{
		var effect = BingoEffectController.PlayEffect(type, this.transform, m_SheetInfo.ToAssetPath(type));

		if (effect.HasLoopState)
		{
			m_TapReceiver.TrySetActive(true);
			m_OnTapReceiver += effect.End;

			if (isAutoEnd)
			{
				float time = Time.time + autoEndWait;
				while(time > Time.time && effect.IsPlaying)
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

			// Unsubscribing keeps later taps from calling End on this effect, which is destroyed
			// just below.
			m_OnTapReceiver -= effect.End;
		}
		else
		{
			while (effect.IsPlaying)
			{
				yield return null;
			}
		}

		Destroy(effect.gameObject);
	}
}
