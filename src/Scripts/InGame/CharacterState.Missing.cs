public abstract partial class CharacterState
{
    /// <summary>プレイヤーのステートID（GetID の値. 共通の ID に続くプレイヤー用）</summary>
    public enum PlayerStateType
    {
        GUARD = ID.Guard,
        CHARGE_ATTACK_STANDBY_1 = ID.Max,    // 値は src/ から不明
        CHARGE_ATTACK_STANDBY_2,    // 値は src/ から不明
        CATCH,    // 値は src/ から不明
        CATCHED,    // 値は src/ から不明
        CATCHED_RELEASE,    // 値は src/ から不明
    }
}
