using UnityEngine;
using AISystem;
/// <summary>
/// 移動するダークネスクラウド
/// </summary>
public class Monster_0038 : Monster_0001
{
	
}
