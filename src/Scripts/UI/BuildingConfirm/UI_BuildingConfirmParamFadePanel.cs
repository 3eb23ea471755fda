/*
 * Cycles through one or more pages that show how a building's parameters change between two
 * levels, fading each page out and the next one in on a timer. Setup turns the before and after
 * building info into lists of ParamInfo and passes each list to CreateFadePage. CreateFadePage
 * reuses a page from paramPageList or instantiates one from the prefab, and it counts the filled
 * pages in pageNum. FadePageCoroutine then loops over pages 0 to pageNum-1, and OnButton jumps to
 * the next page when the panel is tapped. The coroutine is started and stopped by its string name,
 * which Unity needs for StopCoroutine(string) to reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class UI_BuildingConfirmParamFadePanel : MonoBehaviour {
	public enum StatusType {
		None,
		Deck,
		Follow,
		Love,
		Weapon,
		WeaponWarehouse,
		Money,
		Soul,
		CharacterStatus,
	}

	/// <summary>
	/// One row of page data: the before and after values, plus the sprite names and kind that
	/// decide which label layout the page uses.
	/// </summary>
	public class ParamInfo {
		public float prevValue;
		public float nextValue;
		public string imgName;
		public string titleIconName;
		public StatusType paramType;
		public UITownUtility.BuildCharaParamUpWork.StatusUpType statusUpType;
	}

	const float DefaultViewDuration = 1.5f;
	const float fadeInDuration = 0.3f;
	const float fadeOutDuration = 0.3f;
	const float outDuration = 0.3f;
	const float touchFadeDuration = 0.08f;
	/// <summary>
	/// How long a page stays after a tap before the automatic cycle moves on, twice the default
	/// hold of 1.5 s.
	/// </summary>
	const float touchViewDurarion = 3f;

	[SerializeField]
	UI_BuildingConfirmParamPage paramPage = null;
	[SerializeField]
	UI_BuildingConfirmParamPage[] defPages = new UI_BuildingConfirmParamPage[5];
	/// <summary>
	/// Pages in use for the current Setup: the defPages always come first, and instantiated extras
	/// are appended after them.
	/// </summary>
	List<UI_BuildingConfirmParamPage> paramPageList = new List<UI_BuildingConfirmParamPage>();

	float viewDuration = DefaultViewDuration;

	/// <summary>
	/// Number of pages filled by the last Setup; the coroutine and OnButton wrap back to 0 when the
	/// index reaches it.
	/// </summary>
	int pageNum;
	int currentViewPageNum;

	public void Setup(BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo) {
		// null で処理されているであろうケースなので
		// 状態を消して処理して早期リターンしてしまう。
		if (nextInfo == null) {
			gameObject.SetActive(false);
			return;
		}
		BuildingModel.BuildingInfo infoprev = prevInfo;
		BuildingModel.BuildingInfo infonext = nextInfo;
		// With no previous level, the previous info is taken from the next info, so every row
		// shows the same value on both sides.
		if (prevInfo == null) {
			infoprev = nextInfo;
		}
		// Pages from an earlier Setup are recentred and hidden before the list is rebuilt, so any
		// page that is not refilled this time stays off.
		for (int i = 0 ; i < paramPageList.Count; i++) {
			paramPageList[i].SetLocalPositionX(0f);
			paramPageList[i].gameObject.SetActive(false);
		}
		paramPageList.Clear();
		for( int i = 0 ; i < defPages.Length ; i++ ) {
			paramPageList.Add(defPages[i]);
		}

		gameObject.SetActive(true);

		List<ParamInfo> paramInfoList = new List<ParamInfo>();
		// The fixed-stat branches below share this one instance; each page copies it into its
		// labels inside CreateFadePage, so the next branch may overwrite it.
		ParamInfo paramInfo = new ParamInfo();
		pageNum = 0;
		// Each fixed stat gets its own page, and only when the next level grants it (a value above
		// 0). Pages come in this order: deck cost, followers, love, weapon, character stats,
		// money, soul.
		if (0 < infonext.costUp) {
			paramInfo.imgName = "txt_deckcost";
			paramInfo.prevValue = infoprev.costUp;
			paramInfo.nextValue = infonext.costUp;
			paramInfo.paramType = StatusType.Deck;
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		if (0 < infonext.followUp) {
			paramInfo.imgName = "txt_maxfollower";
			paramInfo.prevValue = infoprev.followUp;
			paramInfo.nextValue = infonext.followUp;
			paramInfo.paramType = StatusType.Follow;
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		if (0 < infonext.loveUp) {
			paramInfo.imgName = "txt_heartbonus";
			paramInfo.prevValue = infoprev.loveUp;
			paramInfo.nextValue = infonext.loveUp;
			paramInfo.paramType = StatusType.Love;
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		if (0 < infonext.weaponUp) {
			// A non-zero warehouse id shows the weapon bonus with the warehouse sprite and type
			// instead of the hold limit.
			if( 0 < infonext.warehouseIdForWeaponUp ) {
				paramInfo.imgName = "txt_vault_max";
				paramInfo.prevValue = infoprev.weaponUp;
				paramInfo.nextValue = infonext.weaponUp;
				paramInfo.paramType = StatusType.WeaponWarehouse;
			} else {
				paramInfo.imgName = "txt_maxhold";
				paramInfo.prevValue = infoprev.weaponUp;
				paramInfo.nextValue = infonext.weaponUp;
				paramInfo.paramType = StatusType.Weapon;
			}
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		// Character stat rows are packed three to a page. For example, 7 rows give pages of 3, 3
		// and 1, and the leftover row is flushed after the loop.
		foreach (var paramUp in UITownUtility.CreateBuildCharaParamUpWorkList(null, infoprev, infonext)) {
			ParamInfo buildParamInfo = new ParamInfo();
			buildParamInfo.imgName = paramUp.spriteName;
			buildParamInfo.prevValue = paramUp.prevValue;
			buildParamInfo.nextValue = paramUp.nextValue;
			buildParamInfo.titleIconName = paramUp.titleIconName;
			buildParamInfo.paramType = StatusType.CharacterStatus;
			buildParamInfo.statusUpType = paramUp.statusUpType;
			paramInfoList.Add(buildParamInfo);
			if (paramInfoList.Count == 3) {
				CreateFadePage(paramInfoList);
				paramInfoList.Clear();
			}
		}
		if (0 < paramInfoList.Count) {
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		if (0f < infonext.addMoney) {
			paramInfo.imgName = "txt_production";
			paramInfo.prevValue = infoprev.addMoney;
			paramInfo.nextValue = infonext.addMoney;
			paramInfo.paramType = StatusType.Money;
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}
		if (0f < infonext.addSoul) {
			paramInfo.imgName = "txt_production";
			paramInfo.prevValue = infoprev.addSoul;
			paramInfo.nextValue = infonext.addSoul;
			paramInfo.paramType = StatusType.Soul;
			paramInfoList.Add(paramInfo);
			CreateFadePage(paramInfoList);
			paramInfoList.Clear();
		}

		//一旦停めて初期化
		this.StopCoroutine("FadePageCoroutine");
		for( int i = 0 ; i < paramPageList.Count ; i++ ) {
			paramPageList[i].StopFade();
		}
		currentViewPageNum = 0;
		viewDuration = DefaultViewDuration;
		// Every page is hidden before page 0 is shown, so the view starts with a single page and
		// uses the default 1.5 s hold.
		for( int i = 0 ; i < paramPageList.Count ; i++ ) {
			paramPageList[i].SetPageVisible(false);
		}
		SetPageVisible(currentViewPageNum);
		this.StartCoroutine("FadePageCoroutine");
	}

	/// <summary>
	/// Fills the page at index pageNum. It reuses an existing page when the list has one and
	/// instantiates paramPage otherwise, then parents the page to this panel with an identity local
	/// transform and this object's layer. paramList must not be empty, because the page reads its
	/// first entry.
	/// </summary>
	void CreateFadePage(List<ParamInfo> paramList) {
		UI_BuildingConfirmParamPage page;
		if (paramPageList.Count > pageNum) {
			page = paramPageList[pageNum];
			page.gameObject.SetActive(true);
		} else {
			page = (UI_BuildingConfirmParamPage)Instantiate(paramPage);
			paramPageList.Add(page);
		}
		Transform t = page.transform;
		t.parent = gameObject.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		page.gameObject.layer = gameObject.layer;

		page.SetLocalPositionX(0);
		page.Setup(paramList);

		pageNum++;
	}

	/// <summary>
	/// Each pass holds the current page for viewDuration and fades it out over 0.3 s. It then
	/// advances the index, waits for the fade-out, fades the next page in, and restores the default
	/// hold. With only one page, that page fades out and back in.
	/// </summary>
	IEnumerator FadePageCoroutine() {
		while (true) {
			yield return new WaitForSeconds(viewDuration);
			// Fade Out
			FadePage(currentViewPageNum, 1, 0, fadeOutDuration);
			// Example: with 3 pages, index 2 becomes 3, which equals pageNum, so it wraps to 0.
			if (++currentViewPageNum == pageNum) {
				currentViewPageNum = 0;
			}
			yield return new WaitForSeconds(fadeOutDuration);
			FadePage(currentViewPageNum, 0, 1, fadeInDuration);
			viewDuration = DefaultViewDuration;
		}
	}

	/// <summary>
	/// A fromAlpha below 0 makes each slot start from its tween's current value instead of a fixed
	/// alpha.
	/// </summary>
	public void FadePage(int num, int fromAlpha, int alpha, float duration) {
		paramPageList[num].FadeParam(fromAlpha, alpha, duration);
	}

	void SetPageVisible(int num) {
		paramPageList[num].SetPageVisible(true);
	}

	/// <summary>
	/// A tap restarts the cycle. Every page fades towards 0 from its current alpha in 0.08 s, then
	/// the later call sends the new current page towards 1, and that page holds for 3 s before the
	/// coroutine's first wait ends.
	/// </summary>
	public void OnButton() {
		StopCoroutine("FadePageCoroutine");
		if (++currentViewPageNum == pageNum) {
			currentViewPageNum = 0;
		}
		for (int i = 0; i < paramPageList.Count; i++) {
			FadePage(i, -1, 0, touchFadeDuration);
		}
		viewDuration = touchViewDurarion;
		FadePage(currentViewPageNum, -1, 1, touchFadeDuration);
		StartCoroutine("FadePageCoroutine");
	}

	/// <summary>
	/// Stops the cycle and any running fades when the panel is disabled, leaving each page at the
	/// alpha it had reached.
	/// </summary>
	void OnDisable() {
		StopCoroutine("FadePageCoroutine");
		for (int i = 0; i < paramPageList.Count; i++) {
			paramPageList[i].StopFade();
		}
	}

	/// <summary>
	/// Passes the call to each page so their label grids are laid out again.
	/// </summary>
	public void LabelReposition() {
		for (int i = 0; i < paramPageList.Count; i++) {
			paramPageList[i].LabelReposition();
		}
	}
}
