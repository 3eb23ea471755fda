/*
 * Shows an effect, with an optional sound, while a user-controlled player stays in this object's
 * trigger, and ends it when the player leaves or the stay timer runs out. SetupQuestData calls
 * setParam, which reads the settings from the generateData.variable string. On the first Update an
 * optional target placement id is resolved to a stage-object id. If that target is never found, or
 * is later gone, the object ends its effect, sets Hp to 0 and asks StageManager to destroy it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ApproachShowEffect : PlacementObject
{
	private EffectController effect = null;

	/// <summary>
	/// A value of -1 means no target; Update checks the target only when this is positive.
	/// </summary>
	private int trgPlcObjId = -1;
	/// <summary>
	/// Filled once on the first Update, and left at -1 when no placement object matches, which
	/// leads to self-destruction.
	/// </summary>
	private int trgStgObjId = -1;
	private int effectId = 3325;
	/// <summary>
	/// time_stayout is the refill value and timer_stayout the live countdown, both in seconds.
	/// </summary>
	private float time_stayout = 0.4f;
	private float timer_stayout = 0.4f;
	private string se_name = null;

	private bool isFirstUpdate = true;

	/// <summary>
	/// Collects distinct positive "ef" ids so their effects can be preloaded; entries are split on
	/// '|', and only entries of exactly key:value count. For example "ef:12|ef:12|se:a" gives [12].
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		List<int> result = new List<int>();

		if (placementObject != null)
		{
			string variable = placementObject.generateData.variable;
			if (!string.IsNullOrEmpty(variable))
			{
				string[] vars = variable.Split('|');
				foreach (var item in vars)
				{
					string[] param = item.Split(':');
					if (param.Length == 2)
					{
						int valueInt = 0;
						if (int.TryParse(param[1], out valueInt))
						{
							switch (param[0])
							{
							case "ef": if (0 < valueInt && !result.Contains(valueInt)) result.Add(valueInt); break;
							}
						}
					}
				}
			}
		}
		return result;
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		setParam();
	}
	void setParam()
	{
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null) return;
		if (placementObject.generateData == null) return;

		string variable = placementObject.generateData.variable;
		if (string.IsNullOrEmpty(variable)) return;

		string[] vars = variable.Split('|');
		foreach (var item in vars)
		{
			// Empty entries, such as the one from a trailing '|', are skipped; entries without
			// exactly one ':' are ignored.
			if (string.IsNullOrEmpty(item)) continue;
			string[] param = item.Split(':');
			if (param.Count() == 2)
			{
				int valueInt = 0;
				string key = param[0];

				switch (key)
				{
				case "trg": if (int.TryParse(param[1], out valueInt)) { trgPlcObjId = valueInt; } break;
				case "ef": if (int.TryParse(param[1], out valueInt)) { effectId = valueInt; }break;
				case "se": se_name = param[1]; break;
				case "stay":
					{
						if (int.TryParse(param[1], out valueInt))
						{
							// The stay value is in milliseconds: "stay:250" sets both the refill
							// and the live timer to 0.25 seconds.
							time_stayout = timer_stayout = (float)(valueInt) * 0.001f;
						}
					}
					break;
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update ();

		//trgID(PlacementObject)からStageObjectIDを割出し
		if (isFirstUpdate)
		{
			isFirstUpdate = false;
			if (0 < trgPlcObjId)
			{
				if (trgStgObjId < 0)
				{
					foreach (var item in Singleton<StageManager>.I.stageObjects)
					{
						PlacementObject plcObj = item as PlacementObject;
						if (plcObj == null) continue;
						if (trgPlcObjId == plcObj.objectId)
						{
							trgStgObjId = Singleton<StageManager>.I.GetStageObjectId(item);
							break;
						}
					}
				}
			}
		}

		//ターゲットがStageObjectList(StageManager)に存在していない
		if (0 < trgPlcObjId)
		{
			// Reached when the target was never found, or when its stage object no longer exists.
			if (trgStgObjId < 0)
			{
				finishEffect();
				Hp = 0;
				Singleton<StageManager>.I.DestroyObject(this);
				return;
			}
			else if (null == Singleton<StageManager>.I.GetStageObject(trgStgObjId))
			{
				finishEffect();
				Hp = 0;
				Singleton<StageManager>.I.DestroyObject(this);
				return;
			}
		}
		//滞在時間更新/エフェクトを終了
		if (timer_stayout > 0)
		{
			timer_stayout -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			// After expiry this runs every frame, but it does nothing once the effect handle is
			// null.
			finishEffect();
		}
	}

	protected bool IsPlayerControlledByUser(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return false;
		}
		Player player = collider.gameObject.GetComponent<Player>();
		if (player == null)
		{
			return false;
		}
		if (player.controller == null)
		{
			return false;
		}
		UserController userController = player.controller as UserController;
		if (userController == null)
		{
			return false;
		}
		return true;
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (!IsPlayerControlledByUser(collider)) return;

		// Refilling the timer keeps the effect alive while the player stays inside; a new effect
		// starts only when none is held.
		timer_stayout = time_stayout;
		if (!isPlayEffet()) playEffect();
	}

	protected void OnTriggerStay(Collider collider)
	{
		if (!IsPlayerControlledByUser(collider)) return;

		timer_stayout = time_stayout;
		if (!isPlayEffet()) playEffect();
	}

	protected void OnTriggerExit(Collider collider)
	{
		if (!IsPlayerControlledByUser(collider)) return;
		
		// Leaving ends the effect at once, even if the timer is still running; re-entering starts
		// it again.
		finishEffect();
	}

	protected override void OnDestroy()
	{
		finishEffect();
		base.OnDestroy();
	}

	bool isPlayEffet()
	{
		return (null != effect);
	}

	public virtual void playEffect()
	{
		// The earlier effect is destroyed first, so at most one handle is held at a time.
		finishEffect();

		if (!string.IsNullOrEmpty(se_name)) Singleton<SoundManager>.I.PlaySE(se_name);

		// An effect id of zero or below turns off the visual effect, but the sound above still
		// plays.
		if (effectId > 0)
		{
			effect = Singleton<EffectManager>.I.Create(effectId,transform);
			effect.LocalScale = Vector3.one;
			effect.Parent = myTransform;
		}
	}
	public virtual void finishEffect()
	{
		if (effect != null)
		{
			Singleton<EffectManager>.I.Destroy(effect);
			effect = null;
		}
	}
}
