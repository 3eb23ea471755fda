/*
 * The base for warp devices that capture a player character with up to five helpers and send them
 * elsewhere. Awake adds a child trigger on the Telepo layer that forwards contacts to
 * OnTriggerEnter. That method filters candidates and passes one to the subclass's OnPlayerEnter.
 * Subclasses launch characters through ShootCharacter, whose coroutine calls PrepareGround and
 * OnGround on the characters' warp state. The standby list hides puppet characters by zero scale
 * while the local player's character waits. VomitCharacter drops a character at the device and
 * frees its slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// これを使用する更新系は必ず一つにして上げて.
/// </summary>
public abstract class MoveWarp : PlacementObject
{
	/// <summary>
	/// Squared thresholds are compared against squared distance, so the branch choice needs no
	/// square root.
	/// </summary>
	const float NEAR_DISTANCE_SQR = 7 * 7;
	const float FAR_DISTANCE_SQR = 12 * 12;
	protected Animator m_animator;

	/// <summary>
	/// ターゲット.一人だけ.
	/// </summary>
	protected Character m_target;
	protected abstract void OnPlayerEnter(Character player);

	/// <summary>
	/// ヘルパー.最大五人まで.
	/// </summary>
	protected Character[] m_helpers = new Character[5];

	protected List<Character> m_standbyCharacterList = new List<Character>();

	protected override void Awake()
	{
		base.Awake();
		m_animator = GetComponent<Animator>();

		SetupTelepoListener();
	}

	protected void SetupTelepoListener()
	{
		var listener = new GameObject("telepo listener");
		var tl = listener.AddComponent<TelepoListener>();
		tl.Setup(this);
	}

	/// <summary>
	/// Flattening y makes the result a pure yaw.
	/// </summary>
	protected Quaternion LookRotation(Vector3 forward)
	{
		Vector3 f = new Vector3(forward.x, 0.0f, forward.z);
		return Util.LookRotation(f);
	}

	protected Quaternion CalcXRotation(Vector3 start, Vector3 end)
	{
		Quaternion quat;
		float distanceSqr = (start - end).sqrMagnitude;
		// The linear formula meets both clamps: r = 7 gives 60 degrees and r = 12 gives 30, so
		// pitch falls smoothly in between; e.g. r = 10 gives 42.
		if (distanceSqr < NEAR_DISTANCE_SQR)
		{
			quat = Quaternion.Euler(new Vector3(60, 0, 0));
		}
		else if (distanceSqr < FAR_DISTANCE_SQR)
		{
			//二つの位置の距離rと角度θとの関係式 θ = -6r + 102
			var theta = -6 * Mathf.Sqrt(distanceSqr) + 102;
			quat = Quaternion.Euler(new Vector3(theta, 0, 0));
		}
		else
		{
			quat = Quaternion.Euler(new Vector3(30, 0, 0));
		}
		return quat;
	}

	public void ShootCharacter(Character chara, int targetIndex)
	{
		StartCoroutine(ShootCharacter_Impl(chara, targetIndex));
	}

	protected virtual IEnumerator ShootCharacter_Impl(Character chara, int targetIndex)
	{
		yield return null;
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		// One capture at a time: while a target is held, further entries are ignored.
		if (m_target != null)
		{
			return;
		}

		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing)
		{
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || 
			collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") ||
			collider.gameObject.layer == LayerMask.NameToLayer("Telepo"))
		{
			var c = collider.gameObject.GetComponent<StageObject>() as Player;
			if (c == null || c.controller == null || false == c.controller.enabled || c.IsEnemy())
			{
				return;
			}

			// These run even for mirror and puppet characters, which are then rejected before
			// capture.
			c.OnStartMoveWarp();
			c.DestroyOperateBombEffect();	// ダメージ以外で射出されたら. とりあえず射出されるものはボム所持していたらNG
			if(c.IsMirror || c.IsPuppet)
			{
				return;
			}

			OnPlayerEnter(c);
		}
	}

	protected void PrepareGround(Character chara)
	{
		// Both landing hooks do nothing unless the character is still in a warp state when called.
		if (!IsWarping(chara))
		{
			return;
		}

		var state = chara.StateContext.CurrentState as CharacterStateWarp;
		if(state != null)
		{
			state.PrepareGround();
		}
	}

	protected void OnGround(Character chara)
	{
		if (!IsWarping(chara))
		{
			return;
		}

		var state = chara.StateContext.CurrentState as CharacterStateWarp;
		if (state != null)
		{
			state.OnGround();
		}
	}

	protected bool IsWarping(Character chara)
	{
		if (chara.StateContext == null)
		{
			return false;
		}

		IState state = chara.StateContext.CurrentState;
		return (state is CharacterStateWarp);
	}

	protected bool CheckHelper(Character chara)
	{
		foreach (Character helper in m_helpers)
		{
			if (helper == chara)
			{
				return true;
			}
		}
		return false;
	}

	protected void ClearHelper()
	{
		// Clears all five slots; the fixed length matches the array size.
		System.Array.Clear(m_helpers, 0, 5);
	}

	public void AddStandbyCharacter(Character chara)
	{
		// Puppets already queued are hidden before the new one is added; the new one is hidden
		// only if the local player's character is queued.
		foreach (Character c in m_standbyCharacterList)
		{
			if (c.IsPuppet)
			{
				c.myTransform.localScale = Vector3.zero;
			}
		}

		m_standbyCharacterList.Add(chara);
		if (chara.IsPuppet && IsMyCharaStandingBy())
		{
			chara.myTransform.localScale = Vector3.zero;
		}
	}

	public void RemoveStandbyCharacter(Character chara)
	{
		m_standbyCharacterList.Remove(chara);
		// While the local player's character is still queued nothing is restored; otherwise the
		// first remaining character, if in a standby warp state, gets its scale reset.
		if(IsMyCharaStandingBy())
		{
			return;
		}

		if(m_standbyCharacterList.Count > 0)
		{
			Character next = m_standbyCharacterList[0];
			if(next.StateContext == null)
			{
				return;
			}
			CharacterStateStandbyWarp s = next.StateContext.CurrentState as CharacterStateStandbyWarp;
			if (s == null)
			{
				return;
			}
			s.ResetScale();
		}
	}

	bool IsMyCharaStandingBy()
	{
		return m_standbyCharacterList.Contains(Singleton<CharacterManager>.I.myChara);
	}

	public void VomitCharacter(Character chara)
	{
		// Drops the character at the device's horizontal position at height 0.
		Vector3 v = myTransform.position;
		v.y = 0.0f;
		chara.myTransform.position = v;
		// Removing the target releases the whole group and idles every living helper; removing a
		// helper only frees its slot.
		if (chara == m_target)
		{
			foreach (Character helper in m_helpers)
			{
				if (helper != null && helper.IsAlive())
				{
					helper.Idle(false);
				}
			}
			m_target = null;
			ClearHelper();
		}
		else if (CheckHelper(chara))
		{
			for (int i = 0; i < 5; ++i)
			{
				if (m_helpers[i] == chara)
				{
					m_helpers[i] = null;
				}
			}
		}
	}

	public class TelepoListener : MonoBehaviour
	{
		MoveWarp warp;
		private void Awake()
		{
			// The Telepo layer is one of the layers OnTriggerEnter accepts, so contacts relayed
			// from here pass its layer check.
			gameObject.layer = LayerMask.NameToLayer("Telepo");
		}
		public void Setup(MoveWarp warp)
		{
			this.warp = warp;
			var t = this.GetComponent<Transform>();
			t.parent = warp.myTransform;
			t.localPosition = Vector3.zero;

			// Copies the device's CapsuleCollider as a trigger; as a child at local zero, it
			// covers the same volume.
			var col = gameObject.AddComponent<CapsuleCollider>();
			var thisColliderCapsule = warp.GetComponent<CapsuleCollider>();
			col.height = thisColliderCapsule.height;
			col.radius = thisColliderCapsule.radius;
			col.center = thisColliderCapsule.center;
			col.isTrigger = true;
		}
		public void OnTriggerEnter(Collider c)
		{
			warp.OnTriggerEnter(c);
		}
	}
}
