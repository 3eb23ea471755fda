/*
 * Extends Player for the town screen. On Start it creates a citizen icon and a love-up value popup
 * under the UI FieldPanel, adds a capsule collider, and shows the icon only in MyHome mode when a
 * Card is set. Greet, reached through OnSelectPlayer, plays a random emotion and greeting voice
 * and turns the character toward the camera or the player's character. On the first greeting of a
 * card still at evolveStep 0 in MyHome, it also runs the LoveUpActing coroutine and notifies
 * TownManager. TalkEvent opens the card's talk and holds camera and UI regulation until the talk's
 * callback. The town motion overrides play town animations, and characters with a
 * TownCitizenController walk instead of running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// タウン画面でのキャラクター単体の操作制御
/// </summary>
public class TownCharacter : Player
{
	const int actingDepth = 19;//アニメーション再生の為に深度制御する

	/// <summary>
	/// Added to the icon panel's depth, so each character's icon gets its own depth above the
	/// prefab's base value.
	/// </summary>
	public int Index;

	/// <summary>
	/// The icon panel's normal depth, recorded in Start and restored after the love-up effect.
	/// </summary>
	int depth = 0;
	GameObject citizenObject = null;
	UI_CitizenIcon citizenIcon = null;
	GameObject townAddValueObject = null;
	protected UI_TownAddValue townAddValue = null;
	public CardModel.Param Card { get; set; }
	public int GreetFlag { get; set; }
	public bool IsPlayLoveup { get; set; }
	/// <summary>
	/// Starts as an empty handler, so InvokeOnSelect can call it with no subscribers.
	/// </summary>
	public event System.Action<TownCharacter> OnSelect = (x) => {};

	protected override void Start()
	{
		// The Player's HitForOtherChara child is switched off, and a capsule collider is added
		// below instead.
		Transform collider = myTransform.FindChild("HitForOtherChara");
		if (null != collider)
		{
			collider.gameObject.SetActive(false);
		}

		// アイコン出力
		citizenObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_CitizenIcon")) as GameObject;
		// The icon and popup are parented under the UI FieldPanel rather than this character, so
		// OnDestroy has to destroy them itself.
		citizenObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		citizenObject.transform.localScale = Vector3.one;
		citizenIcon = citizenObject.GetComponent<UI_CitizenIcon>();
		// ハートエフェクト
		townAddValueObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownAddValue")) as GameObject;
		townAddValueObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		townAddValueObject.transform.localPosition = Vector3.zero;
		townAddValueObject.transform.localScale = Vector3.one;
		townAddValueObject.transform.localRotation = Quaternion.identity;
		townAddValue = townAddValueObject.GetComponent<UI_TownAddValue>();
		// The popup stays inactive until LoveUpActing shows it.
		townAddValueObject.SetActive(false);

		var capsule = gameObject.AddComponent<CapsuleCollider>();
		capsule.center = new Vector3(0, 0.5f, 0);
		capsule.radius = 0.7f;

		UIPanel uipanel = citizenObject.GetComponent<UIPanel>();
		uipanel.depth += Index;
		depth = uipanel.depth;
		// The icon appears only in MyHome mode when a Card has been assigned, because Setup needs
		// the card.
		if (this.Card == null
			|| TownManager.PlayingMode.MyHome != Singleton<TownManager>.I.NowPlayingMode)
		{
			citizenObject.SetActive(false);
		}
		else
		{
			citizenObject.SetActive(true);
			CardModel.Param card_model = this.Card;
			citizenIcon.Setup(this, card_model);
		}


		// The base Start runs after the town UI objects exist.
		base.Start();
	}

	public void ShowEventIcon(bool bShow)
	{
		if(citizenIcon != null)
		{
			citizenIcon.ShowEventIcon(bShow);
		}
	}

	/// <summary>
	/// Destroys the two UI objects made in Start, which are not children of this character and
	/// would otherwise remain in the UI.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (null != citizenObject)
		{
			Destroy(citizenObject);
		}
		if (null != townAddValueObject)
		{
			Destroy(townAddValueObject);
		}
		citizenObject = null;
		citizenIcon = null;
		townAddValueObject = null;
		townAddValue = null;
		OnSelect = null;
	}

	// 待機アニメーション
	public override void PlayMotionIdle()
	{
		// Plays the card's town idle motion, variant 0, for the scene's job style.
		currentAnimationName = unit.Card.GetTownIdleMotion(0, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}
	// 歩行アニメーション
	public override void PlayMotionWalk()
	{
		currentAnimationName = unit.Card.GetTownWalkMotion(0, jobStyleScene);
		Motion.CrossFade(animation, currentAnimationName);
	}
	// 走行アニメーション
	public override void PlayMotionRun()
	{
		// Citizens that have a TownCitizenController play the walk motion when asked to run.
		var citizenController = GetComponent<TownCitizenController>();
		if (null != citizenController)
		{
			// 通常市民は走りのモーションをうごかさない
			PlayMotionWalk();
		}
		else
		{
			currentAnimationName = unit.Card.GetTownRunMotion(0, jobStyleScene);
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	// ゲーム内速度
	public override float GetRunSpeed()
	{
		// Citizens report walk speed as run speed, so their movement matches the walk motion they
		// play.
		var citizenController = GetComponent<TownCitizenController>();
		if (null != citizenController)
		{
			// 通常市民は走りのモーションをうごかさない
			return GetWalkSpeed();
		}
		return base.GetRunSpeed();
	}

	/// <summary>
	/// Raises OnSelect with this character.
	/// </summary>
	public void InvokeOnSelect()
	{
		OnSelect.Invoke(this);
	}

	/// <summary>
	/// Ignored while the character is in CharacterStateAction, for example mid-greeting. Otherwise
	/// it greets.
	/// </summary>
	public void OnSelectPlayer(bool isRequestEvolMenu = false, System.Action<bool, bool> onCompleted = null)
	{
		if (StateContext.CurrentState is CharacterStateAction)
		{
			return;
		}

		Greet();
	}

	// メモリアルイベントが開始されるかどうか.
	public bool ShouldOpenMemoryEvent()
	{
		// True when any of talk event statuses 0, 1, 2, 3, 4 or 6 is Open.
		if (Card.talkEventName0Status == (int)CardModel.Param.TalkEventStatus.Open ||
			Card.talkEventName1Status == (int)CardModel.Param.TalkEventStatus.Open ||
			Card.talkEventName2Status == (int)CardModel.Param.TalkEventStatus.Open ||
			Card.talkEventName3Status == (int)CardModel.Param.TalkEventStatus.Open ||
			Card.talkEventName4Status == (int)CardModel.Param.TalkEventStatus.Open ||
			Card.talkEventName6Status == (int)CardModel.Param.TalkEventStatus.Open)
		{
			return true;
		}

		return false;
	}

	// 進化かどうか.
	public bool ShouldEvolve()
	{
		// Evolves only when love has reached loveMax and CardModel reports a next evolve step.
		return Card.loveMax <= Card.love && CardModel.GetNextEvolveStep(Card) != CardModel.EvolveStep.None;
	}

	/// <summary>
	/// Asks for confirmation only when the card has spoiler text and its first talk event has not
	/// yet ended.
	/// </summary>
	public bool ShouldConfirmSpoiler()
	{
		if (string.IsNullOrEmpty(Card.spoilerAlert)) { return false; }
		// 初回のボイスイベント前のみ
		if (Card.talkEventName0Status == (int)CardModel.Param.TalkEventStatus.EventEnd)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Opens a Yes/No dialog with the card's spoiler text under the system GUI camera. The dialog
	/// destroys itself before passing the choice to onComplete.
	/// </summary>
	public void ConfirmSpoiler(System.Action<Dialog.Result> onComplete)
	{
		UI_Dialog dialog = UI_Util.CreateUI<UI_Dialog>(Singleton<UIManager>.I.SystemGUICamera.transform, "Town/UI_SpoilerAlert");
		dialog.Init();
		dialog.Open(Dialog.Type.YesNo, Card.spoilerAlert, (sel) =>
		{
			Destroy(dialog.gameObject);
			onComplete(sel);
		});
	}

	// 挨拶
	public virtual void Greet()
	{
		//挨拶中はタッチイベントを受け付けない
		if (StateContext.CurrentState is CharacterStateAction) { return; }

		// ランダムで感情表現を再生
		this.PlayEmotion((Refer.EmotionType)UnityEngine.Random.Range(0, 3));
		// Random.Range with int bounds excludes the upper bound. That gives emotion types 0 to 2
		// and one of the five voice types starting at Greet1.
		SoundManager.VoiceType voice_type = (SoundManager.VoiceType)(SoundManager.VoiceType.Greet1+UnityEngine.Random.Range(0, 5));
		Singleton<SoundManager>.I.PlayVoice(this.Card.cardId, voice_type);

		
		// Turns toward the camera root outside walking mode, or toward the player's character
		// while walking. The y component is zeroed so the character turns only horizontally.
		Vector3 forward = myTransform.forward;
		if (!Singleton<TownManager>.I.IsWalkingMode)
		{
			forward = Singleton<CameraManager>.I.root3D.transform.position - myTransform.position;
		}
		else
		{
			forward = Singleton<CharacterManager>.I.myChara.myTransform.position - myTransform.position;
		}
		forward.y = 0;
		
		TargetRotate = Util.LookRotation(forward);

		//--------------------------------
		// タウン画面以外では
		//--------------------------------
		if (TownManager.PlayingMode.MyHome != Singleton<TownManager>.I.NowPlayingMode)
		{
			return;
		}

		// GREET FLAG（一度でも挨拶したかどうか）
		if (this.Card.loveMax <= this.Card.love)
		{
			this.GreetFlag = 1;
		}

		// 挨拶が終わっている時は即終了
		if (GreetFlag != 0)
		{
			return;
		}

		// 演出中にプレイヤーを削除したりしたらエラーなので、gameObject上につくる必要がある
		GreetFlag++;
		// GreetFlag is raised before this check, so an evolved card also counts as greeted after
		// its first greeting, without any love-up.
		if (this.Card.evolveStep != 0)
		{
			return;
		}
		// The effect animates from love to love plus addLove out of loveMax, then TownManager is
		// asked to handle the greeting.
		StartCoroutine(LoveUpActing((int)Card.love, (int)Card.love + (int)Card.addLove, (int)Card.loveMax));
		Singleton<TownManager>.I.RequestGreet(this);
	}

	// メモリアルイベント
	public void TalkEvent(bool isRequestEvolMenu = false, System.Action<bool, bool> onCompleted = null)
	{
		// Illustration-only cut scenes skip the talk and report the end directly. A card with no
		// talk id calls onCompleted(true, false). Otherwise the citizen's AI stops, the character
		// idles and camera and UI are regulated while the talk is open. The close callback undoes
		// these in reverse order, then reports the end. A TownCitizenController component is
		// expected.
		if (Card.eventStepActionType == (int)CardModel.Param.EventStepActionType.IllustOnlyCutScene)
		{
			Singleton<TownManager>.I.RequestTalkEnd(this, onCompleted);
			return;
		}

		string talkId = CardModel.GetTalkId(Card);
		if (string.IsNullOrEmpty(talkId))
		{
			if (onCompleted != null) { onCompleted(true, false); }
			return;
		}

		TownCitizenController controller = GetComponent<TownCitizenController>();
		controller.SetStopThinking(true);
		Idle();
		Singleton<TownManager>.I.SetRegulateCamera(true);
		Singleton<TownManager>.I.InRegulateUI();
		Singleton<UIManager>.I.CommonUI.OpenTalk(talkId, gameObject, Singleton<TownManager>.I.Data.bgmName, () =>
			{
				Singleton<TownManager>.I.OutRegulateUI();
				Singleton<TownManager>.I.SetRegulateCamera(false);
				controller.SetStopThinking(false);
				Singleton<TownManager>.I.RequestTalkEnd(this, onCompleted);
			});

	}
	
	// 好感度アップ演出
	IEnumerator LoveUpActing(int nowValue, int nextValue, int maxValue)
	{
		// 演出中はプレイヤーを喋らないようにする（非同期処理）.
		IsPlayLoveup = true;

		// UIが隠れるので、一時的に1番手前にだす
		UIPanel panel = citizenObject.GetComponent<UIPanel>();
		// IsPlayLoveup stays true from just before this until the icon's ProcessLoveUp coroutine
		// finishes, and the panel sits at depth 19 during the effect. For example, love 30 with
		// addLove 10 shows 10 on the popup and moves the icon from 30 to 40, then the depth
		// returns to the value from Start.
		panel.depth = actingDepth;

		// 表示操作
		townAddValue.Show(gameObject, nextValue - nowValue, new Color(1f, 0.68f, 1f), 2f);
		// 好感度アップ演出
		yield return StartCoroutine(citizenIcon.ProcessLoveUp(nowValue, nextValue, maxValue));
		// 深度を元に戻す
		panel.depth = depth;

		IsPlayLoveup = false;
	}

	/// <summary>
	/// Stores the unit and sets the default defence parameters only.
	/// </summary>
	public override void SetupParameterFromUnitModel(UnitModel.Param unit)
	{
		this.unit = unit;
		this.SetupDefaultDefenceParam();
	}


	// 歩行モーション再生中かどうか
	public override bool IsWalkPlaying()
	{
		// Checks the card's general walk motion, looked up with extendData.
		return Motion.IsPlaying(animation, unit.Card.GetWalkMotion(unit.Card.extendData, 0, jobStyleScene));
	}
	// 走行モーション再生中かどうか
	public override bool IsRunPlaying()
	{
		return Motion.IsPlaying(animation, unit.Card.GetRunMotion(unit.Card.extendData, 0, jobStyleScene));
	}

	/// <summary>
	/// Unlike ShouldEvolve, this counts any pending evolve step whatever the love value.
	/// </summary>
	public bool HasActiveEvent()
	{
		var card = Card;
		CardModel.EvolveStep evolve_step = CardModel.GetNextEvolveStep(card);
		return ShouldOpenMemoryEvent() || evolve_step != CardModel.EvolveStep.None;
	}

	/// <summary>
	/// Targetable stage objects in the sensor area are considered first, and characters only when
	/// there are none. With two or more candidates, the one closest to straight ahead is returned.
	/// </summary>
	public override StageObject GetHandlingTargetObject()
	{
		// 正面に近い順にソート（１つだけ結果を返すのでここに使用）
		List<StageObject> list = SensorArea.GetTargetableObjectsInside();
		if (list.Count == 1) { return list[0]; }
		if (list.Count >= 2)
		{
			list.Sort(SortDistance);
			return list[0];
		}
		// 正面に近い順にソート（１つだけ結果を返すのでここに使用）
		List<Character> charaList = GetCharactersInsideSensorArea();
		if (charaList.Count == 1) { return charaList[0]; }
		if (charaList.Count >= 2)
		{
			charaList.Sort(SortDistance);
			return charaList[0];
		}
		
		// ない場合
		return null;
	}
	
	/// <summary>
	/// Orders by angle from this character's facing on the ground plane, not by range. Larger dot
	/// products come first. For example, an object dead ahead (dot 1) sorts before one at 90
	/// degrees (dot 0).
	/// </summary>
	public int SortDistance(StageObject a, StageObject b)
	{
		var posA = a.myTransform.position - myTransform.position;
		posA.y = 0;
		var posB = b.myTransform.position - myTransform.position;
		posB.y = 0;
		var dotA = Vector3.Dot(myTransform.forward, posA.normalized);
		var dotB = Vector3.Dot(myTransform.forward, posB.normalized);
		if (dotA > dotB) { return -1; }
		if (dotA < dotB) { return 1; }
		return 0;
	}
}
