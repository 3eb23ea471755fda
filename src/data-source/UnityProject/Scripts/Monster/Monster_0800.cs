/*
 * Defines a monster that runs at twice its move-speed coefficient and uses its normal walk for
 * stealth walking. CautionMove switches to a cautious idle state. DamageToRun moves toward the
 * current target's position. Escape builds a zigzag path running directly away from the target. It
 * reuses a path-moving state already in progress, and when the path completes it loses the target
 * and clears the hate map.
 */
using UnityEngine;

//怪鳥使い
public class Monster_0800 : LowMonster {

	public override float GetRunSpeed ()
	{
		// For example, a coefficient of 1.5 gives a run speed of 3.
		return 2 * this.MoveSpeedCoefficient;
	}

	#region LowMonster
	public override void PlayWalkStealthily(bool isRight)
	{
		this.PlayMotionWalk();
	}
	#endregion

	/// <summary>
	/// 警戒移動.
	/// </summary>
	public void CautionMove()
	{
		StateContext.SetState(new MonsterStateCautionIdle(this, 0.5f, 0.8f, 0.5f, false));
	}

    /// <summary>
    /// ダメージを受けたら逃げる
    /// </summary>
    public void DamageToRun()
    {
        if (TargetObject != null)
        {
            MovePos(TargetObject.myTransform.position, true);
        }
    }

	/// <summary>
	/// 逃げる、敵から離れる
	/// </summary>
	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		if (TargetObject == null)
		{
			return null;
		}

        // Returns the running path state instead of building a new one, so repeated calls do not
        // restart the escape.
        if (StateContext.CurrentState is CharacterStateMoveToTargetPaths)
        {
            return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
        }

		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		// Sets a point 6 units directly away from the target. With self at the origin and the
		// target at (3,0,4), the direction is (0.6,0,0.8), so movePos is (-3.6,0,-4.8).
		Vector3 movePos = this.myTransform.position - (TargetObject.myTransform.position - this.myTransform.position).normalized * 6;
		Vector3 toMovePosVector = movePos - this.myTransform.position;
		Ray ray = new Ray( myTransform.position , toMovePosVector );
		RaycastHit hit = new RaycastHit();
		
		// raycastが当たった場合は、当たった座標へ移動距離を縮める
		if (Physics.Raycast(ray, out hit, toMovePosVector.magnitude))
		{
			movePos = hit.point;
		}
		// The integer overload of Random.Range excludes its upper bound, so the result is 2 or 3
		// segments.
		int pathCount = UnityEngine.Random.Range(2, 4);
        toMovePosVector.y = 0.0f;	// y軸を0に
        // The full 6-unit vector is split here, so intermediate points are spaced along the
        // unshortened line even when the raycast pulled movePos closer.
        toMovePosVector /= pathCount;	// 配列の数

		// Y軸と敵と自身がなす平面との垂線を求め、正規化
		Vector3 normalN = Vector3.Cross(Vector3.up, toMovePosVector.normalized).normalized;
		float sin = UnityEngine.Random.Range(1, 2) == 1 ? -1 : 1;	// 正の場合は左座標、負の場合は右
		for (int i = 0; i < pathCount - 1; i++)
		{
            float r = UnityEngine.Random.Range(1.0f, 2.0f);
			Vector3 pos = this.myTransform.position + toMovePosVector * (i + 1);
			// Each intermediate point is pushed 1 to 2 units sideways. A raycast shortens the push
			// to the hit point when something is in the way.
			Vector3 movePos2 = pos + normalN * r * sin;
			Ray ray2 = new Ray( pos , movePos2 - pos );
			RaycastHit hit2 = new RaycastHit();
			
			// raycastが当たった場合は、当たった座標へ移動距離を縮める
			if (Physics.Raycast(ray2, out hit2, r))
			{
				movePos2 = hit2.point;
			}

			state.paths.Add(movePos2);
			// Flipping the sign alternates the sideways offsets, which produces the zigzag.
			sin *= -1;
		}
		state.paths.Add(movePos);
        // When the path completes, the target is dropped and then ResetHate empties the hate map.
        state.onComplete = LostTarget;
        state.onComplete += ResetHate;

		StateContext.SetState(state);

        return state;
	}

    private void ResetHate()
    {
        HateMap.Clear();
    }
}
