/*
 * Plays the paged trading-card reward reveal. Cards are queued one at a time with their box asset.
 * For one page of up to nine, the boxes drop in, open, and the card icons move into their result
 * slots. Each queued card is wrapped in a TreasureBoxAnimation that holds its icon, its
 * instantiated box and the layout data chosen for it. Setup must run for a page before Open, and
 * Clear destroys only that page's objects. Icons stay untappable until the sequence ends; after
 * that, a tap opens a detail UI and hides the icon root until the UI closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UI_ResultGetSpBox))]
public class UI_SpBoxTradingCardAnimation : MonoBehaviour, ISpBoxAnimation
{
	/// <summary>
	/// Spacing of the multi-card grid: column i % 3 gives X of -400, 0 or 400, and row i / 3 gives
	/// Z of 450, 900 or 1350.
	/// </summary>
	const int X_GRID = 400;
	const int Z_GRID = 450;
	const int Y_POSITION = -400;

	/// <summary>
	/// Cards per page; Setup and HasNext both slice animationList in blocks of this size.
	/// </summary>
	const int PAGE_NUM = 9;
	const int cullingSE = 3;

	/// <summary>
	/// Pose of the box root when a page holds zero or one card.
	/// </summary>
	static readonly Vector3 TREASURE_ROOT_SINGLE_POSITION = new Vector3 (0.0f, 150.0f, 1200.0f);
	static readonly Quaternion TREASURE_ROOT_SINGLE_ROTATION = Quaternion.Euler (350.0f, 16.3f, 355.0f);

	/// <summary>
	/// Pose of the box root when a page holds two or more cards.
	/// </summary>
	static readonly Vector3 TREASURE_ROOT_MULTI_POSITION = new Vector3 (-130.0f, 0.0f, 1200.0f);
	static readonly Quaternion TREASURE_ROOT_MULTI_ROTATION = Quaternion.Euler (335.0f, 15.0f, 355.0f);

	/// <summary>
	/// Pose the root tweens to in PlayResultAnimation, only when more than one card is shown.
	/// </summary>
	static readonly Vector3 TREASURE_ROOT_RESULT_POSITION = new Vector3 (0.0f, -200.0f, 1600.0f);
	static readonly Quaternion TREASURE_ROOT_RESULT_ROTATION = Quaternion.Euler (305.0f, 0.0f, 0.0f);

	[SerializeField]
	GameObject m_TreasureRoot;
	[SerializeField]
	UI_TradingCardIcon m_Icon;
	[SerializeField]
	Transform m_IconRoot;
	[SerializeField]
	UI_TradingCardDetail m_TradingCardDetail;

	/// <summary>
	/// 開封演出の簡易版のやつのやつ
	/// </summary>
	bool isShortAnim;

	[SerializeField]
	IconAnimationData m_IconAnimationSingle = new IconAnimationData ();

	/// <summary>
	/// Per-slot layout for multi-card pages; Setup reads entries 0 to page count minus one, by the
	/// card's position on the page.
	/// </summary>
	[SerializeField]
	IconAnimationData[] m_IconAnimationMulti = new IconAnimationData[10];

	/// <summary>
	/// Every queued card, in the order added; currentAnimationList is the slice for the page being
	/// shown.
	/// </summary>
	List<TreasureBoxAnimation> animationList = new List<TreasureBoxAnimation> ();
	List<TreasureBoxAnimation> currentAnimationList = new List<TreasureBoxAnimation> ();

	[System.Serializable]
	public class IconAnimationData
	{
		[Tooltip ("開封演出時の表示位置")]
		public Vector3 openPosition;
		[Tooltip ("開封演出時後のスケール")]
		public float openScale;
		[Tooltip ("結果を並べる時の表示位置")]
		public Vector3 resultPosition;
		[System.NonSerialized]
		public float resultScale = 0.9f;
	}
	
	public class TreasureBoxAnimation
	{
		Object boxAsset;

		public GameObject treasureBox;
		public GameObject icon;
		public IconAnimationData animationData;

		public TreasureBoxAnimation(Object boxAsset, GameObject icon)
		{
			this.boxAsset = boxAsset;
			this.icon = icon;
		}

		static readonly Vector3 OFFSET_BASE = new Vector3 (0.0f, -80.0f, 0.0f);
		static readonly Vector3 SCALE_BASE = new Vector3 (1.0f, (float)1.0f, (float)1.0f);
		static readonly Vector3 REVERSE_SCALE_BASE = new Vector3 (-1.0f, 1.0f, 1.0f);

		public void Setup(IconAnimationData animationData, bool isSingle)
		{
			this.animationData = animationData;

			// X scale starts at zero, so the icon is edge-on; PlayOpenAnimation widens it to a
			// mirrored scale and then to a normal one.
			icon.transform.localScale = new Vector3 (0.0f, animationData.openScale, 1.0f);
			// The single layout starts the icon 160 below openPosition and the multi layout starts
			// it 80 below; the open tween then lifts it into place.
			Vector3 offset = isSingle ? (OFFSET_BASE * 2) : OFFSET_BASE;
			icon.transform.localPosition = animationData.openPosition + offset;
			this.animationData.resultScale = isSingle ? 1.0f : 0.9f;

			// The box exists only after Setup, so the layout loop in the outer Setup and
			// PlayDropAnimation depend on this call.
			treasureBox = (GameObject)GameObject.Instantiate (boxAsset);
		}

		public IEnumerator PlayOpenAnimation(float duration, float delay, bool isShort)
		{
			// Waits out the delay by subtracting each frame's deltaTime.
			float timer = delay;
			while (timer > 0.0f) {
				timer -= Time.deltaTime;
				yield return null;
			}
			PlayTreasureBoxAnimationImpl("OPEN");
			icon.SetActive(true);


			if (!isShort) {

				// Example: with a duration of 0.3, the icon scales to its mirrored size in 0.1 and
				// moves over 0.2; then it scales back over 0.2, so the scale finishes at 0.3.
				float durationUnit = duration / (float)3.0f;
				TweenScale.Begin (icon, durationUnit, REVERSE_SCALE_BASE * animationData.openScale);
				TweenPosition.Begin (icon, durationUnit * 2.0f, animationData.openPosition);
			
				yield return new WaitForSeconds (durationUnit);
			
				TweenScale.Begin (icon, durationUnit * 2.0f, SCALE_BASE * animationData.openScale);

			} else {

				// The short path uses a fixed 0.2 seconds and ignores duration.
				TweenScale.Begin (icon, 0.2f, SCALE_BASE * animationData.openScale);
				TweenPosition.Begin (icon, 0.2f, animationData.openPosition);
			}
		}

		public IEnumerator PlayDropAnimation(float delay, bool isPlaySound)
		{
			float timer = delay;
			while (timer > 0.0f) {
				timer -= Time.deltaTime;
				yield return null;
			}

			if (isPlaySound) {
				Singleton<SoundManager>.I.Play (SoundManager.SE.dungeon_result_treasure);
			}
			
			PlayTreasureBoxAnimationImpl("DROP");
		}

		void PlayTreasureBoxAnimationImpl(string clipName)
		{
			treasureBox.SetActive(true);
			// Uses the legacy Animation component, so the box asset must carry clips named OPEN
			// and DROP.
			treasureBox.animation.Play(clipName);
		}

		public void PlayResultIconAnimation(float duration)
		{
			icon.SetActive(true);
			// Moves the icon to its result slot, at the scale Setup chose.
			TweenScale.Begin (icon, duration, SCALE_BASE * animationData.resultScale);
			TweenPosition.Begin (icon, duration, animationData.resultPosition);
		}

		/// <summary>
		/// Destroys this card's icon and box and drops its references; after this, the icon field
		/// is null.
		/// </summary>
		public void Clear()
		{
			if (icon != null) {
				GameObject.Destroy (icon);
				icon = null;
			}
			if (treasureBox != null) {
				GameObject.Destroy (treasureBox);
				treasureBox = null;
			}
			boxAsset = null;
			animationData = null;
		}
	}

	public UI_ResultGetSpBox.SP_BOX_TYPE GetType()
	{
		return UI_ResultGetSpBox.SP_BOX_TYPE.TRADING_CARD;
	}

	/// <summary>
	/// Does nothing for this box type.
	/// </summary>
	public IEnumerator AddListItemData(Object boxAsset, QuestCompleteModel.RewardInfo rewardInfo)
	{
		yield break;
	}

	public void AddListTextureData(Object _boxAsset, Texture2D _texture, QuestCompleteModel.OtherRewardInfo _rewards)
	{
		//	WCAT転生後は一枚絵演出ないのでなにもしない
	}

	public void AddListItemData(Object boxAsset, SpecialTreasurePresentInfo info)
	{
		// Clones the template icon under m_IconRoot at unit scale and the origin; it stays active
		// only while its components are configured.
		GameObject iconObj = (GameObject)GameObject.Instantiate (m_Icon.gameObject);

		iconObj.transform.parent = m_IconRoot;
		iconObj.transform.localScale = Vector3.one;
		iconObj.transform.localPosition = Vector3.zero;

		iconObj.SetActive (true);

		UI_TradingCardIcon icon = iconObj.GetComponentInChildren<UI_TradingCardIcon> ();
		icon.SetParam (info);
		icon.SetTapHandler (OnTapIcon);
		// Taps stay off until StartTreasureBoxAnimation finishes.
		icon.SetTapEnable (false);

		UI_NewIconController newIconController = iconObj.GetComponentInChildren<UI_NewIconController> ();
		newIconController.Show (info.IsNew ());

		iconObj.SetActive (false);

		TreasureBoxAnimation animation = new TreasureBoxAnimation(boxAsset, iconObj);
		animationList.Add (animation);
	}

	/// <summary>
	/// Opens the detail UI for the tapped card and hides every icon while it is shown;
	/// OnCloseDetailUI shows them again.
	/// </summary>
	void OnTapIcon(UI_TradingCardIcon tradingCardIcon)
	{
		TradingCardDetailModel.Param param = tradingCardIcon.GetDetailParam ();

		m_TradingCardDetail = UI_Util.CreateUI<UI_TradingCardDetail> (Singleton<UIManager>.I.SystemGUIParent.transform,
		                                                              "TradingCard/UI_TradingCardDetail");
		m_TradingCardDetail.SetCloseHandler (OnCloseDetailUI);
		m_TradingCardDetail.SetInfo (param);
		m_TradingCardDetail.Setup ();

		m_IconRoot.gameObject.SetActive (false);

		Singleton<SoundManager>.I.Play (SoundManager.SE.decide);
	}

	void OnCloseDetailUI(UI_TradingCardDetail detailUI)
	{
		m_IconRoot.gameObject.SetActive (true);
		ObjectReleaser.Release (m_TradingCardDetail);
	}

	public void Init()
	{
		// Hides the template so that only the clones made in AddListItemData appear.
		m_Icon.gameObject.SetActive(false);
	}

	public void Open(System.Action onComplete = null)
	{
		StartCoroutine(StartTreasureBoxAnimation(onComplete));
	}

	/// <summary>
	/// Example: with 20 cards, page 2 starts at 18 and takes Min(9, 2) = 2 cards; the start must
	/// not pass the card count, or GetRange throws.
	/// </summary>
	public void Setup(int currentPage)
	{
		int start = PAGE_NUM * currentPage;
		//	最後のページかどうかで、要素数が変わるだろう
		currentAnimationList = animationList.GetRange (start, Mathf.Min (PAGE_NUM, animationList.Count - start));

		if (currentAnimationList.Count > 1) {
			m_TreasureRoot.transform.localPosition = TREASURE_ROOT_MULTI_POSITION;
			m_TreasureRoot.transform.localRotation = TREASURE_ROOT_MULTI_ROTATION;
			for (int i = 0; i < currentAnimationList.Count; i++) {
				currentAnimationList [i].Setup (m_IconAnimationMulti [i], false);
			}
		} else {
			m_TreasureRoot.transform.localPosition = TREASURE_ROOT_SINGLE_POSITION;
			m_TreasureRoot.transform.localRotation = TREASURE_ROOT_SINGLE_ROTATION;
			for (int i = 0; i < currentAnimationList.Count; i++) {
				currentAnimationList [i].Setup (m_IconAnimationSingle, true);
			}
		}

		for (int i = 0; i< currentAnimationList.Count; i++) {
			Transform tr = currentAnimationList [i].treasureBox.transform;
			tr.parent = m_TreasureRoot.transform;
			// Each box is placed at 300 times scale and unrotated under the root, on the 3D UI
			// layer.
			tr.localScale = new Vector3 (300.0f, 300.0f, 300.0f);
			tr.localEulerAngles = Vector3.zero;
			Util.SetLayerInChildren (tr, LayerMask.NameToLayer ("WCAT_UI (3D)"));

			float X = 0.0f;
			float Z = 0.0f;
			if (currentAnimationList.Count == 1) {
				X = 0.0f;
				Z = 0.0f;
			} else {
				// Example: card i = 4 sits at X 0 and Z 900, the middle of the second row.
				X = X_GRID * ((i % 3) - 1);
				Z = Z_GRID * ((i / 3) + 1);
			}
			tr.localPosition = new Vector3 (X, Y_POSITION, Z);
			// Stays hidden until its DROP clip starts.
			tr.gameObject.SetActive (false);
		}
	}

	IEnumerator StartTreasureBoxAnimation(System.Action onComplete)
	{
		float waitSec = PlayDropAnimationAll (0.5f);
		// Waits for the latest drop, which is the clip length plus that card's random delay.
		yield return new WaitForSeconds (waitSec);
		
		if(!isShortAnim)
		{
			waitSec = PlayOpenAnimationAll (0.3f, 0.5f);

			// With a duration of 0.3 and a delay of 0.5, opening ends by 0.8; with the extra 0.5,
			// the wait is 1.3 seconds.
			yield return new WaitForSeconds (waitSec + 0.5f);
			
			waitSec = PlayResultAnimation (0.2f);
			
			yield return new WaitForSeconds (waitSec);
		}
		else
		{
			// The short path does not wait, so taps are enabled while the 0.2-second tweens are
			// still running.
			PlayOpenShortAnimationAll();
		}
		
		for (int i = 0; i < currentAnimationList.Count; i++) {
			UI_TradingCardIcon tradingCardIcon = currentAnimationList[i].icon.GetComponent<UI_TradingCardIcon>();
			tradingCardIcon.SetTapEnable(true);
		}
		
		if (onComplete != null) {
			onComplete();
		}
	}

	float PlayResultAnimation(float duration)
	{
		if (currentAnimationList.Count > 1) {
			TweenPosition.Begin (m_TreasureRoot, duration, TREASURE_ROOT_RESULT_POSITION);
			TweenRotation.Begin (m_TreasureRoot, duration, TREASURE_ROOT_RESULT_ROTATION);
		}

		for (int i = 0; i < currentAnimationList.Count; i++) {
			currentAnimationList [i].PlayResultIconAnimation (duration);
		}

		return duration;
	}

	float PlayOpenAnimationAll(float duration, float delay)
	{
		m_IconRoot.gameObject.SetActive (true);

		float openEndTime = 0.0f;
		for (int i = 0; i < currentAnimationList.Count; i++) {
			currentAnimationList [i].icon.SetActive (true);

			// Staggers the cards so that the first waits longest and the last waits zero: with
			// three cards and a delay of 0.5, the waits are 0.333, 0.167 and 0.
			float waitSec = delay * (1.0f - ((float)(i + 1) / (float)(currentAnimationList.Count)));

			StartCoroutine (currentAnimationList [i].PlayOpenAnimation (duration, waitSec, false));
			// Always duration + delay, an upper bound on every card's finish.
			openEndTime = Mathf.Max (openEndTime, duration + delay);
		}
		return openEndTime;
	}

	void PlayOpenShortAnimationAll()
	{
		m_IconRoot.gameObject.SetActive (true);
	
		for (int i = 0; i < currentAnimationList.Count; i++) {
			currentAnimationList [i].icon.SetActive (true);
	
			StartCoroutine (currentAnimationList [i].PlayOpenAnimation (0f, 0f, true));
		}
	}

	float PlayDropAnimationAll(float randomWaitSec)
	{
		if(currentAnimationList.Count < 2)
		{
			randomWaitSec = 0.0f;
		}
		
		float dropEndTime = 0.0f;
		for(int i = 0; i < currentAnimationList.Count; i++)
		{
			float waitSec = Random.value * randomWaitSec;
			
			// The drop sound plays only for cards 0, 3 and 6 of a page.
			StartCoroutine(currentAnimationList[i].PlayDropAnimation(waitSec, i % 3 == 0));
			
			Animation animation = currentAnimationList[i].treasureBox.animation;
			dropEndTime = Mathf.Max (dropEndTime, animation.GetClip("DROP").length + waitSec);
		}
		return dropEndTime;
	}

	public bool HasNext(int currentPage)
	{
		// Example: with 9 cards, page 0 gives 9 > 9, which is false; with 10 cards, it is true.
		return animationList.Count > PAGE_NUM * (currentPage + 1);
	}

	public void Clear()
	{
		// Destroys only the current page's objects; animationList keeps its wrappers.
		foreach (var animation in currentAnimationList) {
			animation.Clear ();
		}
		currentAnimationList.Clear ();
	}
}
