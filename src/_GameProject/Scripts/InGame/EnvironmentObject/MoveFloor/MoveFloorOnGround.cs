/*
 * Runs a moving floor that travels along the ground, carries characters and can deal damage while
 * it moves. Quest setup picks the attack hit data, and the "se" variable names a looping move
 * sound; Start then turns the "HitCollision" child into an attack collider and finds the
 * move-effect root. Entering the Move state switches the collider, effect and sound on, while Idle
 * and Wait switch the collider and effect off and stop the sound only when the current target
 * allows riding off. FixedUpdate pins each non-enemy rider onto the floor and inside its
 * footprint, and ride-off input is ignored until one second after boarding.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveFloorOnGround : MoveFloorExtendCharacter {
	private const string EFFECT_ROOT_NAME = "moveefroot";
	private const float RIDE_OFF_WAIT_TIME = 1f;

	[SerializeField]
	private float m_Distance = 1f;

	private GameObject m_MoveEffectController;
	private int m_MoveEffectId;
	private GameObject m_AttackCollision;
	private AttackTable.HitData m_HitData;
	private Vector3 m_AttackCollisionDefaultPos;
	private string m_MoveSEName = string.Empty;
	private float m_RideTimer;
	private Vector3 m_FloorExtent;
	private Vector3 tmpPos = Vector3.zero;
	private float radius;

	/// <summary>
	/// Reads generateData.variable as '|'-separated key:value pairs and returns the sound asset
	/// path of the first "se" entry only; for example "spawn:3|se:abc" yields one path for "abc".
	/// Entries that do not split into exactly two parts are skipped, and null data gives an empty
	/// list.
	/// </summary>
	public static List<string> GetPreloadPaths(InGameManager.PlacementObject po) {
		List<string> paths = new List<string>();

		if (po != null && po.generateData != null) {
			string val = po.generateData.variable;
			if (!string.IsNullOrEmpty(val)) {
				string[] vals = val.Split('|');
				foreach (string one in vals) {
					string[] kv = one.Split(':');

					if (kv.Length == 2 && kv[0] == "se") {
						paths.Add(AssetModel.Sound.GetAssetPath(kv[1]));
						break;
					}
				}
			}
		}

		return paths;
	}

	protected override void Start() {
		base.Start();

		// Half of the floor size serves as the clamp bound in UpdateRideCharacterPosition.
		m_FloorExtent = m_FloorSize * 0.5f;

		// m_HitData is set only in SetupQuestData_Impl with a valid atkId; when it is null, no
		// attack collider is prepared and the floor never damages anything.
		if (m_HitData != null) {
			m_AttackCollision = myTransform.FindChild("HitCollision").gameObject;

			AttackCollision attackCol = m_AttackCollision.AddComponent<AttackCollision>();
			BoxCollider boxCollider = m_AttackCollision.GetComponent<BoxCollider>();

			// The box dimensions come from the child's existing BoxCollider, so the damage area
			// matches the authored collider.
			attackCol.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(m_HitData.value), m_HitData.value);
			attackCol.SetupAttacker(this);
			attackCol.attack.IsSurehit = true;
			attackCol.hit = m_HitData;

			// The collider starts inactive, and OnChangeStateMove enables it.
			m_AttackCollision.SetActive(false);

			// The original local position is kept so that Move can mirror it along z when the
			// floor travels the other way.
			m_AttackCollisionDefaultPos = m_AttackCollision.transform.localPosition;
		}

		Transform moveEffectTransform = SearchTransform(EFFECT_ROOT_NAME, true);

		if (moveEffectTransform != null) {
			m_MoveEffectController = moveEffectTransform.gameObject;
		}
	}

	protected override void SetupQuestData_Impl(QuestGenerateModel.Stage.PlacementObject generateData) {
		base.SetupQuestData_Impl(generateData);

		int atkId = generateData.atkId;
		// Only the first hit data of the attack entry is used, and an id of 0 or one missing from
		// the table leaves m_HitData null.
		if (atkId > 0 && AttackTable.Datas.ContainsKey(atkId) == true) {
			m_HitData = AttackTable.Datas[atkId].hitDatas[0];
		}
	}

	protected override void ImportVariable(string key, string val) {
		base.ImportVariable(key, val);

		if (key.Equals("se")) {
			m_MoveSEName = val;
		}
	}

	protected override void Update() {
		base.Update();

		// This value is reset in PlayerEnterFloor and read by CheckPlayerRideOffInput to hold back
		// ride-off right after boarding.
		m_RideTimer += Singleton<TimeManager>.I.DeltaTime3D;
	}

	void FixedUpdate() {
		if (m_Characters.Count > 0) {
			UpdateRideCharacterPosition();
		}
	}

	private void UpdateRideCharacterPosition() {
		float floorY = GetRideOnPosition().y;
		int count = m_Characters.Count;
		for (int i = 0; i < count; ++i) {
			Character c = m_Characters[i];

			if (c != null && !c.IsEnemy()) {
				tmpPos = c.myTransform.localPosition;
				radius = c.GetRadius();
				// Keeps the rider's whole radius on the floor; for example, an extent of 2 and a
				// radius of 0.5 limit x to between -1.5 and 1.5.
				tmpPos.x = Mathf.Clamp(tmpPos.x, -m_FloorExtent.x + radius, m_FloorExtent.x - radius);
				tmpPos.z = Mathf.Clamp(tmpPos.z, -m_FloorExtent.z + radius, m_FloorExtent.z - radius);
				tmpPos.y = floorY;
				c.myTransform.localPosition = tmpPos;
			}
		}
	}

	protected override void OnChangeStateIdle() {
		base.OnChangeStateIdle();

		if (m_AttackCollision != null) {
			m_AttackCollision.SetActive(false);
		}

		if (m_MoveEffectController != null) {
			m_MoveEffectController.SetActive(false);
		}

		// The sound is stopped only at a target that permits riding off, so elsewhere the loop
		// keeps playing through the stop.
		if (m_CurrentTarget.EnableRideOffPoint()) {
			StopSE();
		}
	}

	protected override void OnChangeStateMove() {
		base.OnChangeStateMove();

		if (m_AttackCollision != null) {
			m_AttackCollision.SetActive(true);

			// When m_IsAhead is false, z is negated so that the damage area sits on the opposite
			// end of the floor.
			if (m_IsAhead) {
				m_AttackCollision.transform.localPosition = m_AttackCollisionDefaultPos;
			}
			else {
				Vector3 pos = new Vector3(m_AttackCollisionDefaultPos.x, m_AttackCollisionDefaultPos.y, -m_AttackCollisionDefaultPos.z);
				m_AttackCollision.transform.localPosition = pos;
			}
		}

		if (m_MoveEffectController != null) {
			m_MoveEffectController.SetActive(true);
		}

		PlaySE();
	}

	protected override void OnChangeStateWait() {
		base.OnChangeStateWait();

		if (m_AttackCollision != null) {
			m_AttackCollision.SetActive(false);
		}

		if (m_MoveEffectController != null) {
			m_MoveEffectController.SetActive(false);
		}

		if (m_CurrentTarget.EnableRideOffPoint()) {
			StopSE();
		}
	}

	public override bool IsAttackableToMonster() {
		return true;
	}

	protected override void CheckPlayerRideOffInput(Character myPlayer) {
		// Ride-off is ignored during the first RIDE_OFF_WAIT_TIME seconds after PlayerEnterFloor
		// resets the timer.
		if (m_RideTimer < RIDE_OFF_WAIT_TIME) {
			return;
		}

		if (!m_CurrentTarget.EnableRideOffPoint()) {
			return;
		}

		// 足元ではなく、身長の中央あたりの高さで、プレイヤーの前方に RideOff レンジ分進んだ地点が、床の上か
		Vector3 pos = myPlayer.GetCenterPosition() + (Vector3.up * 0.5f);
		// The mask limits the downward raycast to the Stage layer.
		int layer = (1 << LayerMask.NameToLayer("Stage"));

		pos = pos + (myPlayer.myTransform.forward * m_Distance);

		// The probe point is still above this floor, so the player stays on.
		if (IsPositionInsideFloor(pos)) {
			return;
		}

		// 下に向けて Ray を飛ばし、地面に当たるか？
		Ray ray = new Ray(pos, Vector3.down);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer)) {
			// The exit point is set to a fixed height of 0.05, whatever the height of the surface
			// the ray hit.
			pos.y = 0.05f;
			PlayerExitFloor(myPlayer, pos);
		}
	}

	protected override CharacterStateMoveFloorStep CreateNewMoveFloorStepState(Character player, Vector3 pos, bool isRide) {
		return new CharacterStateMoveFloorStep(player, pos, this, isRide, false);
	}

	protected override void PlayerEnterFloor(Character player) {
		base.PlayerEnterFloor(player);

		m_RideTimer = 0f;
	}

	protected override void OnDisable() {
		base.OnDisable();

		StopSE();
	}

	protected override bool CheckPlayerRide(Character player) {
		// Boarding is refused unless the current target permits riding off; the enemy-rider check
		// then runs in the base.
		if (!m_CurrentTarget.EnableRideOffPoint()) {
			return false;
		}

		return base.CheckPlayerRide(player);
	}

	private void PlaySE() {
		// The loop starts only when the stage state ID is 3 and the sound is not already playing,
		// which avoids stacking duplicate loops on repeated Move states.
		if (Singleton<SoundManager>.IsValid()
			&& Singleton<StageManager>.I.StateContext.CurrentState.GetID() == 3
			&& !Singleton<SoundManager>.I.IsPlayingJingle(m_MoveSEName)) {
			Singleton<SoundManager>.I.PlayLoopSplitSE(m_MoveSEName);
		}
	}

	private void StopSE() {
		if (Singleton<SoundManager>.IsValid()
			&& Singleton<SoundManager>.I.IsPlayingJingle(m_MoveSEName)) {
			Singleton<SoundManager>.I.StopLoopSplitSE(m_MoveSEName);
		}
	}
}
