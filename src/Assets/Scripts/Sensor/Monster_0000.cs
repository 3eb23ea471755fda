using UnityEngine;

/// <summary>
/// Monster_0000 クラス(初期化用スクリプト)
/// </summary>
public class Monster_0000 : LowMonster
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Monster_0000()
	{
	}

	/// <summary>
	/// awakeメソッド.
	/// </summary>
	protected override void Awake()
	{
		// Every method only forwards to LowMonster. This class adds no behaviour of its own.
		base.Awake();
	}

	/// <summary>
	/// startメソッド.
	/// </summary>
	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// updateメソッド.
	/// </summary>
	protected override void Update()
	{
		base.Update();
	}
}
