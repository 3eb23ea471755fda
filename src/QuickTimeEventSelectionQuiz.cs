/*
 * Runs a quick-time event in which the player picks one of several on-screen icon buttons. Each
 * button carries an enemy skill, per-weapon player actions, a position and a success flag.
 * StartJudge parses the command's option string into m_quizParam, keyed by button name, then
 * places the matching child buttons of the event UI and wires their clicks to OnButton. A click,
 * or the time-up key once the judge timer runs out, goes through PlayIconAction, which starts the
 * actions, shows the result and stores the longer action duration. UpdateJudge counts that
 * duration down, and IsJudgeEnd turns true only after both the choice and the countdown finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class QuickTimeEventSelectionQuiz : QuickTimeEventBase
{
	/// <summary>
	/// Settings for one button. A single entry can be filled by one "es" segment and any number of
	/// "pa" segments that share the same button name.
	/// </summary>
	public class QuizParam
	{
		public bool successFlag = false;
		public int enemySkillId = -1;
		public Vector3 iconPos = Vector3.zero;
		/// <summary>
		/// Keyed by weapon type value, so the action played depends on the weapon type of the local
		/// player's card.
		/// </summary>
		public Dictionary<int, string> playerActions = new Dictionary<int, string>();
	}
	private const string ENEMY_SKILL_KEY = "es";
	private const string PLAYER_ACTION_KEY = "pa";
	private const string TIME_UP_KEY = "tu";
	
	private Dictionary<string, QuizParam> m_quizParam = new Dictionary<string, QuizParam>();
	/// <summary>
	/// Button name chosen automatically when the judge timer expires; while empty, the event waits
	/// for a click.
	/// </summary>
	private string m_timeUpActionKey = string.Empty;
	private bool m_isActionEnd = false;
	/// <summary>
	/// Seconds left for the started actions to play, set to the longer of the enemy skill time and
	/// the player action time.
	/// </summary>
	private float m_selectActionTime = 0f;
	
	public override void StartJudge(QuestGenerateModel.CommandEventResourceInfo commandInfo)
	{
		// Data must be parsed first, because SetButtonTarget only places buttons whose names are
		// keys of m_quizParam.
		SetupData(commandInfo);
		SetButtonTarget();
		// The event is flagged successful up front; a button's successFlag is only passed to the
		// UI result display in PlayIconAction.
		m_IsSuccess = true;
		
		base.StartJudge(commandInfo);
	}

	public override void UpdateJudge()
	{
		if (!m_IsJudgeEnd)
		{
			// The judge countdown uses UI delta time, while the action countdown in UpdateAction
			// uses DeltaTime3D.
			m_judgeTime -= Singleton<TimeManager>.I.DeltaTimeUI;
			if (m_judgeTime <= 0f && !string.IsNullOrEmpty(m_timeUpActionKey))
			{
				// If the time-up key names no parsed button, PlayIconAction returns false, so this
				// is tried again on every later update.
				m_IsJudgeEnd = PlayIconAction(m_timeUpActionKey);
			}
		}
		else
		{
			UpdateAction();
		}
	}

	public override bool IsJudgeEnd()
	{
		return m_IsJudgeEnd && m_isActionEnd;
	}
	
	private void SetupData(QuestGenerateModel.CommandEventResourceInfo commandInfo)
	{
		string option = commandInfo.val;
		// With no option string m_quizParam stays empty, so no buttons are set up and no icon can
		// be chosen.
		if (string.IsNullOrEmpty(option))
		{
			return;
		}
		
		// エネミースキル情報は、「es:button名:スキルid:座標X:座標Y:成功or失敗」の形 他の設定画面のカンマを'|'に変更
		string[] separateArray = option.Split('|');
		// Example: "pa:btnA:1:1200|es:btnA:30:100:-50:1|tu:btnA" gives btnA the action
		// "act_00001200" for weapon type 1, enemy skill 30 at (100,-50) with success true, and
		// makes btnA the time-up choice. Segments with other keys are ignored.
		for (int i = 0; i < separateArray.Length; ++i)
		{
			string[] vals = separateArray[i].Split(':');
            string key = vals[0];
            if (key == null)
            {
                continue;
            }
			switch ( key )
			{
			    case PLAYER_ACTION_KEY:
					SetPlayerAction(vals);
					break;
				case ENEMY_SKILL_KEY:
					SetEnemySkill(vals);
					break;
				case TIME_UP_KEY:
					// A "tu" segment without a name is ignored, and a later "tu" overwrites an
					// earlier one.
					if (vals.Length > 1)
					{
						m_timeUpActionKey = vals[1];
					}
					break;
			}
		}
	}
	
	private void SetEnemySkill(string[] vals)
	{
		// Needs the key, name, skill id, X, Y and success fields; shorter segments are skipped.
		if (vals.Length < 6)
		{
			return;
		}
        string name = vals[1];
        int X = int.Parse(vals[3]);
        int Y = int.Parse(vals[4]);
		// Any positive value counts as success.
		int success = int.Parse(vals[5]);
		int val = -1;
		// A non-numeric skill id drops the whole segment. An existing entry is updated in place,
		// so "es" and "pa" segments may come in either order, and a second "es" for the same name
		// overwrites the first.
		if (int.TryParse(vals[2], out val))
		{
	        if (m_quizParam.ContainsKey(name))
	        {
				m_quizParam[name].enemySkillId = val;
				m_quizParam[name].successFlag = success > 0;
				m_quizParam[name].iconPos = new Vector3(X, Y, 0f);
	        }
	        else
	        {
				QuizParam quizParam = new QuizParam();
				quizParam.enemySkillId = val;
				quizParam.iconPos = new Vector3(X, Y, 0f);
				quizParam.successFlag = success > 0;
				m_quizParam.Add(name, quizParam);
	        }
		}
	}
	
	private void SetPlayerAction(string[] vals)
	{
		// Needs the key, name, weapon type and action number.
		if (vals.Length < 4)
		{
			return;
		}
        string name = vals[1];
		int weaponTypeVal = -1;
		int actVal = 0;
		if (int.TryParse(vals[2], out weaponTypeVal) && int.TryParse(vals[3], out actVal))
		{
			// The action number is zero-padded to eight digits, e.g. 1200 becomes "act_00001200".
			string actionPath = "act_" + actVal.ToString("00000000");
	        if (m_quizParam.ContainsKey(name))
	        {
				// A second "pa" segment with the same weapon type for the same button makes
				// Dictionary.Add throw.
				m_quizParam[name].playerActions.Add(weaponTypeVal, actionPath);
	        }
	        else
	        {
				QuizParam quizParam = new QuizParam();
				quizParam.playerActions.Add(weaponTypeVal, actionPath);
				m_quizParam.Add(name, quizParam);
	        }
		}
	}

	/// <summary>
	/// Reads the same option format statically, so assets can be collected before the event starts.
	/// Only "pa" segments with a numeric action number count. For each loaded action table it
	/// gathers effect bundles, passes the list to GetSeNameList and adds the player animation paths
	/// of the action's motions. Entries are not de-duplicated across segments.
	/// </summary>
	public static List<string> GetAssetPath(string str)
	{
		string[] settings = str.Split('|');
		List<string> effectBundles = new List<string>();
		for (int i = 0; i < settings.Length; ++i)
		{
			string[] component = settings[i].Split(':');
            int val = 0;
			if (component[0] == PLAYER_ACTION_KEY && 3 < component.Length && int.TryParse(component[3], out val))
			{
				string actionPath = "act_" + val.ToString("00000000");
				ActionObjectTable actionTbl = Singleton<CharacterManager>.I.LoadAction(actionPath) as ActionObjectTable;
				if ( null != actionTbl )
				{
					List<int> idList = actionTbl.GetEffectIds();
					// Repeated effect ids within one action are removed before they are converted
					// to bundle names.
					int[] effectIds = idList.Distinct().ToArray();
					string [] addList = EffectManager.EffectIdsToBundles( effectIds );
					effectBundles.AddRange(addList);
			
					actionTbl.GetSeNameList(effectBundles);
					
			        // モーションの読み込み
			        List<string> motionPathList = CardModel.Param.GetMotionNameFromActionId(actionPath, 0);
			        for (int m = 0; m < motionPathList.Count; ++m)
			        {
			            effectBundles.Add(CharacterManager.GetPlayerAnimationPath(motionPathList[m]));
			        }
				}
			}
		}
		
		return effectBundles;
	}
	
	private void SetButtonTarget()
	{
		// Without an event UI nothing is placed, and clicks can never reach OnButton.
		if (m_eventUI == null)
		{
			return;
		}

		List<string> keys = new List<string>(m_quizParam.Keys);
		for (int i = 0; i < keys.Count; ++i)
		{
			string name = keys[i];
			if (name == null)
			{
				continue;
			}
			GameObject iconObj = m_eventUI.GetIconObject;
			if (iconObj != null)
			{
				// A button is found by a child name equal to the key; keys with no such child are
				// skipped.
				Transform buttonTrans = iconObj.transform.FindChild(name);
				if (buttonTrans != null)
				{
					buttonTrans.gameObject.SetActive(true);
					buttonTrans.transform.localPosition = m_quizParam[name].iconPos;
					UIButtonMessage buttonMessage = buttonTrans.GetComponent<UIButtonMessage>();
					if (buttonMessage != null)
					{
						buttonMessage.target = this.gameObject;
						// UIButtonMessage then sends OnButton to this object with the clicked
						// button, whose name PlayIconAction uses as the key.
						buttonMessage.functionName = "OnButton";
					}
				}
			}
		}
	}
	
	// UIボタンのコールバック関数
	private void OnButton(GameObject buttonObj)
	{
		// Only the first valid choice counts; later clicks are ignored.
		if (m_IsJudgeEnd)
		{
			return;
		}
		
		m_IsJudgeEnd = PlayIconAction(buttonObj.name);
	}

	/// <summary>
	/// Returns false for an unknown name and leaves the judge open; m_selectActionTime is reset to
	/// zero first in either case.
	/// </summary>
	private bool PlayIconAction(string name)
	{
		QuizParam quizParam = null;
		m_selectActionTime = 0f;
		if (m_quizParam.TryGetValue(name, out quizParam))
		{			
			// エネミーのスキルを起動
			CharacterStateAction skillAction;
			// The enemy skill id defaults to -1, so a button defined only by "pa" segments starts
			// no enemy skill.
			if (m_owner != null && !m_owner.IsDead() && 0 < quizParam.enemySkillId)
			{
				skillAction = m_owner.Skill(quizParam.enemySkillId);
				if (skillAction != null && skillAction.ActionObjectTable != null)
				{
					m_selectActionTime = skillAction.ActionObjectTable.GetActionTime();
				}
			}

			Player player = Singleton<CharacterManager>.I.myChara as Player;
			if (player != null && !player.IsDead())
			{
				int weaponType = (int)player.unit.Card.WeaponType;
				string actionPath = string.Empty;
				// If no action exists for the player's weapon type, the player does nothing and
				// the duration depends only on the enemy skill.
				if (quizParam.playerActions.TryGetValue(weaponType, out actionPath))
				{
					Singleton<CharacterManager>.I.AttachPlayerAction(player, actionPath, 0);
					Character.ActingActionMode mode = Character.ActingActionMode.Normal;
					skillAction = player.PlayActionPath(actionPath, mode, false, null, true);
					if (skillAction != null && skillAction.ActionObjectTable != null)
					{
						float playerSkillTime = skillAction.ActionObjectTable.GetActionTime();
						// Example: enemy skill 2.0 s and player action 3.5 s give a countdown of
						// 3.5 s.
						if (m_selectActionTime < playerSkillTime)
						{
							m_selectActionTime = playerSkillTime;
						}
					}
				}
				// Set for any living local player, even when no action was played.
				player.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}

			if (m_eventUI != null)
			{
				// The UI object is hidden in the callback once the result display finishes.
				m_eventUI.ResultStart(quizParam.successFlag, () =>
				{
					m_eventUI.gameObject.SetActive(false);
				}, 0f);
			}
			// Returns true even if neither character acted; the countdown then starts at zero, and
			// UpdateAction ends it on its first run.
			return true;
		}

		return false;
	}
	
	private void UpdateAction()
	{
		if (!m_IsJudgeEnd)
		{
			return;
		}
		
		if (m_isActionEnd)
		{
			return;
		}
		// Runs only after a choice is made, and counts in 3D delta time.
		m_selectActionTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (m_selectActionTime <= 0f)
		{
			m_isActionEnd = true;
		}
	}
}
