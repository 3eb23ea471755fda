/*
 * Pushes characters apart when their trigger colliders overlap. On each contact, Push adds to the
 * other character's PushVelocity in proportion to how hard this character moves toward it, capped
 * at length 10. Leaving the trigger clears IsIgnoreMove on a Player owner. Same-team user
 * characters, the character itself, and characters that refuse pushing are skipped.
 */
using UnityEngine;

/// <summary>キャラクター間の押し合いのチェック.</summary>
public class CharacterPushListener : MonoBehaviour
{
	/// <summary>対象のキャラ.</summary>
	public Character parentChara;

	/// <summary>トリガ接触.</summary>
	void OnTriggerEnter(Collider colli)
	{
		// Enter and stay both push, so force keeps building while contact lasts.
		Push(colli);
	}

	/// <summary>トリガ接触.</summary>
	public void OnTriggerStay(Collider colli)
	{
		Push(colli);
	}

	/// <summary>トリガを離れた.</summary>
	public void OnTriggerExit(Collider colli)
	{
		CharacterPushListener colliListener = colli.GetComponent<CharacterPushListener>();
		if (colliListener == null)
		{
			return;
		}

		Character anotherChara = colliListener.parentChara;
		if (anotherChara == null)
		{
			return;
		}

		if (Singleton<InGameManager>.IsValid())
		{
			//同じチームでユーザーのキャラならすり抜ける
			if (anotherChara.TeamID == parentChara.TeamID &&
				anotherChara.TeamID == Singleton<InGameManager>.I.UserTeamId)
			{
				return;
			}
		}
		if (anotherChara == parentChara)
		{
			return;
		}
		// Leaving contact with another character lets a Player move normally again.
		Player playerChara = parentChara as Player;
		if (null != playerChara)
		{
			playerChara.IsIgnoreMove = false;
		}
	}

	/// <summary>押し合いの処理.</summary>
	public void Push(Collider colli)
	{
		CharacterPushListener colliListener = colli.GetComponent<CharacterPushListener>();
		if (colliListener == null)
		{
			return;
		}

		Character anotherChara = colliListener.parentChara;
		if (anotherChara == null)
		{
			return;
		}

		if (Singleton<InGameManager>.IsValid())
		{
			//同じチームでユーザーのキャラならすり抜ける
			if (anotherChara.TeamID == parentChara.TeamID &&
				anotherChara.TeamID == Singleton<InGameManager>.I.UserTeamId)
			{
				return;
			}
		}
		if (anotherChara == parentChara)
		{
			return;
		}

		if (false == anotherChara.IsEnablePush())
		{
			// ノックバック無効状態は押し出せない
			return;
		}

		// 移動方向
		Vector3 actionDir = parentChara.MoveDirection * parentChara.MoveSpeed;
		/* 位置ベクトル
		 * こっちが（安定している）Transformの向きでない理由
		 * Player同士はカスタム化で判定大きくしている場合があり少し返されて、戻ってきたりがなかった
		 * （QuadTreeがらみ？）
		 * 当たっている場合は違うベクトルになる可能性がある
		 */
		Vector3 posVec = anotherChara.myTransform.position - parentChara.myTransform.position;
		posVec.y = 0;

		// Example: moving at speed 2 along x toward a character 3 units away on x gives power 6
		// and adds (3,0,0). Since posVec is not normalized, a farther overlap pushes harder, and
		// moving away gives power of 0 or less, adding nothing.
		float power = Vector3.Dot(actionDir, posVec);
		if (0 < power)
		{
			// 押し返す力を累積する
			anotherChara.PushVelocity += posVec.normalized * power * 0.5f;
		}

		Vector3 pushVelocity = anotherChara.PushVelocity;
		// sqrMagnitude over 100 means a length over 10, so the vector is rescaled to length 10
		// keeping its direction.
		if (100 < pushVelocity.sqrMagnitude)					// 実際に動かすときには len に変換するため minus にはならない. そのためこの判定は正常
		{//押し返される力が大きければ、方向だけ利用して力を調整する
			anotherChara.PushVelocity = anotherChara.PushVelocity.normalized;
			anotherChara.PushVelocity *= 10;
		}
	}
}
