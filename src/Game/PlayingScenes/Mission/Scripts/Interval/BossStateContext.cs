using UnityEngine;

/// <summary>
/// ボス状態管理クラス
/// </summary>
public class BossStateContext : CharacterStateContext<Monster>
{
}
