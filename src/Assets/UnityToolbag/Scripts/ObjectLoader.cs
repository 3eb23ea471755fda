/*
 * Loads one asset of type T by path through the ResourceManager singleton, passes it to subclasses
 * through OnLoad, and releases it through OnUnload and ResourceManager.Unload(gameObject). Setup
 * stores the path and loads at once if the component is active, otherwise OnEnable starts the
 * load. OnDisable and OnDestroy unload; OnDisable can also clear the path so that re-enabling does
 * not reload. m_LoadCoroutine is shared by StartLoad, StopLoad and _Load and marks a load in
 * progress.
 */
using System.Collections;
using UnityEngine;

public abstract class ObjectLoader<T> : MonoBehaviour where T : Object
{
    /// <summary>
    /// Non-null only between StartLoad and the end of _Load, which tells StopLoad whether there is
    /// a load to cancel.
    /// </summary>
    Coroutine m_LoadCoroutine = null;

	private string m_Path = null;

	private bool m_IsAutoClearPathFlag = false;

	public void Setup( string path, bool isAutoClearPath=false ) {
		// 同じパスの場合は何もしない
		if( path == m_Path ) {
			m_IsAutoClearPathFlag = isAutoClearPath;
			return;
		}
		
		// Must run before m_Path changes, because StopLoad hashes the old path to cancel its load.
		Unload();
		
		m_Path = path;
		m_IsAutoClearPathFlag = isAutoClearPath;
		if( isActiveAndEnabled ) {
			StartLoad();
		}
	}

    void StartLoad()
    {
        if (string.IsNullOrEmpty(m_Path))
            return;
        StopLoad();
        m_LoadCoroutine = StartCoroutine(_Load());
    }

    void StopLoad()
    {
        if (m_LoadCoroutine != null)
        {
            // This stops every coroutine on this behaviour, not only the load.
            StopAllCoroutines();
            m_LoadCoroutine = null;

			// 実行中だった場合に排他を解除する
			if( Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec ) {
				int assetID = ResourceManager.CalculateDownloadHash( m_Path );
				Singleton<ResourceManager>.I.CancelExec( assetID );
			}
        }
    }

    IEnumerator _Load()
    {
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_Path, gameObject, (assetModel) =>
        {
			// The callback can arrive after this component was disabled or destroyed; Unity's
			// overloaded == makes a destroyed object equal null, and the result is then dropped.
			if (this == null || isActiveAndEnabled == false)
            {
                return;
            }
			if( assetModel == null ) {
				// 削除された場合nullが返る場合がある
				return;
			}
			// The as cast gives null when the asset is of another type, which is handled like a
			// missing asset.
			T asset = assetModel.asset as T;
			if( asset == null ) {
				// キャラがNGの時などはnullが返るので、中身の実装でエラーが出ないようにしておく
				return;
			}
            OnLoad(asset);
        }));
        m_LoadCoroutine = null;
    }

    protected virtual void OnLoad(T obj){}

    void Unload()
    {
		// Nothing was set up, so there is no stop, OnUnload or manager release.
		if( string.IsNullOrEmpty(m_Path) ) {
			return;
		}

		StopLoad();

        OnUnload();

        if (!Singleton<ResourceManager>.IsValid())
            return;

        Singleton<ResourceManager>.I.Unload(gameObject);
    }

    protected virtual void OnUnload(){}

    void OnDisable()
    {
        Unload();

		// itween等でOnDisableが複数回呼ばれる予兆があるので、
		// 他のタイミングで頻繁に呼ばれるとバグる可能性がある
		if( m_IsAutoClearPathFlag ) {
			// The empty path makes the next StartLoad return early until Setup is called again.
			ClearPath();
		}
    }

    void OnEnable()
    {
        StartLoad();
    }

    void OnDestroy()
    {
        Unload();
    }

	private void ClearPath() {
		// 謎motion中にOnDisableが2回発行された場合にダウンロードがバグるようなので、
		// クリアしておいたほうが良さげ
		m_Path = string.Empty;
	}
}
