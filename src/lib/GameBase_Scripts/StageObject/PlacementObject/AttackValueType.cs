/// <summary>
/// 設置物の既定の攻撃値（生成データに攻撃値が無いときに使う）
/// </summary>
public enum AttackValueType
{
    POISON = 100,    // 値は src/ から不明（他の設置物の既定値 GetAttackValueFromGenerateData(100) に合わせる）
}
