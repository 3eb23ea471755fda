/// <summary>
/// キャラクターのステートの基底. 各ステートでできる事（操作・スキル・被ダメージなど）を答える.
/// </summary>
public abstract partial class CharacterState : StateBase<Character>
{
    /// <summary>ステートID（GetID の値. Character.StateID と同じ並び）</summary>
    public static class ID
    {
        /// <summary>
        /// None (-1) lies outside the range 0 to 48 that the real states use.
        /// </summary>
        public const int None = -1;
        public const int Idle = 0;    // 立ち
        public const int Action = 1;    // アクション
        public const int Move = 2;    // 地上移動
        public const int MoveToTarget = 3;    // ターゲットの方向に移動
        public const int MoveToPos = 4;    // 指定座標に移動
        public const int MoveToPaths = 5;    // 指定パスに沿って移動
        public const int MoveTurning = 6;    // 旋回
        public const int MoveBackward = 7;    // 被弾中の後ずさり移動
        public const int Damage = 8;    // 被ダメモーション
        public const int DamageBlast = 9;    // 被ダメ(ブラスト)
        public const int DamageUpper = 10;    // 被ダメ(打ち上げ)
        public const int Down = 11;    // ダウン
        public const int Stun = 12;    // 気絶
        public const int Dead = 13;    // 死亡
        public const int Rolling = 14;    // 回避
        public const int Rotate = 15;    // その場で回転
        public const int SkillWaiting = 16;    // スキル待ち
        public const int StepIn = 17;    // 踏み込み
        public const int Guard = 18;    // 防御姿勢
        public const int Predation = 19;    // よだれ中
        public const int Warp = 20;    // ワープ
        public const int AngryExpression = 21;    // ボス怒りの表現
        public const int ModeChange = 22;    // ボスモード変更
        public const int MoveBack = 23;    // 後退り
        public const int StandbyCannonWarp = 24;    // 大砲ワープ開始
        public const int CannonWarp = 25;    // 大砲ワープ
        public const int Immobile = 26;    // 完全撃破後の動き不可
        public const int InCapsule = 27;    // カプセル内にいる
        public const int Resurrection = 28;    // 復活
        public const int FookShootMove = 29;    // フックショット移動
        public const int InHotSprings = 30;    // 温泉効果ゾーンの中
        public const int OnMountableBallista = 31;    // 据え置き型の遠距離攻撃に乗っている
        public const int MoveFloorStep = 32;    // 床ダメージを避けながら移動中
        public const int OnMountableCar = 33;    // 乗り物に乗っている
        public const int MoveAction = 34;    // アクションとしての移動
        public const int MoveSync = 35;    // 移動同期中
        public const int MoveForce = 36;    // 強制移動
        public const int DeathAction = 37;    // 死亡時のアクション
        public const int ExtremeKnockDown = 38;    // 飛翔する種類のダウン
        public const int MoveStraight = 39;    // 直進移動
        public const int MoveOutside = 40;    // エリア外への移動
        public const int StandbyJumpWarp = 41;    // ジャンプワープ開始
        public const int JumpWarp = 42;    // ジャンプワープ
        public const int StandbyJetCannon = 43;    // ジェットキャノン開始
        public const int JetCannon = 44;    // ジェットキャノン
        public const int KnockBack = 45;    // ノックバック
        public const int PsychokinesisKnockBack = 46;    // 念動力によるノックバック
        public const int Valkyrie = 47;    // ヴァルキリー
        public const int PlayingSkillNormalMove = 48;    // スキル中の通常移動
        /// <summary>
        /// Max is one past the last state ID, and PlayerStateType starts its values here
        /// (CHARGE_ATTACK_STANDBY_1 = 49). An ID added above Max therefore shares a number with a
        /// player state unless Max moves too.
        /// </summary>
        public const int Max = 49;

        /// <summary>
        /// These are aliases with the same values as the states above, not new states, so ACTION is
        /// 1 and Damaged is 8.
        /// </summary>
        public const int ACTION = Action;
        public const int Damaged = Damage;
        public const int MountableBallista = OnMountableBallista;
        public const int MountedObject = OnMountableCar;
    }

    /// <summary>別名（古い呼び方）</summary>
    public static class StateId
    {
        /// <summary>
        /// Each alias copies an ID value, so StateId.Skill is the same state as ID.Action (1).
        /// </summary>
        public const int Dead = ID.Dead;
        public const int Skill = ID.Action;
        public const int MonsterStateMoveAction = ID.MoveAction;
    }

    public static class StateKind
    {
        public const int Predation = ID.Predation;
    }

    public static class ActionState
    {
        public const int MOVEOUTSIDE = ID.MoveOutside;
    }

    public static class Id
    {
        /// <summary>
        /// BOUNCE is the blast damage state, ID 9.
        /// </summary>
        public const int BOUNCE = ID.DamageBlast;
    }

    protected CharacterState(Character owner) : base(owner)
    {
    }

    /// <summary>AIが考えてよいか</summary>
    public virtual bool IsThinkingValid()
    {
        // Every capability check returns true by default, and subclasses override only the checks
        // their state forbids. A new state therefore allows everything unless it overrides a
        // check.
        return true;
    }

    /// <summary>プレイヤーが操作できるか</summary>
    public virtual bool IsEnableControl()
    {
        // CharacterStateInHotSprings keeps this true and blocks only thinking, skills and bullets.
        return true;
    }

    public virtual bool IsEnablePlaySkill()
    {
        return true;
    }

    public virtual bool IsEnablePlayAdventureSkill()
    {
        return true;
    }

    public virtual bool IsEnableShootBullet()
    {
        return true;
    }

    /// <summary>
    /// Damage and death are separate checks. CharacterStateInCapsule blocks damage but still allows
    /// death, CharacterStateDead blocks both, and CharacterStateImmobile keeps both true.
    /// </summary>
    public virtual bool IsEnableDamage()
    {
        return true;
    }

    public virtual bool IsEnableDie()
    {
        return true;
    }

    /// <summary>
    /// Among the states in these files, pushing is turned off by the dead, immobile and in-capsule
    /// states.
    /// </summary>
    public virtual bool IsEnablePush()
    {
        return true;
    }

    /// <summary>
    /// Among the states in these files, only CharacterStateDead and CharacterStateImmobile turn
    /// rotation off.
    /// </summary>
    public virtual bool IsEnableRotate()
    {
        return true;
    }
}
