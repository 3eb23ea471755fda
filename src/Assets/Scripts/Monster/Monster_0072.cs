using UnityEngine;

/// <summary>
/// 0072：8岐僧侶Aのクラス
/// </summary>
public class Monster_0072 : LowMonster {

}
