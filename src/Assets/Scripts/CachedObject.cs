/*
 * Base for pooled objects: Original keys the pool, IsUsing marks an object on loan, and Release
 * returns it to CachedObjectManager or destroys it when no manager exists.
 */
using UnityEngine;

/// <summary>
/// 使い回すオブジェクトの基底クラス（CachedObjectManagerから借りて、Releaseで返す）
/// </summary>
public class CachedObject : MonoBehaviour
{
	/// <summary>複製元（プールのキー）</summary>
	public GameObject Original { get; set; }

	/// <summary>貸し出し中か</summary>
	public bool IsUsing { get; set; }

	/// <summary>貸し出し時の初期化</summary>
	public virtual void Init()
	{
	}

	/// <summary>
	/// Empty but virtual, so subclasses can override it and call base.
	/// </summary>
	public virtual void Start()
	{
	}

	/// <summary>使い終わったのでプールへ返す</summary>
	public virtual void Release()
	{
		if (Singleton<CachedObjectManager>.IsValid())
		{
			Singleton<CachedObjectManager>.I.ReturnObject(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
