/*
 * Drives a town building that hands out jewels on a cooldown reported by TownManager. Each Update
 * clears a balloon flag, lets the base Update request the balloon through SetActiveBalloonBase,
 * then has UpdateCondition either hide everything, keep tutorial mode, or toggle the enable and
 * disable models and the balloon from IsEnable. LateUpdate then drives a cooldown progress bar.
 * Tapping the balloon goes through TrySpecialActionTapped to RequestGenerateJewel, which chains a
 * generate request, an info refresh, a retrieval effect and a result dialog; IsProgressConnecting
 * blocks repeat taps until that dialog closes. The model references come from CacheIfNeed when the
 * model is instantiated.
 */
using Message;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class JewelGenerator : ExtBuilding
{
	/// <summary>
	/// Values run 0 to 3 in declaration order; the code compares userStatus and userBoostStatus as
	/// raw ints rather than through this enum.
	/// </summary>
	public enum UserStatus : int
	{
		None,
		Appear,
		Enable,
		Disablea
	}

	private const string JEWEL_RETRIEVE_SE = "dl_jewelGenerator_SE";

	public GameObject fingerObj;

	private TimeSpan timeSpanZero = TimeSpan.Zero;

	private bool m_isProgressConnecting;

	private int remainingTimeTotalSecondsCache;

	/// <summary>
	/// Set by SetActiveBalloonBase during base.Update and by Updateballoon, read later in the same
	/// Update, and cleared at the start of each Update.
	/// </summary>
	private bool m_isSetBalloonActive;

	private GameObject enableModel;

	private GameObject disableModel;

	private GameObject startModel;

	private bool requested;

	private GameObject balloonObj;

	/// <summary>
	/// True only in frames where UpdateCondition got as far as the visual update; LateUpdate reads
	/// it afterwards.
	/// </summary>
	private bool fieldUIEnabled;

	public bool DoingTutorial
	{
		get;
		set;
	}

	public bool IsProgressConnecting
	{
		get
		{
			return this.m_isProgressConnecting;
		}
		private set
		{
			this.m_isProgressConnecting = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		base.StartCoroutine(this.LoadSE());
	}

	private IEnumerator LoadSE()
	{
		string path = AssetModel.Sound.GetAssetPath(JEWEL_RETRIEVE_SE);
		bool isFinished = false;
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, base.gameObject, delegate(AssetModel asset)
		{
			isFinished = true;
		}, true, false, true);
		// The yield loop keeps the coroutine alive until the load callback sets isFinished.
		while (!isFinished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Records the request in a flag instead of showing the balloon at once; Update shows it only
	/// if the flag is still set after UpdateCondition.
	/// </summary>
	public override void SetActiveBalloonBase()
	{
		this.m_isSetBalloonActive = true;
	}

	protected override void Update()
	{
		this.m_isSetBalloonActive = false;
		base.Update();
		this.UpdateCondition();
		if (this.m_isSetBalloonActive)
		{
			if (this.balloonBase != null && this.balloonObj != null && !this.balloonObj.activeSelf)
			{
				this.balloonObj.SetActive(true);
			}
			this.m_isSetBalloonActive = false;
		}
	}

	private void UpdateCondition()
	{
		this.fieldUIEnabled = false;
		if (!Singleton<TownManager>.IsValid())
		{
			return;
		}
		// With the saved tutorial flag set and no tutorial running, the balloon, all models and
		// the progress bar are hidden.
		if (!this.DoingTutorial && Singleton<GlobalDataManager>.I.m_CommonSaveData.isJewelGeneratorTutorial)
		{
			this.HideAll();
			return;
		}
		if (this.DoingTutorial)
		{
			this.HideBalloon();
			return;
		}
		// Nothing more to do until a balloon exists and is either already visible or was requested
		// this frame.
		if (this.balloonBase == null || this.balloonObj == null || (!this.balloonObj.activeSelf && !this.m_isSetBalloonActive))
		{
			return;
		}
		// Without generator data from TownManager, the balloon stays hidden.
		if (Singleton<TownManager>.I.JewelGeneratorParam == null)
		{
			this.HideBalloon();
			return;
		}
		this.fieldUIEnabled = true;
		bool enable = this.IsEnable();
		this.UpdateVisual(enable);
		this.Updateballoon(enable);
	}

	private void HideBalloon()
	{
		this.m_isSetBalloonActive = false;
		if (this.balloonObj != null && this.balloonObj.activeSelf)
		{
			this.balloonObj.SetActive(false);
		}
	}

	private void UpdateVisual(bool enable)
	{
		// The models are not cached yet, so nothing is toggled.
		if (this.enableModel == null)
		{
			return;
		}
		// Outside the tutorial the start model is turned off; enableModel follows enable and
		// disableModel follows its opposite.
		if (!this.DoingTutorial && this.startModel != null && this.startModel.activeSelf)
		{
			this.startModel.SetActive(false);
		}
		if (this.enableModel != null && this.enableModel.activeSelf != enable)
		{
			this.enableModel.SetActive(enable);
		}
		bool active = !enable;
		if (this.disableModel != null && this.disableModel.activeSelf != active)
		{
			this.disableModel.SetActive(active);
		}
	}

	private void CacheIfNeed()
	{
		// Searches every descendant, inactive ones included; a later match for the same name part
		// overwrites an earlier one, and the start model is switched off as soon as it is found.
		Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>(true);
		string text;
		Transform[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			Transform transform = array[i];
			if (transform == null)
			{
				return;
			}
			text = transform.gameObject.name;
			if (text.Contains("_enable_model"))
			{
				this.enableModel = transform.gameObject;
			}
			if (text.Contains("_disable_model"))
			{
				this.disableModel = transform.gameObject;
			}
			if (text.Contains("_start_model"))
			{
				this.startModel = transform.gameObject;
				this.startModel.SetActive(false);
			}
		}
	}

	public bool TrySpecialActionTapped()
	{
		// A set save flag consumes the tap and reports it handled without requesting anything.
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isJewelGeneratorTutorial)
		{
			return true;
		}
		if (this.DoingTutorial)
		{
			this.FinishTutorial();
		}
		return this.TryGetJewel();
	}

	private void FinishTutorial()
	{
		this.DestroyFingerObjIfExist();
		this.DoingTutorial = false;
	}

	private bool TryGetJewel()
	{
		if (!Singleton<TownManager>.IsValid())
		{
			return false;
		}
		if (!this.IsEnable())
		{
			return false;
		}
		this.RequestGenerateJewel();
		return true;
	}

	private void DestroyFingerObjIfExist()
	{
		if (this.fingerObj != null)
		{
			UnityEngine.Object.Destroy(this.fingerObj);
		}
	}

	private void RequestInfoIfNeed()
	{
		JewelGeneratorInfoModel.Param jewelGeneratorParam = Singleton<TownManager>.I.JewelGeneratorParam;
		// The requested flag allows one info request per instance while the data is missing; the
		// callback is empty, and this class reads the data only through
		// TownManager.JewelGeneratorParam.
		if (jewelGeneratorParam == null && !this.requested)
		{
			this.requested = true;
			Singleton<TownManager>.I.RequestJewelGeneratorInfo(delegate(JewelGeneratorInfoModel.Param result)
			{
			});
		}
	}

	private void UpdateProgress(bool enable, TimeSpan remainTime)
	{
		// The bar shows only while the generator is not ready.
		bool flag = !enable;
		if (this.ProgressObject.activeSelf != flag)
		{
			this.ProgressObject.SetActive(flag);
		}
		if (!flag)
		{
			return;
		}
		double totalSeconds = remainTime.TotalSeconds;
		// Progress is measured against 43200 seconds, which is 12 hours: with 10800 seconds left,
		// the slider reads 0.75.
		this.ProgressSlider.value = 1f - (float)(totalSeconds / 43200.0);
		// The label is rebuilt on each whole-second change, and on every frame while the cached
		// count is 0.
		if (this.remainingTimeTotalSecondsCache != (int)totalSeconds || this.remainingTimeTotalSecondsCache == 0)
		{
			this.remainingTimeTotalSecondsCache = (int)totalSeconds;
			this.ProgressLabel.text = TownManager.GetRemainingTimeString(remainTime);
		}
		this.UpdateProgressObjectTransform();
	}

	private void Updateballoon(bool enable)
	{
		this.m_isSetBalloonActive = enable;
		if (this.balloonObj == null)
		{
			return;
		}
		if (this.balloonObj.activeSelf != enable)
		{
			this.balloonObj.SetActive(enable);
		}
	}

	public override void CreateNotificationBalloon()
	{
		base.CreateNotificationBalloon();
		this.balloonBase.SetUp(this, 10f);
		if (this.balloonBase != null)
		{
			this.balloonObj = this.balloonBase.gameObject;
		}
	}

	private bool IsEnable()
	{
		// Ready when userStatus is 2 or the remaining cooldown is zero or less; with data but no
		// coolEndTime, GetRemainTime returns zero, so that also counts as ready.
		TimeSpan remainTime = this.GetRemainTime();
		JewelGeneratorInfoModel.Param jewelGeneratorParam = Singleton<TownManager>.I.JewelGeneratorParam;
		if (jewelGeneratorParam == null)
		{
			return false;
		}
		if (jewelGeneratorParam.userStatus == 2)
		{
			return true;
		}
		if (remainTime <= TimeSpan.Zero)
		{
			return true;
		}
		return false;
	}

	private TimeSpan GetRemainTime()
	{
		JewelGeneratorInfoModel.Param jewelGeneratorParam = Singleton<TownManager>.I.JewelGeneratorParam;
		if (jewelGeneratorParam == null || jewelGeneratorParam.coolEndTime == null)
		{
			return this.timeSpanZero;
		}
		return Singleton<TownManager>.I.GetJewelGeneratorRemainTime(jewelGeneratorParam.coolEndTime);
	}

	public override void OnInstantiateModel()
	{
		base.OnInstantiateModel();
		if (!Singleton<TownManager>.IsValid())
		{
			return;
		}
		// Model children are cached only when TownManager exists; otherwise the model fields stay
		// null and UpdateVisual does nothing.
		this.CacheIfNeed();
	}

	public override void OnBuiltSingle()
	{
		base.OnBuiltSingle();
		// Placing one generator turns on its notification and asks for generator data;
		// OnMultipleCreated only asks for data.
		Singleton<GlobalDataManager>.I.EnableJewelGeneratorNotification();
		this.RequestInfoIfNeed();
	}

	public override void OnMultipleCreated()
	{
		this.RequestInfoIfNeed();
	}

	protected override void OnPressedBalloon(Building b)
	{
		if (!Singleton<TownManager>.IsValid())
		{
			return;
		}
		this.TrySpecialActionTapped();
	}

	protected override void LateUpdate()
	{
		if (!Singleton<TownManager>.IsValid())
		{
			return;
		}
		// Progress needs TownManager, the model and the progress object, so a missing one skips
		// the frame.
		if (this.modelObject == null)
		{
			return;
		}
		if (this.ProgressObject == null)
		{
			return;
		}
		if (!this.fieldUIEnabled && this.ProgressObject.activeSelf)
		{
			this.ProgressObject.SetActive(false);
		}
		bool enable = this.IsEnable();
		TimeSpan remainTime = this.GetRemainTime();
		this.UpdateProgress(enable, remainTime);
	}

	public void RequestGenerateJewel()
	{
		TownManager townMgr = Singleton<TownManager>.I;
		if (townMgr == null || townMgr.IsChangingScene)
		{
			return;
		}
		// A second tap while a request chain runs is ignored; the flag stays set until the result
		// dialog is closed.
		if (this.IsProgressConnecting)
		{
			return;
		}
		this.IsProgressConnecting = true;
		// The frontal collider blocks input while waiting for the server.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		townMgr.RequestJewelGeneratorGenerate(delegate(JewelGeneratorGenerateModel.Param ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_JEWEL_GENERATOR_GENERATED_DIALOG), ret.jewelNum);
			// userBoostStatus 2 and 3 swap in the premium box messages, which also take
			// ret.dialogText.
			if (ret.userBoostStatus == 2)
			{
				msg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_JEWEL_GENERATOR_GENERATED_PREMIUM_BOX_DIALOG), ret.jewelNum, ret.dialogText);
			}
			else if (ret.userBoostStatus == 3)
			{
				msg = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_JEWEL_GENERATOR_GENERATED_PREMIUM_BOX_LAST_DIALOG), ret.jewelNum, ret.dialogText);
			}
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.presentNum;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			// Input stays blocked, with the collider's sprite hidden, across the info refresh and
			// the one-second effect.
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			townMgr.RequestJewelGeneratorInfo(delegate(JewelGeneratorInfoModel.Param result)
			{
				base.StartCoroutine(this.GenerateJewelRetrievalEffect(delegate
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate(Dialog.Result r)
					{
						this.IsProgressConnecting = false;
					}, false);
				}));
			});
		});
	}

	public void ProductToAppear(Action OnComplete)
	{
		base.StartCoroutine(this._ProductToAppear(OnComplete));
	}

	private IEnumerator _ProductToAppear(Action OnComplete)
	{
		this.HideNotTutorialModel();
		if (this.startModel == null)
		{
			Util.SafeInvoke(OnComplete);
			yield break;
		}
		this.startModel.SetActive(true);
		Animator animator = this.startModel.GetComponentInChildren<Animator>();
		if (animator == null)
		{
			Util.SafeInvoke(OnComplete);
			yield break;
		}
		AnimatorStateInfo currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
		// The loop ends when layer 0's animation reaches its end or after 601 frames, whichever
		// comes first, and OnComplete runs on every path.
		int limitTime = 600;
		while (currentAnimatorState.normalizedTime < 1f)
		{
			yield return null;
			currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
			limitTime--;
			if (limitTime < 0)
			{
				break;
			}
		}
		Util.SafeInvoke(OnComplete);
		yield break;
	}

	/// <summary>
	/// Ends the tutorial display by swapping the start model for the enable model.
	/// </summary>
	public void SwichModelOnEndTalk()
	{
		if (this.startModel != null)
		{
			this.startModel.SetActive(false);
		}
		if (this.enableModel != null)
		{
			this.enableModel.SetActive(true);
		}
	}

	private void HideNotTutorialModel()
	{
		if (this.enableModel != null && this.enableModel.activeSelf)
		{
			this.enableModel.SetActive(false);
		}
		if (this.disableModel != null && this.disableModel.activeSelf)
		{
			this.disableModel.SetActive(false);
		}
	}

	private void HideAll()
	{
		this.HideBalloon();
		this.HideNotTutorialModel();
		if (this.startModel != null)
		{
			this.startModel.SetActive(false);
		}
		if (this.ProgressObject != null)
		{
			this.ProgressObject.SetActive(false);
		}
	}

	public IEnumerator GenerateJewelRetrievalEffect(Action _onComplete)
	{
		// The sound plays only when the effect was created; the one-second wait and the callback
		// happen either way.
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.TownGetJewel, base.transform);
		if (effect != null)
		{
			Singleton<SoundManager>.I.PlaySplitSE("dl_jewelGenerator_SE", false, 0f, false, false, -1f);
			effect.Parent = this.ModelObject.transform;
			effect.Position = this.ModelObject.transform.position;
			effect.PlayDefault();
		}
		yield return new WaitForSeconds(1f);
		if (_onComplete != null)
		{
			_onComplete();
		}
		yield break;
	}
}
