/*
 * Runs a switch tied to one element taken from the placement's atk value. Start and OnLogicChange
 * show a valid switch as armed: it can no longer be targeted or attacked, its "Attack" animator
 * bool is set, an SE plays and an effect appears at "ef_pos". While the switch has an element, a
 * player hit whose element differs is applied as damage to the switch, and a hit with the same
 * element goes to the base switch reaction. _isPlayed keeps the armed display from starting twice
 * until PlayOff clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 属性が有効な時にダメージを受けるスイッチ.
/// </summary>
public class ElementAttackOnSwitch : AttackSwitchBase
{
	/// <summary>
	/// アニメーション変数.
	/// </summary>
	private const string ANIM_PARAM_ATTACK = "Attack";

	/// <summary>
	/// SE名の頭.
	/// </summary>
	private const string SE_NAME_HEADER = "dl_ElementSwitch_";

	/// <summary>
	/// エフェクトのリソースID.
	/// </summary>
	private static readonly int[] EFFECT_ID = new int[]
	{
		0,
		1338,
		1347,
		1339,
		12967,
		12966,
	};

	/// <summary>
	/// 属性.
	/// </summary>
	[SerializeField]
	private Refer.ElementType element;

	/// <summary>
	/// エフェクトのTransform.
	/// </summary>
	private Transform efTransform;

	/// <summary>
	/// エフェクト.
	/// </summary>
	private EffectController ef;

	/// <summary>
	/// エフェクトのリソースID.
	/// </summary>
	private int effectId;

	/// <summary>
	/// SE名.
	/// </summary>
	private string se;

	/// <summary>
	/// 再生したかのフラグ.
	/// </summary>
	private bool _isPlayed;

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start() {
		base.Start();

		// The effect is created under this child later, so Start requires "ef_pos" to exist.
		this.efTransform = this.myTransform.Find("ef_pos").gameObject.transform;
		// A valid switch starts armed and untargetable, and any other switch starts targetable
		// with the display cleared.
		if (this.IsValid) {
			this.IsTargetable = false;
			this.IsAttackable = false;
			this.PlayOnElement();
		}
		else {
			this.IsTargetable = true;
			this.IsAttackable = true;
			this.PlayOff();
		}
	}

	/// <summary>
	/// 指定データで必要となるアセットのパスリストを取得します.
	/// </summary>
	/// <returns>アセットのパスリスト.</returns>
	/// <param name="data">データ情報.</param>
	public static List<string> GetPreloadPaths(InGameManager.PlacementObject data) {
		var paths = new List<string>(2);
		if (data != null && data.generateData != null) {
			int atk = data.generateData.atk;
			// atk both indexes EFFECT_ID and, cast to ElementType, forms the SE name from
			// SE_NAME_HEADER plus the enum member name.
			paths.Add(AssetModel.Effect.GetAssetPath(EFFECT_ID[atk]));
			paths.Add(AssetModel.Sound.GetAssetPath(SE_NAME_HEADER + (Refer.ElementType)atk));
		}

		return paths;
	}

	/// <summary>
	/// パズルデータを設定する.
	/// </summary>
	/// <param name="data">データ.</param>
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		var placementObject = this.baseData as InGameManager.PlacementObject;
		if (placementObject == null) {
			return;
		}
		if (placementObject.generateData == null) {
			return;
		}
		// Only atk 1 to 5 sets an element. Any other value leaves effectId at 0 and se unset, so
		// no effect is created later.
		if (placementObject.generateData.atk <= 0 || placementObject.generateData.atk >= 6) {
			return;
		}

		this.element = (Refer.ElementType)placementObject.generateData.atk;
		this.effectId = EFFECT_ID[(int)this.element];
		this.se = SE_NAME_HEADER + this.element;
	}

	/// <summary>
	/// 判定を有効化する.
	/// </summary>
	protected override void Validate() {
		// Invalidate below does nothing and does not call base, so nothing in it restores
		// targeting or calls PlayOff.
		base.Validate();
		this.IsTargetable = false;
		this.IsAttackable = false;
	}

	/// <summary>
	/// 判定を無効化する.
	/// </summary>
	protected override void Invalidate() {
		//何もしない.
	}

	#region Hit Reaction
	/// <summary>
	/// 攻撃が当たった時のリアクション.
	/// </summary>
	/// <param name="collider">攻撃判定のコライダー.</param>
	protected override void HitReaction(Collider collider) {
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		this.HitReaction_Impl(ac);
	}

	/// <summary>
	/// 攻撃が当たった時のリアクション.
	/// </summary>
	/// <param name="ac">攻撃判定.</param>
	protected override void HitReaction(AttackCollision ac) {
		this.HitReaction_Impl(ac);
	}

	/// <summary>
	/// 攻撃が当たった時のリアクションの処理.
	/// </summary>
	/// <param name="ac">攻撃判定.</param>
	private void HitReaction_Impl(AttackCollision ac) {
		// Hits count only from a Player attacker whose hit data is present, and only while an
		// element is set.
		if (ac.Attacker == null) {
			return;
		}
		if (this.element == Refer.ElementType.None) {
			return;
		}

		var player = ac.Attacker as Player;
		if (player == null || ac.hit == null) {
			return;
		}

		// The player's element is worked out from the hit data, with an action-skill flag passed
		// in. A mismatching element damages the switch.
		bool isActionSkill = ActionSkillTable.IsActionSkill(ac.skillId);
		if (this.element != player.GetElement(ac.hit, isActionSkill)) {
			this.PlayHitReaction(ac);
		}
		else {
			base.HitReaction(ac);
		}
	}
	#endregion

	/// <summary>
	/// ロジックの状態が変更された時の処理.
	/// </summary>
	protected override void OnLogicChange() {
		if (this.IsValid) {
			this.PlayOnElement();
			this.IsTargetable = false;
			this.IsAttackable = false;
		}
	}

	/// <summary>
	/// ヒットリアクションの再生.
	/// </summary>
	/// <param name="ac">攻撃判定.</param>
	private void PlayHitReaction(AttackCollision ac) {
		if (ac == null) {
			return;
		}
		// The switch ignores its own attacks, so it never damages itself.
		if (ac.Attacker == this) {
			return;
		}

		// The damage data is built first, then applied, then the damage reaction plays, in that
		// order.
		var damage = this.CreateDamageData(gameObject, ac, false);
		this.Damage(damage);
		this.OnDamageReaction(damage);
	}

	#region Elemental Attack
	/// <summary>
	/// 属性が有効な状態を再生.
	/// </summary>
	private void PlayOnElement() {
		this.StartCoroutine("PlayOnElementImpl");
	}

	/// <summary>
	/// 属性が有効な状態を再生.
	/// </summary>
	/// <returns>なし.</returns>
	private IEnumerator PlayOnElementImpl() {
		// Repeated OnLogicChange calls therefore create no second effect until PlayOff resets the
		// flag.
		if (!this._isPlayed) {
			this._isPlayed = true;
		}
		else {
			yield break;
		}

		this.fwk.SetBool(ANIM_PARAM_ATTACK, true);

		//SE待機してエフェクト生成.
		Singleton<SoundManager>.I.PlaySplitSE(this.se);
		yield return new WaitForSeconds(0.5f);

		// effectId stays 0 when no element was set up, so no effect is made in that case.
		if (effectId > 0) {
			this.ef = Singleton<EffectManager>.I.Create(this.effectId, this.efTransform);
		}
	}

	/// <summary>
	/// 属性が無効な状態を再生.
	/// </summary>
	private void PlayOff() {
		this.fwk.SetBool(ANIM_PARAM_ATTACK, false);
		this._isPlayed = false;
		if (this.ef != null) {
			Singleton<EffectManager>.I.Destroy(this.ef, true);
		}
	}
	#endregion

	/// <summary>
	/// 破棄.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();
		// Any effect still held is destroyed along with the switch.
		if (this.ef != null) {
			Singleton<EffectManager>.I.Destroy(this.ef, true);
		}
	}
}
