using UnityEngine;
using AISystem;

/// <summary>
/// 魔獣ミドラシフィルダーク
/// </summary>
public class Monster_0030 : Monster_0029
{
}
