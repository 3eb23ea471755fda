/*
 * Monster behaviour that flees instead of fighting. Escape builds a zigzag path of waypoints
 * leading away from the current target, and once the path has been walked the monster drops the
 * target and clears its hate map. The other members supply a caution-idle state, a self-heal, the
 * run speed and the stealth-walk motion. Monsters with id 13 or 14 get a metallic shader with
 * reflection and refraction cube maps in place of the base shader.
 */
using UnityEngine;
using System;

public class Monster_0001 : LowMonster {
	public Monster_0001()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		SetupDefaultShader();
	}


	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// 警戒移動
	/// </summary>
	public void CautionMove()
	{
		// 警戒移動
		StateContext.SetState(new MonsterStateCautionIdle(this, 0.5f, 0.8f, 0.5f, false));
	}

	public void DamageToRun()
	{
		if (TargetObject != null) {
			MovePos(TargetObject.myTransform.position , true, true);
		}
	}

	/// <summary>
	/// ダッシュ速度
	/// </summary>
	public override float GetRunSpeed()
	{
		// Run speed scales with MoveSpeedCoefficient; a coefficient of 1.5 gives 3.
		return 2f * MoveSpeedCoefficient;
	}

	public virtual CharacterStateMoveToTargetPaths Escape()
	{
		if (TargetObject == null) {
			return null;
		}
		// An escape that is already running is returned as it is, so repeated calls neither
		// restart nor reshuffle the path.
		if (StateContext.CurrentState is CharacterStateMoveToTargetPaths) {
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}

		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths(this);
		// The end point lies six units straight away from the target; a collider in between pulls
		// it back to the ray's hit point.
		Vector3 targetpos = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * 6f;
		Vector3 targetdir = targetpos - myTransform.position;
		Ray ray = new Ray(myTransform.position, targetdir);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray, out hit, targetdir.magnitude)) {
			targetpos = hit.point;
		}

		// Random.Range with ints excludes its upper bound, so the path has 2 or 3 segments. With
		// 3, side points sit one and two thirds of the way along the horizontal direction.
		int splitnum = UnityEngine.Random.Range(2, 4);
		targetdir.y = 0f;
		targetdir /= splitnum;

		Vector3 side = Vector3.Cross(Vector3.up, targetdir.normalized).normalized;
		// Side offsets of 1 to 2 units alternate left and right, starting on a random side, which
		// gives the zigzag.
		float coef = UnityEngine.Random.Range(0, 2) == 1 ? -1f : 1f;
		for (int i = 0; i < splitnum - 1; i++) {
			float dis = UnityEngine.Random.Range(1f, 2f);
			Vector3 startpos = myTransform.position + targetdir * (i + 1);
			Vector3 endpos = startpos + side * dis * coef;
			Ray ray2 = new Ray(startpos, endpos - startpos);
			RaycastHit hit2 = new RaycastHit();
			if (Physics.Raycast(ray2, out hit2, dis)) {
				endpos = hit2.point;
			}
			state.paths.Add(endpos);
			coef *= -1f;
		}
		state.paths.Add(targetpos);
		state.onComplete = LostTarget;
		state.onComplete += ResetHate;
		StateContext.SetState(state);
		return state;
	}

	private void ResetHate()
	{
		HateMap.Clear();
	}

	public void Sleep()
	{
		HealData heal = new HealData(100, true, this, Refer.AttackTarget.Myself, false, false, true);
		Heal(heal);
	}

	public override void PlayWalkStealthily(bool isRight)
	{
		PlayMotionWalk( );
	}

	/// <summary>
	/// Raises the death event.
	/// </summary>
	public override void Death()
	{
		base.Death();
	}

	public override void SetupDefaultShader()
	{
		if (MonsterId == 13 || MonsterId == 14) {
			foreach (Renderer renderer in toonRenderers) {
				if (renderer == null) {
					continue;
				}
				renderer.material.shader = GetDefaultShader();
				renderer.material.SetTexture("_ReflectTex", Singleton<GraphicsManager>.I.defaultReflectCubeMap);
				renderer.material.SetTexture("_RefractTex", Singleton<GraphicsManager>.I.defaultRefractCubeMap);
			}
		} else {
			base.SetupDefaultShader();
		}
	}

	public override Shader GetDefaultShader()
	{
		if (MonsterId == 13 || MonsterId == 14) {
			return Singleton<CharacterManager>.I.metalicShader;
		}
		// デフォルトシェーダーを取得する.
		return base.GetDefaultShader();
	}
}
