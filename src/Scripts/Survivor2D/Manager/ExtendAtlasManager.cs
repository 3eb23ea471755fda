/*
 * Keeps a table of versioned atlas bundles, downloads the ones not yet cached, and hands out
 * loaded atlases with per-path reference counts. LoadAtlasVersion must run first, since every
 * other method builds its paths from the name-to-version table it fills. Fetching uncached paths
 * also rewrites a comma-separated list in PlayerPrefs, swapping each atlas's older stored path for
 * the new one and dropping the older bundle from the cache. GetAtlas and ReleaseAtlas share the
 * reference table, and the "Common Atlas" entry is never unloaded by either release method.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExtendAtlasManager : Singleton<ExtendAtlasManager> {
    private const string CHACHED_ATLAS_KEY = "CURRENT_CHACHED_ATLAS";
    private Dictionary<string, int> m_ReferenceDictionary = new Dictionary<string, int>();
    private Dictionary<string, int> m_VersionDictionary = new Dictionary<string, int>();

    string STATIC_ATLAS_NAME = "Common Atlas";

    /// <summary>
    /// Each non-empty line is read as "name,version"; a repeated name keeps the version from its
    /// last line.
    /// </summary>
    public void LoadAtlasVersion() {
        TextAsset textAsset = Resources.Load(AssetModel.NGUIAtlas.GetAtlasListPath()) as TextAsset;
        string[] lines = textAsset.text.Split('\n');
        for (int i = 0; i < lines.Length; i++) {
            if (string.IsNullOrEmpty(lines[i]))
                continue;

            string[] chunks = lines[i].Split(',');
            if (m_VersionDictionary.ContainsKey(chunks[0])) {
                m_VersionDictionary[chunks[0]] = int.Parse(chunks[1]);
            }
            else {
                m_VersionDictionary.Add(chunks[0], int.Parse(chunks[1]));
            }
        }
    }

    public List<string> GetAllUnchachedExtendAtlasPaths() {
        List<string> paths = new List<string>();
        foreach (string name in m_VersionDictionary.Keys) {
            string path = AssetModel.NGUIAtlas.GetAssetPath(name, m_VersionDictionary[name]);
            if (!NetworkManager.IsCached(path)) {
                paths.Add(path);
            }
        }
        
        // Runs only after the uncached list is built, so the stored list records the versions
        // about to be downloaded.
        RemoveOldAtlasPath(paths);
        
        return paths;
    }

    void RemoveOldAtlasPath(List<string> refresh) {
        if (refresh == null || refresh.Count <= 0) {
            return;
        }

        string current = PlayerPrefs.GetString(CHACHED_ATLAS_KEY);
        if (string.IsNullOrEmpty(current)) {
            SaveDefaultAtlasPath();   
            return;
        }

        // The stored string ends with a comma, so Split yields a trailing empty entry, which both
        // loops skip.
        string[] caches = current.Split(',');
        foreach (string path in refresh) {
            string key = GetAtlasType(path);
            // Every stored entry that contains the atlas name is replaced, so two versions of one
            // atlas both become the new path.
            for (int i = 0; i < caches.Length; i++) {
                string cached = caches[i];
                if (string.IsNullOrEmpty(cached) || !cached.Contains(key))
                    continue;

                if (NetworkManager.IsCached(cached)) {
                    NetworkManager.RemoveCache(cached);
                }

                caches[i] = path;
            }
        }

        string tmp = string.Empty;
        foreach (string path in caches) {
            if (string.IsNullOrEmpty(path))
                continue;

            tmp += path + ",";
        }

        PlayerPrefs.SetString(CHACHED_ATLAS_KEY, tmp);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns the first name in the dictionary's enumeration that appears in the path, so a name
    /// contained inside a longer name can match first.
    /// </summary>
    string GetAtlasType(string path) {
        foreach (string type in m_VersionDictionary.Keys) {
            if (path.Contains(type)) {
                return type;
            }
        }

        return string.Empty;
    }

    void SaveDefaultAtlasPath() {
        string target = string.Empty;
        foreach (string name in m_VersionDictionary.Keys) {
            string path = AssetModel.NGUIAtlas.GetAssetPath(name, m_VersionDictionary[name]);
            target += path + ",";
        }

        PlayerPrefs.SetString(CHACHED_ATLAS_KEY, target);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// If the resource manager is invalid, this returns without calling oncomplete; with nothing to
    /// download, oncomplete runs synchronously.
    /// </summary>
    public void ChachAtlasRequest(Action oncomplete) {
        if (!ResourceManager.IsValid()) {
            return;
        }
        
        List<string> paths = GetAllUnchachedExtendAtlasPaths();
        if (paths == null || paths.Count <= 0) {
            oncomplete();
            return;
        }
        
        StartCoroutine(Preload(paths, oncomplete));
    }
    
    private IEnumerator Preload(List<string> paths, Action oncomplete) {
        if (paths.Count <= 0) {
            yield break;
        }
        
        yield return SceneManager.I.StartCoroutine(ResourceManager.I.DownloadBundles(paths.ToArray(), this, 5, false));
        
        // The bundles are unloaded right after the download, so only the cached copies remain for
        // GetAtlas to load later.
        ResourceManager.I.Unload(paths, this);
        
        GC.Collect();
        
        oncomplete();
    }
    
    /// <summary>
    /// Each successful call adds one reference, counted by versioned path; callers release with
    /// that path, not the name. A null result adds no reference.
    /// </summary>
    public UIAtlas GetAtlas(string name) {
        if (!ResourceManager.IsValid()) {
            return null;
        }

        if (!m_VersionDictionary.ContainsKey(name)) {
            return null;
        }

        string path = AssetModel.NGUIAtlas.GetAssetPath(name, m_VersionDictionary[name]);
        var model = ResourceManager.I.GetAssetModelImmediate(path, this);
        if (model == null) {
            return null;
        }

        if (m_ReferenceDictionary.ContainsKey(path)) {
            m_ReferenceDictionary[path]++;
        }
        else {
            m_ReferenceDictionary.Add(path, 1);
        }

        var result = (model.asset as GameObject).GetComponent<UIAtlas>();
        return result;
    }
    
    public void ReleaseAtlas(string path) {
        if (!ResourceManager.IsValid()) {
            return;
        }
        
        bool release = false;
        
        if (m_ReferenceDictionary.ContainsKey(path)) {
            m_ReferenceDictionary[path]--;
            // The static atlas is kept in the table even at zero or below, so it is never unloaded
            // here.
            if (m_ReferenceDictionary[path] <= 0 && !IsStaticAtlas(path)) {
                m_ReferenceDictionary.Remove(path);
                release = true;
            }
        }
        
        if (release) {
            ResourceManager.I.Unload(path, this);
        }
    }

    private bool IsStaticAtlas(string path) {
        // Needs "Common Atlas" in the version table, since the indexer throws for a missing key.
        string spath = AssetModel.NGUIAtlas.GetAssetPath(STATIC_ATLAS_NAME, m_VersionDictionary[STATIC_ATLAS_NAME]);
        return spath == path;
    }

    public void ReleaseAllAtlases() {
        iTween.ClearInvalidTweeens();

        // Paths are collected into a separate list first because removing keys while enumerating
        // the dictionary would throw.
        List<string> releaseList = new List<string>();
        foreach (var item in m_ReferenceDictionary.Keys) {
            if (IsStaticAtlas(item)) {
                continue;
            }
            
            releaseList.Add(item);
        }

        foreach (var releaseAtlas in releaseList) {
            m_ReferenceDictionary.Remove(releaseAtlas);
        }

        // Unloads every non-static path whatever its count, so references still held by callers
        // are dropped too.
        ResourceManager.I.Unload(releaseList, this);
    }
}
