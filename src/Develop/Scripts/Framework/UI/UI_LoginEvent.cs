/*
 * Plays a queue of login events. Open starts a coroutine that loads every prefab and sound the
 * events name, lowers the menu BGM, plays the events one at a time and then calls the completion
 * callback through Close. An event is either stored for another scene, run as a named out-game
 * action, or shown by instantiating its prefab. A prefab event waits until its key animator
 * reaches the end state or a skip is counted. OnButton updates m_CutSkipCount and m_Timer, which
 * PlayAllEvents resets for each event and PlayEvent polls. OnDestroy restores BGM volume and
 * releases resources loaded under this owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_LoginEvent : MonoBehaviour
{
	/** キーアニメルート名. */
	private const string NAME_KEY_ANIM_ROOT = "keyanimroot";
	/** アニメルート名. */
	private const string NAME_ANIM_ROOT = "animroot";
	/** エフェクトルート名. */
	private const string NAME_EFFECT_ROOT = "efroot";
	/** トリガー名：開始. */
	private const string NAME_TRIGGER_ANIM_START = "Start";
	/** アニメの終了確認用ステート名. */
	private const string NAME_STATE_ANIM_END = "END";
	/** 再生中のメニューBGMの音量. */
	private const float BGM_VOL = 0.2f;
	/** ポップアップ表示までにかかる時間. */
	private const float POPUP_WAIT_TIME = 5.0f;
	/** カットスキップを挟める最低時間. */
	private const float SKIP_WAIT_TIME = 1.0f;

	/** 演出の終了時通知処理委譲. */
	private System.Action	m_OnComplete;
	/** カットスキップ回数（送信用）. */
	private int m_CutSkipCount;
	/** 時間計測用（カットスキップの制御時間用）. */
	private float m_Timer;
	/** イベントパーツのルートオブジェクト. */
	[SerializeField] private GameObject m_UIObjRoot;

	/// <summary>
	/// Applied to the graphics manager before loading starts and undone with ResetLightDirection
	/// after the last event.
	/// </summary>
	private Vector4 LIGHT_DIRECTION = new Vector4(0.0f, 0.5f, -1.0f, 0.0f);

	/// <summary>
	/// The callback is stored first so both branches can reach it. A null or empty list activates
	/// nothing and fires the callback at once, synchronously.
	/// </summary>
	public void Open(List<DailyBonusModel.LoginEvent> eventDataList, System.Action onComplete)
	{
		m_OnComplete = onComplete;

		if (eventDataList != null && eventDataList.Count > 0)
		{
			// 演出を作成
			m_UIObjRoot.SetActive(true);
			// The coroutine runs on this MonoBehaviour, and Close is only reached at its end, so
			// the callback does not fire if the coroutine stops first.
			StartCoroutine(Open_Imp(eventDataList));
		}
		else
		{
			if(m_OnComplete != null) m_OnComplete();
		}
	}

	/// <summary>
	/// Assets must finish loading before PlayEvent instantiates them with a plain Load call, and
	/// the BGM is lowered only once loading is done.
	/// </summary>
	private System.Collections.IEnumerator Open_Imp
	(
		List<DailyBonusModel.LoginEvent> eventDataList
	)
	{
		Singleton<GraphicsManager>.I.SetLightDirection(LIGHT_DIRECTION);

		// ロード待ち
		yield return StartCoroutine(Load(eventDataList));

		// BGMの音量を下げる
		Singleton<SoundManager>.I.SetBGMVolumeRate(BGM_VOL);

		// 演出待ち
		yield return StartCoroutine(PlayAllEvents(eventDataList));

		// Runs only after every event has completed. BGM volume is not restored here but in
		// OnDestroy.
		Singleton<GraphicsManager>.I.ResetLightDirection();

		Close();
	}
	
	/// <summary>
	/// Collects one prefab path for each event with a prefabName and all SE names of each event
	/// with a seName. For example, event A with only a prefab and event B with a prefab and an
	/// seName yielding two names give three paths. Loading is tied to this component as owner, so
	/// OnDestroy can unload it.
	/// </summary>
	private System.Collections.IEnumerator Load(List<DailyBonusModel.LoginEvent> eventDataList)
	{
		List<string> paths = new List<string>(eventDataList.Count);
		// 演出とSEのパスリストを作成
		for (int i = 0; i < eventDataList.Count; i++)
		{
			DailyBonusModel.LoginEvent loginEvent = eventDataList[i];

			if(!string.IsNullOrEmpty(loginEvent.prefabName))
			{
				paths.Add(loginEvent.GetAssetPath());
			}

			if(!string.IsNullOrEmpty(loginEvent.seName))
			{
				paths.AddRange(loginEvent.GetSeNameList());
			}
		}

		// リソースロード
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, null, true, false, true, false));
	}

	private System.Collections.IEnumerator PlayAllEvents(List<DailyBonusModel.LoginEvent> eventDataList)
	{
		for(int i = 0; i < eventDataList.Count; i++)
		{
			// Skip state belongs to one event, so a tap during one event never carries into the
			// next, and the skip window restarts at zero.
			m_CutSkipCount = 0;
			m_Timer = 0f;

			DailyBonusModel.LoginEvent loginEvent = eventDataList[i];
			// Any non-zero sceneType is deferred: the event is stored for another scene and
			// nothing plays here. A later event of this kind overwrites the same property.
			if(loginEvent.sceneType != 0)
			{
				// 他シーンイベントの場合、終了はイベント再生後、
				// シーン遷移してからデイリーのダイアログを表示できるよう、ここでは表示しない
				Singleton<GlobalDataManager>.I.LoginEventInOtherSceneData = loginEvent;

				if(loginEvent.sceneType == (int)DailyBonusModel.LoginEvent.SceneType.NEW_STORY_AREA_OPEN_TUTORIAL)
				{
					// 新章オープンのチュートリアルが必要
					Singleton<GlobalDataManager>.I.isNeedNewStoryAreaOpenTutorial = true;
				}
			}
			else if(!string.IsNullOrEmpty(loginEvent.action))
			{
				// UIの表示イベントが設定されていたら再生する.
				bool isActionEnd = false;
				// PlayAction reports completion through its callback, and the captured flag is
				// polled every frame. If a message is set, the flag becomes true only after the OK
				// dialog closes. m_Timer stays 0 here, so OnButton ignores taps during actions.
				Singleton<OutGameManager>.I.PlayAction(loginEvent.action, ()=> 
				{
					// UI表示完了
					if(!string.IsNullOrEmpty(loginEvent.message))
					{
						// メッセージが設定されていたら表示する
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, loginEvent.message, (r) =>
						{
							isActionEnd = true;  // UIイベント終了
						});
					}
					else
					{
						isActionEnd = true; // UIイベント終了
					}
				});
				while (isActionEnd == false)
				{
					yield return 0;
				}
			}
			else
			{
				// Events with neither a sceneType nor an action fall back to the prefab and
				// message presentation.
				yield return StartCoroutine(PlayEvent(loginEvent));
			}
		}
	}

	/// <summary>
	/// Builds the prefab under this transform, wires sound and effect callbacks from the animation
	/// listener, triggers the animators and waits. It then shows the optional message dialog and
	/// destroys the instance. With no prefabName only the message step runs.
	/// </summary>
	private System.Collections.IEnumerator PlayEvent(DailyBonusModel.LoginEvent loginEvent)
	{
		GameObject eventObj = null;
		Transform keyAnimRoot = null;
		Animator eventAnimator = null;
		System.Action StartAllAnims = null;

		if(string.IsNullOrEmpty(loginEvent.prefabName) == false)
		{
			// 演出プレハブを生成
			eventObj = Instantiate(Singleton<ResourceManager>.I.Load(loginEvent.GetAssetPath())) as GameObject;
			// Set to local origin, unit scale and no rotation, so the prefab is laid out relative
			// to this UI root.
			eventObj.transform.SetParent(transform);
			eventObj.transform.position = new Vector3(0f, 0f, 0f);
			eventObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			eventObj.transform.localScale = new Vector3(1f, 1f, 1f);
			eventObj.transform.localRotation = Quaternion.identity;
			// キーアニメのルートを探す
			keyAnimRoot = Util.SearchTransform(eventObj.transform, NAME_KEY_ANIM_ROOT);
			// Sound, animation and effect hooks are only set up when the key animation root
			// exists. Without it, or without an Animator on it, the prefab is simply shown for
			// POPUP_WAIT_TIME.
			if(keyAnimRoot != null)
			{
				eventAnimator = keyAnimRoot.GetComponent<Animator>();
				// アニメイベント受信用コンポーネントを取得し、SE再生イベントを設定する
				LoginEventAnimEvent eventAnimListener = keyAnimRoot.GetComponent<LoginEventAnimEvent>();
				if(eventAnimListener != null)
				{
					eventAnimListener.OnSePlayEvent =
					(seName) =>
					{
						Singleton<SoundManager>.I.PlaySplitSE(seName);
					};
				}
			
				// アニメルートを探す
				Transform animRoot = Util.SearchTransform(eventObj.transform, NAME_ANIM_ROOT);
				if(animRoot != null)
				{
					int count = animRoot.childCount;
					// Animators are cached now but triggered later by StartAllAnims, right after
					// the key animator's trigger.
					Animator[] anims = new Animator[count];
					for(int i = 0; i < animRoot.childCount; i++)
					{
						anims[i] = animRoot.GetChild(i).GetComponent<Animator>();
					}
					// 登録したアニメを再生する
					StartAllAnims = () =>
					{
						for(int i = 0; i < animRoot.childCount; i++)
						{
							anims[i].SetTrigger(NAME_TRIGGER_ANIM_START);
						}
					};
				}
				
				// エフェクトルートを探す
				Transform effectRoot = Util.SearchTransform(eventObj.transform, NAME_EFFECT_ROOT);
				if(effectRoot != null)
				{
					// アニメのイベントから呼ばれて、処理される
					int count = effectRoot.childCount;
					Transform[] effects = new Transform[count];
					for (int i = 0; i < effectRoot.childCount; i++)
					{
						effects[i] = effectRoot.GetChild(i);
					}
					// プレハブからイベントを呼んで、エフェクトを一つずつ表示する
					if(eventAnimListener != null)
					{
						eventAnimListener.OnEffectPlayEvent = (efId) =>
						{
							// Effect children are matched by a name built from the id padded to
							// eight digits, so efId 42 gives ef_00000042. Every child with that
							// name is activated, and none is ever deactivated.
							string key = string.Format("ef_{0:D8}", efId);
							for(int i = 0; i < effects.Length; i++)
							{
								if(string.Equals(effects[i].name, key))
								{
									effects[i].gameObject.SetActive(true);
								}
							}
						};
					}
				}
			}
			
			// 再生開始
			if(keyAnimRoot != null)
			{
				// The key root is activated before its animator is triggered.
				keyAnimRoot.gameObject.SetActive(true);
			}
		
			if(eventAnimator != null)
			{
				eventAnimator.SetTrigger(NAME_TRIGGER_ANIM_START);
				if(StartAllAnims != null)
				{
					StartAllAnims();
				}

				// Waits until layer 0 is in the END state or one skip has been counted. m_Timer
				// grows by the 3D delta time only inside this loop, which is what opens OnButton's
				// skip window.
				while(eventAnimator.GetCurrentAnimatorStateInfo(0).IsName(NAME_STATE_ANIM_END) == false &&
					m_CutSkipCount < 1)
				{
					m_Timer += Singleton<TimeManager>.I.DeltaTime3D;
					yield return 0;
				}
				
				// Jumps to END so that a skipped animation shows its final state.
				eventAnimator.Play(NAME_STATE_ANIM_END);
			}
			else
			{
				// 5秒再生する.
				yield return new WaitForSeconds(POPUP_WAIT_TIME);
			}
		}
		
		if(string.IsNullOrEmpty(loginEvent.message) == false)
		{
			// メッセージダイアログが閉じられたか確認
			bool finishMessage = false;
			// The callback sets the flag whatever result comes back, so any way of closing the
			// dialog continues the sequence.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, loginEvent.message, (Dialog.Result r) =>{
				finishMessage = true;
			});
			while(finishMessage == false)
			{
				yield return 0;
			}
		}
		
		if(eventObj != null)
		{
			// Destroyed only after the message, so the event stays in the scene while the dialog
			// is open.
			Destroy(eventObj);
			eventObj = null;
		}
	}

	/// <summary>
	/// Counts a skip only after more than SKIP_WAIT_TIME of the current event's wait loop. With
	/// m_Timer at 0.8 a tap is ignored; at 1.2 the count rises and PlayEvent's wait ends on its
	/// next frame.
	/// </summary>
	public void OnButton()
	{
		if(m_Timer > SKIP_WAIT_TIME)
		{
			++m_CutSkipCount;
		}
	}

	/// <summary>
	/// Only invokes the callback. It neither deactivates m_UIObjRoot nor stops coroutines, and each
	/// call invokes the callback again.
	/// </summary>
	public void Close()
	{
		if(m_OnComplete != null) m_OnComplete();
	}

	/// <summary>
	/// The BGM rate goes back to 1 even if playback never lowered it. Unloading is skipped when the
	/// resource manager singleton is not valid.
	/// </summary>
	private void OnDestroy()
	{
		//　BGMの音量を元に戻す.
		Singleton<SoundManager>.I.SetBGMVolumeRate(1f);
		if (Singleton<ResourceManager>.IsValid() == true)
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
