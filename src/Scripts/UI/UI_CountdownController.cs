/*
 * Plays a countdown-calendar bonus presentation. Open registers the touch handler and starts
 * OpenImp, which blocks UI input and loads the scene prefab and its resources. It then builds the
 * calendar UI, wires the character animation events, places the bonus item and plays the
 * animations. A touch sets m_SkipInput, but playback only stops early once an animation event has
 * set m_EnableSkip. Afterwards a dialog lists the campaign bonuses, and its answer runs Close,
 * which restores shared state and calls onComplete with OnDestroy appended for cleanup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_CountdownController : MonoBehaviour
{
	/// <summary>
	/// BGM volume rate applied just before the animations start; OnDestroy sets it back to 1.
	/// </summary>
	private const float   BGM_VOL    = 0.2f;

	/// <summary>
	/// Default sound effect names, used when the bonus has no seName value.
	/// </summary>
	private const string  SE_NAME_START = "dl_calendar_start";
	private const string  SE_NAME_CHANGE = "dl_calendar_change";
	
	/// <summary>
	/// Set on GraphicsManager for the whole presentation; Close calls ResetLightDirection.
	/// </summary>
	private static readonly Vector4 LIGHT_DIRECTION = new Vector4(-0.5f, 1, 1, 0);
	
	private GameObject          m_CountDownObj;

	private GameObject          m_CalendarBase;

	private Transform           m_CalendarRoot;
	private GameObject          m_EffectRoot;
	private GameObject          m_BonusItemRoot;
	private Animation           m_CalendarAnim;
	private Animation           m_CalendarTriggerAnim;
	private Animation           m_CompleteAnim;
	private UISprite            m_CalendarTop;
	private UISprite            m_CalendarBottom;
	/// <summary>
	/// Found as "BottomParts1" to "BottomParts4", and all four get the same sprite.
	/// </summary>
	private UISprite[]          m_CalendarBottomParts = new UISprite[4];
	/// <summary>
	/// Index 0 holds the ones digit and index 1 the tens digit, so only the last two digits of a
	/// count are shown.
	/// </summary>
	private UISprite[]          m_CalendarNumNow = new UISprite[2];
	private UISprite[]          m_CalendarNumNext = new UISprite[2];
	private UITexture           m_CalendarComplete;
	
	private string  			m_SeNameStart;
	private string  			m_SeNameChange;
	
	/// <summary>
	/// Skipping needs both flags: this one is set by the character's animation event, and
	/// m_SkipInput by any touch-up.
	/// </summary>
	private bool                m_EnableSkip = false;
	private bool                m_SkipInput = false;

	public void Open(DailyBonusModel.CountdownBonus countdownBonus, Action onComplete)
	{
		if( countdownBonus != null )
		{
			// OnDestroy is appended after the caller's delegate, so the caller's callback runs
			// first and cleanup follows; if onComplete is null, the chain is just OnDestroy.
			onComplete += OnDestroy;
			Gesture.onTouchUpE += OnTouchUp;
			StartCoroutine(OpenImp(countdownBonus, onComplete));
		} 
		else if( onComplete != null )
		{
			// With no bonus, nothing is loaded or registered and the callback runs at once.
			onComplete();
		}
	}

	private IEnumerator OpenImp(DailyBonusModel.CountdownBonus countdownBonus, Action onComplete)
	{
		// The full-screen collider with a hidden sprite blocks touches to the UI underneath until
		// Close turns it off.
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<GraphicsManager>.I.SetLightDirection(LIGHT_DIRECTION);
		
		// The callback parents the prefab under this object and resets its transform, because
		// later searches for "Character", "EffectRoot", "BonusItemRoot" and "BonusItem" run under
		// this transform.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(AssetModel.CountdownCalendar.GetMainAssetPath(countdownBonus.prefabName), this, (asset) =>
			{
			    m_CountDownObj = Instantiate(asset.asset) as GameObject;
			    m_CountDownObj.transform.parent = transform;
			    m_CountDownObj.transform.position = new Vector3(0,0,0);
			    m_CountDownObj.transform.localPosition = new Vector3(0,0,0);
			    m_CountDownObj.transform.localScale = new Vector3(1,1,1);
			    m_CountDownObj.transform.localRotation = Quaternion.identity;
				}));
		
		// Order matters: InitUI uses synchronous Load on the assets fetched here, and
		// InitAnimations needs the m_CalendarRoot that InitUI sets.
		yield return StartCoroutine(LoadResources(countdownBonus));
		
		yield return StartCoroutine(InitUI(countdownBonus));

		yield return StartCoroutine(InitAnimations(countdownBonus));
		
		yield return StartCoroutine(LoadBonusItem(countdownBonus));
		
		Singleton<SoundManager>.I.SetBGMVolumeRate(BGM_VOL);
		
		yield return StartCoroutine(PlayAnimations(countdownBonus));
		
		// Each bonus name ends with a newline; for bonuses "A" and "B" the dialog text is the
		// comment, a blank line, then "A\nB\n".
		string msgBonus = string.Empty;
		for(int i = 0; i < countdownBonus.getCampaignBonus.Count; i++)
		{
			msgBonus += string.Format("{0}\n", countdownBonus.getCampaignBonus[i].name);
		}
		
		string campBonus = string.Format("{0}\n\n{1}",
										 countdownBonus.campaignComment,
										 msgBonus);
		
		// Close starts from the dialog callback whatever the result, so the presentation ends only
		// after the dialog is answered.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, campBonus, (r) =>
			{
				StartCoroutine(Close(onComplete));
			}, false);
		
	}
	
	private IEnumerator LoadResources(DailyBonusModel.CountdownBonus countdownBonus)
	{
		List<string> paths = new List<string>();

		paths.Add(AssetModel.CountdownCalendar.GetUIAssetPath());
		paths.Add(AssetModel.CountdownCalendar.GetNumAtlasAssetPath(countdownBonus.eventName));
		paths.Add(AssetModel.CountdownCalendar.GetCalendarAtlasAssetPath(countdownBonus.eventName));
		paths.Add(AssetModel.CountdownCalendar.GetCompleteTextureAssetPath(countdownBonus.eventName));
		
		// Must run before the sound paths are added, because it fills m_SeNameStart and
		// m_SeNameChange.
		SetSeNamePaths(countdownBonus);
		paths.Add(AssetModel.Sound.GetAssetPath(m_SeNameStart));
		paths.Add(AssetModel.Sound.GetAssetPath(m_SeNameChange));
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	private void SetSeNamePaths(DailyBonusModel.CountdownBonus countdownBonus)
	{
		// A non-empty seName is split on '|': the first part becomes the start sound and the
		// second the change sound, as in "x|y".
		string[] seNames = new string[2];
		if(!string.IsNullOrEmpty(countdownBonus.seName))
		{
			seNames = countdownBonus.seName.Split('|');
		}
		else
		{
			seNames[0] = SE_NAME_START;
			seNames[1] = SE_NAME_CHANGE;
		}
		
		m_SeNameStart = seNames[0];
		m_SeNameChange = seNames[1];
	}

	private IEnumerator InitUI(DailyBonusModel.CountdownBonus countdownBonus)
	{
		// Load here is synchronous and relies on LoadResources having fetched this asset. The UI
		// is parented under UIRoot rather than this object, so Close destroys it separately.
		m_CalendarBase = Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.CountdownCalendar.GetUIAssetPath())) as GameObject;
		m_CalendarBase.transform.SetParent(Singleton<UIManager>.I.UIRoot.transform);
		m_CalendarBase.transform.localScale = new Vector3(1,1,1);
		m_CalendarBase.transform.localPosition = new Vector3(0,0,0);
		m_CalendarBase.transform.localRotation = Quaternion.identity;
		m_CalendarRoot = Util.SearchTransform(m_CalendarBase.transform, "Root");

		yield return StartCoroutine(InitUIParts(countdownBonus));
	}
	
	private IEnumerator InitUIParts(DailyBonusModel.CountdownBonus countdownBonus)
	{
		m_CalendarTop = Util.SearchTransform(m_CalendarRoot.transform, "TopBG").GetComponent<UISprite>();
		m_CalendarBottom = Util.SearchTransform(m_CalendarRoot.transform, "BottomBG").GetComponent<UISprite>();
		for(int i = 0; i < m_CalendarNumNow.Length; i++)
		{
			m_CalendarNumNow[i] = Util.SearchTransform(m_CalendarRoot.transform, "NumNow" + (i + 1)).GetComponent<UISprite>();
			m_CalendarNumNext[i] = Util.SearchTransform(m_CalendarRoot.transform, "NumNext" + (i + 1)).GetComponent<UISprite>();
			
			while (m_CalendarNumNow[i] == null || m_CalendarNumNext[i] == null)
				yield return null;
		}
		m_CalendarComplete = Util.SearchTransform(m_CalendarRoot.transform, "Complete").GetComponent<UITexture>();
		for(int i = 0; i < m_CalendarBottomParts.Length; i++)
		{
			m_CalendarBottomParts[i] = Util.SearchTransform(m_CalendarRoot.transform, "BottomParts" + (i + 1)).GetComponent<UISprite>();
		}

		while (m_CalendarTop == null || m_CalendarBottom == null)
			yield return null;
		
		// The current page shows count + 1 and the next page shows count. For count 9, numNow is
		// [0,1] ("10") and numNext is [9,0], giving sprites eventName_Num9 and eventName_Num0
		// ("09").
		int nextRestDay = countdownBonus.count;
		int nowRestDay = nextRestDay + 1;
		int[] numNow = new int[m_CalendarNumNow.Length];
		int[] numNext = new int[m_CalendarNumNext.Length];
		
		UIAtlas NumAtlas = (Singleton<ResourceManager>.I.Load(AssetModel.CountdownCalendar.GetNumAtlasAssetPath(countdownBonus.eventName)) as GameObject).GetComponent<UIAtlas>();
		for(int i = 0; i < m_CalendarNumNow.Length; i++)
		{
			numNow[i] = nowRestDay % 10;
			numNext[i] = nextRestDay % 10;
			
			nowRestDay /= 10;
			nextRestDay /= 10;
			
			m_CalendarNumNow[i].atlas = NumAtlas;
			m_CalendarNumNow[i].spriteName = countdownBonus.eventName + "_Num" + numNow[i];
			
			m_CalendarNumNext[i].atlas = NumAtlas;
			m_CalendarNumNext[i].spriteName = countdownBonus.eventName + "_Num" + numNext[i];
			// The next digits stay hidden until the character's countdown event swaps them in.
			m_CalendarNumNext[i].gameObject.SetActive(false);
		}
		
		UIAtlas CalendarAtlas = (Singleton<ResourceManager>.I.Load(AssetModel.CountdownCalendar.GetCalendarAtlasAssetPath(countdownBonus.eventName)) as GameObject).GetComponent<UIAtlas>();
		m_CalendarTop.atlas = CalendarAtlas;
		m_CalendarTop.spriteName = countdownBonus.eventName + "_TopBG";
		m_CalendarBottom.atlas = CalendarAtlas;
		m_CalendarBottom.spriteName = countdownBonus.eventName + "_BottomBG";
		for(int i = 0; i < m_CalendarBottomParts.Length; i++)
		{
			m_CalendarBottomParts[i].atlas = CalendarAtlas;
			m_CalendarBottomParts[i].spriteName = countdownBonus.eventName + "_BottomParts";
		}
		
		m_CalendarComplete.mainTexture = Singleton<ResourceManager>.I.Load(AssetModel.CountdownCalendar.GetCompleteTextureAssetPath(countdownBonus.eventName)) as Texture2D;
		// The complete texture stays hidden unless the last-day branch of
		// CountdownCalendarChangeNumbers shows it.
		m_CalendarComplete.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Called from the character's countdown animation event. It hides the current digits, then
	/// either shows the next digits or, on the last day, activates and plays the complete
	/// animation.
	/// </summary>
	private void CountdownCalendarChangeNumbers(bool isLastDay)
	{
		for(int i = 0; i < m_CalendarNumNow.Length; i++)
		{
			m_CalendarNumNow[i].gameObject.SetActive(false);
		}
		
		if(isLastDay)
		{
			m_CompleteAnim.gameObject.SetActive(true);
			m_CompleteAnim.Play();
		}
		else
		{
			for(int i = 0; i < m_CalendarNumNext.Length; i++)
			{
				m_CalendarNumNext[i].gameObject.SetActive(true);
			}
		}
	}
	
	private IEnumerator LoadBonusItem(DailyBonusModel.CountdownBonus countdownBonus)
	{
		// The same prefab path is used whatever the bonus contents are.
		string bonusItemPath = "Shop/Prefabs/crystal.prefab";
		
		List<string> paths = new List<string>();
		paths.Add(bonusItemPath);

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
		
		for(int i = 0; i < paths.Count; i++)
		{
			// resultに出てくるcrystalをAnimation対象オブジェクトの子に設置する
			GameObject obj = Instantiate(Singleton<ResourceManager>.I.Load(paths[i])) as GameObject;
			// The item goes under "BonusItem", which is a different node from m_BonusItemRoot
			// ("BonusItemRoot"); that root is what gets shown and hidden.
			obj.transform.parent = Util.SearchTransform(transform, "BonusItem").transform;
			obj.transform.localScale = new Vector3(1,1,1);
			obj.transform.localPosition = new Vector3(0,0,0);
			obj.transform.localRotation = Quaternion.identity;
			
			// 設置するオブジェクトの親のレイヤーを調べて同じレイヤーを全部の子に設定する
			Util.SetLayerInChildren(obj.transform, obj.transform.parent.gameObject.layer);
		}
	}
	
	private IEnumerator InitAnimations(DailyBonusModel.CountdownBonus countdownBonus)
	{
		m_CalendarAnim = m_CalendarRoot.GetComponent<Animation>();
		m_CalendarTriggerAnim = Util.SearchTransform(transform, "Character").GetComponent<Animation>();
		m_CompleteAnim = Util.SearchTransform(m_CalendarRoot.transform, "Complete").GetComponent<Animation>();
		m_EffectRoot = Util.SearchTransform(transform, "EffectRoot").gameObject;
		m_BonusItemRoot = Util.SearchTransform(transform, "BonusItemRoot").gameObject;

		while(m_CalendarAnim == null || m_CalendarTriggerAnim == null || m_BonusItemRoot == null || m_CompleteAnim == null)
			yield return null;

		
		// The character stays hidden until PlayAnimations activates it after the calendar's entry
		// animation.
		m_CalendarTriggerAnim.gameObject.SetActive(false);
		// The countdown event plays the change sound, reveals the bonus item and flips the page,
		// treating count 0 as the last day.
		m_CalendarTriggerAnim.GetComponent<CountdownCharaEvent>().OnCountdownAction = (obj) =>
		{
			Singleton<SoundManager>.I.PlaySplitSE(m_SeNameChange);
			m_BonusItemRoot.SetActive(true);
			CountdownCalendarChangeNumbers(countdownBonus.count == 0);
		};
		
		m_CalendarTriggerAnim.GetComponent<CountdownCharaEvent>().OnEnableCountdownSkipAction = (obj) =>
		{
			// スキップ可能な状態になったので、テロップ読了時にスキップ可能にする
			m_EnableSkip = true;
		};
	}
	
	private IEnumerator PlayAnimations(DailyBonusModel.CountdownBonus countdownBonus)
	{
		Singleton<SoundManager>.I.PlaySplitSE(m_SeNameStart);
		if(m_EffectRoot != null)
		{
			m_EffectRoot.SetActive(true);
		}
		m_CalendarAnim.Play("in_calendar");
		
		// The character starts only after the calendar's in_calendar animation has finished.
		while (m_CalendarAnim.isPlaying) { yield return null; }
		m_CalendarTriggerAnim.gameObject.SetActive(true);
		m_CalendarTriggerAnim.Play("in");
		
		// Waits while either the character or the complete animation plays. m_SkipInput is never
		// cleared, so a touch made before skipping was enabled still ends the wait as soon as
		// m_EnableSkip turns true.
		while (m_CalendarTriggerAnim.isPlaying || m_CompleteAnim.isPlaying)
		{
			if(m_EnableSkip && m_SkipInput)
			{
				break;
			}
			yield return null;
		}
		
		// The character is hidden whether the animations finished or were skipped.
		m_CalendarTriggerAnim.gameObject.SetActive(false);
	}
	
	private IEnumerator Close(Action onComplete)
	{
		// The bonus item is hidden before the exit animation so it does not stay on screen during
		// out_calendar.
		m_BonusItemRoot.SetActive(false);
		
		m_CalendarAnim.Play("out_calendar");
		while (m_CalendarAnim.isPlaying) { yield return null; }
		
		// This destroys only the UI instance under UIRoot; m_CountDownObj stays a child of this
		// object.
		Destroy(m_CalendarBase.gameObject);
		
		Singleton<GraphicsManager>.I.ResetLightDirection();
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		if (onComplete != null) { onComplete(); }
	}
	
	/// <summary>
	/// Runs at the end of the onComplete chain and again as Unity's message when this component is
	/// destroyed. The IsValid check skips Unload when the ResourceManager singleton is no longer
	/// valid.
	/// </summary>
	private void OnDestroy()
	{
		Singleton<SoundManager>.I.SetBGMVolumeRate(1.0f);
		Gesture.onTouchUpE -= OnTouchUp;
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	
	/// <summary>
	/// Any touch-up anywhere sets the flag, and the position is ignored.
	/// </summary>
	private void OnTouchUp(Vector2 pos)
	{
		m_SkipInput = true;
	}
}
