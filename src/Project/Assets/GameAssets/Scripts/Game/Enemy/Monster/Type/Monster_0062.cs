using UnityEngine;

/// <summary>
/// キラーホーンド２ 差分
/// </summary>
public class Monster_0062 : Monster_0001
{

}
