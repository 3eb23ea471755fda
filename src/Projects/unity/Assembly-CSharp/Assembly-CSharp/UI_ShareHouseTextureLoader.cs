/*
 * Loads one texture by path into a UITexture and ties the asset's lifetime to this component.
 * Setup swaps paths and unloads the old asset first. Disabling unloads, and enabling reloads the
 * current path unless auto-clear wiped it on disable. A pending load is stopped and its download
 * cancelled before any new load or unload.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ShareHouseのテクスチャの読み込み制御.
/// </summary>
public class UI_ShareHouseTextureLoader : MonoBehaviour
{
    [SerializeField]
    private UITexture m_Texture;

    Coroutine m_LoadCoroutine;

    string m_Path;

	/// <summary>
	/// Pathで指定したアセットを解放するかどうか.
	/// </summary>
	bool m_IsAutoClearPathFlag;

	#region プロパティ

	public UnityEngine.Texture Texture
	{
		get
		{
			return m_Texture.mainTexture;
		}
	}

	public UITexture UITexture
	{
		get{ return m_Texture;}
	}

	#endregion プロパティ

	public void Setup(string path, bool isAutoClearPath = false)
	{
		// 解放したいかどうかのフラグを設定
		m_IsAutoClearPathFlag = isAutoClearPath;

		// The flag is updated even when the path is unchanged, but the same path never restarts a
		// load.
		if (path == m_Path)
		{
			return;
		}

		Unload();
		m_Path = path;
		StartLoad();
	}

	void StartLoad()
	{
		if (string.IsNullOrEmpty(m_Path))
		{
			return;
		}

		StopLoad();
		m_LoadCoroutine = StartCoroutine(_Load());
	}

	void StopLoad()
	{
		if (m_LoadCoroutine != null)
		{
			// StopAllCoroutines also halts the ResourceManager load that _Load started on this
			// component.
			StopAllCoroutines();
			m_LoadCoroutine = null;

			if (Singleton<ResourceManager>.IsValid() && Singleton<ResourceManager>.I.m_IsExec)
			{
				// The pending download is cancelled by a hash of the path, and only while the
				// manager is running tasks.
				int hash = ResourceManager.CalculateDownloadHash(m_Path);
				Singleton<ResourceManager>.I.CancelExec(hash);
			}
		}
	}

	IEnumerator _Load()
	{
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_Path, this.gameObject, (asset) =>
		{
			// A null asset, an empty asset or a non-Texture2D asset leaves the current texture
			// unchanged.
			if (asset == null)
			{
				return;
			}

			if (asset.asset == null)
			{
				return;
			}

			Texture2D texture = asset.asset as Texture2D;
			if (texture == null)
			{
				return;
			}

			m_Texture.mainTexture = texture;
		},true, false, true, false));

		m_LoadCoroutine = null;
	}

	private void Unload()
	{
		// An empty path means nothing was loaded, so there is nothing to release.
		if(string.IsNullOrEmpty(m_Path) == true)
		{
			return;
		}

		StopLoad();
		m_Texture.mainTexture = null;

		// The texture is cleared even when the manager is already gone.
		if (Singleton<ResourceManager>.IsValid() == false)
        {
            return;
        }

		// 自分を親に持つリソースの解放.
        Singleton<ResourceManager>.I.Unload(this.gameObject);
	}

	void OnDisable()
	{
		Unload();

		// Clearing the path makes the next OnEnable load nothing until Setup is called again.
		if (m_IsAutoClearPathFlag)
		{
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

	void ClearPath()
	{
		m_Path = String.Empty;
	}
}
