using UnityEngine;

/// <summary>
/// カチカチチキン(『Monster_0049.cs』についで2つ目の既存処理の派生品)
/// </summary>
public class Monster_0059 : Monster_0049
{
}
