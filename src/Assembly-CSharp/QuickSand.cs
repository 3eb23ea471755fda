/*
 * Pulls players into a sand pit until attraction is switched off, after which the pit stays as
 * inert ground. The trigger callbacks add non-flying players to the base class's attractedPlayers
 * list while isAttractable holds, and UpdateAttract drops players that stop qualifying and calls
 * Attract on the rest. IsPlayerAttracted follows whether that list is non-empty. The stopped state
 * is kept in the shared QuickSandData, so Start replays StopAnimation when the data already says
 * STOP_ATTRACTING.
 */
using UnityEngine;

/**
 * 底なし沼 / QuickSand
 */
public class QuickSand : AttractPlayerObjectBase
{
	//------------------------------------------------------------
	// define
	//------------------------------------------------------------
	/** 状態ID */
	public enum StateID {
		ATTRACTING = 3,	// 吸い込み中
		STOP_ATTRACTING,// 吸い込みをやめている
		Max
	}

	//------------------------------------------------------------
	// variables
	//------------------------------------------------------------
	private EffectController _effectCtl = null;
	/// <summary>
	/// Set once the collider has been disabled, so the disable check in UpdateAttract does not run
	/// again.
	/// </summary>
	private bool _isColliderDead = false;	// コライダー消された後に衝突した

	//------------------------------------------------------------
	// properties
	//------------------------------------------------------------
	/** プレイヤーが吸い込まれているかどうか */
	public bool IsPlayerAttracted { get; protected set; }

	//------------------------------------------------------------
	// functions
	//------------------------------------------------------------
	/**
	 * 開始時
	 */
	protected override void Start() {
		base.Start();

		// エフェクトの再生
		PlayEffect();

		// PlayEffect has just run, so a pit loaded as STOP_ATTRACTING creates its effect and then
		// has StopAnimation destroy it in the same Start.
		if (CurrentStateId == StateID.STOP_ATTRACTING) {
			StopAnimation(); // ロード時に
		}

		IsPlayerAttracted = false;
	}

	/**
	 * 吸い込み中の更新
	 */
	protected override void UpdateAttract() {
		if (_isColliderDead == false) {
			// The collider is disabled only when attraction is off and the list is empty; while
			// any player remains listed it stays on.
			if (isAttractable == false && attractedPlayers.Count == 0) {
				gameObject.GetComponent<Collider>().enabled = false; // 沼を無効
				_isColliderDead = true;
			}
		}

		UpdateAttractPlayers(); // 吸い込み更新
	}

	/**
	 * プレイヤー吸い込み更新
	 */
	protected override void UpdateAttractPlayers() {
		for (int i = 0; i < attractedPlayers.Count; ++i) {
			Player player = attractedPlayers[i];
			// A player who stops qualifying, for example by starting to fly, is dropped here; when
			// the last one goes, IsPlayerAttracted is cleared and the loop ends.
			if (IsAttractablePlayer(player) == false) {
				attractedPlayers.RemoveAt(i);
				if (attractedPlayers.Count == 0) {
					IsPlayerAttracted = false;
					break;
				}
				continue;
			}

			Attract(player);
		}
	}


	//------------------------------------------------------------
	// state
	//------------------------------------------------------------
	/** このクラスのデータにアクセスするためのキャッシュ。StateHandlerが使用する */
	private InGameManager.QuickSandData quickSandData {
		get {
			return baseData as InGameManager.QuickSandData;
		}
	}

	/** 状態 */
	private StateID CurrentStateId {
		// Without QuickSandData the getter reports ATTRACTING and the setter does nothing, so the
		// state is only remembered when baseData is that type.
		get {
			if (quickSandData == null) {
				return StateID.ATTRACTING;
			}

			return (StateID)quickSandData.stateId;
		}
		set {
			if (quickSandData == null) {
				return;
			}

			quickSandData.stateId = (int)value;
		}
	}

	//------------------------------------------------------------
	// collision
	//------------------------------------------------------------
	/**
	 * プレイヤーを吸えるかどうか
	 */
	protected override bool IsAttractablePlayer(Player player) {
		if (base.IsAttractablePlayer(player) == false) {
			return false;
		}

		// Flying is checked both here and in ShouldAddAttractableList, so a flying player is
		// neither added nor kept.
		if (player.IsFlying()) {
			return false;
		}

		return true;
	}

	/**
	 * 判定開始処理
	 */
	protected override void OnTriggerEnter(Collider collider) {
		if (isAttractable == false) {
			return;
		}

		AddPlayerFromCollider(collider);

		if (attractedPlayers.Count > 0) {
			IsPlayerAttracted = true;
		}
	}

	/**
	 * 判定中処理
	 */
	protected override void OnTriggerStay(Collider collider) {
		if (isAttractable == false) {
			return;
		}

		AddPlayerFromCollider(collider);

		if (attractedPlayers.Count > 0) {
			IsPlayerAttracted = true;
		}
	}

	/**
	 * 判定終了処理
	 */
	protected override void OnTriggerExit(Collider collider) {
		// Unlike enter and stay, removal does not depend on isAttractable, so players still leave
		// the list after attraction stops.
		RemovePlayerFromCollider(collider);

		if (attractedPlayers.Count == 0) {
			IsPlayerAttracted = false;
		}
	}

	/**
	 * 吸い込みリストに入れてもよいプレイヤーかチェック
	 */
	protected override bool ShouldAddAttractableList(Player player) {
		if (base.ShouldAddAttractableList(player) == false) {
			return false;
		}

		if (player.IsFlying()) {
			return false;
		}

		return true;
	}

	//------------------------------------------------------------
	// アニメーション
	//------------------------------------------------------------
	/**
	 * 吸い込みをとめて地面に見える状態にして吸い込まなくする
	 * ロード再開時に使用する
	 * アニメーションせずに直に止める。ステートもSTOP_ATTRACTINGにする
	 */
	public void StopAnimation() {
		Transform inner = transform.FindChild("sand_2");
		if (inner != null) {
			// The scroller component is looked up by name on the sand_2 child and disabled; a
			// missing child or component is skipped.
			MonoBehaviour mb = inner.gameObject.GetComponent("SM_UVScroller") as MonoBehaviour;
			if (mb != null) {
				mb.enabled = false;
			}
		}

		if (_effectCtl != null) {
			Singleton<EffectManager>.I.Destroy(_effectCtl, true);
		}

		// With the flag off and the list empty, UpdateAttract will disable the collider.
		isAttractable = false;
		attractedPlayers.Clear();

		CurrentStateId = StateID.STOP_ATTRACTING;
	}

	//------------------------------------------------------------
	// エフェクト
	//------------------------------------------------------------
	private void PlayEffect() {
		int EFFECT_ID = 2570; // 沼エフェクト

		// A null result leaves _effectCtl null, which StopAnimation tolerates.
		_effectCtl = Singleton<EffectManager>.I.Create(EFFECT_ID, transform);
		if (_effectCtl != null) {
			_effectCtl.Parent = transform;
			_effectCtl.LocalPosition = Vector3.zero;
			_effectCtl.LocalScale = Vector3.one;
		}
	}
}
