using UnityEngine;
using App;

/// <summary>
/// Base for unit menu pages. Open stores the unit and the owner and shows the page; the anchor
/// keeps the page under the equipment menu.
/// </summary>
public class UI_UnitMenuBase : MonoBehaviour
{
	[SerializeField]
	private	UIWidget		m_Anchor				= null;// 装備メニューに合う高さ調整は UIWidget にある
	[SerializeField]
	private Transform		m_AnchorTarget			= null;// 装備メニューに合う高さ調整で指定する Transform( 一番下に表示されているもの )

	protected UnitModel.Param		m_Unit;	// 現在保持しているユニット
	protected UI_UnitMenu			m_Owner; // 自分を表示させている UI_UnitMenu

	/// <summary>
	/// 開く
	/// </summary>
	public virtual void Open( UI_UnitMenu owner, UnitModel.Param unit)
	{
		m_Unit  		= unit;
		m_Owner			= owner;

		gameObject.SetActive(true);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public virtual void Close()
	{
		gameObject.SetActive( false );
	}

	/// <summary>
	/// UI_UnitMenu のアンカーターゲットを探すために使用
	/// </summary>
	public Transform GetAnchorTarget()
	{
		return m_AnchorTarget;
	}

	/// <summary>
	/// 親からアンカーターゲット指定用
	/// 装備メニューの下にくる UI で、UIWidget のターゲット指定をするため
	/// </summary>
	public void SetAnchorTarget( Transform anchorTarget )
	{
		// Top and bottom both follow the same target. Resetting and then updating applies the new
		// target immediately rather than on a later frame.
		m_Anchor.topAnchor.target		= anchorTarget;
		m_Anchor.bottomAnchor.target	= anchorTarget;
		m_Anchor.ResetAnchors();
		m_Anchor.UpdateAnchors();
	}
}
