/*
 * Base behaviour for stage objects driven by a state machine. Awake makes the StateContext, and
 * Start puts it in Idle if no state was set. SetupQuestData binds quest data, whose ids and attack
 * value are read later. Trigger contacts and BeHurt filter attacks by team and by subclass checks
 * before calling the virtual reactions. Death spawns an effect, drops the registered items and
 * switches to a crush state, which waits for IsEnd, shrinks the object over half a second and
 * destroys it. SaveData records an object's name, ids and transform.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 配置オブジェクト（宝箱・扉・スイッチ・床など、ステートで動くステージ上の物）の基底.
/// </summary>
public partial class PlacementObject : StageObject
{
	/// <summary>
	/// セーブデータ（ステージ上の配置）
	/// </summary>
	[System.Serializable]
	public class SaveData
	{
		public string name = string.Empty;		// "obj_XXXXXXXX..." の形（XXXXXXXX が種類ID）
		public int eventID = -1;
		public int objectId = -1;
		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;

		public SaveData() {}

		/// <summary>
		/// 種類ID（名前の5文字目から8桁. 上位が面の種類、下位4桁がデータ番号）
		/// </summary>
		public int GetTypeId()
		{
			// Names shorter than 12 characters, or whose eight characters are not a number, give
			// 0; e.g. "obj_00120034" parses to 120034.
			int id = 0;
			if (this.name != null && this.name.Length >= 12) {
				int.TryParse(this.name.Substring(4, 8), out id);
			}
			return id;
		}

		/// <summary>
		/// Takes the world position and rotation but the local scale.
		/// </summary>
		public void SetParam(PlacementObject po)
		{
			this.name		= po.name;
			this.eventID	= po.EventID;
			this.objectId	= po.objectId;
			this.position	= po.myTransform.position;
			this.rotation	= po.myTransform.rotation;
			this.scale		= po.myTransform.localScale;
		}
	}

	public enum StateID
	{
		Idle,
		Crush,
	}

	/// <summary>
	/// 待機状態
	/// </summary>
	public class PlacementObjectStateIdle : StateBase<PlacementObject>
	{
		public PlacementObjectStateIdle(PlacementObject p) : base(p) { }

		public override int GetID()
		{
			return (int)PlacementObject.StateID.Idle;
		}
	}

	/// <summary>
	/// 壊された状態（退場まで）. IsEnd() になったら縮めて消す.
	/// </summary>
	public class PlacementObjectStateCrush : StateBase<PlacementObject>
	{
		private const float SCALE_DESTROY_TIME = 0.5f;

		/// <summary>縮めて消す演出をしない（自前で消す）</summary>
		protected bool isIgnoreScaleDestroyEffect = false;

		private float scaleTimer = 0.0f;
		private Vector3 startScale = Vector3.one;

		public PlacementObjectStateCrush(PlacementObject p) : base(p) { }

		public override int GetID()
		{
			return (int)PlacementObject.StateID.Crush;
		}

		/// <summary>
		/// Runs once on entering the state: the object stops being a target, break effect and sound
		/// play, and the current scale becomes the shrink's starting point.
		/// </summary>
		public override void Start()
		{
			owner.IsTargetable = false;
			owner.PlayBreakEffect();
			owner.PlayBreakSE();
			this.scaleTimer = 0.0f;
			this.startScale = owner.myTransform.localScale;
		}

		/// <summary>壊れる演出が終わったか</summary>
		public virtual bool IsEnd()
		{
			return true;
		}

		public override IState Update()
		{
			if (!IsEnd()) {
				return this;
			}
			// e.g. at 60 fps each frame adds about 0.0167 s, so the scale reaches zero after about
			// 30 frames; Vector3.Lerp clamps the ratio once the timer passes 0.5.
			if (!this.isIgnoreScaleDestroyEffect && this.scaleTimer < SCALE_DESTROY_TIME) {
				this.scaleTimer += Time.deltaTime;
				owner.myTransform.localScale = Vector3.Lerp(this.startScale, Vector3.zero, this.scaleTimer / SCALE_DESTROY_TIME);
				return this;
			}
			// Reached once shrinking ends or is skipped; Update still returns this state, and the
			// object goes away at the end of the frame.
			Object.Destroy(owner.gameObject);
			return this;
		}
	}

	[SerializeField]
	private int eventID = -1;
	public int EventID { get { return eventID; } set { eventID = value; } }

	/// <summary>配置ID（同じIDのクエストデータと結びつく）</summary>
	public int objectId = -1;

	/// <summary>壊した時・攻撃した時の演出エフェクトID</summary>
	[SerializeField]
	protected int breakEffectId = -1;

	/// <summary>モンスターへの特攻倍率（0以下は無し）</summary>
	[SerializeField]
	protected int specialMonsterAttackValue = 0;

	public bool IsAttackable { get; set; }
	public bool IsBreakable { get; set; }
	/// <summary>守る対象（壊されたら失敗）</summary>
	public bool IsDefenceTarget { get; set; }
	/// <summary>壊す対象（全部壊したらクリア）</summary>
	public bool IsBreakTarget { get; set; }
	/// <summary>クリア条件の対象</summary>
	public bool IsTarget { get; set; }
	/// <summary>ステージクリア時に消す</summary>
	public bool IsStageClearDestory { get; set; } = true;
	/// <summary>無敵中の行動を無視して当たる</summary>
	public bool IsIgnoreInvincibleAction { get; set; }
	/// <summary>分身を消す</summary>
	public bool DoesKillShadowClone { get; set; } = true;
	/// <summary>分身に当たる</summary>
	public bool IsHitShadowClone { get; set; } = true;

	/// <summary>このオブジェクトの攻撃は回避できる</summary>
	public virtual bool IsEnabledAvoidAttack { get { return true; } }

	/// <summary>
	/// Passed as the count to both CreateHpDropItems and CreateSpDropItems.
	/// </summary>
	private const int DROP_ITEM_NUM = 3;

	protected override void Awake()
	{
		base.Awake();
		// Keeps a context that already exists, so one made earlier in Awake is not replaced.
		if (this.StateContext == null) {
			this.StateContext = new StateContext<PlacementObject>();
		}
	}

	protected override void Start()
	{
		base.Start();
		// Sets Idle only when no state was set yet, so a state chosen before Start stays; false is
		// passed for the sync flag that Death passes as isRequiredSync.
		if (this.StateContext != null && this.StateContext.CurrentState == null) {
			this.StateContext.SetState(new PlacementObjectStateIdle(this), false);
		}
	}

	/// <summary>
	/// クエストデータの設定
	/// </summary>
	public virtual void SetupQuestData(InGameManager.PlacementObject data)
	{
		// baseData is stored even when null; objectId and EventID change only when map data
		// exists.
		this.baseData = data;
		if (data != null && data.mapData != null) {
			this.objectId = data.mapData.objectId;
			this.EventID = data.mapData.eventID;
		}
	}

	/// <summary>クエストデータの攻撃力（無ければ defaultValue）</summary>
	public int GetAttackValueFromGenerateData(int defaultValue = 0)
	{
		// Also returns defaultValue when baseData holds some other type.
		var data = this.baseData as InGameManager.PlacementObject;
		if (data == null || data.generateData == null) {
			return defaultValue;
		}
		return data.generateData.atk;
	}

	protected virtual int GetDefaultHP()
	{
		return 1;
	}

	/// <summary>アイテム登録（壊れる時、落とす前）</summary>
	protected virtual void SetupItems()
	{
		// The base registers no items, as 0 HP and 0 SP add nothing; overrides can pass amounts.
		SetupItems(0, 0);
	}

	/// <summary>HP・SP回復アイテムを登録する</summary>
	protected virtual void SetupItems(int hp, int sp)
	{
		// Zero or negative amounts add no items.
		if (hp > 0) {
			items.AddRange(CreateHpDropItems(hp, DROP_ITEM_NUM));
		}
		if (sp > 0) {
			items.AddRange(CreateSpDropItems(sp, DROP_ITEM_NUM));
		}
	}

	/// <summary>
	/// 壊れる. エフェクトを出し、アイテムを落として、壊れた状態(crushState)にする.
	/// </summary>
	public void Death(int effectId, PlacementObjectStateCrush crushState, bool isRequiredSync = true)
	{
		// The effect spawns only with a positive id and a live EffectManager; the items still drop
		// without it.
		if (effectId > 0 && Singleton<EffectManager>.IsValid()) {
			Singleton<EffectManager>.I.Create(effectId, myTransform);
		}
		// Items are registered, dropped from an array copy and then cleared, so a later Death does
		// not drop the same items again.
		SetupItems();
		DropItems(items.ToArray());
		items.Clear();
		if (StateContext != null) {
			StateContext.SetState(crushState, isRequiredSync);
		}
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
		// An attack collider must pass the team and collision filters before HitReaction; any
		// other collider carrying a Character gets TouchReaction instead.
		AttackCollision ac = collider.GetComponent<AttackCollision>();
		if (ac != null) {
			if (IsValidAttackRelationship(ac) && IsValidAttackCollision(ac)) {
				HitReaction(ac);
			}
		} else if (collider.GetComponent<Character>() != null) {
			TouchReaction();
		}
		// プレイヤーの武器ならば
		if (collider.gameObject.layer == LayerMask.NameToLayer("PlayerAction")) {
			OnDamaged(StageEvent.TouchCharacterType.Player);
		}
		// Runs for every entering collider, after the branches above, so an attack collider
		// reaches both HitReaction overloads, and a PlayerAction-layer collider also triggers
		// OnDamaged.
		HitReaction(collider);
	}

	/// <summary>攻撃を受けた時（攻撃したキャラの種類）</summary>
	protected virtual void OnDamaged(StageEvent.TouchCharacterType type)
	{
	}

	/// <summary>キャラクターが触れた時のリアクション</summary>
	protected virtual void TouchReaction()
	{
	}

	/// <summary>何かが触れた時のリアクション</summary>
	protected virtual void HitReaction(Collider collider)
	{
	}

	/// <summary>攻撃が当たった時のリアクション</summary>
	protected virtual void HitReaction(AttackCollision ac)
	{
	}

	/// <summary>範囲攻撃などで直接当てる</summary>
	public virtual void BeHurt(AttackCollision ac)
	{
		// Same filters as the attack branch of OnTriggerEnter, plus a null check, for hits that
		// arrive without a trigger contact.
		if (ac != null && IsValidAttackRelationship(ac) && IsValidAttackCollision(ac)) {
			HitReaction(ac);
		}
	}

	/// <summary>攻撃者と敵同士か（味方のダメージを受ける物なら味方も可）</summary>
	public bool IsValidAttackRelationship(AttackCollision ac)
	{
		// Passes with no attacker, a different TeamID, or IsValidFriendDamage; e.g. a same-team
		// attacker is refused while the base IsValidFriendDamage returns false.
		return ac.Attacker == null || ac.Attacker.TeamID != this.TeamID || IsValidFriendDamage();
	}

	/// <summary>味方の攻撃も受けるか</summary>
	protected virtual bool IsValidFriendDamage()
	{
		return false;
	}

	/// <summary>この攻撃に反応するか（条件つきの物が絞り込む）</summary>
	protected virtual bool IsValidAttackCollision(AttackCollision ac)
	{
		return true;
	}

	protected virtual bool IsValidDamage(Collider collider)
	{
		return true;
	}

	public virtual void PlayBreakEffect()
	{
	}

	public virtual void PlayBreakSE()
	{
	}

	/// <summary>上にいる時は飛べない</summary>
	public virtual bool IsDisableFlying()
	{
		return false;
	}

	/// <summary>味方の攻撃を受けない</summary>
	public virtual bool IsDisableFriendlyFire()
	{
		return false;
	}

	public virtual bool IsAttackableToMonster()
	{
		return false;
	}

	/// <summary>ミニマップに出すか</summary>
	public virtual bool IsDispInMiniMap()
	{
		// The base shows only objects flagged as a clear, break or defence target.
		return this.IsTarget || this.IsBreakTarget || this.IsDefenceTarget;
	}

	/// <summary>ミニマップに載った時（印の設定後）</summary>
	public virtual void SetupMiniMap()
	{
	}

	public virtual bool IsSpecialMonsterAttack()
	{
		// e.g. a value of 0 or -1 means no bonus, and 2 means one.
		return this.specialMonsterAttackValue > 0;
	}

	public virtual int GetSpecialMonsterAttackValue()
	{
		return this.specialMonsterAttackValue;
	}

	/// <summary>
	/// The hit's element and element attack are used only when isUseHitElement is set and hit is
	/// present; otherwise these give None and 0.
	/// </summary>
	public Refer.ElementType GetElement(AttackTable.HitData hit, bool isUseHitElement)
	{
		return (hit != null && isUseHitElement) ? (Refer.ElementType)hit.elem : Refer.ElementType.None;
	}

	public int GetElementAttack(AttackTable.HitData hit, bool isUseHitElement)
	{
		return (hit != null && isUseHitElement) ? hit.elemAtk : 0;
	}

	/// <summary>いまステージにある配置オブジェクトの演出エフェクトID（先読み用）</summary>
	public static List<int> GetEffectIds()
	{
		// Gathers the distinct break effect ids of every active PlacementObject in the scene; -1
		// (unset) is skipped, and Contains keeps duplicates out.
		var ids = new List<int>();
		foreach (var po in Object.FindObjectsOfType<PlacementObject>()) {
			if (po.breakEffectId >= 0 && !ids.Contains(po.breakEffectId)) {
				ids.Add(po.breakEffectId);
			}
		}
		return ids;
	}
}
