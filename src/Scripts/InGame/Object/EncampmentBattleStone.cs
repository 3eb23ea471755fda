/*
 * Runs a battle pillar with two child models, indexed by StoneType, and shows the one that matches
 * its side. SetupQuestData reads a '|'-separated "key:value" string for HP, number, warning rate,
 * skill and metal flags, SE names and linked object ids. While metal is on, each hit deals at most
 * 1. The damage callback posts messages to the user team when HP first drops below max or below
 * the warning level. Death flips the side: Change runs a break-then-enter animation on the models
 * and then swaps TeamID and restores HP for the new form, and it tells linked EncampmentObjects to
 * change as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 前線基地の柱.
/// </summary>
public class EncampmentBattleStone : BreakableSpawnObjectBase
{
	/// <summary>
	/// オブジェクト状態.
	/// </summary>
	public enum StoneType
	{
		/// <summary>
		/// The values double as indices into objectRoots, objectAnimators and objectHPs: Attack 0
		/// is body_01 and Defence 1 is body_02.
		/// </summary>
		Attack = 0,
		Defence,
		Max,
	}

	/// <summary>
	/// オブジェクトルートのリスト.
	/// </summary>
	private List<GameObject> objectRoots;

	/// <summary>
	/// オブジェクトアニメーターのリスト.
	/// </summary>
	private List<Animator> objectAnimators;

	/// <summary>
	/// 各ステートのHPのリスト.
	/// </summary>
	private List<int> objectHPs;

	/// <summary>
	/// 劣勢判定HP割合.
	/// </summary>
	private int warnningHpRate = 50;

	/// <summary>
	/// 死亡したか.
	/// </summary>
	private bool isDeath;

	/// <summary>
	/// No.
	/// </summary>
	private int no;

	/// <summary>
	/// 現在のHP.
	/// </summary>
	private int currentHp;

	/// <summary>
	/// 劣勢判定HP.
	/// </summary>
	private int warnningHp;

	/// <summary>
	/// 相手の命令使用不可.
	/// </summary>
	private bool enableSkill = true;

	/// <summary>
	/// 金属化の禁止.
	/// </summary>
	private bool enableMetal = true;

	/// <summary>
	/// クエストデータ（※ロジック上、タワー撃破とかぶるが、影響の調査が難しいので独立して確保しておく）.
	/// </summary>
	private StageObject.QuestData questData;

	/// <summary>
	/// ガードエフェクト.
	/// </summary>
	private EffectController guardEffect;

	/// <summary>
	/// 破壊SE名.
	/// </summary>
	private string deathSE;

	/// <summary>
	/// 設置SE名.
	/// </summary>
	private string aliveSE;

	/// <summary>
	/// 被撃SE名.
	/// </summary>
	private string beatSE;

	/// <summary>
	/// SE名ベース.
	/// </summary>
	private static readonly string deathSeBase = "se_encampment_battle_stone_death";

	/// <summary>
	/// SE名ベース.
	/// </summary>
	private static readonly string aliveSeBase = "se_encampment_battle_stone_alive";

	/// <summary>
	/// SE名ベース.
	/// </summary>
	private static readonly string beatSeBase = "se_encampment_battle_stone_beat";

	/// <summary>
	/// 柱の名称.
	/// </summary>
	private string stoneName;

	/// <summary>
	/// 陣地の柱に連動するオブジェクトのリスト.
	/// </summary>
	private List<EncampmentObject> m_teamObjects;

	/// <summary>
	/// 陣地の柱に連動するオブジェクトのIDリスト.
	/// </summary>
	private readonly List<int> m_teamObjectIds = new List<int>();

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		// オブジェクト群.
		this.objectRoots = new List<GameObject>(2);
		this.objectAnimators = new List<Animator>(2);
		this.objectHPs = new List<int>(2);

		// The order of these children fixes that index mapping. Each form starts with HP 1 until
		// SetupQuestData fills it in.
		foreach (var name in new List<string>
				{
					"body_01",
					"body_02"
				}) {
			var root = this.myTransform.FindChild(name).gameObject;
			this.objectRoots.Add(root);
			this.objectAnimators.Add(root.GetComponent<Animator>());
			this.objectHPs.Add(1);
		}

		// Both models start hidden, and Active later shows one of them.
		foreach (var obj in this.objectRoots) {
			obj.SetActive(false);
		}

		this.isDeath = false;

		// currentHp holds the HP from before this hit, so each message fires once per downward
		// crossing. For example, with warnningHp 50, a hit from 60 to 40 shows the warning, but a
		// later hit from 40 to 30 does not.
		this.OnDamageCallback = () => {
			if (InGameDefines.IsUserTeam(this.TeamID)) {
				//最大HPから減ったら、被害メッセージを表示.
				if (this.questData.maxHp <= this.currentHp && this.Hp < this.questData.maxHp) {
					Singleton<UIManager>.I.CommonUI.OpenLineDialog(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_STONE_DAMAGED), this.stoneName));
				}
				//劣勢判定なら、劣勢メッセージを表示.
				if (this.warnningHp <= this.currentHp && this.Hp < this.warnningHp) {
					Singleton<UIManager>.I.CommonUI.OpenLineDialog(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_STONE_WARNNING), this.stoneName));
				}
			}

			// This is recorded after the checks, so the next hit compares against this value.
			this.currentHp = this.Hp;
		};
	}

	/// <summary>
	/// オブジェクトの有効/無効化.
	/// </summary>
	private void Active(StoneType type) {
		foreach (var obj in this.objectRoots) {
			obj.SetActive(false);
		}
		this.objectRoots[(int)type].SetActive(true);

		//ミニマップ更新.
		if (Singleton<InGameManager>.IsValid()) {
			// On the minimap, the Defence form is marked blue and the Attack form red.
			Singleton<InGameManager>.I.InGameUI.MiniMap.SetMarkColor(this, type != StoneType.Attack ? Color.blue : Color.red);
		}

		if (type == StoneType.Attack) {
			// Only the Defence form shows the pillar's name on its HP bar.
			this.hpBar.ResetName();
		}
		else {
			this.hpBar.SetName(this.stoneName);
		}
	}

	#region Assets
	/// <summary>
	/// 指定データで必要となるアセットのパスリストを取得します.
	/// </summary>
	/// <returns>アセットのパスリスト.</returns>
	/// <param name="data">データ情報.</param>
	public static List<string> GetPreloadPaths(InGameManager.PlacementObject data) {
		var paths = new List<string>();
		// Only the three SE keys are read here. They build the same names that SetupQuestData
		// builds, so those sounds can be preloaded.
		var strs = data.generateData.variable.Split(new char[]{'|'});
		foreach (var str in strs) {
			var s = str.Split(new char[]{':'});
			int id;
			// For example, "dse:3" gives the path for se_encampment_battle_stone_death_3.
			if (s[0] == "dse") {
				if (int.TryParse(s[1], out id)) {
					paths.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", deathSeBase, id)));
				}
			}
			else if (s[0] == "ase") {
				if (int.TryParse(s[1], out id)) {
					paths.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", aliveSeBase, id)));
				}
			}
			else if (s[0] == "bse") {
				if (int.TryParse(s[1], out id)) {
					paths.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", beatSeBase, id)));
				}
			}
		}

		return paths;
	}
	#endregion

	#region Quest Setup
	/// <summary>
	/// クエスト情報を読み込んで構築する.
	/// </summary>
	/// <param name="data">データ.</param>
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);

		var placementObject = this.baseData as InGameManager.PlacementObject;
		this.questData = placementObject.questData;

		// pillarHp is for the form the pillar starts in. enemyHp, 1 unless "hp" is given, is for
		// the other form.
		int pillarHp = (int)questData.maxHp;
		int enemyHp = 1;

		//パラメータに関連付けられる設定(Variable).
		var strs = data.generateData.variable.Split(new char[]{'|'});
		// Unknown keys are skipped, and numbers that fail to parse keep their defaults. The
		// exception is "team", whose int.Parse throws on bad input.
		foreach (var str in strs) {
			var s = str.Split(new char[]{':'});
			if (s[0] == "hp") {
				int id;
				if (int.TryParse(s[1], out id)) {
					enemyHp = id;
				}
			}
			else if (s[0] == "no") {
				int num;
				if (int.TryParse(s[1], out num)) {
					this.no = num;
				}
			}
			else if (s[0] == "warn") {
				int num;
				if (int.TryParse(s[1], out num)) {
					this.warnningHpRate = num;
				}
			}
			else if (s[0] == "noskill") {
				int num;
				if (int.TryParse(s[1], out num)) {
					// Any positive value turns the feature off. Zero or a negative value leaves it
					// on.
					if (0 < num) {
						this.enableSkill = false;
					}
				}
			}
			else if (s[0] == "nometal") {
				int num;
				if (int.TryParse(s[1], out num)) {
					if (0 < num) {
						this.enableMetal = false;
					}
				}
			}
			else if (s[0] == "dse") {
				int num;
				if (int.TryParse(s[1], out num)) {
					this.deathSE = string.Format("{0}_{1}", deathSeBase, num);
				}
			}
			else if (s[0] == "ase") {
				int num;
				if (int.TryParse(s[1], out num)) {
					this.aliveSE = string.Format("{0}_{1}", aliveSeBase, num);
				}
			}
			else if (s[0] == "bse") {
				int num;
				if (int.TryParse(s[1], out num)) {
					this.beatSE = string.Format("{0}_{1}", beatSeBase, num);
				}
			}
			else if (s[0] == "team") {
				// "team" may appear several times, and each entry adds one linked object id.
				m_teamObjectIds.Add(int.Parse(s[1]));
			}
		}

		//柱の名称.
		if (!string.IsNullOrEmpty(data.generateData.talkEventName)) {
			this.stoneName = data.generateData.talkEventName;
		}
		else if (this.IsMain()) {
			this.stoneName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_MAIN_STONE);
		}
		else {
			//柱はNo.2から名称後に文字を付ける.
			string nostr = Util.GetChineseNumeral(no);
			this.stoneName = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_STONE), nostr);
		}

		//デフォルト状態は設定からきた状態を適用.
		if (InGameDefines.IsUserTeam(this.TeamID)) {
			this.Active(StoneType.Defence);
			this.objectHPs[(int)StoneType.Defence] = pillarHp;
			this.objectHPs[(int)StoneType.Attack] = enemyHp;
		}
		else {
			this.Active(StoneType.Attack);
			this.objectHPs[(int)StoneType.Attack] = pillarHp;
			this.objectHPs[(int)StoneType.Defence] = enemyHp;
		}
		this.currentHp = pillarHp;
		// This is integer math: currentHp 500 with warn 30 gives 150, and with the default 50 it
		// gives 250.
		this.warnningHp = this.currentHp * this.warnningHpRate / 100;
		UpdateHpGauge();
	}

	/// <summary>
	/// ミニマップを設定する.
	/// </summary>
	public override void SetupMiniMap() {
		// Active is applied again so the minimap marker takes the colour for the current team.
		this.Active(InGameDefines.IsUserTeam(this.TeamID) ? StoneType.Defence : StoneType.Attack);
	}
	#endregion

	/// <summary>
	/// 設置柱か.
	/// </summary>
	public bool IsMain() {
		// no defaults to 0, so a pillar without a "no" key counts as main.
		return this.no < 2;
	}

	/// <summary>
	/// 有効なオブジェクトを変更する処理.
	/// </summary>
	private void Change(StoneType type) {
		// The model animation and the linked objects' changes start together, and each linked
		// object runs its own coroutine.
		this.StartCoroutine(this.ChangeCoroutine(type));

		//関連しているオブジェクトを変更する.
		if (this.m_teamObjects == null) {
			this.m_teamObjects = new List<EncampmentObject>();
			for (var i = 0; i < this.m_teamObjectIds.Count; i++) {
				var id = this.m_teamObjectIds[i];
				var objects = Singleton<StageManager>.I.stageObjects.OfType<EncampmentObject>().Where(s => s.objectId == id);
				this.m_teamObjects.AddRange(objects);
			}
		}

		for (var i = 0; i < this.m_teamObjects.Count; i++) {
			this.m_teamObjects[i].Change(type);
		}
	}

	/// <summary>
	/// 有効なオブジェクトを変更する処理.
	/// </summary>
	/// <returns>なし.</returns>
	private IEnumerator ChangeCoroutine(StoneType type) {
		// The model being broken is the one opposite to the target form.
		StoneType breakType = (type == StoneType.Attack) ? StoneType.Defence : StoneType.Attack;
		this.objectAnimators[(int)breakType].SetTrigger("break");
		if (!string.IsNullOrEmpty(this.deathSE)) {
			Singleton<SoundManager>.I.PlaySplitSE(this.deathSE);
		}

		// The swap waits, frame by frame, until the old model's animator reaches break_end.
		while (true) {
			AnimatorStateInfo breakState = this.objectAnimators[(int)breakType].GetCurrentAnimatorStateInfo(0);
			if (breakState.IsName("break_end")) {
				break;
			}
			yield return null;
		}

		this.Active(type);

		this.objectAnimators[(int)type].Play("enter_anim");
		if (!string.IsNullOrEmpty(this.aliveSE)) {
			Singleton<SoundManager>.I.PlaySplitSE(this.aliveSE);
		}
		// The short wait lets the played enter_anim take effect before polling for fine_idle
		// begins.
		yield return new WaitForSeconds(0.1f);

		while (true) {
			AnimatorStateInfo newState = this.objectAnimators[(int)type].GetCurrentAnimatorStateInfo(0);
			if (newState.IsName("fine_idle")) {
				break;
			}
			yield return null;
		}

		// A user-team pillar becomes TeamID -1 with the Attack HP. Any other becomes TeamID 0 with
		// the Defence HP, and every enemy's hate list and target are cleared.
		if (InGameDefines.IsUserTeam(this.TeamID)) {
			this.TeamID = -1;
			this.RecoverHP(StoneType.Attack);
		}
		else {
			this.TeamID = 0;
			this.RecoverHP(StoneType.Defence);
			this.RemoveEnemyTarget();
		}
		this.UpdateHpGauge();
	}

	/// <summary>
	/// ゲージの更新.
	/// </summary>
	private void UpdateHpGauge() {
		this.UpdateHpBar();
		// The icon is chosen from the team at the moment of the call.
		this.SetupIcon(InGameDefines.IsUserTeam(this.TeamID) ? UI_Life.IconType.DeffenceObject : UI_Life.IconType.DestroyObject);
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

	#region Hit Reaction
	/// <summary>
	/// 攻撃が当たった時のリアクション.
	/// </summary>
	/// <param name="collider">攻撃判定のコライダー.</param>
	protected override void HitReaction(Collider collider) {
		// While dead, hits are ignored until RecoverHP clears isDeath at the end of
		// ChangeCoroutine.
		if (isDeath) return; //死亡フラグ.

		AttackCollision ac = collider.GetComponent<AttackCollision>();
		if (ac == null) return;

		// With "noskill" set, an action-skill hit only plays the guard reaction and goes no
		// further.
		if (!enableSkill) {
			if (InGameUtility.IsActionSkill (ac.skillId)) {
				PlaySkillAttackReaction ();
				return;
			}
		}

		// The hit SE plays for attacks that are not action skills.
		if (!string.IsNullOrEmpty(this.beatSE)) {
			//アクションスキル以外のときのみSEを再生する.
			if (!InGameUtility.IsActionSkill(ac.skillId)) {
				Singleton<SoundManager>.I.PlaySplitSE(this.beatSE);
			}
		}
		base.HitReaction(collider);
	}

	/// <summary>
	/// 攻撃が当たった時のリアクション.
	/// </summary>
	/// <param name="ac">攻撃判定.</param>
	protected override void HitReaction(AttackCollision ac) {
		// Same flow as the collider overload, for hits passed as an AttackCollision directly.
		if (isDeath) return; //死亡フラグ.

		if (!enableSkill) {
			if (InGameUtility.IsActionSkill (ac.skillId)) {
				PlaySkillAttackReaction ();
				return;
			}
		}

		if (!string.IsNullOrEmpty(this.beatSE)) {
			//アクションスキル以外のときのみSEを再生する.
			if (!InGameUtility.IsActionSkill(ac.skillId)) {
				Singleton<SoundManager>.I.PlaySplitSE(this.beatSE);
			}
		}
		base.HitReaction(ac);
	}

	/// <summary>
	/// ダメージを受けた時の処理.
	/// </summary>
	/// <returns>実際にダメージを受けた量が返ります.</returns>
	/// <param name="damage">ダメージデータ.</param>
	public override int Damage(DamageData damage) {
		// In metal state, any hit of 1 or more becomes 1 and elemental damage is zeroed. For
		// example, a 250-point hit removes 1 HP.
		if (enableMetal) {
			if (damage.DamageValue >= 1) damage.DamageValue = 1;
			damage.ElementDamageValue = 0;
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// パズル攻撃時のリアクション.
	/// </summary>
	private void PlaySkillAttackReaction() {
		Singleton<SoundManager>.I.Play(SoundManager.SE.guard);
		// The previous guard effect is destroyed first, so only one exists at a time.
		if (this.guardEffect != null) {
			Singleton<EffectManager>.I.Destroy(this.guardEffect, true);
		}

		this.guardEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PuzzleSwitchSkillAtk, this.myTransform);
	}
	#endregion

	/// <summary>
	/// 柱が何かのダメージで死亡した場合のみ.
	/// </summary>
	public override void Death() {
		// isDeath makes any further Death calls do nothing while the side change runs.
		if (!isDeath) {
			isDeath = true;
			HideHpBar();
			this.SetupIcon(UI_Life.IconType.None);
			//自軍なら相手側へ変化する処理.
			if (InGameDefines.IsUserTeam(this.TeamID)) {
				// Enemies drop this pillar from their hate lists before it turns to the other
				// side.
				this.RemoveEnemyHate();
				this.Change(StoneType.Attack);
				Singleton<UIManager>.I.CommonUI.OpenLineDialog(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_STONE_BREAKED), this.stoneName));
			}
			else {
				this.Change(StoneType.Defence);
				Singleton<UIManager>.I.CommonUI.OpenLineDialog(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ENCAMPMENT_BATTLE_STONE_GET), this.stoneName));
			}
		}
	}

	/// <summary>
	/// HPの回復.
	/// </summary>
	/// <param name="type">回復対象属性.</param>
	private void RecoverHP(StoneType type) {
		// The chained assignment sets hp, maxHp and currentHp to the stored HP of the new form.
		// For example, Attack HP 50 with warn 50 gives warnningHp 25.
		questData.hp = questData.maxHp = currentHp = objectHPs[(int)type];
		this.warnningHp = this.currentHp * this.warnningHpRate / 100;
		isDeath = false;
	}

	/// <summary>
	/// 各キャラの敵ヘイトリストから消す.
	/// </summary>
	private void RemoveEnemyHate() {
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
		foreach (Character e in enemies) {
			// Only the first matching entry per enemy is removed, and the loop stops right away,
			// so RemoveAt never shifts indices during the scan.
			for (int i = 0; i < e.HateMap.Count; i++) {
				if (e.HateMap[i].Key == this) {
					e.HateMap.RemoveAt(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// ターゲティングを解除する.
	/// </summary>
	private void RemoveEnemyTarget() {
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);

		foreach (Character e in enemies) {
			// Unlike RemoveEnemyHate, this clears every hate entry, not just this pillar's.
			e.HateMap.Clear();
			e.SetTargetObject(null);
		}
	}

	/// <summary>
	/// スポーン可能か.
	/// </summary>
	protected override bool IsEnableSpawn() {
		// TeamID -1 is the value set by the user-team branch of ChangeCoroutine.
		return !this.isDeath && this.TeamID == -1;
	}

	#region Fraction
	/// <summary>
	/// そのオブジェが防衛状態であるか.
	/// </summary>
	public bool IsDefence() {
		// Defence means a live user-team pillar, or a dead non-user pillar, whose Death has
		// started Change(Defence).
		if (InGameDefines.IsUserTeam(TeamID)) {
			if (isDeath) {
				return false;
			}
			return true;
		}
		else {
			if (isDeath) {
				return true;
			}
		}

		return false;
	}
	#endregion

	#region Override_Object
	/// <summary>
	/// 味方のダメージを受けるか.
	/// </summary>
	/// <returns>敵対状態であるか.</returns>
	protected override bool IsValidFriendDamage() {
		// Returns true in every state, whatever TeamID the pillar holds.
		return true;
	}
	#endregion
}
