/*
 * A cannon that launches the entering player and living helpers toward one of several shoot
 * points. A trigger entry, also relayed by the child listener, runs OnPlayerEnter. That puts
 * everyone into a standby state and records them in m_target and m_helpers. Fire then switches
 * them to the flight state with the current shootPointIndex and releases them. OnSwitchOn swings
 * the barrel to the next point over 0.1 seconds. actionStatus gates the cycle: Fire needs Wait,
 * and both the swing and the shot pass through Swing or Shoot before returning to Wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ジェットガン。
/// </summary>
public class JetCannon : CannonWarp
{
	/// <summary>
	/// With zero wait, Shoot falls back to Wait on the first update after Fire in which the 3D
	/// delta time is positive.
	/// </summary>
	const float SHOOT_WAIT_TIME = 0.0f;

	public System.Action onSwingEnd;

	protected override void UpdateCannon()
	{
		if (actionStatus != CannonStatus.Shoot)
		{
			return;
		}

		// Only counts while shooting; Fire resets shootTimer to 0 so each shot measures from its
		// own start.
		shootTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (shootTimer > SHOOT_WAIT_TIME)
		{
			actionStatus = CannonStatus.Wait;
		}
	}

	protected override void SetUpFirstRotation()
	{
		shootPoint = shootPoints[0].myTransform.position;
		// Yaw only, because LookRotation drops the vertical component; the pitch is then fixed at
		// 70 degrees instead of being derived from distance.
		axisY.rotation = LookRotation(shootPoint - myTransform.position);
		axisX.localRotation = Quaternion.Euler(new Vector3(70, 0, 0));
	}

	protected override void SetUpNextDestination()
	{
		if (shootPoints.Count == 1)
		{
			return;
		}

		// Trace with three points: Forward steps 0→1→2, then 3 wraps to 0 and flips to Reverse.
		// The next call takes the else branch to 1 and flips back to Forward, so the index keeps
		// cycling 0,1,2,0,1,2.
		if (rotateDirection == RotateDirection.Forward)
		{
			shootPointIndex++;
			if (shootPointIndex >= shootPoints.Count)
			{
				shootPointIndex = 0;
				rotateDirection = RotateDirection.Reverse;
			}
		}
		else
		{
			shootPointIndex++;
			rotateDirection = RotateDirection.Forward;
		}

		// Stores the position of the newly selected point before preparing the rotation that
		// MoveToNextTarget_Impl interpolates through rotationY.
		shootPoint = shootPoints[shootPointIndex].myTransform.position;
		SetUpNextRotation();
	}

	public override void Fire()
	{
		// Only a waiting cannon fires: Shoot blocks re-firing until UpdateCannon restores Wait,
		// and Swing blocks firing mid-rotation.
		if (actionStatus != CannonStatus.Wait)
		{
			return;
		}

		actionStatus = CannonStatus.Shoot;
		m_animator.Play("Base Layer.Action");
		shootTimer = 0.0f;
		if (m_target != null)
		{
			// The int index is passed by value, so each launched character keeps the point
			// selected at the moment of firing.
			CharacterStateJetCannon newBoundState = new CharacterStateJetCannon(m_target, this, shootPointIndex);
			m_target.StateContext.SetState(newBoundState);
		}

		for (int i = 0, iMax = m_helpers.Length; i < iMax; ++i)
		{
			Character character = m_helpers[i];
			if (character != null && character.IsAlive())
			{
				CharacterStateJetCannon newBoundState = new CharacterStateJetCannon(character, this, shootPointIndex);
				character.StateContext.SetState(newBoundState);
			}
		}
		
		PlayEffect();
		// Releasing the target and helper slots lets OnTriggerEnter accept the next occupant.
		m_target = null;
		ClearHelper();
	}

	protected override void OnPlayerEnter(Character player)
	{
		m_target = player;

		// A player arriving mid-flight from another cannon has that cannon's coroutines stopped so
		// its flight no longer moves the character; this stops every coroutine on that cannon.
		if (m_target.StateContext.CurrentState.GetID() == CharacterState.ID.JetCannon)
		{
			CharacterStateJetCannon current = m_target.StateContext.CurrentState as CharacterStateJetCannon;
			current.MoveWarp.StopAllCoroutines();
		}

		CharacterStateStandbyJetCannon standbyState = new CharacterStateStandbyJetCannon(m_target, this);
		m_target.StateContext.SetState(standbyState);

		Character[] charaList = Singleton<CharacterManager>.I.helpers;

		int count = 0;
		for (int i = 0, max = charaList.Length; i < max; ++i)
		{
			Character c = charaList[i];
			if (c != null && c.IsAlive())
			{
				if (c.StateContext.CurrentState.GetID() == CharacterState.ID.JetCannon)
				{
					CharacterStateJetCannon current = c.StateContext.CurrentState as CharacterStateJetCannon;
					current.MoveWarp.StopAllCoroutines();
				}

				CharacterStateStandbyJetCannon s = new CharacterStateStandbyJetCannon(c, this);
				c.StateContext.SetState(s);
				c.OnStartMoveWarp();
				// Helpers fill m_helpers from slot 0 in CharacterManager order, skipping null and
				// dead entries.
				m_helpers[count] = c;
				++count;
			}
		}
	}

	protected override IEnumerator ShootCharacter_Impl(Character chara, int targetIndex)
	{
		var startPosition = myTransform.position;
		var endPosition = shootPoints[targetIndex].myTransform.position;
		float distance = Vector3.Distance(startPosition, endPosition);
		float maxHeight = 1.0f;

		float warpTimer = 0.0f;
		// Flight time grows with distance at 24 units per second, e.g. 12 units gives T = 0.5 s.
		// Height is an absolute sine arc peaking at 1 unit at the midpoint and never below 0.3.
		float T = distance / 24.0f;
		chara.TargetRotate = LookRotation(endPosition - startPosition);
		while (warpTimer < T)
		{
			warpTimer += Singleton<TimeManager>.I.DeltaTime3D;

			Vector3 nextPosition = Vector3.Lerp(startPosition, endPosition, warpTimer / T);
			if (Singleton<CharacterManager>.I.IsHelper(chara))
			{
				//プレイヤーと重ならない様にちょっとずらしている.
				nextPosition += -0.5f * chara.myTransform.forward;
			}
			nextPosition.y = Mathf.Max(maxHeight * Mathf.Sin(warpTimer / T * Mathf.PI), 0.3f);
			chara.myTransform.position = nextPosition;

			// During the last 0.2 s PrepareGround is called every frame, and OnGround follows when
			// the loop ends.
			if (warpTimer > T - 0.2f)
			{
				PrepareGround(chara);
			}
			yield return null;
		}
		OnGround(chara);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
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
			if (c == null || c.controller == null || c.IsEnemy())
			{
				return;
			}

			// Unlike the base check, a character with its controller off is still accepted while
			// flying from a jet cannon, which lets cannons chain; re-entering the cannon that
			// launched it is ignored.
			var isJetCannon = c.StateContext.CurrentState.GetID() == CharacterState.ID.JetCannon;
			//ジェットガン以外で、コントローラーがoffだったら、関係ないキャラ.
			if (false == c.controller.enabled && false == isJetCannon)
			{
				return;
			}
			if (isJetCannon)
			{
				var state = c.StateContext.CurrentState as CharacterStateJetCannon;
				//同じジェットガンなら.
				if (ReferenceEquals(state.MoveWarp, this))
				{
					return;
				}
			}

			// These run before the mirror and puppet check, so such characters still get them but
			// are not captured.
			c.OnStartMoveWarp();
			c.DestroyOperateBombEffect();	// ダメージ以外で射出されたら. とりあえず射出されるものはボム所持していたらNG
			if (c.IsMirror || c.IsPuppet)
			{
				return;
			}

			OnPlayerEnter(c);
		}
	}

	public void OnSwitchOn()
	{
		// A swing starts only from Wait, so switch presses during a shot or swing are dropped.
		if (actionStatus == CannonStatus.Wait)
		{
			MoveToNextTarget();
		}
	}

	void MoveToNextTarget()
	{
		// With a single point there is nowhere to turn, so the status stays Wait.
		if (shootPoints.Count == 1) { return; }

		SetUpNextDestination();
		actionStatus = CannonStatus.Swing;
		StartCoroutine(MoveToNextTarget_Impl());
	}

	IEnumerator MoveToNextTarget_Impl()
	{
		float duration = 0.1f;
		float timer = 0.0f;
		while (timer < duration)
		{
			axisY.rotation = Quaternion.Slerp(rotationY.fromRotation, rotationY.toRotation, timer / duration);
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			yield return null;
		}

		// The loop can end before the slerp reaches 1, so the final rotation is assigned
		// explicitly before restoring Wait and invoking onSwingEnd.
		axisY.rotation = rotationY.toRotation;
		actionStatus = CannonStatus.Wait;

		Util.SafeInvoke(onSwingEnd);
	}
}
