using UnityEngine;

/// <summary>
/// 達成済み(報酬あり)などを知らせるチェックアイコン. 表示/非表示で状態を示す
/// </summary>
public class UI_CheckIcon : MonoBehaviour
{
}
