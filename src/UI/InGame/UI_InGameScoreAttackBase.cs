/*
 * Base UI for score-attack quests. It builds the remaining-time display from serialized slots and
 * sprites, counts the quest rest time down on each OnUpdateTime, and maps scores to ranks using
 * the quest's border list. Subclasses supply the score visuals through CreateScoreObj,
 * PlayRankUpEffect, BeatRankSprite and DisplayWave. Awake must load the borders before
 * CheckScoreRank reads them, OnDestroy removes the digit objects, and a cleared or failed quest
 * destroys this UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_InGameScoreAttackBase : QuestTypeEventListener {
	[SerializeField]
	protected string timeNumResourceName = "UI_InGameScoreAttackNum";

	[SerializeField]
	protected GameObject rootObj;

	[SerializeField]
	public GameObject objNumsRoot;
	[SerializeField]
	private List<GameObject> objNums;

	[SerializeField]
	private UISprite spriteNumColon;
	[SerializeField]
	private UISprite spriteNumPeriod;

	[SerializeField]
	private UISprite spriteWaveTop;
	[SerializeField]
	private UISprite spriteWaveLeft;
	[SerializeField]
	private UISprite spriteWaveRight;
	[SerializeField]
	private UISprite spriteWaveBottom;

	[SerializeField]
	protected UISprite scoreMark;
	[SerializeField]
	protected GameObject markBackGround;
	[SerializeField]
	protected UITexture dlMarkBackGround;

	protected int m_currentRank = 0;
	protected string m_currentSe = string.Empty;

	protected List<QuestGenerateModel.ScoreBorder> borders;

	protected RemainingTime m_remainingTime = new RemainingTime();

	protected int m_dispScore;
	protected int m_dispOtherScore;

	public virtual void Awake () {
		borders = Singleton<InGameManager>.I.generate.scoreRankList;
		CreateTimeNums();
		CreateScoreObj();
		// m_dispScore is still 0 here, so the starting rank is set immediately with no effect or
		// beat.
		CheckScoreRank(m_dispScore, true);
		m_dispScore = 0;
		
		string markPath = Singleton<InGameManager>.I.generate.GetScoreAttackMarkPath();
		// A custom mark hides the default background and loads the texture into the alternate
		// background.
		if (markPath != null && !string.IsNullOrEmpty(markPath)) {
			if (markBackGround != null) {
				markBackGround.gameObject.SetActive(false);
			}
			
			if (dlMarkBackGround != null) {
				dlMarkBackGround.gameObject.SetActive(true);
				dlMarkBackGround.mainTexture = Singleton<ResourceManager>.I.Load(markPath) as Texture2D;
			}
		}
	}

	protected void CreateTimeNums() {
		m_remainingTime.CreateTimeNums(
			objNumsRoot, objNums,
			spriteNumColon, spriteNumPeriod,
			timeNumResourceName
		);

		if (DisplayWave()) {
			m_remainingTime.CreateAlertWave(
				spriteWaveTop, spriteWaveLeft, spriteWaveRight, spriteWaveBottom
			);
		}
	}

	public virtual void OnDestroy() {
		m_remainingTime.DestroyTimeNums();
	}

	#region Create Num Object
	protected UI_InGameScoreAttackNum CreateNumberObject(Transform parent, string resourceName) {
		var obj = Instantiate(Resources.Load("UI/Prefabs/" + resourceName)) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		var num = obj.GetComponent<UI_InGameScoreAttackNum>();
		num.Open( () => {} );

		return num;
	}

	protected virtual void CreateScoreObj() {}
	#endregion

	protected virtual void CheckScoreRank(int score, bool immidiate) 
	{
		if (!Singleton<InGameManager>.IsValid()) {
			return;
		}

		int rank = -1;
		// Picks the highest rank among borders whose score is at or below the given score; with
		// borders (0, r1), (1000, r2), (5000, r3), a score of 3000 gives r2. On equal ranks the
		// first border's sound is kept.
		for (int i = 0; i < borders.Count; ++i) {
			var border = borders[i];
			if (border.score <= score && 
				rank < border.rank &&
				rank < border.rank) {
				rank = border.rank;
				m_currentSe = border.se;
			}
		}
	
		// Sprite and effects change only when the rank actually changes.
		if (m_currentRank != rank) {
			m_currentRank = rank;

			if (!immidiate) {
				PlayRankUpEffect();
			}
			SetRankSprite(rank, immidiate);

			if (immidiate) {
				// The immediate path sets the final scale directly, while the other path leaves
				// the animation to subclasses.
				scoreMark.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			}
			else {
				BeatRankSprite();
			}
		}
	}

	protected virtual void PlayRankUpEffect() {}

	protected virtual void BeatRankSprite() {}

	protected virtual void SetRankSprite(int rank, bool immidiate) {
		if (scoreMark != null) {
			// Rank 3 becomes "text_grade_03".
			scoreMark.spriteName = "text_grade_" + rank.ToString("D2");

			scoreMark.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Spawns an effect in the UI layer, raises its particle materials to render queue 4000 so they
	/// draw after lower queues, and removes it after 2 seconds unless it was already destroyed.
	/// </summary>
	protected IEnumerator PlayRankUpEffect(Transform parent, Vector3 pos, int effectId) {
		var effectObject = Instantiate(
			Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(effectId))
		) as GameObject;

		effectObject.transform.parent = parent;
		effectObject.transform.localScale = Vector3.one;
		effectObject.transform.localEulerAngles = Vector3.zero;
		effectObject.transform.position = pos;
		Util.SetLayerInChildren(effectObject.transform, LayerMask.NameToLayer("WCAT_UI"));

		var particle = effectObject.GetComponentsInChildren<ParticleSystem>(true);
		foreach (var par in particle) {
			foreach (var mat in par.renderer.sharedMaterials) {
				mat.renderQueue = 4000;
			}
		}

		yield return new WaitForSeconds(2f);

		if (effectObject != null) {
			GameObject.Destroy(effectObject);
		}
	}

	#region QuestTypeEventListener
	public override void OnUpdateTime() {
		UpdateTime();
	}

	public override void OnQuestCleared() {
		Destroy(gameObject);
	}

	public override void OnQuestFailed() {
		Destroy(gameObject);
	}
	#endregion

	#region Update
	protected virtual void UpdateTime() {
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		// The shared rest time is decreased by the 3D delta and clamped at 0; this happens even
		// while the display is hidden below.
		Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (Singleton<InGameManager>.I.QuestGameRestTime <= 0f) {
			Singleton<InGameManager>.I.QuestGameRestTime = 0f;
		}

		if (Singleton<InGameManager>.I.QuestGameRestTime >= 0f) {
			m_remainingTime.SetTime( Singleton<InGameManager>.I.QuestGameRestTime );
		}

		// The timer is hidden in solo play while a dialog is open and after the mission ends;
		// digits and wave update only while it is visible.
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop) {
			rootObj.gameObject.SetActive(false);
		}
		else if (Singleton<InGameManager>.I.IsMissionFinished()) {
			rootObj.gameObject.SetActive(false);
		}
		else {
			rootObj.gameObject.SetActive(true);
			m_remainingTime.Update();
		}
	}
	#endregion

	protected virtual bool DisplayWave() {
		return true;
	}

	#region Override
	/// <summary>
	/// Nothing needs preloading.
	/// </summary>
	public override System.Collections.Generic.List<string> GetPreloadPaths() {
		var preloads = new List<string>();
		return preloads;
	}
	#endregion
}
