using UnityEngine;

/// <summary>
/// 0073：魔導士Aのクラス
/// </summary>
public class Monster_0073 : LowMonster {

}
