/*
 * Plays the step-by-step result screen for an area-score quest. Init stores the completion result
 * and theme, then Open runs one coroutine that does the following in order: it slides the window
 * in, lists the cleared bonus missions, counts up the quest score and counts the running total
 * across reward thresholds. It then optionally shows a rank-up logo, waits for OK, slides the
 * window out and invokes the close callback. The total count-up is a chain: StarTotalCountUp
 * tweens to the next threshold, then OnCompleteTotalCountUp either starts ShowBorderOver, which
 * advances idxAchieveScore and counts again, or clears waitStep so the coroutine resumes. A
 * background tap sets auto_skip and completes tweens named iTweenSkipOK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class UI_ResultEventBoardQuest : MonoBehaviour {

	/// <summary>
	/// Each asset path is built as base folder + theme + "/" + file name, so strThemePath from Init
	/// selects the theme's subfolder.
	/// </summary>
	const string PATH_LOGO = "Logo/Prefabs/AreaScoreAchieve/";
	const string PATH_LOGO_RANKUP = "logo_explore_S_F.prefab";
	const string PATH_LOGO_RANKUPQUEST = "logo_explore_S_test_F.prefab";
	const string PATH_TEX = "TexturesDL/Quest/AreaScoreAchieve/";
	const string PATH_TEX_TOP = "logo.png";
	const string PATH_TEX_RESULT_ICON = "icn_score.png";
    
	[SerializeField]
	private GameObject m_WindowObj;

	[SerializeField]
	private UITexture m_TextureTop;//上部ロゴ
	[SerializeField]
	private UILabel m_LabelLocationName;//ダンジョン名
	[SerializeField]
	private UILabel m_LabelQuestName;//クエスト名

	[SerializeField]
	private GameObject m_PlaceQuestResult;

	[SerializeField]
	private GameObject m_PlaceBonus;
	[SerializeField]
	private UILabel m_LabelBonusText;
	[SerializeField]
	private UILabel m_LabelBonusValue;
	
	[SerializeField]
	private GameObject m_PlaceQuestScore;
	[SerializeField]
	private UITexture m_TextureScoreIcon;
	[SerializeField]
	private UILabel m_LabelScore;
	
	[SerializeField]
	private GameObject m_PlaceTotal;
	[SerializeField]
	private GameObject m_PlaceTotalNoNext;
	[SerializeField]
	private GameObject m_PlaceTotalNextValue;
	/// <summary>
	/// One sprite per rank; setBoard activates only the entry whose index equals the current rank,
	/// so a rank outside the array shows none.
	/// </summary>
	[SerializeField]
	private UISprite[] m_Grade;
	[SerializeField]
	private UILabel m_LabelTotalScore;
	[SerializeField]
	private UISlider m_SliderGauge;
	[SerializeField]
	private UILabel m_LabelNextValue;

	[SerializeField]
	private GameObject m_PlaceLogo;
	[SerializeField]
	private GameObject m_PlaceLogoBgCol;
	[SerializeField]
	private GameObject m_PlaceReward;
	
	[SerializeField]
	private UIButton m_ButtonOK;

	private enum SkipMode
	{
		Default,
	}
	private SkipMode skip_mode = SkipMode.Default;
	
	/// <summary>
	/// Set by a background tap. Each stage clears it with resetAutoSkip first, and while it is set
	/// the bonus pauses and the one second pause after the score are dropped.
	/// </summary>
	private bool auto_skip = false;
	private QuestCompleteModel.Param m_Result = new QuestCompleteModel.Param();
	/// <summary>
	/// True while the total count-up chain runs; only the final branch of OnCompleteTotalCountUp
	/// clears it, which releases the coroutine.
	/// </summary>
	private bool waitStep = false;
	/// <summary>
	/// Cleared by the OK button through startClose; the coroutine polls it before sliding the
	/// window out.
	/// </summary>
	private bool wait_close = true;
	
	/// <summary>
	/// Index into getRewards of the threshold being counted toward. It starts at 0 and
	/// ShowBorderOver increments it after each crossed reward threshold. The getters read entry
	/// idx-1 as the current level and entry idx as the next, and fall back to lastInfo and nextInfo
	/// outside the list.
	/// </summary>
	private int idxAchieveScore;

	/// <summary>
	/// Value shown on the total label; the coroutine seeds it with fromScore, and each count-up
	/// segment starts from it.
	/// </summary>
	private int m_NowCountValue = 0;
	/// <summary>
	/// Update counter; the count sound plays on every second update to thin it out.
	/// </summary>
	private int m_CountSE = 0;

	private Action m_OnClose = null;

	private string strThemePath = string.Empty;

	/// <summary>
	/// Needs Init to have set strThemePath first, since every path includes the theme folder; these
	/// are the four assets OpenImpTest and ShowBorderOver load later.
	/// </summary>
	public List<string> GetPreLoadPaths() {
		List<string> pathList = new List<string>();
		pathList.Add(PATH_LOGO + strThemePath + "/" + PATH_LOGO_RANKUP);
		pathList.Add(PATH_LOGO + strThemePath + "/" + PATH_LOGO_RANKUPQUEST);
		pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_TOP);
		pathList.Add(PATH_TEX + strThemePath + "/" + PATH_TEX_RESULT_ICON);
		return pathList;
	}
	
	/// <summary>
	/// Must run before GetPreLoadPaths and Open: it caches the result and theme, takes the Anchor
	/// child as the window, and keeps the window and OK button hidden until the opening slide.
	/// </summary>
	public void Init( QuestCompleteModel.Param in_result ){
		
		var transform = this.gameObject.transform;
		m_WindowObj = transform.FindChild("Anchor").gameObject;

		m_Result = in_result;

		strThemePath = m_Result.retRewards.areaScoreAchieveRewards.theme;

		m_WindowObj.gameObject.SetActive( false );
		m_ButtonOK.gameObject.SetActive( false );
		
		m_LabelLocationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		m_LabelQuestName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
	}
    public void Open(AssetsModel in_assets, Action onClose)
    {
        StartCoroutine(OpenImpTest(onClose));
    }

    /// <summary>
    /// Every panel is hidden and every label cleared first, so the stages below fill the screen
    /// from blank, one after another.
    /// </summary>
    private IEnumerator OpenImpTest(Action onClose) {
		// The callback is stored rather than invoked here; Close calls it once the window has slid
		// out.
		m_OnClose = onClose;
        m_WindowObj.gameObject.SetActive(false);
        m_ButtonOK.gameObject.SetActive(false);

		m_PlaceQuestResult.gameObject.SetActive( false );
		m_PlaceBonus.gameObject.SetActive( false );
		m_LabelBonusText.text = string.Empty;
		m_LabelBonusValue.text = string.Empty;
		m_PlaceQuestScore.gameObject.SetActive( false );
		m_LabelScore.text = string.Empty;
		m_PlaceTotal.gameObject.SetActive( false );
		m_LabelTotalScore.text = string.Empty;


		// A texture that fails to load leaves the prefab's own texture in place instead of
		// clearing it.
		var tex = Singleton<ResourceManager>.I.Load(PATH_TEX+strThemePath + "/" + PATH_TEX_TOP) as Texture2D;
		if(tex != null) {
			m_TextureTop.mainTexture = tex;
			m_TextureTop.MakePixelPerfect();
		}

		tex = Singleton<ResourceManager>.I.Load(PATH_TEX+strThemePath + "/" + PATH_TEX_RESULT_ICON) as Texture2D;
		if(tex != null) {
			m_TextureScoreIcon.mainTexture = tex;
		}

		resetAutoSkip();
		setSkipMode(SkipMode.Default);
		// iTweenWait counts outstanding tweens: each oncomplete decrements it, and the loop below
		// polls every frame until it reaches 0.
		int iTweenWait = 1;
		m_WindowObj.gameObject.SetActive(true);
        var posStart = m_WindowObj.transform.localPosition + Vector3.right * 1280f;
        var posEnd = m_WindowObj.transform.localPosition;
		// This slide has no name, so background taps cannot skip it.
		iTween.MoveFrom(gameObject, iTween.Hash(
			"position", posStart,
			"time", 0.5f,
			"delay", 0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete",  new Action<Vector3>( v => {
                m_WindowObj.transform.localPosition = posEnd;
                --iTweenWait;
			})
		));
		while( iTweenWait > 0 ){
			yield return new WaitForEndOfFrame();
		}


		resetAutoSkip();
		iTweenWait = 1;
		m_PlaceQuestResult.SetActive( true );
        posStart = m_PlaceQuestResult.transform.localPosition + Vector3.right * 1280f;
        posEnd = m_PlaceQuestResult.transform.localPosition;
        m_PlaceQuestResult.gameObject.SetActive(true);
        iTween.MoveFrom(m_PlaceQuestResult.gameObject, iTween.Hash(
			"name", "iTweenSkipOK",
			"position", posStart,
			"time", 0.25f,
			"delay", 0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete",  new Action<Vector3>( v => {
                // Pinning the final position in oncomplete leaves the panel in place even when
                // skip ends the tween early.
                m_PlaceQuestResult.transform.localPosition = posEnd;
                --iTweenWait;
			})
		));
		// After one frame, checkAutoSkip completes the new tween at once if a tap has set
		// auto_skip since the reset.
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( iTweenWait > 0 ){
			yield return new WaitForEndOfFrame();
		}


		resetAutoSkip();
		m_PlaceBonus.SetActive( true );
		bool isFirst = true;
		// Only missions with isClear == 1 are listed. Their text and score go into two parallel
		// labels, one line each, with a newline before every entry but the first; two cleared
		// missions give "A\nB" and "10\n20".
		for( int idxBns=0; idxBns < m_Result.retRewards.areaScoreAchieveRewards.bonusMissions.Count; idxBns++ ){
			
			if( m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[ idxBns ].isClear == 1 ){
				if( isFirst ){
					isFirst = false;
				}else{
					m_LabelBonusText.text += "\n";
					m_LabelBonusValue.text += "\n";
				}
				
				m_LabelBonusText.text += m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[ idxBns ].text;
				m_LabelBonusValue.text += m_Result.retRewards.areaScoreAchieveRewards.bonusMissions[ idxBns ].score;

				// Each entry gets a sound and a 0.4s pause; a background tap drops them for the
				// remaining entries.
				if( auto_skip == false ){
					Singleton<SoundManager>.I.Play( SoundManager.SE.area_score_result_bonus, false, 5f );
					yield return new WaitForSeconds( 0.4f );
				}
			}
		}
		m_PlaceBonus.SetActive( true );
		yield return new WaitForEndOfFrame();


		resetAutoSkip();
		m_PlaceQuestScore.SetActive( true );
		m_LabelScore.text = 0.ToString();
		m_PlaceQuestScore.gameObject.SetActive( true );

		iTweenWait = 1;
		// Gain from this quest. The tween runs from 0 to 1 and each update shows score times the
		// fraction: a score of 1500 at val 0.5 shows 750. A zero or negative gain finishes in
		// 0.01s.
		int score = m_Result.retRewards.areaScoreAchieveRewards.currentScore - m_Result.retRewards.areaScoreAchieveRewards.fromScore;
		int se_count = 0;
		Action<float> UpdateRestTImeView = ( float val ) =>
		{
			++se_count;
			if( se_count % 2 == 0 ){
				Singleton<SoundManager>.I.Play(SoundManager.SE.count , false, 5f);
			}
			int tmp = Util.Ftoi (score * val);
			m_LabelScore.text = tmp.ToString("#,0");
		};
		// Completion forces val 1, so the label ends on the full gain, shown as 1,500, even when
		// the tween is skipped.
		Action CompleteRestTimeView = () =>
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.area_score_result_quest_score , false, 0f);
			UpdateRestTImeView (1.0f);
			--iTweenWait;
		};
		iTween.ValueTo ( gameObject, iTween.Hash (
			"name", "iTweenSkipOK",
			"from", 0,
			"to", 1,
			"time", score <= 0 ? 0.01f : 2.0f,
			"onupdate", UpdateRestTImeView,
			"oncomplete", CompleteRestTimeView
		));

		yield return new WaitForEndOfFrame();
		checkAutoSkip();

		while( iTweenWait > 0 ){
			yield return new WaitForEndOfFrame();
		}
		// A one second pause before the total, dropped once a tap has set auto_skip.
		if( auto_skip == false ){
			yield return new WaitForSeconds( 1f );
		}
		resetAutoSkip();


		m_PlaceTotal.SetActive( true );

		// While idxAchieveScore is 0, GetEventBoardRankNow returns lastInfo.rank, so this shows
		// that grade.
		setBoard();

		iTweenWait = 1;
        posStart = m_PlaceTotal.transform.localPosition + Vector3.right * 1280f;
        posEnd = m_PlaceTotal.transform.localPosition;
        m_PlaceTotal.gameObject.SetActive(true);
        iTween.MoveFrom(m_PlaceTotal.gameObject, iTween.Hash(
			"name", "iTweenSkipOK",
			"position", posStart,
			"time", 0.25f,
			"delay", 0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete",  new Action<Vector3>( v => {
                m_PlaceTotal.transform.localPosition = posEnd;
                --iTweenWait;
			})
		));
		yield return new WaitForEndOfFrame();
		checkAutoSkip();
		while( iTweenWait > 0 ){
			yield return new WaitForEndOfFrame();
		}

		// Counting starts from fromScore. The loop below then waits for the whole threshold chain
		// to finish, however many rank-up logos it plays.
		m_NowCountValue = m_Result.retRewards.areaScoreAchieveRewards.fromScore;
		StarTotalCountUp();

		yield return new WaitForEndOfFrame();
		while( waitStep ){
			yield return new WaitForEndOfFrame();
		}



		// When IsRankUpTest is set, a second logo plays after the count-up, and the board is
		// refreshed once its animation ends.
		if( m_Result.IsRankUpTest ){
			UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load(PATH_LOGO + strThemePath + "/" + PATH_LOGO_RANKUPQUEST);
			if( prefab != null ){
				GameObject requestObject = Instantiate(prefab) as GameObject;
		        requestObject.transform.parent = m_PlaceLogo.transform;
		        requestObject.transform.localPosition = Vector3.zero;
				requestObject.SetActive( true );
				m_PlaceLogoBgCol.gameObject.SetActive( true );
				Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Build_lvup, false );
				yield return new WaitForEndOfFrame();
				Animation anim = requestObject.GetComponentInChildren<Animation>();
				// Polls the logo's Animation each frame and hides the logo only after it stops
				// playing.
				while( anim.isPlaying ){
					yield return new WaitForEndOfFrame();
				}
				requestObject.SetActive( false );
				m_PlaceLogoBgCol.gameObject.SetActive( false );

				setBoard();
			}
		}



		// The OK button appears only now, so closing cannot start in the middle of an animation.
		wait_close = true;
		m_ButtonOK.gameObject.SetActive( true );
		while( wait_close ){
			yield return new WaitForEndOfFrame();
		}
		m_ButtonOK.gameObject.SetActive( false );
		
		iTweenWait = 1;
		// Slides the window 1280 units to the right; after that, Close invokes the stored
		// callback.
		posEnd = m_WindowObj.gameObject.transform.localPosition + Vector3.right * 1280f;
		iTween.MoveTo(m_WindowObj.gameObject, iTween.Hash(
			"position", posEnd,
			"time", 0.25f,
			"delay", 0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInSine,
			"oncomplete",  new Action<Vector3>( v => {
				--iTweenWait;
			})
		));
		while( iTweenWait > 0 ){
			yield return new WaitForEndOfFrame();
		}
		this.Close();
    }
	
	/// <summary>
	/// Shows only the grade sprite whose index matches GetEventBoardRankNow and hides the rest;
	/// null entries are passed over.
	/// </summary>
	private void setBoard(){
		int nowRank = GetEventBoardRankNow();
		for( int idxGrade=0; idxGrade<m_Grade.Length; idxGrade++ ){
			if( m_Grade[idxGrade] != null ){
				m_Grade[idxGrade].gameObject.SetActive( idxGrade == nowRank );
			}
		}
	}
	
	/// <summary>
	/// Counts one segment, from m_NowCountValue to whichever is lower of the next threshold and
	/// currentScore, or straight to currentScore when there is no next. Its time is its share of 2
	/// seconds by score: fromScore 100, currentScore 500 and threshold 300 give 200/400 of 2s, so
	/// 1s, and the next segment from 300 to 500 takes another 1s. With no gain, the time is clamped
	/// to 0.01s.
	/// </summary>
	private void StarTotalCountUp(){
		waitStep = true;
		
		float val_from = m_NowCountValue;
		float val_to = m_Result.retRewards.areaScoreAchieveRewards.currentScore;
		
		if( isNoNext( m_NowCountValue ) == false ){
			val_to = Mathf.Min( m_Result.retRewards.areaScoreAchieveRewards.currentScore, GetAchieveScoreNext() );
		}
		float diff = val_to - val_from;
		
		float val_diff = m_Result.retRewards.areaScoreAchieveRewards.currentScore - m_Result.retRewards.areaScoreAchieveRewards.fromScore;
		
		float time = val_diff > 0 ? 2f * diff / val_diff : 0f;
		
		iTween.ValueTo ( gameObject, iTween.Hash (
				"name", "iTweenSkipOK",
				"from", val_from,
				"to", val_to,
				"time", Mathf.Max( time, 0.01f ),
				"onupdate", new Action<float>( OnUpdateTotalCountUp ),
				"oncomplete", new Action( OnCompleteTotalCountUp )
		));
	}
	
	/// <summary>
	/// Shows the rounded value. Past the final end, the no-next panel replaces the remaining label
	/// and the gauge is full; otherwise it shows the amount left to the next threshold with its
	/// unit and sets the gauge fraction.
	/// </summary>
	private void OnUpdateTotalCountUp(float val)
	{
		m_NowCountValue = Util.Ftoi(val);
		m_LabelTotalScore.text = m_NowCountValue.ToString("#,0");

		if( isNoNext( m_NowCountValue ) ){
			m_PlaceTotalNoNext.SetActive( true );
			m_PlaceTotalNextValue.SetActive( false );
			m_SliderGauge.value = 1.0f;
		}else{
			m_LabelNextValue.text = ( GetAchieveScoreNext() - m_NowCountValue ).ToString("#,0") + " " + m_Result.retRewards.areaScoreAchieveRewards.unit;
			m_SliderGauge.value = GetSliderGaugeValue( m_NowCountValue );
		}

		++m_CountSE;
		if( m_CountSE % 2 == 0 ){
			Singleton<SoundManager>.I.Play(SoundManager.SE.count , false, 0f);
		}
	}
	/// <summary>
	/// If the next threshold is a listed reward that currentScore reaches, the labels are pinned to
	/// it, and ShowBorderOver plays the rank-up and starts the next segment. Otherwise the final
	/// currentScore values are shown and clearing waitStep ends the chain.
	/// </summary>
	private void OnCompleteTotalCountUp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count , false, 0f);

		if( isAchieveScoreNextWithRewards() && ( GetAchieveScoreNext() <= m_Result.retRewards.areaScoreAchieveRewards.currentScore ) ){

			m_LabelTotalScore.text = GetAchieveScoreNext().ToString("#,0");
			m_LabelNextValue.text = "0 " + m_Result.retRewards.areaScoreAchieveRewards.unit;
			m_SliderGauge.value = 1.0f;

			resetAutoSkip();
			StartCoroutine( ShowBorderOver() );

		}else{
			
			m_LabelTotalScore.text = m_Result.retRewards.areaScoreAchieveRewards.currentScore.ToString("#,0");

			if( isNoNext( m_Result.retRewards.areaScoreAchieveRewards.currentScore ) ){
				m_PlaceTotalNoNext.SetActive( true );
				m_PlaceTotalNextValue.SetActive( false );
				m_SliderGauge.value = 1.0f;
			}else{
				m_LabelNextValue.text = ( GetAchieveScoreNext() - m_Result.retRewards.areaScoreAchieveRewards.currentScore ).ToString("#,0") + " " + m_Result.retRewards.areaScoreAchieveRewards.unit;
				m_SliderGauge.value = GetSliderGaugeValue( m_Result.retRewards.areaScoreAchieveRewards.currentScore );
			}

			iTween.StopByName (gameObject, "se");
			waitStep = false;
		}
	}
	
	/// <summary>
	/// Lower bound of the gauge: achieveScore of the reward at idx-1, or lastInfo.score when that
	/// index is out of range, as at idx 0.
	/// </summary>
	private float GetAchieveScoreFrom(){
		if( 0 <= ( idxAchieveScore - 1 )
		   && ( idxAchieveScore - 1 ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[ idxAchieveScore - 1 ].achieveScore;
		}
		
		return m_Result.retRewards.areaScoreAchieveRewards.lastInfo.score;
	}
	/// <summary>
	/// Upper bound: achieveScore of the reward at idx, or nextInfo.score once every listed reward
	/// is passed, so the thresholds run lastInfo, each reward in order, then nextInfo.
	/// </summary>
	private float GetAchieveScoreNext(){
		if( 0 <= ( idxAchieveScore )
		   && ( idxAchieveScore ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[ idxAchieveScore ].achieveScore;
		}
		
		return m_Result.retRewards.areaScoreAchieveRewards.nextInfo.score;
	}
	/// <summary>
	/// Fraction of the way between the two bounds: from 100, next 300 and now 250 give 150/200 =
	/// 0.75.
	/// </summary>
	private float GetSliderGaugeValue( int now ){
		float from = GetAchieveScoreFrom();
		float next = GetAchieveScoreNext();
		return ( (float)now - (float)from ) / (float)( next - from );
	}
	/// <summary>
	/// Rank of the reward at idx-1, or lastInfo.rank when that index is out of range; setBoard uses
	/// it.
	/// </summary>
	private int GetEventBoardRankNow(){
		if( 0 <= ( idxAchieveScore - 1 )
		   && ( idxAchieveScore - 1 ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[ idxAchieveScore - 1 ].rank;
		}
		return m_Result.retRewards.areaScoreAchieveRewards.lastInfo.rank;
	}
	private int GetEventBoarRankNext(){
		if( 0 <= ( idxAchieveScore )
		   && ( idxAchieveScore ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return m_Result.retRewards.areaScoreAchieveRewards.getRewards[ idxAchieveScore ].rank;
		}
		return m_Result.retRewards.areaScoreAchieveRewards.nextInfo.rank;
	}
	
	private bool isAchieveScoreNextWithRewards(){
		if( 0 <= ( idxAchieveScore )
		   && ( idxAchieveScore ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Never true while a listed reward threshold remains; after that, true only when
	/// nextInfo.isEnd is 1 and score has reached nextInfo.score.
	/// </summary>
	private bool isNoNext( int score ){
		if( 0 <= ( idxAchieveScore )
		   && ( idxAchieveScore ) < m_Result.retRewards.areaScoreAchieveRewards.getRewards.Count ){
			return false;
		}
		
		return ( m_Result.retRewards.areaScoreAchieveRewards.nextInfo.isEnd == 1
		        && m_Result.retRewards.areaScoreAchieveRewards.nextInfo.score <= score );
	}

	/// <summary>
	/// Plays the rank-up logo under m_PlaceLogo with its background until the animation stops.
	/// Whether or not the prefab loaded, it then moves to the next threshold, refreshes the grade
	/// and starts the next count-up segment.
	/// </summary>
	private IEnumerator ShowBorderOver(){
		UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load( PATH_LOGO + strThemePath + "/" + PATH_LOGO_RANKUP );
		if( prefab != null ){
			GameObject requestObject = Instantiate(prefab) as GameObject;
			requestObject.transform.parent = m_PlaceLogo.transform;
			requestObject.transform.localPosition = Vector3.zero;
			requestObject.SetActive( true );

			Singleton<SoundManager>.I.Play( SoundManager.SE.explore_logo_success, false, 0 );
			yield return new WaitForEndOfFrame();

			m_PlaceLogoBgCol.gameObject.SetActive( true );

			Animation anim = requestObject.GetComponentInChildren<Animation>();
			while( anim.isPlaying ){
				yield return new WaitForEndOfFrame();
			}
			requestObject.SetActive( false );
			
			m_PlaceLogoBgCol.gameObject.SetActive( false );
		}


		++idxAchieveScore;
		setBoard();
		StarTotalCountUp();
		
	}
	
	void startClose(){
		wait_close = false;
	}
	public void Close(){
		if( m_OnClose != null ){
			m_OnClose();
		}
	}
	
	/// <summary>
	/// Completes tweens created after a tap that set auto_skip.
	/// </summary>
	void checkAutoSkip(){
		if( auto_skip ){
			skip();
		}
	}
	
	void resetAutoSkip(){
		auto_skip = false;		
	}

	void setSkipMode(SkipMode in_mode){
		skip_mode = in_mode;
	}
	/// <summary>
	/// Only tweens named iTweenSkipOK on this object are affected, so the unnamed window slides
	/// always play in full.
	/// </summary>
	void skip(){
		SkipMode mode = skip_mode;
		iTween.StopAndCompleteByName ( gameObject, "iTweenSkipOK" );
	}
    
    /// <summary>
    /// Buttons are told apart by GameObject name. A background tap skips the current stage and sets
    /// auto_skip so its remaining pauses drop; OK releases the close wait.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
		switch( buttonObj.name )
		{
			case "Button (BG)":
			{
				auto_skip = true;
				skip();
				break;
			}
			case "Button OK":
			{
				startClose();
				break;
			}
		}
    }
}
