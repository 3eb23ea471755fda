using UnityEngine;

/// <summary>
/// 敵味方フラグ．
/// </summary>
public class Relationship
{
	/// <summary>
	/// 種類．
	/// </summary>
	public enum Type { Friend = 0, Enemy = 1, None = 2, Max = 3, };
	/// <summary>
	/// Entries sit in Type order, so Infos[(int)type] finds the matching entry. Max has no entry.
	/// </summary>
	public static Relationship[] Infos;
	
	/// <summary>
	/// コンストラクタ．
	/// </summary>
	public Relationship ( Type type ) { this.type = type; }

	/// <summary>
	/// 色．
	/// </summary>
	public Color color {
		get;
		set;
	}

	/// <summary>
	/// 関係種類．
	/// </summary>
	public Type type = Type.None;
	
	/// <summary>
	/// 関係情報変数の初期化．
	/// </summary>
	static Relationship ( ) {
		// Keep this order equal to the Type values, because lookups index by the enum value.
		Infos = new Relationship[3] {
			new Relationship(Type.Friend) { color = new Color(0.25f, 0.5f, 1.0f, 1.0f)},
			new Relationship(Type.Enemy) { color = new Color(1.0f, 0.5f, 0.5f, 1.0f)},
			new Relationship(Type.None) { color = new Color(1.0f, 1.0f, 1.0f, 1.0f)},
		};
	}
}
