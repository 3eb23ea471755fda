/*
 * A placement object that pulls registered players toward itself each frame through their
 * PushVelocity. Players are registered on trigger enter or stay of a CharacterPusher collider, and
 * removed on exit or once they stop being attractable. Clearing isAttractable empties the list and
 * disables the object's collider. Subclasses can override the virtual checks and update steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttractPlayerObjectBase : PlacementObject
{
	protected float AttractSpeed = 2.5f;//引寄せ速度
	protected bool isAttractable = true;
	/// <summary>
	/// Players currently being pulled; a player appears at most once because
	/// ShouldAddAttractableList rejects players already listed.
	/// </summary>
	protected List<Player> attractedPlayers = new List<Player>();	// 引き寄せプレイヤークラス

	protected override void Awake()
	{
		base.Awake();
		// Both shadow-clone flags are turned off here in Awake, before any subclass setup that
		// follows base.Awake.
		DoesKillShadowClone = false;
		IsHitShadowClone = false;
	}
	
	protected override void Update()
	{
		base.Update();
		UpdateAttract();
	}

	protected virtual void UpdateAttract()
	{
		if(isAttractable == false)
		{
			attractedPlayers.Clear();
			// Once attraction is off, the collider is disabled, so no further trigger events can
			// re-register players.
			gameObject.GetComponent<Collider>().enabled = false;
		}
		else
		{
			UpdateAttractPlayers();
		}
	}

	protected virtual void UpdateAttractPlayers()
	{
		for (int i = 0;i < attractedPlayers.Count; i++)
		{
			Player chara = attractedPlayers[i];
			if(!IsAttractablePlayer(chara))
			{
				attractedPlayers.RemoveAt(i);
				if(attractedPlayers.Count == 0) break;
			}
			else
			{
				Attract(chara);
			}
		}
	}

	/// <summary>
	/// Per-frame check: a listed player is dropped while returning, appearing, preying, blasted,
	/// down or dead.
	/// </summary>
	protected virtual bool IsAttractablePlayer(Player player)
	{
		return player != null &&
			player.gameObject.activeInHierarchy &&
			player.IsReturning == false &&
			player.IsAppearing == false &&
			player.IsPredation() == false &&
			(player.StateContext.CurrentState is CharacterStateDamageBlast == false) &&
			(player.StateContext.CurrentState is CharacterStateDown == false) &&
			(player.StateContext.CurrentState is CharacterStateDead == false);
	}

	protected void Attract(Player player)
	{
		// The vector is normalized before y is zeroed, so the horizontal pull is at most
		// AttractSpeed. A player offset (3,0,4) gives (0.6,0,0.8), and PushVelocity drops by
		// (1.5,0,2), toward this object.
		var direction = player.transform.localPosition - transform.position;
		direction.Normalize();
		direction.y = 0.0f;
		
		player.PushVelocity -= direction * AttractSpeed;
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if(isAttractable == false) return;
		AddPlayerFromCollider(collider);
	}

	/// <summary>
	/// Stay also registers, so a player who becomes attractable while already inside the trigger is
	/// picked up.
	/// </summary>
	protected virtual void OnTriggerStay(Collider collider)
	{
		if(isAttractable == false) return;
		AddPlayerFromCollider(collider);
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		RemovePlayerFromCollider(collider);
	}

	protected virtual bool ShouldAddAttractableList(Player player)
	{
		return player != null &&
				player.gameObject.activeInHierarchy &&
				!attractedPlayers.Contains(player) &&
				player.stageEnemyData == null &&
				!player.IsDead() &&
				!player.IsAppearing &&
				!player.IsReturning;
	}

	protected void AddPlayerFromCollider(Collider collider)
	{
		var gameObject = collider.gameObject;
		
		if (gameObject.layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			var Colider = gameObject.GetComponent<CharacterPushListener>();
			var player = Colider.parentChara as Player;
			if (ShouldAddAttractableList(player))
			{
				this.attractedPlayers.Add(player);
			}
		}
	}

	protected void RemovePlayerFromCollider(Collider collider)
	{
		GameObject gameObject = collider.gameObject;
		
		if (gameObject.layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			var Colider = gameObject.GetComponent<CharacterPushListener>();
			var player = Colider.parentChara as Player;
			if(player == null || !attractedPlayers.Contains(player)) return;
			attractedPlayers.Remove(player);
		}
	}
}
