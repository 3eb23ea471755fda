/*
 * Runs a monster's vanish, move and reappear warp as a step machine advanced by one UpdateAction
 * call per frame. Callers fill the public fields, including m_State, before use; without an owner
 * or state, every call does nothing. Vanish hides the monster and disables hits. Warp steers
 * toward m_TargetPos at a speed proportional to the remaining distance until m_MoveTime passes.
 * AppearBegin notifies the owner, and Appear repeats OnWarpEndAnimationFinish on every later
 * update.
 */
using UnityEngine;

//! ワープアクション制御クラス 
public class WarpAction
{
	// ワープ実施段階
	private enum WarpStep
	{
		Vanish,
		Warp,
		AppearBegin,
		Appear,
	}
	
	private Monster m_Owner;
	public float m_MoveSpeed;
	public float m_rate;
	public float m_MoveTime;
	public Vector3 m_MoveDirection;
	public Vector3 m_TargetPos;
	public Vector3 m_DefaultTargetPos;
	public float m_PlayRange = 1.0f;
	
	private float m_elapsedTime;
	public CharacterStateAction m_State;
	private WarpStep m_Step;
	
	//***********************************************************************
	//! コンストラクタ
	//***********************************************************************
	public WarpAction(Monster monster)
	{
		m_Owner = monster;
	}
	
	//***********************************************************************
	//! ワープ開始
	//***********************************************************************
	public void StartAction()
	{
		if(null == m_Owner || null == m_State)
		{
			return;
		}
		
		m_State.moveSpeed = 0.0f;
	}
	
	//***********************************************************************
	//! アクションを更新
	//***********************************************************************
	public void UpdateAction()
	{
		if( null == m_Owner || null == m_State )
		{
			return;
		}

		switch( m_Step )
		{
			//消える
			case WarpStep.Vanish:
				m_Owner.SetHitMode(false);
				m_Owner.HideHpBar();
				m_Owner.SetShowRender(false);
				if(m_Owner.ShadowRoot != null)
				{
					//影も一応非表示にしておく
					m_Owner.ShadowRoot.SetActive(false);
				}
				m_elapsedTime = 0;
				m_Owner.OnWarpStartAnimationFinish();
				// Vanish lasts a single update and resets the timer for the move phase.
				m_Step = WarpStep.Warp;
				break;
			//ワープ
			case WarpStep.Warp:
				m_elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
				// Movement stops within m_PlayRange of the target or when the owner has no target,
				// but the step still waits out m_MoveTime.
				if(IsWarpPositionComplete() == false && m_Owner.TargetObject != null)
				{
					m_State.moveSpeed = m_MoveSpeed;
					
					// The heading and speed applied here come from the previous update; the values
					// computed below take effect next time. With 10 units left and m_rate 0.5,
					// m_MoveSpeed becomes 5.
					m_Owner.TargetRotate = Util.LookRotation(m_MoveDirection);
					
					m_MoveDirection = m_TargetPos - m_Owner.myTransform.position;
					m_MoveDirection.y = 0.0f;
					m_MoveSpeed = m_MoveDirection.magnitude * m_rate;
				}
				else
				{
					m_State.moveSpeed = 0.0f;
				}
				
				if(m_elapsedTime > m_MoveTime)
				{
					m_State.moveSpeed = 0.0f;
					m_Owner.SetShowRender(true);
					m_Owner.SetHitMode(true);
					m_Step = WarpStep.AppearBegin;
				}
				break;
			//ワープ終了
			case WarpStep.AppearBegin:
				m_Owner.OnWarpEndAnimationBegin();
				m_Step = WarpStep.Appear;
				break;
			case WarpStep.Appear:
				// Terminal step: it stays here and calls OnWarpEndAnimationFinish on every update.
				m_State.moveSpeed = 0;
				m_Owner.OnWarpEndAnimationFinish();
				break;
		}
	}
	
	//***********************************************************************
	//! ワープ移動完了判定
	//***********************************************************************
	private bool IsWarpPositionComplete()
	{
		// This distance includes height, unlike the flattened move direction.
		if(m_PlayRange >= (m_TargetPos - m_Owner.myTransform.position).magnitude){
			return true;
		}
		return false;
	}
	
	//***********************************************************************
	//! 強制的にワープ先へ移動する
	//***********************************************************************
	private void ForceWarp()
	{
		m_Owner.myTransform.position = m_DefaultTargetPos;
	}
}
