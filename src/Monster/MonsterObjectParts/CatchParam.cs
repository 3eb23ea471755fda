/*
 * Lets a monster part grab nearby player-team characters and hold them at a catch point. While
 * enabled, Update scans every frame for living user-team characters within Radius of the catch
 * transform, and Catch puts each one into a predation state that points back to this object. The
 * ICatchable callbacks do the holding and releasing: OnCatchTarget parents the character to the
 * transform and adds it to _characters, and release restores its position, parent, scale and
 * controller. The shared list feeds Release, ReleaseAll and Damage. Awake disables the component,
 * so scanning starts only once something enables it, and Owner must be set before anything is
 * caught.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 捕霞していたさせていたキャラクター管理
/// </summary>
#pragma warning disable 0414
public class CatchParam : MonoBehaviour,ICatchable
{
	#region variable FIELD

	/// <summary>
	/// Copied into the predation state's Key by Catch.
	/// </summary>
	[SerializeField]
	private int _key;

	/// <summary>
	/// Holds the radius already multiplied by the owner's stage scale; see the Radius setter.
	/// </summary>
	[SerializeField]
	private float _radius;

	/// <summary>
	/// Caught characters are parented here at zero local position and rotation, plus MovePosition.
	/// </summary>
	[SerializeField]
	private Transform _transform;

	/// <summary>
	/// Characters currently held: added in OnCatchTarget, removed in OnReleaseTarget and Release,
	/// and cleared by ReleaseAll.
	/// </summary>
	[SerializeField]
	private List<Character> _characters = new List<Character>();

	/// <summary>
	/// Zero or less means CatchCharacters applies no limit.
	/// </summary>
	[SerializeField]
	private int _countMax;

	/// <summary>
	/// Held characters keep an enabled controller with gravity off; OnReleaseCatchCharacter
	/// restores gravity and clears the bind flag.
	/// </summary>
	public bool BindOnly;

	/// <summary>
	/// When set, the catch distance is measured on the horizontal plane only.
	/// </summary>
	public bool IgnoreHeight;

	/// <summary>
	/// When set, scanning is skipped while the catch transform's GameObject is inactive.
	/// </summary>
	public bool IgnoreInactiveTransform;

	/// <summary>
	/// 捕食時にスケールを0にする.
	/// </summary>
	public bool ChangeScaleZero;

	/// <summary>
	/// 捕食されてるキャラの位置を補正する値.
	/// </summary>
	public UnityEngine.Vector3 MovePosition = UnityEngine.Vector3.zero;
	#endregion variable

	#region ICatchable

	Vector3 ICatchable.GetCatcherPosition()
	{
		// Forwards to Owner, so Owner must be assigned.
		return this.Owner.GetCatcherPosition();
	}

	bool ICatchable.IsCatchTarget()
	{
		// True as soon as at least one character is held.
		return 0 < this._characters.Count;
	}

	void ICatchable.OnCatchTarget(Character target)
	{
		target.PlayMotionIdleStun();

		// Parenting with an identity local pose makes the target follow the catch point exactly.
		target.myTransform.parent = this._transform;
		target.myTransform.localRotation = Quaternion.identity;
		target.myTransform.localPosition = Vector3.zero;
		// With its controller off, the character controller no longer moves the held target.
		if(target.characterController != null)
		{
			target.characterController.enabled = false;
		}

		// BindOnly turns the controller straight back on, turns gravity off and marks the target
		// as bind-only.
		if(this.BindOnly)
		{
			target.characterController.enabled = true;
			target.IsGravity = false;
			target.IsBindOnlyCatch = true;

			if(Singleton<InGameManager>.IsValid())
			{
				InGameManager.I.IsValidCharaChange = true;
			}
		}

		if(this.ChangeScaleZero)
		{
			// Release later resets the scale from InitialTransformScale.
			target.myTransform.localScale = UnityEngine.Vector3.zero;
		}

		// Applied after the local position was zeroed, so MovePosition is an offset in the catch
		// transform's local space.
		target.myTransform.localPosition += MovePosition;

		this._characters.Add(target);

		// Called after the list is updated, so the owner already sees the new count.
		this.Owner.OnStartCatchTarget(target);
	}

	void ICatchable.OnReleaseTarget(Character target)
	{
		if(target == null)
		{
			return;
		}

		// The target's transform is restored even if it was not in the list.
		if(this._characters.Contains(target))
		{
			this._characters.Remove(target);
		}
		this.OnReleaseCatchCharacter(target);
	}
	#endregion ICatchable

	#region Property
	public Monster Owner
	{
		get;
		set;
	}

	public int Key
	{
		get
		{
			return this._key;
		}
		set
		{
			this._key = value;
		}
	}

	public float Radius
	{
		get
		{
			return this._radius;
		}
		set
		{
			// Multiplies by the owner's stage scale when one exists; for example, value 2 with
			// scale 1.5 stores 3. The getter returns this scaled value, so writing it back scales
			// it again, giving 4.5.
			float scale = 1f;

			if(this.Owner != null && this.Owner.stageEnemyData != null)
			{
				scale = this.Owner.stageEnemyData.param.scale;
			}

			this._radius = value * scale;
		}
	}

	public Transform CatchTransform
	{
		get
		{
			return this._transform;
		}
		set
		{
			this._transform = value;
		}
	}

	public List<Character> Characters
	{
		get
		{
			// Returns the live list, so changes made by callers affect this object.
			return this._characters;
		}
	}

	public int Count
	{
		get
		{
			return this._characters.Count;
		}
	}

	public int CountMax
	{
		get
		{
			return this._countMax;
		}
		set
		{
			this._countMax = value;
		}
	}
	#endregion Property

	#region MonoBehaviour

	public void Awake()
	{
		// Starts with scanning off; ReleaseAll turns it off again.
		this.enabled = false;
	}

	public void Update()
	{
		// Runs one scan per frame while the component is enabled.
		this.CatchCharacters();
	}

	#endregion MonoBehaviour

	/// <summary>
	/// キャラクター捕食.
	/// </summary>
	public void CatchCharacters()
	{
		// A radius of zero or less turns catching off.
		if(this.Radius <= 0f)
		{
			return;
		}

		if(this._transform == null)
		{
			return;
		}

		if(this.IgnoreInactiveTransform && !this._transform.gameObject.activeSelf)
		{
			return;
		}

		// 捕食対象の検索.
		var allCharacters = CharacterManager.I.GetCharas(delegate(Character chara)
		{
			if(chara == null)
			{
				return false;
			}
			if(!chara.gameObject.activeInHierarchy)
			{
				return false;
			}
			if(!InGameDefines.IsUserTeam(chara.TeamID))
			{
				return false;
			}
			if(chara.Hp <= 0)
			{
				return false;
			}
			if(chara.IsDead())
			{
				return false;
			}
			return true;
		});
		for(int i = 0; i < allCharacters.Count; ++i)
		{
			var character = allCharacters[i];
			// Offset from the catch point to the character's center.
			var newPosition = character.GetCenterPosition() - this._transform.position;
			if(this.IgnoreHeight)
			{
				newPosition.y = 0f;
			}

			// Compares squared lengths. With Radius 3 the limit is 9, so an offset of (2,0,2),
			// squared length 8, is in range.
			if(newPosition.sqrMagnitude < this.Radius*this.Radius)
			{
				// The limit applies only when CountMax > 0. With CountMax 2: at 2 held the scan
				// stops, and at 3 held this in-range character is released and the scan goes on.
				if(0 < this.CountMax && this.CountMax <= this._characters.Count)
				{
					if(this._characters.Count > this.CountMax)
					{
						this.Release(character);
						continue;
					}
					break;
				}
				else
				{
					this.Catch(character);
				}
			}
		}
	}

	/// <summary>
	/// Returns false for characters that are neither original nor standalone, that are already in
	/// predation, that Owner rejects, or that are enemy-controlled puppet players. Otherwise it
	/// returns true after switching the target to a predation state that references this object and
	/// Key.
	/// </summary>
	public bool Catch(Character target)
	{
		if(!target.IsOriginal && !target.IsStandalone)
		{
			return false;
		}

		// 捕食中は除外.
		if(target.IsPredation())
		{
			return false;
		}

		if(!this.Owner.IsValidCatchCharacter(target))
		{
			return false;
		}

		Player player = target as Player;
		if(player != null && player.IsEnemyPuppet)
		{
			// エネミーが操作した人形は除外.
			return false;
		}

		CharacterStatePredation state = new CharacterStatePredation(target);
		state.PreyingObject = this;
		state.Key = this.Key;
		target.StateContext.SetState(state);

		return true;
	}

	/// <summary>
	/// Undoes the catch: corrects the position against the catcher, reparents to the friend root at
	/// the owner's height, restores scale and rotation, re-enables the controller and resets the
	/// BindOnly flags.
	/// </summary>
	protected void OnReleaseCatchCharacter(Character target)
	{
		if(target == null)
		{
			return;
		}

		if(this.Owner != null)
		{
			target.myTransform.position = CharacterUtility.CorrectPosition(target.myTransform.position, this.Owner.GetCatcherPosition(), target);
		}
		else
		{
			target.myTransform.position = target.myTransform.position;
		}

		if(CharacterManager.IsValid() && CharacterManager.I.FriendRoot != null)
		{
			target.myTransform.parent = CharacterManager.I.FriendRootTransform;

			//ロスト判定防止の為、高さを元に戻す
			Vector3 pos = target.myTransform.position;
			pos.y = this.Owner.myTransform.position.y;

			target.myTransform.position = pos;
		}

		// Restores the scale that ChangeScaleZero may have set to zero.
		target.myTransform.localScale = target.InitialTransformScale;
		target.myTransform.localRotation = Quaternion.identity;
		if(target.characterController != null)
		{
			target.characterController.enabled = true;
		}

		if(this.BindOnly)
		{
			target.IsGravity = true;
			target.IsBindOnlyCatch = false;
		}
	}

	/// <summary>
	/// Ignores null and any character that is not original, standalone or puppet. Characters not in
	/// predation are simply restored; characters in predation are blasted away from the owner.
	/// </summary>
	public void Release(Character target)
	{
		if(target == null)
		{
			return;
		}

		if(!target.IsOriginal && !target.IsStandalone && !target.IsPuppet)
		{
			return;
		}

		if(this._characters.Contains(target))
		{
			this._characters.Remove(target);
		}

		if(!target.IsPredation())
		{
			this.OnReleaseCatchCharacter(target);
			return;
		}

		// キャラをここから突き飛ばし.
		{
			float radian = target.myTransform.localRotation.y;
			var targetTransform = target.myTransform;

			// Setting both TargetRotate and the transform applies the yaw at once rather than
			// turning toward it.
			Quaternion rotate = Quaternion.Euler(0f, radian, 0f);
			// 瞬間的に回転を更新しておく
			target.TargetRotate = rotate;
			targetTransform.localRotation = rotate;

			// Horizontal direction from owner to target. With the target at (3,5,4) and the owner
			// at the origin: (3,0,4), normalized to (0.6,0,0.8), times 4 gives a blast of
			// (2.4,0,3.2). Without an owner the direction stays zero.
			var direction = Vector3.zero;
			if(this.Owner != null)
			{
				direction = target.myTransform.position - this.Owner.myTransform.position;
			}
			direction.y = 0f;
			direction.Normalize();

			target.DamageBlast(direction * 4f);
		}
	}

	public void ReleaseAll()
	{
		// Scanning is turned off first so no new catches happen during the release.
		this.enabled = false;

		// Iterates a copy because Release removes entries from _characters; Clear then drops any
		// entries that Release skipped.
		var array = this._characters.ToArray();
		foreach(var character in array)
		{
			this.Release(character);
		}

		this._characters.Clear();
	}

	/// <summary>
	/// ダメージ.
	/// </summary>
	public void Damage(int hitId)
	{
		// Needs a living owner with a current attack.
		if(this.Owner == null || this.Owner.IsDead() || this.Owner.currentAttack == null)
		{
			return;
		}

		// One box collision, built from the owner's current attack with hitId, hits each held
		// character at its weak point and is then released.
		var attack = AttackCollision.CreateAttackBoxCollision(this.Owner, this.Owner.gameObject, this.Owner.currentAttack, hitId, Vector3.zero, Vector3.one, string.Empty, 0.1f);

		for(int i = 0; i < this._characters.Count; ++i)
		{
			var chara = this._characters[i];

			var target = chara.GetWeakPointTransform(this.Owner).gameObject;
			chara.BeHurt(target, attack);
		}
		attack.Release();
	}
}
