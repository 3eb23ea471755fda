using UnityEngine;
using System;

/// <summary>
/// ガチャTOP用
/// </summary>
public class UI_GachaItemCharaCrystal10 : MonoBehaviour {
	[SerializeField] UISprite m_SpriteBG;

	/// <summary>
	/// ボタンクリックイベント
	/// </summary>
	public Action<Type, UI_GachaItemCharaCrystal10> m_OnButton;

	/// <summary>
	/// 1回ガチャマスター
	/// </summary>
	/// <value>The m_ gacha master1.</value>
	public GachaMaster m_GachaMaster1 { get; set; }
	/// <summary>
	/// 10まわガチャマスター
	/// </summary>
	/// <value>The m_ gacha master10.</value>
	public GachaMaster m_GachaMaster10 { get; set; }

	/// <summary>
	/// Buttons are told apart by GameObject name, so renaming them in the prefab stops the
	/// callback. Other names are ignored.
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		string buttonName = buttonObj.name;

		switch (buttonName)
		{
			case "Button Play 1":
			{
				if( m_OnButton != null )
				{
					m_OnButton( Type.Play1, this );
				}
			}
			break;

		case "Button Play 10":
			{
				if( m_OnButton != null )
				{
					m_OnButton( Type.Play10, this );
				}
			}
			break;
	}
	}

	/// <summary>
	/// The background sprite height, used for list layout.
	/// </summary>
	public int Height
	{
		get { return m_SpriteBG.height; }
	}

	public enum Type
	{
		Play1,
		Play10,
	}
}
