/*
 * Spins a floor about its vertical axis and drags the characters on it around with it. The trigger
 * callbacks collect characters into charas when their CharacterPusher-layer collider touches the
 * floor. LateUpdate then rotates the floor, pushes those characters off stage-object walls if
 * hasWall is set, and adds a sideways push velocity that grows with their distance from the
 * center. inside_charas holds characters that have crossed inside_radius, and this changes how the
 * wall raycast is aimed. setParam reads speed, radius and wall from the generate data, but Start
 * replaces the radius with the SphereCollider's radius when one exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RotateFloor : PlacementObject {

	protected bool hasWall;
	/// <summary>
	/// Degrees of yaw per unit of DeltaTime3D; it also scales the push force applied to each
	/// character.
	/// </summary>
	protected float speed = 45f;

	/// <summary>
	/// -1 means no inner ring, because every use of this field first requires a value above zero.
	/// </summary>
	protected float inside_radius = -1f;

	// 一時的なCharacter管理
	protected List<Character> charas = new List<Character>();
	protected List<Character> inside_charas = new List<Character>();

	public override void SetupQuestData( InGameManager.PlacementObject data ){

		base.SetupQuestData(data);

		setParam();
	}

	private void setParam(){

		InGameManager.PlacementObject _data = baseData as InGameManager.PlacementObject;
		if( _data == null ){ return; }
		if( _data.generateData == null ){ return; }
		string variable = _data.generateData.variable;
		if( string.IsNullOrEmpty(variable) ){ return; }
		
		// Entries are separated by '|' and each has the form key:integer. For example,
		// "spd:90|rad:1500|wall:1" gives speed 90, inside_radius 1.5 and a wall. Entries with the
		// wrong shape or a non-integer value are skipped, and unknown keys are ignored.
		string[] _parameters = variable.Split('|');
		foreach( string p in _parameters ){
			
			if( string.IsNullOrEmpty(p) ){ continue; }
			
			string[] _defines = p.Split(':');
			if( _defines.Count() != 2 ){ continue; }
			
			int _value = 0;
			if( !int.TryParse(_defines[1], out _value) ){ continue; }
			
			string _cmd = _defines[0];
			switch( _cmd ){
			case "spd": this.speed = _value; break; // 速度
			case "rad": this.inside_radius = (float)_value * 0.001f; break; // 半径
			case "wall": this.hasWall = (_value == 1) ? true : false; break; // 壁の有無
			}
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		SphereCollider _col = base.GetComponent<SphereCollider>();
		if( null != _col ){
			this.inside_radius = _col.radius;
		}
	}
	
	
	
	protected override void LateUpdate ()
	{
		//論理無効
		base.Update ();

		//トランジション移動用
		//ローカルで回転
		transform.Rotate(0, speed*Singleton<TimeManager>.I.DeltaTime3D, 0);

		//対象キャラくるくる
		List<Character> remove = new List<Character>();
		foreach( Character c in charas ){
			bool etcFlag = false;

			if( c == null ){
				continue;
			}
			if(!c.gameObject.activeInHierarchy){
				remove.Add( c );
				continue;
			}
			if( c.IsDead() ){
				remove.Add( c );
				continue;
			}
			
			// キャラクター別処理
			Player player = c as Player;
			if( player != null ){
				if( player.IsAppearing || player.IsReturning ){
					remove.Add( c );
					continue;
				}
				if( player.IsFlying() ){
					// 飛行状態の場合、キャラクターコリジョンが存在しないと思われるので、移動処理を飛ばす
					etcFlag = true;
				}
			}

			if( this.hasWall ){

				// 高さ調整後位置を計算
				int mask = 0;
				// The & 31 keeps the shift inside the 32 bits of an int mask, so only StageObject
				// colliders are hit.
				mask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);

				float radius = c.GetRadius();
				if( radius < 0.1f ){ radius = 0.1f; }

				Vector3 position = c.transform.localPosition;
				Vector3 center = this.transform.position + (Vector3.up * 1f);

				// The character's position is lifted to one unit above the floor origin, so both
				// rays run horizontally along the line from the center outward.
				position.y = center.y;
				Vector3 diff = position - center;
				diff.y = 0f;

				Vector3 dir = diff.normalized;

				bool // 飛ばしてくる
					masterFlag = false;

				// x壁
				if( this.inside_radius > 0f && this.inside_charas.Contains(c) ){
					masterFlag = true;
				}

				
				// A character already inside the inner ring is cast from the center outward over
				// its full distance plus its radius, so any wall between it and the center is
				// found. Any other character is cast only over 2*radius, starting at its inner
				// edge.
				float distance = (radius * 2f);
				Vector3 origin;
				if( masterFlag ){
					origin = center;
					distance = (diff.magnitude +  radius);
				}else{
					origin = position - (dir * radius);
				}
				
				Ray r = new Ray(origin, dir);
				RaycastHit hit = new RaycastHit();
				if( Physics.Raycast(r, out hit, distance, mask) ){
					
					// The character is placed 1.75 radii back from the hit point, toward the
					// center, keeping its own height.
					Vector3 to = hit.point - (radius * 1.75f * dir);
					Vector3 current = c.transform.localPosition;
					
					to.y = current.y;
					c.transform.localPosition = to;

					etcFlag = false; // ここで飛ばしの動きを終了させる
					
					masterFlag = true; // 外壁で押し戻されていれば相殺判定とかもやらなくておｋ

				}

				// The second ray starts one radius outside the character and points back toward
				// the center. For radius 0.4 it runs 0.8 units, and on a hit the character is
				// moved to 0.6 units outward of the hit point.
				float distance2 = (radius * 2f);
				Vector3 origin2 = position + (dir * radius);
				
				Ray r2 = new Ray(origin2, dir * -1f);
				RaycastHit hit2 = new RaycastHit();
				if( Physics.Raycast(r2, out hit2, distance2, mask) ){
					
					Vector3 to = hit2.point + (radius * 1.5f * dir);
					to.y = c.transform.localPosition.y;
					c.transform.localPosition = to;
					
					etcFlag = false; // ここで飛ばしの動きを終了させる

				}

				// diff comes from the position before any wall correction. For example, with
				// inside_radius 1.5 and a horizontal distance of 1.2, 1.44 ≤ 2.25, so the
				// character joins the inner ring.
				if(
					(!this.inside_charas.Contains(c)) &&
					this.inside_radius > 0f &&
					diff.sqrMagnitude <= (this.inside_radius * this.inside_radius)
					){
					// 内輪へ入った判定
					this.inside_charas.Add(c);
				}

			}
			if( etcFlag ){
				continue; // 以下の処理をバイパス
			}

			// Turning the flat offset by 90° yaw gives the tangent direction. For example, at 2
			// units out with speed 45 and DeltaTime3D 0.02, the force is 2 × 0.9 = 1.8.
			Vector3 cp = c.GetCenterPosition();
			Vector3 z = cp - transform.position;
			z.y = 0f;
			Vector3 direction = Quaternion.Euler(0f, 90f, 0f) * z;
			direction.Normalize();
			float force = z.magnitude * (speed*Singleton<TimeManager>.I.DeltaTime3D);
			c.PushVelocity += force * direction;
			
		}
		//ここではremoveができないので下で消す
		foreach( Character c in remove ){
			// 内輪リストから削除
			if( this.inside_charas.Contains(c) ){
				this.inside_charas.Remove(c);
			}

			if( !charas.Contains( c ) ){
				continue;
			}
			charas.Remove( c );
		}

	}

	protected override void OnTriggerEnter(Collider collider){
		this.AddCharaFromCollider(collider);
	}

	// 壁の外から内へ
	protected void OnTriggerStay(Collider collider){
		// This runs on every physics step while the colliders overlap, so a character rejected on
		// entry (for example while appearing) is picked up once that condition ends. The Contains
		// check keeps it from being added twice.
		this.AddCharaFromCollider(collider);
	}

	protected void OnTriggerExit(Collider collider){
		this.RemoveCharaFromCollider(collider);
	}
	
	private void AddCharaFromCollider(Collider collider){

		GameObject rec_go = collider.gameObject;
		int layer = rec_go.layer;
		// Only pusher colliders count, and their CharacterPushListener supplies the owning
		// character.
		if(layer == LayerMask.NameToLayer("CharacterPusher")){
			
			CharacterPushListener listener = rec_go.GetComponent<CharacterPushListener>();
			Character chara = listener.parentChara;
			if( chara == null ){
				return;
			}

			// 重複した場合、エラーになるのでチェック
			if( charas.Contains( chara ) ){ return; }
			
			//NPCはきゃっちできないので
			if( chara.stageEnemyData != null ){ return; }
			
			//死体は拾えない
			if( chara.IsDead() ){ return; }
			
			// キャラクター別処理
			Player player = chara as Player;
			if( player != null ){
				if( player.IsAppearing || player.IsReturning ){
					return;
				}
			}
			
			charas.Add( chara );				
		}

	}

	private void RemoveCharaFromCollider(Collider collider){

		GameObject rec_go = collider.gameObject;
		int layer = rec_go.layer;
		if(layer == LayerMask.NameToLayer("CharacterPusher")){
			
			CharacterPushListener listener = rec_go.GetComponent<CharacterPushListener>();
			Character chara = listener.parentChara;
			if( chara == null ){
				return;
			}

			// 重複した場合、エラーになるのでチェック
			if( !charas.Contains( chara ) ){ return; }
			
			// 内輪リストから削除
			if( this.inside_charas.Contains(chara) ){
				this.inside_charas.Remove(chara);
			}

			charas.Remove( chara );				
		}


	}

	public override bool IsDispInMiniMap(){ return false; }
	public override bool IsDisableFlying(){ return true; }

}
