using UnityEngine;

/// <summary>
/// 0074：右手指鳴らしのモーションのクラス
/// </summary>
public class Monster_0074 : LowMonster {

}
