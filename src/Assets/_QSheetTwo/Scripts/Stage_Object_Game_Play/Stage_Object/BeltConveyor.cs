/*
 * Makes the object act as a conveyor that pushes characters along its forward axis each frame.
 * Characters join a list through the CharacterPusher trigger and leave it on trigger exit. Update
 * prunes gone or returning players and adds `speed` to each remaining character's PushVelocity.
 * The belt and base textures tile along the object's length and are re-tiled whenever the scale
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コンベアは ベルトのテクスチャをアニメーションさせて前進（左へ）するように見える。
/// 足場同様にextraの影響を受けるとのこと(7/11)
/// </summary>
public class BeltConveyor : PlacementObject
{
	private GameObject belt;
	private GameObject baseObj;
	/// <summary>
	/// Scale last used for tiling; Update compares it with the current scale to detect resizing.
	/// </summary>
	private Vector3 baseScale = Vector3.one;

	protected float speed = 1.0f;

	private List<Character> charas = new List<Character>();

	protected override void Start()
	{
		base.Start();
		belt = transform.FindChild("belt").gameObject;
		baseObj = transform.FindChild("base").gameObject;
		baseScale = Vector3.one;

		// Objects whose name contains this id push five times harder; every other conveyor uses 1.
		if(name.Contains("obj_00050023")) speed = 5f;

		StretchTexture();
	}

	protected override void Update()
	{
		base.Update();
		if(baseScale != this.transform.localScale)
		{
			StretchTexture();
		}
		
		// The index only advances when an entry is kept, so removals don't skip the next
		// character.
		for(int i = 0;i < charas.Count;)
		{
			Character chara = charas[i];
			if(chara == null)
			{
				charas.RemoveAt(i);
				continue;
			}
			
			Player player = chara as Player;
			if(player != null)
			{
				//指定のplayerは処理を呼ばない
				if(player.IsReturning || !chara.gameObject.activeInHierarchy)
				{
					charas.RemoveAt(i);
					continue;
				}
				// Advanced before the skip checks, so appearing, flying or dead players stay
				// listed and are pushed again once those states end.
				++i;
				if(player.IsAppearing) continue;
				//フライ中、死亡中のキャラはベルトコンベアが動かさない
				if(player.IsFlying() || chara.IsDead()) continue;
			}
			else ++i;
			//右に流れるコンベアならばthis.transform.right
			chara.PushVelocity += transform.forward * speed;
		}
	}

	void StretchTexture()
	{
		// The x tiling equals the length along local z, so a conveyor scaled to 4 repeats the belt
		// texture four times.
		belt.renderer.material.SetTextureScale ("_MainTex", new Vector2 (transform.localScale.z, 1.0f));
		if(baseObj.renderer != null)
		{
			baseObj.renderer.material.SetTextureScale ("_MainTex", new Vector2 (transform.localScale.z, 1.0f));
		}

		baseScale = transform.localScale;
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		AddCharaFromCollider(collider);
	}

	// Collider から player 情報を取得
	protected void OnTriggerExit(Collider collider)
	{
		RemoveCharaFromCollider(collider);
	}
	
	private void AddCharaFromCollider(Collider collider)
	{
		GameObject gameObject = collider.gameObject;
		var layer = gameObject.layer;
		
		if(layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			var Colider = gameObject.GetComponent<CharacterPushListener>();
			var chara = Colider.parentChara;
			
			if(chara == null) return;
			// The Contains check keeps a character from being listed, and pushed, twice when it
			// has several pusher colliders.
			if(charas.Contains(chara)) return;
			//敵はベルトコンベアの影響を受けない
			if (chara.stageEnemyData != null) return;

			charas.Add(chara);
		}
	}
	
	private void RemoveCharaFromCollider(Collider collider)
	{
		GameObject gameObject = collider.gameObject;
		var layer = gameObject.layer;
		
		if(layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			var Colider = gameObject.GetComponent<CharacterPushListener>();
			var chara = Colider.parentChara;
			
			if(chara == null) return;
			if(!charas.Contains(chara)) return;

			charas.Remove(chara);
		}
	}
	
	public override bool IsDispInMiniMap ()	{	return false;	}
	public override bool IsDisableFlying()	{	return true;	}
}
