/*
 * Catches a user-controlled player who is in its trigger, not flying and at or above its height.
 * The first catch plays the trap sound and sets the animator's isHit. Every catch sinks the player
 * half a unit below the trap, idles them, plays the falling sound and may count a trap hit. If the
 * camera was following that player, it moves to the trap and a coroutine gives it back once the
 * player's y is 0 or more.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pitfall : PlacementObject
{
	protected Animator					animator;
	public AttackCollision				attackCollision;
	public BoxCollider					attackCollider;

	private bool isHit = false;

	/// <summary>
	/// Subclasses can set this false to keep their hits out of TotalDamageNumFromPlacementObject.
	/// </summary>
	protected bool doesUpdateNumTrapHitsOnHit = true;

	protected override void Start()
	{
		base.Start();
		
		animator = GetComponent<Animator>();
		attackCollider = GetComponent<BoxCollider>();
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		OnTrigger_Impl(collider);
	}
	
	/// <summary>
	/// Stay repeats the check, but a player already sunk below the trap fails the height test, so
	/// the sink runs again only if they rise.
	/// </summary>
	protected virtual void OnTriggerStay(Collider collider) {
		OnTrigger_Impl(collider);
	}
	
	private void OnTrigger_Impl( Collider collider ) {
		if (collider.gameObject.layer != LayerMask.NameToLayer("Player"))
		{
			return;
		}

		Player player = collider.gameObject.GetComponent<Player>();
		if (player == null)
		{
			return;
		}

		if (player.IsFlying())
		{
			return;
		}

		if (player.controller == null)
		{
			return;
		}
		UserController user = player.controller as UserController;
		if (user == null)
		{
			return;
		}
		
		Vector3 playerPos = player.gameObject.transform.position;
		if (playerPos.y < this.transform.position.y)
		{
			return;
		}

		// Hook for subclasses; here it always passes.
		if (!CheckOnUser( collider )) {
			return;
		}
		
		if (!isHit)
		{
			SoundManager.I.PlaySE("pitfall", false, 0, false, false);

			// Trap死亡アニメ再生
			if( null != animator ) {
				animator.SetBool("isHit", true);				
			}
			
			isHit = true;
		}
		
		// Sinking below the trap's y is what later makes the height check reject this player.
		playerPos.y = this.transform.position.y - 0.5f;
		player.transform.position = playerPos;
		
		player.Idle();
		
		SoundManager.I.PlaySE("pitfall_falling", false, 0, false, false);

		UpdateNumTrapHitsOnHit();

		// 死亡したキャラがPlayerの場合
		// 別キャラクターに変更
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		if (player == cam.TargetCharacter)
		{
			var targetObject = cam.TargetCharacter;
			// While the camera watches the trap, the player's shadow is hidden and switching to
			// that player is blocked until the coroutine restores them.
			cam.TargetCharacter = this;

			Character chara = targetObject as Character;
			if (chara != null)
			{
				chara.ShadowRoot.SetActive(false);
				Player targetPlayer = chara as Player;
				if (targetPlayer != null)
				{
					int slotId = InGameManager.I.InGameUI.GetUISlotNo(targetPlayer.PlayerSlotNo);
					InGameManager.I.InGameUI.playerInfos[slotId].IsPlayerChangeable = false;
				}
			}
			// Runs on InGameManager, so the wait does not depend on this trap staying active.
			InGameManager.I.StartCoroutine(ResetupCameraTarget(targetObject));
		}
	}

	private IEnumerator ResetupCameraTarget(StageObject targetObject)
	{
		// Waits frame by frame until the target's y reaches 0 or above; until then the camera
		// stays on the trap.
		while (targetObject.transform.position.y < 0.0f)
		{
			yield return new WaitForEndOfFrame();
		}
		
		FieldCamera cam = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		cam.TargetCharacter = targetObject;
		
		Character chara = targetObject as Character;
		if (chara != null)
		{
			chara.ShadowRoot.SetActive(true);
			Player player = chara as Player;
			if (player != null)
			{
				int slotId = InGameManager.I.InGameUI.GetUISlotNo(player.PlayerSlotNo);
				InGameManager.I.InGameUI.playerInfos[slotId].IsPlayerChangeable = true;

				var uc = player.controller as UserController;
				if (uc != null) {
					// The player's normal attack sequence starts over from index 0 after coming
					// back.
					uc.NormalAttackIndex = 0;
				}
			}
		}
	}
	
	public override bool IsDisableFlying() {
		return true;
	}
	
	protected void UpdateNumTrapHitsOnHit() {
		if (doesUpdateNumTrapHitsOnHit) {
			var result = InGameManager.I.result;
			result.TotalDamageNumFromPlacementObject = result.TotalDamageNumFromPlacementObject + 1;
		}
	}
	
	protected virtual bool CheckOnUser( Collider collider ) {
		return true;
	}
}
