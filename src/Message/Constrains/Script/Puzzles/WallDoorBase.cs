/*
 * Door whose blocking comes from a "Hit" child MeshCollider, switched on by activating that child
 * and off by deactivating it. OpenImpl and CloseImpl also reset the inherited opening and closing
 * timers. They record the open state and an open or close count in the save data when baseData is
 * an InGameManager.Door. Subclasses call these after their own effects.
 */
using UnityEngine;
using System.Xml.Schema;

//--------------------------------------------
/*
基地である壁扉のスクリプト
ここではオブジェクトの表示、非表示をやる
アニメーションは子供に
 */
//--------------------------------------------

public class WallDoorBase:Door {


	//------------------
	//コライダー
	protected Collider colli;

	//-------------------
	//初期化
	//-------------------
	override protected void Awake() {
		//基底
		base.Awake ();

		//オブジェクトを有効にする
		SetupCollider ();
	}

	override protected void Start() {

		base.Start ();

		//ゴミが残っている変なので消す
		DynamicGridObstacle[] obstacles = GetComponentsInChildren<DynamicGridObstacle> ();
		// All DynamicGridObstacle components in children are destroyed, and
		// SetupDynamicGridObstacle is overridden to do nothing, so this door never acts as a grid
		// obstacle.
		if (obstacles != null) {
			for(int i =0; i < obstacles.Length; i++) {
				Destroy(obstacles[i]);
			}
		}
	}

	//-------------------
	//グリッドのセットアップ
	//-------------------
	public override void SetupDynamicGridObstacle() {
		//壁はアニメーションするのでセットアップしない
	}

	//コライダーのセットアップ
	protected void SetupCollider() {
		//まだセットアップされていなかったら、コライダーをセットアップする
		if (colli == null) {
			// Looked up only once; later calls reuse the cached collider.
			colli = myTransform.FindChild("Hit").GetComponent<MeshCollider>();
		}

		//コライダーを取得できたら有効にする
		if (colli != null) {
			// Activating the child's GameObject, not just the collider component, is what makes
			// the door block again after OpenImpl deactivated it.
			colli.gameObject.SetActive (true);
		}
	}

	//-------------------
	//開く
	//-------------------
	public override void Open(bool withMessage) {
		//基底
		OpenImpl();

	}
	//開けるエフェクトの再生
	protected void OpenImpl() {
		//コライダーを解除する
		if(colli != null) colli.gameObject.SetActive(false);
		
		//開く瞬間の空白時間
		openingTimer = 0;
		//閉まる瞬間の空白時間
		closingTimer = 0;

		// セーブデータに情報を記録
		if (baseData != null) {
			var baseDoor = baseData as InGameManager.Door;
			if (baseDoor != null) {
				baseDoor.isOpen = true;
				baseDoor.openCount++;
			}
		}
	}

	//-------------------
	//閉じる
	//-------------------
	public override void Close(bool withMessage) {

		//オブジェクトを有効にする
		SetupCollider ();

		//基底
		CloseImpl();
	}
	//とじえるエフェクトの再生
	protected void CloseImpl () {

		//開く瞬間の空白時間
		openingTimer = 0;
		//閉まる瞬間の空白時間
		closingTimer = 0;

		// セーブデータに情報を記録
		if (baseData != null) {
			var baseDoor = baseData as InGameManager.Door;
			if (baseDoor != null) {
				baseDoor.isOpen = false;
				baseDoor.closeCount++;
			}
		}
	}


}
