/*
 * Plays the result sequence for a share-house invite. Open fills the message and people counts,
 * then starts a coroutine that loads the invite scene, character animations and voice. The
 * coroutine waits for either a tap or the end of the animation, then plays two tweens and swaps
 * the area's model object for the invited one. It may then show a reward popup before Complete
 * tears everything down and calls the caller's callback. m_skiped is the state shared by Open, the
 * tap handler and the coroutine, and the tap subscription made in Open is removed in OnDestroy.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ShareHouse2InviteResult : MonoBehaviour
{
	[SerializeField]
	public UILabel m_peopleOldText;
	[SerializeField]
	public UILabel m_peopleNewText;
	[SerializeField]
	public UILabel m_message;

	[SerializeField]
	protected GameObject m_bg;

	private GameObject   m_inviteScene;

	private ShareHouseInviteModel.Param m_ret;
	/// <summary>
	/// Set when no people are added or on any short tap; the coroutine reads it to play the voice
	/// at once and to jump the animations to their end.
	/// </summary>
	private bool m_skiped = false;
	Action   m_onComplete;

	public void Open(ShareHouseInviteModel.Param ret, Action onComplete)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0);

		// The first-visit or the repeat-visit text is chosen by ret.isNew, and ret.name fills the
		// {0} slot in either one.
		m_message.text = (ret.isNew) ? 
			string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_FIRST_VISIT),ret.name)
			: string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_VISIT),ret.name)
				;
		// "{0:#,0}" groups digits with the current culture's separator; with commas, 12345 shows
		// as "12,345", and 0 shows as "0" rather than empty.
		m_peopleOldText.text = string.Format("{0:#,0}", ret.nowPeople);
		m_peopleNewText.text = string.Format("{0:#,0}", ret.nowPeople + ret.addPeople);

		m_ret = ret;
		m_onComplete = onComplete;

		// With no added people there is no count change to watch, so the sequence starts as if
		// already tapped.
		if(ret.addPeople == 0)
		{
			m_skiped = true;
		}

		StartCoroutine(_OpenImpl());

		// Any short tap anywhere sets the skip flag; OnDestroy removes this handler again.
		Gesture.onShortTapE += OnShortTap;
	}

	protected void OnDestroy()
	{
		// Menus slide back in over one second only if Menu evaluates true at destroy time.
		if(Singleton<OutGameManager>.I.Menu)
		{
			Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1.0f);
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1.0f);
		}

		Gesture.onShortTapE -= OnShortTap;
	}

	// タッチ
	private void OnShortTap(Vector2 pos)
	{
		m_skiped = true;
	}

	private IEnumerator _OpenImpl()
	{
		string charaPath = m_ret.modelPosition.modelName;
		string voicePath = m_ret.modelPosition.greetVoice;

		int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		// All five assets load in one request, and assets.results is later indexed by these same
		// path strings.
		List<string> paths = new List<string>()
		{
			m_ret.GetScenePrefabPath(areaId),
			m_ret.GetSceneLoopAnimationPath(areaId),
			m_ret.GetSceneStartAnimationPath(areaId),
			charaPath,
			voicePath,
		};

		bool isComplete = false;
		AssetsModel assets = null;
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, assetRet =>
		{
			isComplete = true;
			assets = assetRet;
		});

		// Polls once per frame until the load callback fires.
		while (!isComplete)
			yield return 0;

		// A null result ends the coroutine without calling Complete, so onComplete is not invoked.
		if (assets == null)
			yield break;

		m_bg.SetActive(false);

		// 初期背景
		GameObject go = m_inviteScene = (GameObject)Instantiate(
			(GameObject)assets.results[m_ret.GetScenePrefabPath(areaId)].asset
		);
		go.transform.SetParent(Singleton<OutGameManager>.I.CurrentGroup.transform, true);
		// The scene is placed far from the area's origin, and its own child camera is handed to
		// bg.Setup.
		go.transform.localPosition = new Vector3(10000f, 0f, 10000f);

		// Collected before the character is parented, so this array holds only the scene's
		// animations.
		Animation[] bgAnims = go.GetComponentsInChildren<Animation>();

		// BG用初期化処理 
		UI_AreaBG2D bg = go.GetComponentInChildren<UI_AreaBG2D>();
		Camera cam = go.GetComponentInChildren<Camera>();
		if (bg != null)
		{
			bg.Setup(cam);
		}


		GameObject chara = (GameObject)Instantiate(
			(GameObject)assets.results[charaPath].asset
		);
		chara.transform.SetParent(go.transform, false);

		Animation anim = chara.GetComponent<Animation>();

		AnimationClip animS = assets.results[m_ret.GetSceneStartAnimationPath(areaId)].asset as AnimationClip;
		AnimationClip animL = assets.results[m_ret.GetSceneLoopAnimationPath(areaId)].asset as AnimationClip;

		// The start clip plays once, and the queued loop clip cross-fades in when it ends.
		anim.AddClip(animS, "start_anim");
		anim.AddClip(animL, "loop_anim");
		anim.Stop();
		anim.Play("start_anim");
		anim.CrossFadeQueued("loop_anim");

		anim.cullingType = AnimationCullingType.AlwaysAnimate;

		AudioClip voice = assets.results[voicePath].asset as AudioClip;
		// The voice delay is soundWait in milliseconds; 1500 gives 1.5 seconds. When already
		// skipped, the voice plays with no delay.
		if(m_skiped)
		{
			Singleton<SoundManager>.I.PlayVoice(voice, null);
		}
		else
		{
			Util.InvokeAfterSeconds(this, m_ret.soundWait / 1000.0f, () =>
			{
				Singleton<SoundManager>.I.PlayVoice(voice, null);
			});
		}

		// タップかアニメーション終わるまで待機
		Animation mainAnim = go.GetComponentInChildren<Animation>();
		while(!m_skiped && mainAnim.isPlaying)
		{
			yield return 0;
		}

		// スキップ時の処理
		if(m_skiped)
		{
			// Setting each clip's time to its length and sampling shows its final frame; the
			// character then restarts directly in the loop clip.
			foreach (Animation bgAnim in bgAnims) 
			{
				bgAnim [bgAnim.clip.name].time = bgAnim.clip.length;
				bgAnim.Sample ();
			}

			anim.Stop();
			anim.Play("loop_anim");
		}

		// Needs at least two UITweener components under this object; their order comes from the
		// hierarchy.
		UITweener[] tweens = base.gameObject.GetComponentsInChildren<UITweener>();
		tweens[0].enabled = true; //行き来
		tweens[0].ResetToBeginning();
		tweens[0].PlayForward();

		yield return new WaitForSeconds(1.5f);

		tweens[1].enabled = true; //人数
		tweens[1].ResetToBeginning();
		tweens[1].PlayForward();

		yield return new WaitForSeconds(1.0f);

		// 人物変更(QuestListModel -> UIの流用で入れ替え)
		var mps = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.modelPositions;
		// Runs only when the current area's quest list has a position with the invited model id.
		var mp = mps.FirstOrDefault(m => m.modelId == m_ret.modelPosition.modelId);
		if (mp != null)
		{
			// 破棄処理
			UI_Area area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
			UI_AreaObject mo;
			if (area.m_modelObjects.TryGetValue(mp.modelId, out mo))
			{
				Destroy(mo.gameObject);
				area.m_modelObjects.Remove(mp.modelId);
				Singleton<ResourceManager>.I.Unload(mp.modelName, area);
				Singleton<ResourceManager>.I.Unload(mp.animation, area);
			}

			// The object named by deactivateModelId is removed as well, with its model and
			// animation unloaded.
			if (area.m_modelObjects.TryGetValue(m_ret.deactivateModelId, out mo))
			{
				Destroy(mo.gameObject);
				area.m_modelObjects.Remove(m_ret.deactivateModelId);
				Singleton<ResourceManager>.I.Unload(mo.Model.modelName, area);
				Singleton<ResourceManager>.I.Unload(mo.Model.animation, area);
			}

			// mp is the entry held in the area's list, so the new model name stays there after
			// this screen closes.
			mp.modelName = m_ret.modelPosition.modelName;
			List<string> moPaths = new List<string>()
			{
				mp.modelName, mp.animation
			};

			// Waits for the load coroutine to finish before CreateObject needs the model.
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(moPaths, area));

			UI_AreaObject uiobj =	UI_AreaObject.CreateObject(mp, area.m_MapInfo, null);
			area.m_modelObjects.Add(mp.modelId, uiobj);

			// カメラ移動
			Transform root = uiobj.GetCameraTransform();

			if(root != null)
			{
				area.m_MapInfo.MoveTo(root, 1.0f);
			}
		}

		// The reward popup appears only for a positive addGold, and Complete then runs from the
		// popup's close callback.
		if (m_ret.addGold > 0)
		{
			// ポップアップ
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.SetupReward(QuestCompleteModel.RewardTypeIndex.Crystal, 1, m_ret.addGold, m_ret.presentNum,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_UI_SH_CHAT_NUM_REWARD),
				() =>
				{
					Complete();
				}
			);
		}
		else
		{
			Complete();
		}
	}

	/// <summary>
	/// Destroys the invite scene, closes the UI, unloads every resource loaded for this component,
	/// then invokes onComplete.
	/// </summary>
	private void Complete()
	{
		if(m_inviteScene != null)
		{
			Destroy(m_inviteScene);
		}

		// リソース開放
		Singleton<OutGameManager>.I.Menu.CloseUI();
		Singleton<ResourceManager>.I.Unload(this);

		Util.SafeInvoke(m_onComplete);
	}
}
