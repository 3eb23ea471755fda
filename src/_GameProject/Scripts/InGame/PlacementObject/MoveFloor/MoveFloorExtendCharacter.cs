/*
 * Implements a moving floor that can carry enemies as well as players. A "spawn" variable links
 * the floor to a spawn point, and each enemy that pops there is parented to the floor, placed on
 * its top and added to the rider list; players cannot board while a living enemy rides. The floor
 * height comes from half the height of the "wallBottom" collider. An immediate move carries living
 * enemies along, and on disable or removal riders are reparented to the character manager's enemy
 * or friend root.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveFloorExtendCharacter : MoveFloor {

	[SerializeField]
	protected float m_FloorHight = 0.3f;

	private int m_EnemySpawnId;

	protected override void Start() {
		base.Start();

		BoxCollider wallBottom = myTransform.FindChild("wallBottom").GetComponent<BoxCollider>();
		if (wallBottom != null) {
			// Half the collider height gives the distance from the centre to the top; for example,
			// a size y of 0.6 gives 0.3.
			m_FloorHight = wallBottom.size.y * 0.5f;
		}
	}

	protected override void ImportVariable(string key, string val) {
		base.ImportVariable(key, val);

		int setNum;
		switch (key) {
			case "spawn":
				if (int.TryParse(val, out setNum)) {
					m_EnemySpawnId = setNum;

					// This subscription is removed in OnDisable.
					if (Singleton<StageManager>.IsValid() == true && Singleton<StageManager>.IsValid() == true) {
						Singleton<StageManager>.I.OnPopEnemy += OnPopEnemy;
					}
				}
				break;
		}
	}

	protected override Vector3 GetRideOnPosition() {
		Vector3 pos = myTransform.position;
		// The extra 0.1 places riders slightly above the floor surface.
		pos.y += (m_FloorHight + 0.1f);
		return pos;
	}

	private void OnPopEnemy(Character enemy) {
		// Enemies are matched by spawn point ID; they are parented without keeping their world
		// position and are then moved to the floor top in world space.
		if (enemy != null && enemy.stageEnemyData.spawnPointId == m_EnemySpawnId) {
			enemy.myTransform.SetParent(myTransform, false);
			enemy.myTransform.position = GetRideOnPosition();

			m_Characters.Add(enemy);
		}
	}

	private bool IsEnemyRide() {
		for (int i = 0; i < m_Characters.Count; ++i) {
			Character chara = m_Characters[i];

			if (chara == null) {
				continue;
			}

			if (!chara.IsDead() && chara.IsEnemy()) {
				return true;
			}
		}

		return false;
	}

	protected override bool CheckPlayerRide(Character player) {
		if (IsEnemyRide() == true) {
			return false;
		}

		return base.CheckPlayerRide(player);
	}

	protected override void OnTriggerExit(Collider collider) {
		// Only the Player, Friend and Monster layers are handled; summoned monsters stay
		// registered on exit, and non-enemies are unregistered only when IsFallableCharacter
		// allows it.
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || collider.gameObject.layer == LayerMask.NameToLayer("Friend") || collider.gameObject.layer == LayerMask.NameToLayer("Monster")) {
			Character chara = collider.gameObject.GetComponent<Character>();
			if (chara != null) {
				if (chara.IsEnemy() == true) {
					if ((chara is SummonsMonster) == false) {
						RemoveCharacter(chara, myTransform.position);
					}
                }
                else if (IsFallableCharacter(chara) == true) {
					UnregistPlayer(chara, myTransform.position);
				}
			}
		}
	}

	protected override void MoveImmediate() {
		myTransform.position = m_TargetPos;

		for (int i = 0; i < m_Characters.Count; ++i) {
            Character chara = m_Characters[i];

			if (chara == null) {
				continue;
			}

			if (!chara.IsDead() && chara.IsEnemy()) {
                chara.myTransform.position = GetRideOnPosition();
			}
		}
	}

	protected override void OnDisable() {
		base.OnDisable();

		if (Singleton<CharacterManager>.IsValid() == true) {
			if (Singleton<CharacterManager>.I.EnemyRoot != null && Singleton<CharacterManager>.I.FriendRoot != null) {
				for (int i = 0; i < m_Characters.Count; ++i) {
					Character chara = m_Characters[i];
					if (chara != null) {
						// Enemies that are not in use go to the enemy root, and every other rider,
						// including enemies in use, goes to the friend root.
						if (chara.IsEnemy() == true && !chara.IsUsing) {
							chara.transform.SetParent(Singleton<CharacterManager>.I.EnemyRootTransform);
						}
						else {
							chara.transform.SetParent(Singleton<CharacterManager>.I.FriendRootTransform);
						}
					}
				}
			}
		}

		if (Singleton<StageManager>.IsValid() == true) {
			Singleton<StageManager>.I.OnPopEnemy -= OnPopEnemy;
		}
	}

	protected override void RemoveCharacter(Character c, Vector3 pos) {
		// Characters that are not registered are ignored, so repeated removal does nothing.
		if ( m_Characters.Contains(c) ) {
			m_Characters.Remove(c);
			c.CurrentMoveFloor = null;

			if ( c != null ) {
				if ( c.IsEnemy() ) {
					c.transform.SetParent(Singleton<CharacterManager>.I.EnemyRootTransform);
				}
				else {
					c.transform.SetParent(Singleton<CharacterManager>.I.FriendRootTransform);
					// Non-enemy riders also go through RemoveSummonMonster with the exit position.
					RemoveSummonMonster( c, pos );
				}
			}
		}
	}
}
