/*
 * Conveyor-like floor that pushes characters along its forward axis. Trigger callbacks on the
 * CharacterPusher layer add characters to the charas list and remove them from it. LateUpdate adds
 * a push to each listed character's PushVelocity every frame and drops characters that are
 * inactive, dead, appearing or returning. SetupQuestData reads the push speeds from the
 * placement's generate data, and Start scales the belt and base textures to the floor's length.
 * OnDestroy zeroes the push of the characters still listed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WindFloor : PlacementObject
{
	/// <summary>
	/// Maps variable keys to switch cases; it is static, so it is built on first use and shared by
	/// every WindFloor.
	/// </summary>
	private static Dictionary<string, int> fxc;
	protected float speed 		 = 5f;
	protected float speedCharge  = 1f;
	protected float speedFly 	 = 20f;
	protected Vector3 baseScale  = Vector3.one;

	protected List<Character> charas = new List<Character>();

	public WindFloor(){}

	public override void SetupQuestData (InGameManager.PlacementObject data)
	{
		base.SetupQuestData (data);
		setParam();
	}

	private void setParam()
	{
		var obj = baseData as InGameManager.PlacementObject;
		if(obj == null) 				return;
		if(obj.generateData == null) 	return;

		var variables = obj.generateData.variable;
		if(string.IsNullOrEmpty(variables)) return;

		// Pairs are "key:value" separated by '|', with values in thousandths: "spd:5000|spdF:8000"
		// sets speed and speedCharge to 5 and speedFly to 8. Pairs apply in order, so a later spd
		// overwrites an earlier spdC or spdF. Unknown keys, non-integer values and pairs without
		// exactly one ':' are ignored.
		var vars = variables.Split('|');
		foreach(var pair in vars)
		{
			if(string.IsNullOrEmpty(pair)) continue;
			var tmp = pair.Split(':');
			if(tmp.Count() == 2)
			{
				int n = 0;
				if(int.TryParse(tmp[1],out n))
				{
					var key = tmp[0];
					if(fxc == null)
					{
						fxc = new Dictionary<string, int>(3){
							{"spd",0},{"spdC",1},{"spdF",2}
						};
					}
					int ind = 0;
					if(fxc.TryGetValue(key,out ind))
					{
						switch(ind)
						{
							case 0:speed = speedCharge = speedFly = n * 0.001f;break;
							case 1:speedCharge = n * 0.001f;break;
							case 2:speedFly = n * 0.001f;break;
						}
					}
				}
			}
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		StretchTexture();
	}

	void StretchTexture()
	{
		var trfm = transform.FindChild("belt");
		if( trfm != null && trfm.gameObject.renderer != null )
		{
			// U tiling follows the Z scale, so a floor stretched to z = 4 repeats its texture four
			// times instead of stretching one copy.
			trfm.gameObject.renderer.material.SetTextureScale("_MainTex",new Vector2(transform.localScale.z,1f));
		}
		trfm = transform.FindChild("base");
		if( trfm != null && trfm.gameObject.renderer != null)
		{
			trfm.gameObject.renderer.material.SetTextureScale("_MainTex",new Vector2(transform.localScale.z,1f));

		}
		baseScale = transform.localScale;
	}

	protected override void LateUpdate ()
	{
		base.LateUpdate ();

		// Characters to drop are collected here and removed after the loop, because removing from
		// charas while iterating it would throw.
		var newCharas = new List<Character> ();

		foreach (var chara in charas) {
			if (chara == null) {
			} else if (!chara.gameObject.activeInHierarchy) {
				newCharas.Add (chara);
			} else if (chara.IsDead ()) {
				newCharas.Add (chara);
			} else {
				var isChargeDone = false;
				var p = chara as Player;
				if(p != null)
				{
					if(p.IsAppearing || p.IsReturning)
					{
						newCharas.Add (chara);
						continue;
					}
					if( null != p.controller )
					{
						var uc = p.controller as UserController;
						if(uc != null)
						isChargeDone = uc.isChargeDone;
					}
				}

				// Flying takes precedence over a finished charge, and a finished charge takes
				// precedence over the plain speed.
				if (chara.IsFlying()) {
					chara.PushVelocity += transform.forward * speedFly;
				} else if(isChargeDone) {
					chara.PushVelocity += transform.forward * speedCharge;
				} else {
					chara.PushVelocity += transform.forward * speed;
				}
			}
		}

		foreach (var chara in newCharas) {
			if (!charas.Contains (chara)) {
				// ありえない処理
			} else {
				charas.Remove (chara);
			}
		}
	}

	protected override void OnTriggerEnter (Collider collider)
	{
		AddCharaFromCollider (collider);
	}

	/// <summary>
	/// Stay also adds, so a character rejected on entry, for example while appearing, is picked up
	/// once it qualifies; the Contains check keeps entries unique.
	/// </summary>
	protected void OnTriggerStay (Collider collider)
	{
		AddCharaFromCollider (collider);
	}

	protected void OnTriggerExit (Collider collider)
	{
		RemoveCharaFromCollider (collider);
	}

	private void AddCharaFromCollider (Collider collider)
	{

		var go = collider.gameObject;
		var layer = go.layer;
		if (layer == LayerMask.NameToLayer ("CharacterPusher")) {
			var cpl = go.GetComponent<CharacterPushListener> ();
			var chara = cpl.parentChara;
			if (chara == null) {
				return;
			}
			
			if (charas.Contains (chara)) {
				return;
			}
			// Characters that carry stage enemy data are not added, so this floor does not push
			// them.
			if (chara.stageEnemyData != null) {
				return;
			}
			if (chara.IsDead ()) {
				return;
			}
			var p = chara as Player;
			if(p != null)
			{
				if(p.IsAppearing || p.IsReturning)
				{
					return;
				}
			}
			charas.Add (chara);
		}
	}

	private void RemoveCharaFromCollider (Collider collider)
	{
		var go = collider.gameObject;
		var layer = go.layer;
		if (layer == LayerMask.NameToLayer ("CharacterPusher")) {
			var cpl = go.GetComponent<CharacterPushListener> ();
			var chara = cpl.parentChara;
			if (chara == null) {
				return;
			}
			if (!charas.Contains (chara)) {
				return;
			}
			charas.Remove (chara);
		}
	}

	public override bool IsDispInMiniMap ()
	{
		return false;
	}
	
	public override bool IsDisableFlying()
	{
		return false;
	}

	protected override void OnDestroy ()
	{
		// Clears PushVelocity on each living tracked character before the list is emptied.
		for (var i = 0; i < charas.Count; i++) {
			var c = charas [i];
			ResetCharacterVelocity (c);
		}
		charas.Clear ();

		base.OnDestroy ();
	}

	private void ResetCharacterVelocity (Character chara)
	{
		if (chara == null || chara.IsDead ()) {
			return;
		}
		chara.PushVelocity = Vector3.zero;
	}
}
