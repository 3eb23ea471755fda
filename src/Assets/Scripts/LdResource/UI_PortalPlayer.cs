/*
 * Shows one lobby slot either as an open public slot (waitObject) or as a joined player
 * (joinObject). Setup closes the previous view only when the style changes, then activates the
 * view for the new style and stores the style in StyleType. Open only hides both child views.
 * Close also calls Close on each of them, and runs again from OnDestroy.
 */
using UnityEngine;

using App;
using CoopPortal;

public class UI_PortalPlayer : MonoBehaviour
{
	// 表示状態
	public enum Style : int
	{
		PublicSlot,
		Join,
	}

	[SerializeField] private UI_PortalLobbyPlayerItem joinObject;
	[SerializeField] private UI_PortalLobbySlotItem waitObject;
	[SerializeField] public GameObject stampRoot;
	public CoopManager.ClientInfo clientInfo = null;

	// プロパティ
	public Style StyleType { get; private set; }

	/// <summary>
	/// Reports false when no joinObject is assigned, rather than reading through a missing
	/// reference.
	/// </summary>
	public bool HasBGEffect
	{
		get
		{
			if( joinObject == null )
			{
				return false;
			}
			return joinObject.HasBGEffect;
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		// リストアイテム生成
		CreateListItem();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// リストアイテム削除
		DestroyListItem();
	}

	void OnDestroy()
	{
		// 念のためここでも削除しておく
		Close();
	}

	/// <summary>
	/// 生成
	/// </summary>
	private void CreateListItem()
	{
		// Nothing is created here; both views stay hidden until Setup activates one.
		this.waitObject.gameObject.SetActive( false );
		this.joinObject.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// 削除
	/// </summary>
	private void DestroyListItem()
	{
		waitObject.Close();
		joinObject.Close();
		
		waitObject.gameObject.SetActive( false );
		joinObject.gameObject.SetActive( false );
	}

	/// <summary>
	/// 外部セットアップ
	/// </summary>
	/// <param name="style">Style.</param>
	/// <param name="info">Info.</param>
	public void Setup( Style style, CoopManager.ClientInfo info = null )
	{
		// 表示モードが変更された
		if( style != StyleType )
		{
			// クローズする
			CloseViewMode();
		}
		// セットアップする
		SetupViewMode( style, info );
		// スタイル記憶
		StyleType = style;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	private void SetupViewMode( Style style, CoopManager.ClientInfo info = null )
	{
		switch( style )
		{
		case Style.Join:
			{
				// A Join with null info returns before touching joinObject, and clientInfo keeps
				// its old value. Setup still records StyleType as Join.
				if( info == null )
				{
					return;
				}
				this.clientInfo = info;
				this.joinObject.gameObject.SetActive( true );
				this.joinObject.Setup( this.clientInfo );
			}break;
			
		case Style.PublicSlot:
			{
				// A public slot has no client, so any earlier clientInfo is dropped.
				this.clientInfo = null;
				this.waitObject.gameObject.SetActive( true );
			}break;
		}
	}

	/// <summary>
	/// クローズ
	/// </summary>
	private void CloseViewMode()
	{
		// StyleType starts as PublicSlot (the first enum value, 0), so a first Setup(Join) closes
		// waitObject.
		switch( StyleType )
		{
		case Style.Join:
			{
				joinObject.Close();
				joinObject.gameObject.SetActive( false );
			}break;
		
		case Style.PublicSlot:
			{
				waitObject.Close();
				waitObject.gameObject.SetActive( false );
			}break;
		}
	}

}
