/*
 * A player who stays inside this door's trigger for a second sets off a swing animation that
 * carries them around with the door, then may warp them. OnTriggerStay detects the stay,
 * broadcasts a collide packet in co-op, and starts DondenProc; peers receiving the packet start
 * the same coroutine through HandleCoopEvent. DondenProc pins the character to an anchor parented
 * to the rotating door child until the opposite animator state is reached. If SetupQuestData found
 * a matching warp, the character then shrinks and is moved within the stage or sent to another
 * stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SecretDoorDonden : PlacementObject
{
	private Animator m_animator;

	private float m_maxDistance;

	private float m_stayValue;

	private bool m_triggered;

	private bool m_animating;

	private const float StayDuration = 1f;

	private const float MaxDistance = 0.4f;

	private const string DoorSound = "dl_donden_open";

	private QuestGenerateModel.Stage.Warp m_warp;

	public static List<string> GetPreloadPaths()
	{
		List<string> list = new List<string>();
		list.Add(AssetModel.Sound.GetAssetPath(SecretDoorDonden.DoorSound));
		return list;
	}

	protected override void Awake()
	{
		base.Awake();
		this.m_animator = base.GetComponent<Animator>();
		// The clamp radius scales with the placement: a local X scale of 2 gives 0.8.
		this.m_maxDistance = SecretDoorDonden.MaxDistance * base.transform.localScale.x;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		int spawnId = data.mapData.objectId;
		// Null when no warp shares this object's id; DondenProc then only swings the player in
		// place and keeps them near the door.
		this.m_warp = Singleton<StageManager>.I.CurrentStage.data.stageWarps.FirstOrDefault((QuestGenerateModel.Stage.Warp w) => w.spawnId == spawnId);
	}

	private bool IsEnableHit(Collider col)
	{
		// Only stage state 3 and non-enemy, non-mirror, non-puppet players with enabled
		// controllers count as hits, in both trigger callbacks.
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
		{
			return false;
		}
		if (col.gameObject.layer != LayerMask.NameToLayer("Player") && col.gameObject.layer != LayerMask.NameToLayer("CharacterIgnore") && col.gameObject.layer != LayerMask.NameToLayer("Telepo"))
		{
			return false;
		}
		StageObject component = col.gameObject.GetComponent<StageObject>();
		Player player = component as Player;
		if (player == null)
		{
			return false;
		}
		if (player.IsEnemy())
		{
			return false;
		}
		if (player.controller == null)
		{
			return false;
		}
		if (!player.controller.enabled)
		{
			return false;
		}
		if (player.IsMirror)
		{
			return false;
		}
		if (player.IsPuppet)
		{
			return false;
		}
		if (player.characterController == null)
		{
			return false;
		}
		if (!player.characterController.enabled)
		{
			return false;
		}
		return true;
	}

	protected override void OnTriggerEnter(Collider col)
	{
		if (!this.IsEnableHit(col))
		{
			return;
		}
		// Entering restarts the stay timer and re-arms the door, so a player must step in again to
		// trigger another swing.
		this.m_stayValue = 0f;
		this.m_triggered = false;
	}

	protected void OnTriggerStay(Collider col)
	{
		if (!this.IsEnableHit(col))
		{
			return;
		}
		// The timer keeps rising while any qualifying collider stays; m_triggered stops a second
		// trigger until a new entry.
		this.m_stayValue += Time.deltaTime;
		if (this.m_animating || this.m_triggered)
		{
			return;
		}
		if (this.m_stayValue < 1f)
		{
			return;
		}
		this.m_triggered = true;
		this.m_animating = true;
		StageObject component = col.gameObject.GetComponent<StageObject>();
		// Peers run the same swing from the packet in HandleCoopEvent, which sets m_animating but
		// not m_triggered.
		if (CoopManager.IsSynchronize)
		{
			Coop_Model_Collide param = new Coop_Model_Collide
			{
				anotherObjectId = Singleton<StageManager>.I.GetStageObjectId(component),
				dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
			};
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Collide>(param, true, null);
		}
		base.StartCoroutine(this.DondenProc(component));
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		if (model.packet_type != PACKET_TYPE.COLLIDE)
		{
		}
		else
		{
			Coop_Model_Collide model2 = (Coop_Model_Collide)model;
			StageObject stageObject = Singleton<StageManager>.I.GetStageObject(model2.anotherObjectId);
			this.m_animating = true;
			base.StartCoroutine(this.DondenProc(stageObject));
			return true;
		}
		return base.HandleCoopEvent(model);
	}

	private IEnumerator DondenProc(StageObject obj)
	{
		if (!obj.IsMirror && !obj.IsPuppet)
		{
			// Mirror and puppet objects, such as one received through a coop packet, leave the
			// stage's warp flag untouched.
			Singleton<StageManager>.I.IsDuringWarp = true;
		}
		Singleton<SoundManager>.I.PlaySplitSE(SecretDoorDonden.DoorSound, false, 0f, false, false, -1f);
		GameObject door = base.transform.GetChild(0).gameObject;
		// The empty object rides on the door child, so setting obj to its position each frame
		// makes the character follow the swing.
		GameObject imediateObj = new GameObject();
		imediateObj.transform.SetParent(door.transform);
		imediateObj.transform.position = obj.transform.position;
		if (this.m_warp == null)
		{
			if (imediateObj.transform.localPosition.sqrMagnitude > this.m_maxDistance * this.m_maxDistance)
			{
				// Without a warp the anchor's offset is cut to m_maxDistance in the same
				// direction: a local offset of length 1.0 with a limit of 0.4 becomes 0.4.
				imediateObj.transform.localPosition = imediateObj.transform.localPosition.normalized * this.m_maxDistance;
			}
		}
		Vector2 formwardWay = new Vector2(base.transform.forward.x, base.transform.forward.z);
		Vector2 rightWay = new Vector2(base.transform.right.x, base.transform.right.z);
		Vector2 directionOfPlayer = new Vector2(obj.transform.position.x - base.transform.position.x, obj.transform.position.z - base.transform.position.z);
		bool isOpenWForward = Util.Cross(formwardWay, directionOfPlayer) >= 0f;
		bool isOpenRight = Util.Cross(rightWay, directionOfPlayer) >= 0f;
		bool isOpen = this.m_animator.GetCurrentAnimatorStateInfo(0).IsName("OPEN");
		string prevState = (!isOpen) ? "CLOSE" : "OPEN";
		string nextState = (!isOpen) ? "OPEN" : "CLOSE";
		// Same sign from both Util.Cross tests (both >= 0 or both < 0) picks openRight; differing
		// signs pick openLeft, so the side the player stands on sets the swing direction.
		this.m_animator.SetTrigger((!(isOpenWForward ^ isOpenRight)) ? "openRight" : "openLeft");
		SkinnedMeshRenderer[] skins = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
		// Shrink target from the tallest world-space skin top: a top at y 2.5 gives 2.5 × 1.2 =
		// 3.0 and a scale of 1/3; any top at or under about 0.83 gives 1, so no shrink.
		float maxScale = 1f / Mathf.Max(1f, skins.Max((SkinnedMeshRenderer s) => s.bounds.max.y) * 1.2f);
		// Loops until the animator reaches the opposite state of where it started, OPEN to CLOSE
		// or CLOSE to OPEN.
		for (AnimatorStateInfo state = this.m_animator.GetCurrentAnimatorStateInfo(0); !state.IsName(nextState); state = this.m_animator.GetCurrentAnimatorStateInfo(0))
		{
			yield return 0;
			obj.transform.position = imediateObj.transform.position;
			if (!state.IsName(prevState) && this.m_warp != null)
			{
				// Shrinking completes at half the state's normalized time: 0.25 gives a lerp
				// factor of 0.5.
				float val = Mathf.Min(1f, state.normalizedTime * 2f);
				obj.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * maxScale, val);
			}
		}
		this.m_animating = false;
		if (!obj.IsMirror && !obj.IsPuppet)
		{
			Singleton<StageManager>.I.IsDuringWarp = false;
		}
		if (this.m_warp == null)
		{
			yield break;
		}
		// Same-stage warp restores full scale and moves the character to the StageEvent whose
		// EventID matches moveId, if one exists.
		if (this.m_warp.warpStageId == Singleton<StageManager>.I.CurrentStage.data.stageId)
		{
			obj.transform.localScale = Vector3.one;
			if (Singleton<StageManager>.I.stageObjects.Count <= 0)
			{
				yield break;
			}
			List<StageEvent> events = Singleton<StageManager>.I.stageObjects.OfType<StageEvent>().ToList<StageEvent>();
			if (events.Count <= 0)
			{
				yield break;
			}
			StageEvent ev = events.FirstOrDefault((StageEvent e) => e.EventID == this.m_warp.moveId);
			if (ev != null)
			{
				obj.transform.position = ev.transform.position;
			}
		}
		else
		{
			// Another stage is loaded, passing the door's forward direction.
			Singleton<StageManager>.I.ChangeStage(this.m_warp.warpStageId, this.m_warp.moveId, base.transform.rotation * Vector3.forward);
		}
		yield break;
	}
}
