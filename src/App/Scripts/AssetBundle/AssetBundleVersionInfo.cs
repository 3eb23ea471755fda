/*
 * Holds one asset version entry and turns its downloaded text into a lookup table of bundle
 * versions and sizes. ApplyAssetVersionToBundleInfoList parses comma-separated lines into a
 * dictionary keyed by the hash of the first field, then replaces the sorted list that
 * SearchAssetBundleInfo searches. For the NGUIAtlas entry, the parse also compares each version
 * with the list from the previous apply. isNeedUpdateBundleInfoList is set by construction and
 * UpdateVersionInfo, and cleared once a parse is applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleVersionInfo
{
	public bool isNeedUpdateBundleInfoList;
	private SortedList<int, NetworkManager.AssetBundleInfo> m_sortedBundleInfoList;

	private AssetBundleVersionInfo()
	{
	}

	public AssetBundleVersionInfo(BaseModel.AssetVersionInfo versionInfo)
	{
		// A null argument is replaced by an empty AssetVersionInfo, so VersionInfo is not null
		// after construction.
		if (versionInfo == null) {
			Debug.Log("versionInfo is null");
			versionInfo = new BaseModel.AssetVersionInfo ();
		}
		this.VersionInfo = versionInfo;
		this.isNeedUpdateBundleInfoList = true;
		// Starts empty so lookups and the NGUIAtlas comparison work before the first apply.
		this.m_sortedBundleInfoList = new SortedList<int, NetworkManager.AssetBundleInfo>();
	}

	public BaseModel.AssetVersionInfo VersionInfo
	{
		get;
		private set;
	}

	public string GetAssetVersionPath()
	{
		return NetworkManager.GetAssetVersionPath(VersionInfo.name);
	}

	public void UpdateVersionInfo(BaseModel.AssetVersionInfo versionInfo)
	{
		this.VersionInfo = versionInfo;
		this.isNeedUpdateBundleInfoList = true;
	}

	public void ApplyAssetVersionToBundleInfoList(ref string text)
	{
		SortedDictionary<int, NetworkManager.AssetBundleInfo> bundleInfoDict;
		if (VersionInfo.name == "NGUIAtlas") 
		{
			bundleInfoDict = UpdateNGUIAtlasAssetBundleInfo (ref text);
		}
		else
		{
			bundleInfoDict = UpdateAssetBundleInfo (ref text);
		}
		// The NGUIAtlas parse reads the old list, so the list may only be replaced after parsing
		// finishes.
		m_sortedBundleInfoList = new SortedList<int, NetworkManager.AssetBundleInfo>(bundleInfoDict);
		isNeedUpdateBundleInfoList = false;
	}

	private SortedDictionary<int, NetworkManager.AssetBundleInfo> UpdateAssetBundleInfo(ref string text)
	{
		var bundleInfoDict = new SortedDictionary<int, NetworkManager.AssetBundleInfo>();

		int index = 0;
		int pos = 0;
		int gcCount = 0;

		do
		{
			// Each pass takes text from index through the next '\n', newline included, and
			// int.TryParse accepts that trailing white space. Text after the last '\n' is not
			// read.
			pos = text.IndexOf('\n', index);
			if (pos >= 0)
			{
				var line = text.Substring(index, pos - index + 1);
				index = pos + 1;

				var tokens = line.Split(',');

				if (tokens.Length > 1)
				{
					// Defaults are version 1 and size 0, but a failed TryParse writes 0. Example:
					// 'ui/title,12,3456\n' gives key 'ui/title'.GetHashCode(), version 12 and size
					// 3456.
					var info = new NetworkManager.AssetBundleInfo(1, 0);

					int hashKey = tokens[0].GetHashCode();
					int.TryParse(tokens[1], out info.version);
					if (tokens.Length > 2) int.TryParse(tokens[2], out info.size);

                    // Add throws ArgumentException if two first fields hash to the same key.
                    bundleInfoDict.Add(hashKey, info);
				}

				//  50000行ごとにガベコレを呼ぶ(重いので)
				if (500 * 100 < ++gcCount)
				{
					// Reached once more than 50000 lines have been counted, short lines included;
					// the count then restarts.
					System.GC.Collect();
					gcCount = 0;
				}
			}
		}
		while (pos > 0);

		return bundleInfoDict;
	}

	private SortedDictionary<int, NetworkManager.AssetBundleInfo> UpdateNGUIAtlasAssetBundleInfo(ref string text)
	{
		var bundleInfoDict = new SortedDictionary<int, NetworkManager.AssetBundleInfo>();

		int pos = 0;
		int index = 0;
		do 
		{
			pos = text.IndexOf('\n', index);
			if (pos >= 0)
			{
				var line = text.Substring(index, pos - index + 1);
				index = pos + 1;

				var tokens = line.Split(',');

				if (tokens.Length > 1)
				{
					NetworkManager.AssetBundleInfo info = new NetworkManager.AssetBundleInfo (1, 0);

					int hashKey = tokens [0].GetHashCode ();
					int.TryParse (tokens [1], out info.version);
					if (tokens.Length > 2)
						int.TryParse (tokens [2], out info.size);

					int index2 = this.m_sortedBundleInfoList.IndexOfKey (hashKey);
					if (0 <= index2) {
						// Because of the |=, one changed atlas version, such as old 3 and new 4,
						// keeps the flag true.
						Singleton<GlobalDataManager>.I.IsNGUIAtlasOutdated |= (this.m_sortedBundleInfoList.Values [index2].version == info.version) ? false : true;
					}

					bundleInfoDict.Add (hashKey, info);
				}
			}
		} while(pos > 0);

		return bundleInfoDict;
	}

	public NetworkManager.AssetBundleInfo SearchAssetBundleInfo(int hashKey)
	{
		var index = m_sortedBundleInfoList.IndexOfKey(hashKey);
		// An unknown hash returns default(AssetBundleInfo) rather than throwing.
		if (index < 0) return default(NetworkManager.AssetBundleInfo);

		return m_sortedBundleInfoList.Values[index];
	}
}
