/*
 * Shows one of two optional child models, body_01 for Defence and body_02 for Attack, and follows
 * side changes pushed by EncampmentBattleStone.Change. SetupQuestData picks the first form from
 * the team. Change restarts one coroutine that waits for the break animation, swaps the model and
 * TeamID, waits for the "Idol" state and then refills HP.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 陣地戦.
/// 防衛側と攻撃側のオブジェクトが変化する処理.
/// </summary>
public class EncampmentObject : BreakableObjectBase
{
	private Animator objectAnimator;
	private GameObject defenceObjectRoot;
	private GameObject attackObjectRoot;
	private Coroutine m_changingCoroutine;

	/// <summary>
	/// 起動時の処理.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// オブジェクト群.
		this.objectAnimator = GetComponent<Animator>();

		// Either child may be missing, so Active checks each before using it.
		Transform body1 = SearchTransform("body_01", false);
		if (body1) {
			defenceObjectRoot = body1.gameObject;
			defenceObjectRoot.SetActive(false);
		}

		Transform body2 = SearchTransform("body_02", false);
		if (body2) {
			attackObjectRoot = body2.gameObject;
			attackObjectRoot.SetActive(false);
		}
	}

	/// <summary>
	/// パズルデータを設定する.
	/// </summary>
	/// <param name="data">データ.</param>
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		//デフォルトはゲームの決まりのチームから.
		this.Active(!InGameDefines.IsUserTeam(this.TeamID) ? EncampmentBattleStone.StoneType.Attack : EncampmentBattleStone.StoneType.Defence);
	}

	/// <summary>
	/// 有効なオブジェクトを変更する処理.
	/// </summary>
	public void Change(EncampmentBattleStone.StoneType type) {
		// A running change is stopped first, so only one coroutine drives the animator.
		if (this.m_changingCoroutine != null) {
			this.StopCoroutine(this.m_changingCoroutine);
		}
		this.m_changingCoroutine = this.StartCoroutine(this.ChangeCoroutine(type));
	}

	/// <summary>
	/// 有効なオブジェクトを変更する処理.
	/// </summary>
	/// <returns>なし.</returns>
	private IEnumerator ChangeCoroutine(EncampmentBattleStone.StoneType type) {
		objectAnimator.SetTrigger("break");

		while (true) {
			AnimatorStateInfo breakState = objectAnimator.GetCurrentAnimatorStateInfo(0);
			if (breakState.IsName("break_end")) {
				break;
			}
			yield return null;
		}

		this.Active(type);

		//切り替え処理.
		this.TeamID = type == EncampmentBattleStone.StoneType.Defence ? 0 : 1;
		objectAnimator.Play("enter_anim");
		// The short wait lets enter_anim take effect before polling for Idol.
		yield return new WaitForSeconds(0.1f);

		while (true) {
			AnimatorStateInfo newState = objectAnimator.GetCurrentAnimatorStateInfo(0);
			if (newState.IsName("Idol")) break;
			yield return null;
		}

		//HP回復.
		this.baseData.questData.hp = this.baseData.questData.maxHp;
		this.UpdateHpBar();
	}

	/// <summary>
	/// オブジェクトの有効/無効化.
	/// </summary>
	private void Active(EncampmentBattleStone.StoneType type) {
		if (defenceObjectRoot) defenceObjectRoot.SetActive(type == EncampmentBattleStone.StoneType.Defence);
		if (attackObjectRoot) attackObjectRoot.SetActive(type == EncampmentBattleStone.StoneType.Attack);

		//ミニマップ更新.
		if (Singleton<InGameManager>.IsValid()) {
			Singleton<InGameManager>.I.InGameUI.MiniMap.SetMarkColor(this, type != EncampmentBattleStone.StoneType.Attack ? Color.blue : Color.red);
		}
	}

	/// <summary>
	/// 障害物の爆発演出を再生.
	/// </summary>
	public override void PlayBreakEffect() {
		// NOP.
	}

	/// <summary>
	/// 障害物の破壊音を再生.
	/// </summary>
	public override void PlayBreakSE() {
		// NOP.
	}
}
