/*
 * Plays a scripted location conversation. A text script is loaded, each line becomes a nested
 * command object, and the commands run one at a time starting from index 0. Open_Impl loads and
 * parses the script, preloads every asset the commands name, builds a fresh character parent and
 * plays the first command. Each command's Play must lead to a Next call, either at once, after a
 * tween, or after button input routed to the current command. Commands share the owner's Model,
 * TalkItem, CharaName and SelectedRoute, so Balloon must run before Caption or Talk, and Model
 * before Position, Rotate, Visible, Animation or Select.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_LocationTalk : MonoBehaviour, UI_TalkListItem.IHandler
{
	public static readonly string PrefabPath = "UI/Prefabs/UI_LocationTalk";
	/// <summary>
	/// Formatted with the route's talk script name in Open_Impl to build the path of the script to
	/// load.
	/// </summary>
	public static readonly string ScriptPath = "Location/Talk/{0}.txt";

	// 各種コマンド
	public class CommandBase
	{
		/// <summary>
		/// Set by Setup, and the only way a command reaches the shared model, talk item and flow
		/// control. Setup receives the comma-split line with the command name at args[0], so
		/// parameters start at args[1]. The default hooks do nothing, return no asset paths and no
		/// label, and Next advances the owner by one command.
		/// </summary>
		protected UI_LocationTalk m_Owner;

		public virtual void Setup(UI_LocationTalk owner, string[] args)
		{
			m_Owner = owner;
		}

		public virtual void OnPress()
		{
		}

		public virtual void Play()
		{
		}

		public virtual List<string> GetAssetPathList()
		{
			return null;
		}

		public virtual void Next() 
		{
			m_Owner.Next ();
		}

		public virtual void Destroy()
		{
		}

		public virtual string GetLabel()
		{
			return string.Empty;
		}

		public virtual void OnSelect(string select)
		{
		}
	}

	// 背景セット
	public class Command_BG : CommandBase
	{
		private GameObject m_BG;
		private string m_Path = string.Empty;

		/// <summary>
		/// Format: BG,path. The path is preloaded through GetAssetPathList and looked up again in
		/// Play.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Path = args[1].Trim();
		}

		public override void Play()
		{
			Object asset = m_Owner.GetAsset(m_Path);
			m_BG = Instantiate(asset) as GameObject;
			Transform myTransform = m_BG.transform;
			myTransform.localPosition = new Vector3(0f, 0f, 0f);
			myTransform.localScale = new Vector3(1f, 1f, 1f);
			// Advances at once; the background object stays until Destroy runs from Close.
			Next();
		}

		public override List<string> GetAssetPathList()
		{
			if (string.IsNullOrEmpty (m_Path)) {
				return null;
			} else {
				List<string> assetPathList = new List<string> ();
				assetPathList.Add (m_Path);
				return assetPathList;
			}
		}

		public override void Destroy()
		{
			if (m_BG != null) {
				Object.Destroy (m_BG);
				m_BG = null;
			}
		}
	}

	// バルーンセット
	public class Command_Balloon : CommandBase
	{
		UI_LocationTalkItem m_TalkItem;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);
		}

		public override void Play()
		{
			// Replaces any earlier balloon, so only the newest talk item is kept under Root.
			if (m_Owner.TalkItem != null) {
				Object.Destroy (m_Owner.TalkItem.gameObject);
			}

			m_TalkItem = UI_Util.CreateUI<UI_LocationTalkItem>(m_Owner.Root);
			// Caption and Talk read the talk item from the owner, so they only work after a
			// Balloon command has run.
			m_Owner.TalkItem = m_TalkItem;
			// The dialogue window stays hidden until a Talk command activates it.
			m_TalkItem.TalkItem.gameObject.TrySetActive (false);
			Transform myTransform = m_TalkItem.transform;
			myTransform.localPosition = new Vector3(0f, 0f, 0f);
			myTransform.localScale = new Vector3(1f, 1f, 1f);
			Next();
		}

		public override void Destroy()
		{
			if (m_TalkItem != null) {
				Object.Destroy (m_TalkItem);
				m_TalkItem = null;
			}
		}
	}

	// キャプションセット
	public class Command_Caption : CommandBase
	{
		string m_Caption = string.Empty;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Caption = args[1].Trim();
		}

		public override void Play()
		{
			// Needs the talk item created by an earlier Balloon command.
			m_Owner.TalkItem.CaptionLabel.text = m_Caption;
			Next();
		}
	}


	// wait
	public class Command_Wait : CommandBase
	{
		private float m_WaitSecond;
		private static readonly string TweenName = "commandwait";

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			// Format: Wait,seconds. float.Parse throws on a non-number, which ends parsing of the
			// script at this line.
			m_WaitSecond = float.Parse(args[1]);
		}

		public override void Play()
		{
			System.Action<float> OnUpdate = (float val) =>
			{
			};
			System.Action OnComplete = () =>
			{
				Next();
			};
			// The 1-to-0 value tween serves only as a timer: its update does nothing and its
			// completion advances. For example, Wait,1.5 moves on after 1.5 seconds.
			iTween.ValueTo(m_Owner.gameObject, iTween.Hash(
				"name", TweenName,
				"time", m_WaitSecond,
				"from", 1, "to", 0,
				"onupdate", OnUpdate,
				"oncomplete", OnComplete
			));
		}
	}

	// モデルセット
	public class Command_Model : CommandBase
	{
		private string m_Path;
		private GameObject m_Model;
		private Vector3 m_Scale;

		/// <summary>
		/// Format: Model,path,scaleX,scaleY,scaleZ.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Path = args[1].Trim();
			m_Scale.x = float.Parse(args[2]);
			m_Scale.y = float.Parse(args[3]);
			m_Scale.z = float.Parse(args[4]);
		}

		public override void Play()
		{
			// The owner keeps a single model, so the previous one is destroyed before the new one
			// takes its place.
			if (m_Owner.Model != null) {
				Object.Destroy (m_Owner.Model);
			}
			Object asset = m_Owner.GetAsset(m_Path);
			m_Model = Instantiate(asset) as GameObject;
			m_Model.transform.parent = m_Owner.CharacterParent;
			m_Model.transform.localScale = m_Scale;
			// Created hidden; a later Visible command with a nonzero value shows it.
			m_Model.TrySetActive (false);
			m_Owner.Model = m_Model;

			Next();
		}

		public override List<string> GetAssetPathList()
		{
			if (string.IsNullOrEmpty (m_Path)) {
				return null;
			} else {
				List<string> assetPathList = new List<string> ();
				assetPathList.Add (m_Path);
				return assetPathList;
			}
		}

		public override void Destroy()
		{
			if (m_Model != null) {
				Object.Destroy (m_Model);
				m_Model = null;
			}
		}
	}

	// ポジションセット
	public class Command_Position : CommandBase
	{
		Vector3 m_Position;
		float m_Time;
		private static readonly string TweenName = "commandposition";

		/// <summary>
		/// Format: Position,x,y,z[,time]. Without a fifth field the time is 0.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Position.x = float.Parse (args [1]);
			m_Position.y = float.Parse (args [2]);
			m_Position.z = float.Parse (args [3]);
			m_Time = 0f;
			if (args.Length > 4) {
				m_Time = float.Parse (args [4]);
			}
		}

		public override void Play()
		{
			// A time of zero places the model instantly. Otherwise a linear local move tween
			// starts and Next is called at once, so later commands run while the model is still
			// moving. For example, Position,0,0,5,2 moves to z=5 over two seconds while the script
			// continues.
			if (Mathf.Abs (m_Time) < float.Epsilon) {
				m_Owner.Model.transform.localPosition = m_Position;
				Next ();
			} else {
				iTween.MoveTo(m_Owner.Model, 
					iTween.Hash(
						"name", TweenName,
						"position", m_Position,
						"islocal", true,
						"time", m_Time,
						"easetype", iTween.EaseType.linear
					)
				);
				Next ();
			}
		}
	}

	// 向きセット
	public class Command_Rotate : CommandBase
	{
		Vector3 m_Rotation;
		float m_Time;
		private static readonly string TweenName = "commandrotate";

		/// <summary>
		/// Format: Rotate,x,y,z[,time], with Euler angles in degrees.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Rotation.x = float.Parse (args [1]);
			m_Rotation.y = float.Parse (args [2]);
			m_Rotation.z = float.Parse (args [3]);
			m_Time = 0f;
			if (args.Length > 4) {
				m_Time = float.Parse (args [4]);
			}
		}

		public override void Play()
		{
			// Same split as Position: an instant local rotation at time zero, otherwise a linear
			// tween that does not hold up the script.
			if (Mathf.Abs (m_Time) < float.Epsilon) {
				m_Owner.Model.transform.localRotation = Quaternion.Euler (m_Rotation);
				Next ();
			} else {
				iTween.RotateTo(m_Owner.Model, 
					iTween.Hash(
						"name", TweenName,
						"x", m_Rotation.x,
						"y", m_Rotation.y,
						"z", m_Rotation.z,
						"islocal", true,
						"time", m_Time,
						"easetype", iTween.EaseType.linear
					)
				);
				Next ();
			}
		}
	}

	// 表示セット
	public class Command_Visible : CommandBase
	{
		private bool m_Visible;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup( owner, args );

			// Any nonzero integer shows the model and 0 hides it; for example, Visible,2 shows it.
			m_Visible = !(int.Parse(args[1]) == 0);
		}

		public override void Play()
		{
			m_Owner.Model.TrySetActive (m_Visible);
			Next();
		}
	}

	// アニメーションセット
	public class Command_Animation : CommandBase
	{
		private string m_Path;
		private string m_QueueAnimationPath;
		private static readonly string TweenName = "commandanimation";
		private static readonly float CrossFadeTime = 0.3f;
		private AnimationClip m_AnimationClip;

		/// <summary>
		/// Format: Animation,clipPath[,queuedClipPath]. Each path also serves as the clip's name in
		/// the model's Animation component.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Path = args[1].Trim();
			m_QueueAnimationPath = string.Empty;
			if (args.Length > 2) {
				m_QueueAnimationPath = args[2].Trim();
			}
		}

		/// <summary>
		/// Fetches the preloaded clip and registers it under its path only if the component has no
		/// clip of that name yet, so replaying a path reuses the first registration. The fetched
		/// clip is returned either way.
		/// </summary>
		private AnimationClip AddClip(Animation anim, string animPath)
		{
			Object asset = m_Owner.GetAsset(animPath);
			AnimationClip animationClip = asset as AnimationClip;
			if (anim.GetClip(animPath) == null) {
				anim.AddClip(animationClip, animPath);
			}
			return animationClip;
		}

		public override void Play()
		{
			// Cancels a pending queued crossfade from an earlier Animation command so that it
			// cannot fire over this one.
			iTween.StopByName(m_Owner.gameObject, TweenName);

			Animation anim = m_Owner.Model.animation;
			m_AnimationClip = AddClip(anim, m_Path);
			AnimationState animState = anim[m_Path];
			// When this clip's state is already enabled and not looping, every animation on the
			// component is stopped before crossfading into it.
			if (animState != null && animState.enabled && animState.wrapMode != WrapMode.Loop)
			{
				anim.Stop ();
			}
			Motion.CrossFade(anim, m_Path, CrossFadeTime);

			if (string.IsNullOrEmpty(m_QueueAnimationPath))
			{
				Next ();
				return;
			}

			AddClip(anim, m_QueueAnimationPath);
			System.Action<float> OnUpdate = (float val) =>
			{
			};
			System.Action OnComplete = () =>
			{
				Motion.CrossFade(anim, m_QueueAnimationPath, CrossFadeTime);
			};
			// The timer ends CrossFadeTime before the first clip does, so the crossfade into the
			// queued clip completes as the first clip ends. For example, a 2.0 s clip starts the
			// 0.3 s crossfade at 1.7 s. Next is called right away without waiting.
			iTween.ValueTo(m_Owner.gameObject, iTween.Hash(
				"name", TweenName,
				"time", m_AnimationClip.length-CrossFadeTime,
				"from", 1, "to", 0,
				"onupdate", OnUpdate,
				"oncomplete", OnComplete
			));
			Next();
		}

		public override List<string> GetAssetPathList()
		{
			if (string.IsNullOrEmpty(m_Path)) {
				return null;
			} else {
				List<string> assetPathList = new List<string> ();
				assetPathList.Add (m_Path);
				if (!string.IsNullOrEmpty (m_QueueAnimationPath)) {
					assetPathList.Add (m_QueueAnimationPath);
				}
				return assetPathList;
			}
		}
	}

	// 名前セット
	public class Command_Name : CommandBase
	{
		private string m_Text;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Text = args[1].Trim();
		}

		public override void Play()
		{
			// Only stores the speaker name; the next Talk command displays it.
			m_Owner.CharaName = m_Text;
			Next();
		}
	}

	// セリフ
	public class Command_Talk : CommandBase
	{
		private string m_Text;
		private string m_SelectLabel0;
		private string m_SelectLabel1;
		private string m_SelectName0;
		private string m_SelectName1;
		private bool m_IsSelect;
		/// <summary>
		/// Set once the window starts closing, so further presses and selections are ignored until
		/// the next Play.
		/// </summary>
		private bool m_WasFinished;
		/// <summary>
		/// Name plate width read in Play and written back after the closing tween.
		/// </summary>
		private int  m_DefaultNameBGLength;
		private static readonly string TweenName = "commandtalk";

		/// <summary>
		/// Format: Talk,text, or Talk,text,label0,label1,name0,name1 for a two-way choice. Every
		/// comma starts a new field, so the text itself cannot contain a comma without turning into
		/// extra fields. A literal backslash-n in the text becomes a line break.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Text = args[1].Trim().Replace ("\\n", "\n");
			m_IsSelect = args.Length >= 6;
			if (m_IsSelect) {
				m_SelectLabel0 = args [2].Trim ();
				m_SelectLabel1 = args [3].Trim ();
				m_SelectName0 = args [4].Trim ();
				m_SelectName1 = args [5].Trim ();
			}
			m_WasFinished = false;
		}

		public override void Play()
		{
			m_WasFinished = false;
			UI_TalkListItem talkListItem = m_Owner.TalkItem.TalkItem;
			m_DefaultNameBGLength = talkListItem.SpriteNameBG.width;

			// The replacement overwrites m_Text, so the player's name stays substituted if this
			// command plays again.
			m_Text = m_Text.Replace("<HERO_NAME>", GlobalDataManager.I.m_Player.info.GetSanitizedName());

			talkListItem.Setup(m_Owner.CharaName, UI_Talk.Target.C, m_Text);
			talkListItem.gameObject.TrySetActive(true);
			talkListItem.owner = m_Owner;
			talkListItem.Activate();
			// Play does not call Next; the script waits here until OnPress or OnSelect finishes
			// the line.
			talkListItem.StartTalk(()=>
			{
			});
		}

		public override void OnPress()
		{
			if (m_WasFinished) {
				return;
			}

			UI_TalkListItem talkListItem = m_Owner.TalkItem.TalkItem;
			// The line ends only when FinishTalk returns true. With choices, the two buttons open
			// and the script waits for OnSelect; otherwise the window closes and the script
			// advances.
			bool isFinished = talkListItem.FinishTalk (()=>
			{
			});
			if (isFinished) {
				if (m_IsSelect) {
					m_Owner.OpenSelector (m_SelectLabel0, m_SelectName0, m_SelectLabel1, m_SelectName1);
				} else {
					OnFinish ();
				}
			}
		}

		public override void OnSelect(string label)
		{
			if (m_WasFinished) {
				return;
			}

			// The chosen button's label is passed on, so the script jumps to the matching Label
			// command.
			m_Owner.CloseSelector ();
			OnFinish (label);
		}

		/// <summary>
		/// Shrinks the window to 0.01 scale over the talk item's ease-down time. On completion it
		/// resets the window height and name plate width, hides the window, then calls Next(label),
		/// which advances by one for an empty label or jumps to it otherwise.
		/// </summary>
		private void OnFinish(string label="")
		{
			m_WasFinished = true;
			UI_TalkListItem talkListItem = m_Owner.TalkItem.TalkItem;
			System.Action OnComplete = ()=>
			{
				talkListItem.SpriteWindowBG.height = talkListItem.GetWindowSize(1);
				talkListItem.SpriteWindowBG.gameObject.SetActive(false);
				talkListItem.SpriteNameBG.width = m_DefaultNameBGLength;
				m_Owner.Next(label);
			};
			Vector3 toScale = new Vector3(0.01f, 0.01f, 0f);
			iTween.ScaleTo(talkListItem.SpriteWindowBG.gameObject, iTween.Hash(
				"name", TweenName,
				"scale",	toScale,
				"islocal",	true,
				"time",		talkListItem.mEaseDownTime, 
				"easetype",	talkListItem.mEaseDownType,
				"oncomplete",	OnComplete
			));
		}
	}

	// 位置選択
	public class Command_Select : CommandBase
	{
		private string m_Path;
		private string[] m_CharacterNameList;
		private UI_LocationTalkSelect m_Select;
		private GameObject m_Model;
		private Vector3 m_DefaultPosition;

		/// <summary>
		/// Format: Select,prefabPath,name0,name1,... Every field after the path goes into the name
		/// list given to the select prefab; for example, Select,path,A,B gives [A, B]. Since
		/// args[1] is read first, listNum is never negative here.
		/// </summary>
		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);

			m_Path = args [1].Trim ();
			int listNum = args.Length - 2;
			if (listNum >= 0) {
				m_CharacterNameList = new string[listNum];
				for (int i = 2, max = args.Length; i < max; i++) {
					m_CharacterNameList [i - 2] = args [i].Trim ();
				}
			}
		}

		public override void Play()
		{
			Object asset = m_Owner.GetAsset(m_Path);
			GameObject selectObj = Instantiate(asset) as GameObject;
			m_Select = selectObj.GetComponent<UI_LocationTalkSelect> ();
			m_Select.Setup (m_Owner, m_CharacterNameList);
			// Route ids already recorded in the route data are disabled in the selector before it
			// is shown.
			List<int> routedIdList = m_Owner.RouteData.routedIdList;
			for (int i = 0, max = routedIdList.Count; i < max; i++) {
				m_Select.InvalidateSelect (routedIdList [i]);
			}
			Transform myTransform = m_Select.transform;
			myTransform.parent = m_Owner.transform;
			myTransform.localPosition = new Vector3(0f, 0f, 0f);
			myTransform.localScale = new Vector3(1f, 1f, 1f);
			m_Select.gameObject.TrySetActive (true);
			m_Model = m_Owner.Model;
			m_DefaultPosition = m_Model.transform.localPosition;
			// The model is moved far off to the side while the selector is open. Play does not
			// advance; OnSelect restores the saved position and continues.
			m_Model.transform.localPosition = new Vector3 (10000f, 0f, 0f);
		}

		public override List<string> GetAssetPathList()
		{
			if (string.IsNullOrEmpty (m_Path)) {
				return null;
			} else {
				List<string> assetPathList = new List<string> ();
				assetPathList.Add (m_Path);
				return assetPathList;
			}
		}

		/// <summary>
		/// Hides the selector, restores the model and jumps to the Label command named by the
		/// choice.
		/// </summary>
		public override void OnSelect(string label)
		{
			m_Select.gameObject.TrySetActive (false);
			m_Model.transform.localPosition = m_DefaultPosition;
			m_Owner.Next (label);
		}

		public override void Destroy()
		{
			if (m_Select != null) {
				Object.Destroy (m_Select.gameObject);
				m_Select = null;
			}
		}
	}

	// ラベルジャンプ
	public class Command_Jump : CommandBase
	{
		private string m_Label;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);
			m_Label = args [1].Trim ();
		}

		/// <summary>
		/// Jumps to the first command whose label matches; Next(string) describes what happens when
		/// none matches.
		/// </summary>
		public override void Play()
		{
			m_Owner.Next (m_Label);
		}
	}

	// ラベル
	public class Command_Label : CommandBase
	{
		private string m_Label;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);
			m_Label = args [1].Trim ();
		}

		/// <summary>
		/// Does nothing when reached; it only marks a jump target through GetLabel.
		/// </summary>
		public override void Play()
		{
			Next();
		}

		public override string GetLabel()
		{
			return m_Label;
		}
	}

	// 終了通知
	public class Command_Notification : CommandBase
	{
		private int m_SelectedRoute;

		public override void Setup(UI_LocationTalk owner, string[] args)
		{
			base.Setup(owner, args);
			m_SelectedRoute = int.Parse (args [1]);
		}

		public override void Play()
		{
			// The route number is sent to the server in CloseStart when the script ends. A later
			// Notification overwrites an earlier one.
			m_Owner.SelectedRoute = m_SelectedRoute;
			Next ();
		}
	}

	public Transform Root { get { return m_Root; } }

	[SerializeField]
	private Transform m_Root = null;
	[SerializeField]
	private Camera m_Camera = null;
	/// <summary>
	/// Component that becomes this UI's parent and runs the opening coroutine.
	/// </summary>
	private MonoBehaviour m_Owner = null;
	private System.Action m_OnClose = null;
	/// <summary>
	/// Parsed script in file order. m_CommandIndex points at the command currently playing, which
	/// also receives button input.
	/// </summary>
	private List<CommandBase> m_CommandList = new List<CommandBase>();
	/// <summary>
	/// Loaded assets keyed by path. The batch load in Open_Impl fills it and Close unloads it.
	/// </summary>
	private Dictionary<string, AssetModel> m_AssetList = new Dictionary<string, AssetModel> ();
	private int m_CommandIndex;
	private QuestEventListModel.RouteTalkData m_RouteData;
	public QuestEventListModel.RouteTalkData RouteData { get { return m_RouteData; } }
	private int m_SelectedRoute;
	public int SelectedRoute {
		get {
			return m_SelectedRoute;
		}
		set {
			m_SelectedRoute = value;
		}
	}

	[SerializeField]
	private GameObject m_SelectButton0 = null;
	[SerializeField]
	private UILabel m_SelectLabel0 = null;
	[SerializeField]
	private GameObject m_SelectButton1 = null;
	[SerializeField]
	private UILabel m_SelectLabel1 = null;
	private Transform m_CharacterParent = null;
	public Transform CharacterParent { get { return m_CharacterParent; } }
	private GameObject m_Model = null;
	public GameObject Model {
		get {
			return m_Model;
		}
		set {
			m_Model = value;
		}
	}
	private UI_LocationTalkItem m_TalkItem = null;
	public UI_LocationTalkItem TalkItem {
		get {
			return m_TalkItem;
		}
		set {
			m_TalkItem = value;
		}
	}
	private string m_CharaName = string.Empty;
	public string CharaName {
		get {
			return m_CharaName;
		}
		set {
			m_CharaName = value;
		}
	}

	/// <summary>
	/// Returns the first route talk entry of the current event whose location id matches, or null
	/// when none does.
	/// </summary>
	public static QuestEventListModel.RouteTalkData GetLocationTalkData(int locationId)
	{
		// 同じ街なら同じシナリオを全員が見る
		List<QuestEventListModel.RouteTalkData> list = GlobalDataManager.I.m_CurrentEvent.routeTalkDataList;
		return list.Find ((QuestEventListModel.RouteTalkData data) => 
			{
				return locationId == data.locationId;
			}
		);
	}

	/// <summary>
	/// Sets up parenting and callbacks, then runs Open_Impl on the owner's coroutines.
	/// onOpenComplete fires only once loading succeeds, just before the first command plays;
	/// onClose fires from Close.
	/// </summary>
	public void Open(MonoBehaviour owner, QuestEventListModel.RouteTalkData routeData, System.Action onOpenComplete, System.Action onClose)
	{
		m_Owner = owner;
		m_RouteData = routeData;
		m_OnClose = onClose;

		// 表示するUIの座標と親子を設定
		transform.parent = m_Owner.transform;
		transform.localPosition = new Vector3(0f, 0f, 0f);
		transform.localScale = new Vector3(1f, 1f, 1f);
		m_Owner.StartCoroutine(Open_Impl(onOpenComplete));
	}

	private IEnumerator Open_Impl(System.Action onOpenComplete)
	{
		// OutGameMenuを画面外に隠す
		OutGameManager.I.Menu.ScreenOutBottomMenu(0f);
		OutGameManager.I.Menu.ScreenOutTopMenu(0f);

		// The orthographic size is divided by the UI manager's ratio; for example, a ratio of 2
		// halves it.
		m_Camera.orthographicSize /= UIManager.I.DefaultPerActiveHeightRatio;

		string talkTextPath = string.Format (ScriptPath, m_RouteData.talkScriptName);
		AssetModel asset = null;
		yield return m_Owner.StartCoroutine (ResourceManager.I.LoadAsync (talkTextPath, this, 
			(AssetModel a) =>
			{
				asset = a;
			}
		));
		// A missing script closes the UI without calling onOpenComplete; Close still invokes
		// onClose.
		if (asset == null || asset.asset == null) {
			Close ();
			yield break;
		}
		TextAsset textAsset = asset.asset as TextAsset;
		string text = textAsset.text.Clone () as string;
		m_CommandList = ParseCommand (this, text);
		// A null or empty parse result closes the same way, which includes a script whose first
		// line fails to parse.
		if (m_CommandList == null || m_CommandList.Count == 0) {
			Close ();
			yield break;
		}

		// Asset paths can only be gathered after parsing, because each command records its paths
		// in Setup.
		List<string> assetPathList = GetAssetPathList ();
		yield return m_Owner.StartCoroutine (ResourceManager.I.LoadAsync (assetPathList, this, 
			(AssetsModel assets) =>
			{
				// On a load error, the dialog's button sends the game to the fatal scene.
				if(assets.Error != App.Network.Error.None)
				{
					UIManager.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						assets.Error,
						(sel) => 
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
				}
				else
				{
					// 読み込み完了
					m_AssetList = assets.results;
				}
			}
		));

		// Any character parent left from an earlier opening is replaced, giving Model commands a
		// fresh parent under OutGameManager.
		if (m_CharacterParent != null) {
			Destroy (m_CharacterParent.gameObject);
		}
		GameObject characterParentObject = new GameObject ();
		characterParentObject.name = "CharacterParent0";
		m_CharacterParent = characterParentObject.transform;
		m_CharacterParent.parent = OutGameManager.I.transform;
		m_CharacterParent.transform.localPosition = new Vector3 (0f, 0f, 0f);
		Util.SafeInvoke (onOpenComplete);

		// The first command is played directly; every later one is reached through Next.
		m_CommandIndex = 0;
		m_CommandList [m_CommandIndex].Play ();
	}

	/// <summary>
	/// Fades the screen out, then reports the talk id and SelectedRoute to the server. Only a
	/// successful reply leads to Close; an error shows a dialog that sends the game to the fatal
	/// scene.
	/// </summary>
	private void CloseStart()
	{
		TransitionManager.I.FadeOut(0f, 0.2f, null, () =>
			{
				string url = "ajax/route-talk/read-route-talk";
				QuestEventListModel.ReadRouteTalkSendParam param = new QuestEventListModel.ReadRouteTalkSendParam ();
				param.talkId = m_RouteData.talkId;
				param.route = m_SelectedRoute;
				NetworkManager.I.Request<QuestEventListModel.ReadRouteTalkSendParam, BaseModel> (url, param, 
					(BaseModel ret) => 
					{
						if( ret.Error == App.Network.Error.None )
						{
							Close();
						}
						else
						{
							UIManager.I.CommonUI.OpenDialog(
								Dialog.Type.OK,
								ret.errorMsg,
								(Dialog.Result sel) => 
								{
									// フェイルセーフ
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							);
						}
					}
				);
			}
		);
	}

	/// <summary>
	/// Tears down in order: the character parent with any model under it, each command's own
	/// objects, then the assets loaded for this owner. onClose is cleared after its call, so it
	/// fires at most once per Open.
	/// </summary>
	private void Close()
	{
		if (m_CharacterParent != null) {
			Destroy (m_CharacterParent.gameObject);
			m_CharacterParent = null;
		}

		if (m_CommandList != null) {
			int max = m_CommandList.Count;
			for(int i = 0; i < max; ++i)
			{
				m_CommandList[i].Destroy();
			}
			m_CommandList.Clear();
		}

		ResourceManager.I.Unload(m_AssetList.Keys.ToList(), this);
		Util.GCCollect();
		m_AssetList.Clear();

		Util.SafeInvoke(m_OnClose);
		m_OnClose = null;
		gameObject.TrySetActive(false);
	}

	/// <summary>
	/// An empty label advances by one; otherwise the first command whose GetLabel equals the label
	/// is jumped to. If no command carries the label, nothing is played and the index stays where
	/// it is.
	/// </summary>
	public void Next(string label)
	{
		if (string.IsNullOrEmpty (label)) {
			Next (-1);
		} else {
			int max = m_CommandList.Count;
			for (int i = 0; i < max; i++) {
				if (m_CommandList [i].GetLabel () == label) {
					Next (i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only a positive index counts as a jump; 0 and -1 both advance by one. Running past the last
	/// command starts CloseStart. For example, with 5 commands at index 4, Next() sets 5 and
	/// closes.
	/// </summary>
	public void Next(int nextIndex=-1)
	{
		if (nextIndex > 0) {
			m_CommandIndex = nextIndex;
		} else {
			++m_CommandIndex;
		}
		if (m_CommandIndex >= m_CommandList.Count) {
			CloseStart ();
		} else {
			m_CommandList [m_CommandIndex].Play ();
		}
	}

	/// <summary>
	/// Each non-empty line not starting with // becomes one command. The line is split on commas,
	/// and the first field selects the nested class Command_&lt;name&gt; by reflection; for
	/// example, Position,0,1,2,0.5 creates Command_Position. Any exception, such as an unknown name
	/// or a bad number, stops parsing at that line and returns the commands built so far. An empty
	/// text returns null.
	/// </summary>
	private static List<CommandBase> ParseCommand(UI_LocationTalk owner, string text)
	{
		if (string.IsNullOrEmpty (text)) {
			return null;
		}
		List<CommandBase> commandList = new List<CommandBase>();
		try {
			string[] commandAfter = text.Split ('\n');
			for (int i = 0, max = commandAfter.Length; i < max; i++) {
				string cmd = commandAfter [i].Trim ();
				if (cmd.Length <= 0 || cmd.StartsWith ("//")) {
					continue;
				}
				string[] commandSplit = cmd.Split (',');
				string commandName = commandSplit [0];
				System.Type type = System.Type.GetType ("UI_LocationTalk+Command_" + commandName);
				CommandBase commandObject = System.Activator.CreateInstance (type) as CommandBase;
				commandObject.Setup (owner, commandSplit);
				commandList.Add (commandObject);
			}
		} catch (System.Exception) {
		}
		return commandList;
	}

	/// <summary>
	/// Concatenates every command's paths in script order, keeping duplicates as they are.
	/// </summary>
	private List<string> GetAssetPathList()
	{
		List<string> assetPathList = new List<string> ();
		for (int i = 0, max = m_CommandList.Count; i < max; i++) {
			CommandBase command = m_CommandList [i];
			List<string> pathList = command.GetAssetPathList ();
			if (pathList != null && pathList.Count > 0) {
				assetPathList.AddRange (pathList);
			}
		}
		return assetPathList;
	}

	/// <summary>
	/// Returns null for a path missing from the loaded set.
	/// </summary>
	private UnityEngine.Object GetAsset(string path)
	{
		if (!m_AssetList.ContainsKey (path)) {
			return null;
		}
		return m_AssetList [path].asset;
	}

	/// <summary>
	/// The choice labels are written into the buttons' GameObject names, because OnButton forwards
	/// a pressed button's name as the selected label.
	/// </summary>
	public void OpenSelector(string selectLabel0, string selectName0, string selectLabel1, string selectName1)
	{
		m_SelectButton0.gameObject.name = selectLabel0;
		m_SelectLabel0.text = selectName0;
		m_SelectButton0.TrySetActive(true);
		m_SelectButton1.gameObject.name = selectLabel1;
		m_SelectLabel1.text = selectName1;
		m_SelectButton1.TrySetActive(true);
	}

	public void CloseSelector()
	{
		m_SelectButton0.TrySetActive (false);
		m_SelectButton1.TrySetActive (false);
	}

	private void OnClickText()
	{
		m_CommandList [m_CommandIndex].OnPress ();
	}

	private void OnButtonSelect(string label)
	{
		// ボタンセレクト
		m_CommandList [m_CommandIndex].OnSelect (label);
	}

	/// <summary>
	/// A press on the window background counts as a tap on the text. Any other button's name is
	/// taken as a choice label and passed to the current command's OnSelect.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name) {
		case "Sprite Window BG":	OnClickText(); break;
		default: OnButtonSelect (buttonObj.name); break;
		}
	}

	public void NotifyOnButton(GameObject buttonObj)
	{
		OnButton (buttonObj);
	}

	public void ResetAutoProcessTime()
	{
	}
}
