using UnityEngine;

/// <summary>
/// 0075：68種の戦士のクラス
/// </summary>
public class Monster_0075 : LowMonster {

}
