using UnityEngine;

/// <summary>
/// プレイヤー状態管理クラス
/// </summary>
/// <remarks>
/// ステート制御クラス
/// </remarks>
public class PlayerStateContext : CharacterStateContext<Player>
{
}
