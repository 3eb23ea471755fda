/*
 * Pulls characters inside a sector around CenterTransform toward its position each frame while the
 * component is enabled; Awake disables it, so other code has to enable it. Update picks enemies
 * when the owner IsUsing and friends otherwise. It keeps those passing the per-side filter and
 * FilterCommon, whose last check is the radius and angle test in IsInside. Each kept character is
 * moved horizontally with CharacterController.SimpleMove at MoveSpeed until it is within
 * StopDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForceMovePlayerParam : MonoBehaviour
{
	// Dataにセットされる場合は先に初期化しておきたいので応急処置
	[SerializeField]
	private int _key;
	[SerializeField]
	private float _moveSpeed;
	[SerializeField]
	private float _radius;
	[SerializeField]
	private Transform _centerTransform;
	[SerializeField]
	private float _stopDistance;
	[SerializeField]
	private float _degree = 360.0f;

	// SET/GET
	public Monster Owner { get; set; }
	public int Key { get { return _key; } set { _key = value; } }
	public float MoveSpeed { get { return _moveSpeed; } set { _moveSpeed = value; } }
	public float Radius { get { return _radius; } set { _radius = value; } }
	public float Degree { get { return _degree; } set { _degree = value; } }
	public Transform CenterTransform { get { return _centerTransform; } set { _centerTransform = value; } }
	public float StopDistance { get { return _stopDistance; } set { _stopDistance = value; } }
	
	public void Awake()
	{
		base.enabled = false;
	}

	public void Update()
	{
		if ( CenterTransform == null )
			return;

		List<Character>	_chara;
		if ( Owner.IsUsing ) 
		{// 使用中なら敵に対して引っ張る
			_chara = Singleton<CharacterManager>.I.GetEnemies(false).FindAll( c => this.FilterMonster( c ) );
		}
		else 
		{// 使用中じゃないならプレイヤーに対して引っ張る
			_chara = Singleton<CharacterManager>.I.GetFriends(null).FindAll( c => this.FilterPlayer( c ) );
		}
		for (int i = 0; i < _chara.Count; i++) 
		{
			Character	 chara = _chara[i];
			Vector3	moveVec = _centerTransform.position - chara.myTransform.position;
			// Height is dropped so the pull is horizontal only; SimpleMove ignores the y velocity
			// and applies gravity itself.
			moveVec.y = 0.0f;
			float	 dis = moveVec.sqrMagnitude;
			// Squared lengths are compared, so StopDistance 2 stops the pull once the squared
			// distance is 4 or less; a StopDistance of zero or below never stops it.
			if (StopDistance <= 0.0f || dis > StopDistance * StopDistance) 
			{// 止まる距離より大きかったら
				chara.characterController.SimpleMove ( moveVec.normalized * _moveSpeed );
			}
		}
	}

	private bool FilterCommon( Character chara )
	{
		if( !chara.gameObject.activeInHierarchy )
			return false;

		if( chara.IsDead() )
			return false;

		if( chara.characterController == null )
			return false;

		if( !chara.characterController.enabled )
			return false;

		if( !chara.IsEnablePush() )
			return false;

		if( chara.IsGhost )
			return false;

		if( !IsInside( chara ) )
			return false;

		return true;
	}

	private bool FilterPlayer( Character chara )
	{
		if( chara is Player )
		{
			// Players that are appearing or returning are left alone.
			Player player = chara as Player;
			if( player.IsAppearing || player.IsReturning )
			{
				return false;
			}
		}

		if( !this.FilterCommon( chara ) )
			return false;

		return true;
	}

	private bool FilterMonster( Character chara )
	{
		// Enemies must allow attraction and be in hit mode before the common checks run.
		if( !chara.IsAttractEnabled )
			return false;

		if( !chara.IsHitMode() )
			return false;

		if( !this.FilterCommon( chara ) )
			return false;

		return true;
	}

	private bool IsInside( Character chara )
	{
		// This test uses the weak-point position, while Update measures the stop distance from
		// myTransform.
		Vector3 charaPosition = chara.GetWeakPointTransform( null ).position;
		Vector3 centerPosition = this.CenterTransform.position;
		Vector3 relativePosition = charaPosition - centerPosition;
		relativePosition.y = 0.0f;

		// 距離が半径（キャラの当たりも込めて）より内側
		float radius = this.Radius + chara.GetWeakPointRadius();
		// The character's weak-point radius widens the circle: Radius 5 with a weak-point radius
		// of 1 accepts points less than 6 away.
		if( relativePosition.sqrMagnitude < radius * radius )
		{
			// 角度判定いらない
			if( 360.0f <= this.Degree )
				return true;

			// ベクトルの内積を角度に変換して比較
			float dot = Vector3.Dot( this.CenterTransform.forward, relativePosition.normalized );
			// Degree is the full cone width around CenterTransform.forward, so 90 accepts
			// directions within 45 degrees, where the cosine is about 0.707; 360 or more skips
			// this test.
			return ( dot > Mathf.Cos( Mathf.Deg2Rad * this.Degree * 0.5f ) );
		}
		return false;
	}
}
