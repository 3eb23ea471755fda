using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public partial class ResourceManager : Singleton<ResourceManager>
{
	//同時読み込みのリミット
	private const int PARALLE_NUM = 5;
	//プリロードの同時処理数
	private const int PreloadMaxProc = 10;
	//制限時間付き読み込みの制限時間(秒)
	private const float LOAD_COUNTDOWN_TIME = 30f;

	//------------------------------------------------------------------
	// 構造体等
	//------------------------------------------------------------------
	[System.Serializable]
	public class ResourceInfo {

		public AssetModel m_Asset = null;
		/// <summary>
		/// An entry stays in m_ResourceInfos only while this list still holds an owner after
		/// CheckRemoveAsset has pruned it. The manager itself appears here when it loads for
		/// preloads or for persistent requests.
		/// </summary>
		public List<UnityEngine.Object> m_Owners = new List<UnityEngine.Object>();

		/** バージョン取得 */
		public int m_Version {
			get {
				if (this.m_Asset != null) {
					return this.m_Asset.version;
				}
				// Returns -1 when there is no asset. LoadRequest and GetDownloadSize compare this
				// value with the current NetworkManager version, and any mismatch leads to a
				// refetch or counts as download size.
				return -1;
			}
		}

		/** アセットを所持しているか */
		public bool IsValid()
		{
			// Valid means the error code is None, and an entry with a null m_Asset reports
			// AssetLoadFailed. AddAsset replaces the stored asset only while the entry is invalid,
			// and AddAssetOwner refuses invalid entries.
			return ((this.GetErrorCode() == App.Network.Error.None));
		}

		/** エラーを返す */
		public App.Network.Error GetErrorCode()
		{
			return (this.m_Asset != null ? this.m_Asset.Error : App.Network.Error.AssetLoadFailed);
		}
	}


	//------------------------------------------------------------------
	// メンバ変数
	//------------------------------------------------------------------
	public bool m_IsExec;
	/// <summary>
	/// Set true when LoadInGameAssetPreloadAsync starts. It is cleared by CancelInGameAssetPreload,
	/// by any failed step and at normal completion. Every wait loop in that coroutine rechecks it,
	/// so one flag controls every preload that is running.
	/// </summary>
	private bool m_isPreloadContinuation;
	private List<StageData> m_preloadStageDataList;
	/// <summary>
	/// Counts the running PreloadProc coroutines. PreloadBundleAsync uses it to top the worker pool
	/// up to PreloadMaxProc, and IsPreloading reports true while it is above zero.
	/// </summary>
	private int m_preloadProcCount;
	/// <summary>
	/// Holds one ResourceInfo per asset path. AddAsset creates entries, and RemoveAsset deletes
	/// them after unloading the bundle; OnDestroy empties the table.
	/// </summary>
	private Dictionary<string, ResourceInfo>	m_ResourceInfos = new Dictionary<string, ResourceInfo>();
	/// <summary>
	/// A FIFO queue of path/owner pairs. PreloadBundleAsync fills it, and all PreloadProc workers
	/// drain it together, so a path is handled by whichever worker dequeues it first.
	/// </summary>
	public readonly Queue<KeyValuePair<string, UnityEngine.Object>> preloadRequests = new Queue<KeyValuePair<string, UnityEngine.Object>>();


	//------------------------------------------------------------------
	// プロパティ
	//------------------------------------------------------------------

	/** goInGameを実行中か */
	public bool IsInGameExec { get; private set; }
	/** goInGameのエラーをユーザに通知しない */
	public bool IsNotCareInGameError { get; private set; }
	/** goInGameのアセットプリロードを実行中か */
	public bool IsPreloadInGameAsset { get; private set; }

	/** ダウンロードハッシュ */
	public int CurrentDownloadHash { get; private set; }

	//------------------------------------------------------------------
	// public メソッド
	//------------------------------------------------------------------

	//コールバックリストをキャンセル
	public void CancelExec(List<int> requestHashList)
	{
		// A null list is ignored.
		if(requestHashList == null)
		{
			return;
		}

		// Only the download whose combined hash equals CurrentDownloadHash can be cancelled.
		// Clearing m_IsExec lets the next LoadAsync that is waiting at the gate begin.
		if(requestHashList.Contains(this.CurrentDownloadHash))
		{
			this.m_IsExec = false;
		}
	}

	//特定のコールバックをキャンセル
	public void CancelExec(int hash)
	{
		// Wraps the single hash in a list and reuses the list overload.
		List<int> hashList = new List<int>();
		hashList.Add(hash);
		this.CancelExec(hashList);
	}

	/// ダウンロードハッシュを計算
	static public int CalculateDownloadHash(List<string> paths)
	{
		// An empty list returns -1 instead of a combined hash.
		if (paths.Count == 0) {
			return -1;
		}
		if (paths.Count <= 0) {
			return -1;
		}

		// Combines the path hashes with XOR, so the order does not matter: ["a","b"] and ["b","a"]
		// give the same value. Callers of CancelExec must compute their hash the same way for it
		// to match.
		int retHash = ResourceManager.CalculateDownloadHash(paths[0]);

		for (int i = 1; i < paths.Count; ++i)
		{
			retHash ^= ResourceManager.CalculateDownloadHash(paths[i]);
		}

		return retHash;
	}

	/// ダウンロードハッシュを計算
	static public int CalculateDownloadHash(string path)
	{
		// Uses string.GetHashCode, so the value is only for comparisons made while the app is
		// running.
		return path.GetHashCode();
	}

    /// <summary>
    /// Starts the one-time cache cleanup when the component starts.
    /// </summary>
    private void Start() {
        StartCoroutine(CleanCache());
    }

    /// <summary>
    /// Checks once per frame until Unity's Caching system reports enabled, then calls
    /// Caching.CleanCache.
    /// </summary>
    private IEnumerator CleanCache() {
        while (!Caching.enabled) {
            yield return null;
        }
        Caching.CleanCache();
    }

	//------------------------------------------------------------------
	// virtual メソッド
	//------------------------------------------------------------------
	void Update()
    {

	}

	//------------------------------------------------------------------
	// protected メソッド
	//------------------------------------------------------------------
	protected override void OnDestroy()
	{
		// Unloads every stored bundle with Unload(true), which also destroys objects loaded from
		// it, and clears each owner list before emptying the table.
		foreach (KeyValuePair<string, ResourceInfo> item in this.m_ResourceInfos)
		{
			var asset = item.Value.m_Asset;
			if (asset.assetBundle != null)
			{
				asset.assetBundle.Unload(true);
			}
			item.Value.m_Owners.Clear();
		}
		this.m_ResourceInfos.Clear();
		this.Update();
		base.OnDestroy();
	}

	//------------------------------------------------------------------
	// 公開メソッド
	//------------------------------------------------------------------
	//多分パス一個版
	// is_caching:読み込んだアセットを保持する is_cache_clear:キャッシュを破棄して取り直す is_non_cache_load:キャッシュを使わず取得する isCountdown:制限時間付きで読む
	public void LoadAsyncRequest(string path, UnityEngine.Object owner, System.Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true, bool is_caching = true, bool is_cache_clear = false, bool is_non_cache_load = false, bool isCountdown = false)
	{
		// Drops both the disk cache file and the in-memory entry for the path, so the load that
		// follows downloads it again.
		if (is_cache_clear)
		{
			NetworkManager.RemoveCache(path);
			this.RemoveAsset(path);
		}
		// When the asset is not to be kept, the caller's callback is wrapped. After it runs, this
		// owner is released, and if no other owner holds the path the sweep in Unload frees it.
		if (!is_caching)
		{
			// 保持しない場合はコールバック後に所有を外す
			System.Action<AssetModel> onLoaded = onComplete;
			onComplete = (asset) =>
			{
				Util.SafeInvoke(onLoaded, asset);
				this.Unload(path, owner);
			};
		}
		// Passes false for isCallCompleteBeforeFatal, so if the user declines a retry the scene
		// changes without the callback being called.
		StartCoroutine(LoadAsync(path, owner, onComplete, isAssetLoad, isPreload, isRetry, false, isCountdown, is_non_cache_load));
	}

	//多分パス一個版
	public IEnumerator LoadAsync(string path, UnityEngine.Object owner, System.Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true, bool isCallCompleteBeforeFatal = false, bool isCountDown = false, bool isNonCacheLoad = false)
	{
		List<string> paths = new List<string>();
		paths.Add(path);

		AssetModel asset = null;
		yield return StartCoroutine(LoadAsync(paths, owner, (AssetsModel assets) =>
		{
			// A preload gets null because LoadRequest answers preloads with an empty AssetsModel
			// that has no result for this path.
			asset = !isPreload ? assets.results[path] : null;
			Util.SafeInvoke(onComplete, asset);
		}
		, isAssetLoad, isPreload, isRetry, isCallCompleteBeforeFatal, isCountDown, isNonCacheLoad));
	}

	//パスリスト版
	// cache:読み込んだアセットを保持する persistent:所有者の破棄後も保持する bNextFrame:完了通知を次のフレームで行う
	public void LoadAsyncRequest(List<string> paths, UnityEngine.Object owner, System.Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true, bool cache = true, bool persistent = false, bool bNextFrame = false)
	{
		// Keeps the caller's callback so the lambda below can wrap it.
		System.Action<AssetsModel> onLoaded = onComplete;
		StartCoroutine(LoadAsync(paths, owner, (assets) =>
		{
			// A persistent load adds the manager as an extra owner of each path, so the entry
			// outlives Unload calls made by the given owner.
			if (persistent)
			{
				paths.ForEach(path => this.AddAssetOwner(path, this));
			}
			if (bNextFrame)
			{
				// Defers the callback by one frame. The unload for !cache below still runs now, so
				// a non-cached asset can already be released when the deferred callback sees it.
				StartCoroutine(InvokeNextFrame(onLoaded, assets));
			}
			else
			{
				Util.SafeInvoke(onLoaded, assets);
			}
			if (!cache)
			{
				// Releases this owner once the caller has been notified or the notification has
				// been scheduled.
				this.Unload(paths, owner);
			}
		}, isAssetLoad, isPreload, isRetry));
	}

	// 次のフレームで完了通知
	private IEnumerator InvokeNextFrame(System.Action<AssetsModel> onComplete, AssetsModel assets)
	{
		// Waits exactly one frame before notifying.
		yield return null;
		Util.SafeInvoke(onComplete, assets);
	}

	//パスリスト版
	public IEnumerator LoadAsync(List<string> paths, UnityEngine.Object owner, System.Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true, bool isCallCompleteBeforeFatal = false, bool isCountDown = false, bool isNonCacheLoad = false)
	{
		// An empty list completes at once with an empty model and never takes the m_IsExec gate.
		if (!paths.Any())
		{
			Util.SafeInvoke(onComplete, new AssetsModel());
			yield break;
		}

		//他のダウンロードの終了待ち
		while (this.m_IsExec)
		{
			// Only one list load runs LoadRequest through this method at a time; the others poll
			// here at the end of each frame.
			yield return new WaitForEndOfFrame();
		}

		// The hash is stored before the gate closes so CancelExec can match the running request.
		this.CurrentDownloadHash = ResourceManager.CalculateDownloadHash(paths);
		this.m_IsExec = true;

		bool isLoad = true;
		AssetsModel asset = null;

		// LoadRequest reports through a callback, which may run before this call returns when
		// every path is already loaded; isLoad is then already false. Retry is turned off when
		// counting down, so a retry dialog cannot hold the timer.
		this.LoadRequest(paths, owner, (retAsset)=>{
			asset = retAsset;
			isLoad = false;
		}, isAssetLoad, isPreload, isRetry && !isCountDown, isCallCompleteBeforeFatal, isNonCacheLoad);

		// 制限時間付きの場合は時間切れでエラーとして返す
		float restTime = LOAD_COUNTDOWN_TIME;
		while (isLoad)
		{
			if (isCountDown)
			{
				// Uses unscaled time, so the 30-second limit (LOAD_COUNTDOWN_TIME) keeps running
				// when Time.timeScale is 0; at 60 fps that is about 1800 frames.
				restTime -= Time.unscaledDeltaTime;
				if (restTime <= 0f)
				{
					// On timeout every path gets an AssetModel with AssetLoadFailed. A LoadRequest
					// result that arrives later only writes to the local variable after this
					// coroutine has moved on.
					asset = new AssetsModel();
					asset.Error = App.Network.Error.AssetLoadFailed;
					foreach (string path in paths)
					{
						asset.results[path] = new AssetModel();
						asset.results[path].Error = asset.Error;
					}
					break;
				}
			}
			yield return new WaitForEndOfFrame();
		}

		// Exceptions from the callback are swallowed, and the finally block reopens the gate
		// whether the callback succeeded or threw.
		try
		{
			Util.SafeInvoke(onComplete, asset);
		}
		catch (System.Exception)
		{
		}
		finally
		{
			this.m_IsExec = false;
		}
	}

	/// <summary>
	/// インゲームアセットのプリロードをキャンセル
	/// </summary>
	public void CancelInGameAssetPreload()
	{
		// Clearing the shared flag makes the preload coroutine unwind at its next check and unload
		// the bundles it holds.
		m_isPreloadContinuation = false;
		IsNotCareInGameError = false;
		NetworkManager.I.SetPreload(false);
	}

	/// <summary>
	/// インゲームアセットのプリロードリクエスト
	/// <param name="mapIds">対象とするマップIDリスト</param>
	/// </summary>
	public void LoadInGameAssetPreloadRequest(List<int> mapIds, System.Action onComplete = null)
	{
		StartCoroutine(LoadInGameAssetPreloadAsync(mapIds, onComplete));
	}

	/// <summary>
	/// インゲームアセットのプリロード
	/// <param name="mapIds">対象とするマップIDリスト</param>
	/// </summary>
	public IEnumerator LoadInGameAssetPreloadAsync(List<int> mapIds, System.Action onComplete = null)
	{
		// Waits until no other preload and no in-game generation is running, unless this preload
		// is cancelled first.
		m_isPreloadContinuation = true;
		while ((IsPreloadInGameAsset || IsInGameExec)
			&& m_isPreloadContinuation)
		{
			yield return new WaitForEndOfFrame();
		}

		if(!m_isPreloadContinuation)
		{
			yield break;
		}
		// Both flags stay set until the run completes or any failure or cancellation path clears
		// them.
		IsNotCareInGameError = true;
		IsPreloadInGameAsset = true;

		// Collects every path requested in this run, across all maps, so later batches skip paths
		// already requested.
		List<string> allPaths = new List<string>();

		string path = string.Empty;
		// For each map, in order: stage data, field table, parsed chip list, placement objects,
		// doors, shared chip data and per-chip assets. The two bundles are unloaded before moving
		// to the next map.
		foreach (int mapId in mapIds)
		{
			AssetModel stageDataAsset = null;
			AssetModel fieldTableAsset = null;
			StageData map = null;

			path = AssetModel.StageData.GetAssetPath(mapId);
			allPaths.Add(path);


			// Loads the stage data as a real asset (isAssetLoad true, not a preload) with the
			// manager as owner, because its contents are read below.
			yield return StartCoroutine(LoadRequestAsync(path, this, (asset) =>
			{
				stageDataAsset = asset;
			}, true, false, true));

			 map = stageDataAsset.asset as StageData;
			// Failing to get StageData ends the whole preload, not just this map, and clears all
			// three flags.
			if(null == map)
			{
				this.IsPreloadInGameAsset = false;
				this.IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if(stageDataAsset != null)
				{
				 stageDataAsset.UnloadAssetBundle(true);
				}
				yield break;
			}

			// Waits while NetworkManager reports a connection in progress before starting the next
			// request.
			while (NetworkManager.I.IsConnecting()
				&& m_isPreloadContinuation)
			{
				yield return new WaitForEndOfFrame();
			}
			if(!m_isPreloadContinuation)
			{
				this.IsPreloadInGameAsset = false;
				this.IsNotCareInGameError = false;
				if(stageDataAsset != null)
				{
					stageDataAsset.UnloadAssetBundle(true);
				}
				yield break;
			}

			// The field table path comes from the map's MapChipID.
			path = AssetModel.FieldTable.GetAssetPath(map.MapChipID);
			allPaths.Add(path);

			yield return StartCoroutine(ResourceManager.I.LoadRequestAsync(path, this, (asset) =>
			{
				fieldTableAsset = asset;
			}, true, false, true));

			// The field table must load as a TextAsset, because its text is parsed into chip ids
			// next.
			TextAsset stageMap = fieldTableAsset.asset as TextAsset;
			if(null == stageMap)
			{
				this.IsPreloadInGameAsset = false;
				this.IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if(stageDataAsset != null)
				{
					stageDataAsset.UnloadAssetBundle(true);
				}
				if(fieldTableAsset != null)
				{
				  fieldTableAsset.UnloadAssetBundle(true);
				}
				yield break;
			}

			int stageMapXSize = 0;
			int stageMapZSize = 0;
			// A null chip list ends the preload, just as a missing asset does.
			List<int> mapChips = FieldModel.ParseMapChipData(stageMap.text, out stageMapXSize, out stageMapZSize);
			if(null == mapChips)
			{
				this.IsPreloadInGameAsset = false;
				this.IsNotCareInGameError = false;
				m_isPreloadContinuation = false;
				if(stageDataAsset != null)
				{
					stageDataAsset.UnloadAssetBundle(true);
				}
				if(fieldTableAsset != null)
				{
					fieldTableAsset.UnloadAssetBundle(true);
				}
				yield break;
			}

			while (NetworkManager.I.IsConnecting()
				&& (m_isPreloadContinuation == true))
			{
				yield return new WaitForEndOfFrame();
			}

			if(!m_isPreloadContinuation)
			{
				this.IsPreloadInGameAsset = false;
				this.IsNotCareInGameError = false;
				if(stageDataAsset != null)
				{
					stageDataAsset.UnloadAssetBundle(true);
				}
				if(fieldTableAsset != null)
				{
					fieldTableAsset.UnloadAssetBundle(true);
				}
				yield break;
			}


			//ステージオブジェ
			int index = 0;
			// Objects are taken in batches of PreloadMaxProc. For example, 23 objects give batches
			// of 10, 10 and 3. Paths already in allPaths are skipped, so a batch can be smaller,
			// or even empty.
			while (index < map.Objects.Count)
			{
				List<string> paths = new List<string>();
				for (int pIndex = 0; pIndex < PreloadMaxProc; ++pIndex)
				{
					if (map.Objects.Count <= index)
					{
						break;
					}
					// Reads a prefab id from characters 4 to 11 of the object's name. A name
					// shorter than 12 characters, or non-digits there, makes Substring or
					// int.Parse throw.
					path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(map.Objects[index].name.Substring(4,8)));
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}
					index++;
				}
				allPaths.AddRange(paths);
				// Downloads to the cache only: isAssetLoad is false and isPreload is true, so no
				// asset or table entry is kept and no callback is needed.
				yield return StartCoroutine(ResourceManager.I.LoadRequestAsync(paths, this, null, false, true, true));

				while (NetworkManager.I.IsConnecting()
					&& (m_isPreloadContinuation == true))
				{
					yield return new WaitForEndOfFrame();
				}

				if(!m_isPreloadContinuation)
				{
					this.IsPreloadInGameAsset = false;
					this.IsNotCareInGameError = false;
					if(stageDataAsset != null)
					{
						stageDataAsset.UnloadAssetBundle(true);
					}
					if(fieldTableAsset != null)
					{
						fieldTableAsset.UnloadAssetBundle(true);
					}
					yield break;
				}
			}
			//ステージドア
			index = 0;
			// Doors follow the same batching and skipping rules as the objects above.
			while (index < map.Doors.Count)
			{
				List<string> paths = new List<string>();
				for (int pIndex = 0; pIndex < PreloadMaxProc; ++pIndex)
				{
					if (map.Doors.Count <= index)
					{
						break;
					}
					path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(map.Doors[index].name.Substring(4,8)));
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}
					index++;
				}
				allPaths.AddRange(paths);
				yield return StartCoroutine(ResourceManager.I.LoadRequestAsync(paths, this, null, false, true, true));

				while (NetworkManager.I.IsConnecting()
					&& (m_isPreloadContinuation == true))
				{
					yield return new WaitForEndOfFrame();
				}

				if(!m_isPreloadContinuation)
				{
					this.IsPreloadInGameAsset = false;
					this.IsNotCareInGameError = false;
					if(stageDataAsset != null)
					{
						stageDataAsset.UnloadAssetBundle(true);
					}
					if(fieldTableAsset != null)
					{
						fieldTableAsset.UnloadAssetBundle(true);
					}
					yield break;
				}
			}

			// Removes repeated chip ids while keeping the order in which they first appear.
			List<int> loadMapChips = new List<int>();
			foreach (int chip in mapChips)
			{
				if (loadMapChips.Contains(chip))
				{
					continue;
				}
				loadMapChips.Add(chip);
			}

			// The shared chip data is fetched only when asset bundles are in use.
			if (NetworkManager.UseAssetBundle)
			{
				//マップチップ共通データ
				index = 0;
				while (index < loadMapChips.Count)
				{
					List<string> paths = new List<string>();
					for (int pIndex = 0; pIndex < PreloadMaxProc; ++pIndex)
					{
						if (loadMapChips.Count <= index)
						{
							break;
						}
						// Uses integer division by 10000: chips 120001 and 120050 both give 12, so
						// they share one path, and the allPaths check drops the repeat.
						path = AssetModel.MapChip.GetCommonAssetName(loadMapChips[index] / 10000);
						if(!allPaths.Contains(path))
						{
							paths.Add(path);
						}

						index++;
					}
					allPaths.AddRange(paths);
					yield return StartCoroutine(LoadRequestAsync(paths, this, null, false, true, true));

					while (NetworkManager.I.IsConnecting()
						&& (m_isPreloadContinuation == true))
					{
						yield return new WaitForEndOfFrame();
					}

					if(!m_isPreloadContinuation)
					{
						this.IsPreloadInGameAsset = false;
						this.IsNotCareInGameError = false;
						if(stageDataAsset != null)
						{
							stageDataAsset.UnloadAssetBundle(true);
						}
						if(fieldTableAsset != null)
						{
							fieldTableAsset.UnloadAssetBundle(true);
						}
						yield break;
					}
				}
			}

			//マップチップキャラ
			index = 0;
			while (index < loadMapChips.Count)
			{
				List<string> paths = new List<string>();
				// Takes PARALLE_NUM chips per batch, and each chip adds up to four paths, so one
				// request carries at most 20 paths.
				for (int pIndex = 0; pIndex < PARALLE_NUM; ++pIndex)
				{
					if (loadMapChips.Count <= index)
					{
						break;
					}
					path = AssetModel.MapChip.GetPrefabAssetPath(loadMapChips[index]);
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}

					path = AssetModel.MapChip.GetAttributeTextureAssetPath(loadMapChips[index]);
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}

					path = AssetModel.MapChip.GetMiniMapTextureAssetPath(loadMapChips[index]);
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}

					path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(loadMapChips[index]);
					if(!allPaths.Contains(path))
					{
						paths.Add(path);
					}

					index++;
				}
				allPaths.AddRange(paths);
				yield return StartCoroutine(ResourceManager.I.LoadRequestAsync(paths, this, null, false, true, true));

				while (NetworkManager.I.IsConnecting()
					&& (m_isPreloadContinuation == true))
				{
					yield return new WaitForEndOfFrame();
				}

				if(!m_isPreloadContinuation)
				{
					this.IsPreloadInGameAsset = false;
					this.IsNotCareInGameError = false;
					if(stageDataAsset != null)
					{
						stageDataAsset.UnloadAssetBundle(true);
					}
					if(fieldTableAsset != null)
					{
						fieldTableAsset.UnloadAssetBundle(true);
					}
					yield break;
				}
			}

			// Releases the two bundles loaded for this map before the next map starts.
			if (stageDataAsset != null)
			{
				stageDataAsset.UnloadAssetBundle(true);
			}
			if(fieldTableAsset != null)
			{
				fieldTableAsset.UnloadAssetBundle(true);
			}
		}

		// Normal completion clears all three flags.
		m_isPreloadContinuation = false;
		this.IsPreloadInGameAsset = false;
		this.IsNotCareInGameError = false;
	}

	/// <summary>
	/// インゲームデータ生成をキャンセル
	/// </summary>
	public void CancelInGameGenerateQuest()
	{
		// Clearing this flag makes LoadInGameStageMap return null after its stage data load.
		m_isInGameExecContinuation = false;
		IsNotCareInGameError = false;
		NetworkManager.I.SetPreload(false);
	}
	/// <summary>
	/// Set false by CancelInGameGenerateQuest and read by LoadInGameStageMap.
	/// </summary>
	private bool m_isInGameExecContinuation;

	/// <summary>
	/// インゲームデータ生成リクエスト
	/// <param name="questData">クエストデータ</param>
	/// <param name="onComplete">終了時に呼ばれるコールバック</param>
	/// </summary>
	public void LoadInGameGenerateQuestRequest(QuestGenerateModel.Param questData, bool isIntro = false, System.Action onComplete = null)
	{
		// Runs LoadInGameGenerateQuestAsync as a coroutine on this component.
		StartCoroutine(LoadInGameGenerateQuestAsync(questData, isIntro, onComplete));
	}

	/// <summary>
	/// プレイヤー & ヘルパーのユニットリストを取る
	/// </summary>
	/// <returns>The in game player units.</returns>
	private List<UnitModel.Param> GetInGamePlayerUnits()
	{
		var playerUnits = new List<UnitModel.Param>();

		// In four-player co-op, takes one unit per client, in ClientList order.
		if (Singleton<CoopManager>.I.IsCoop4)
		{
			foreach (var pair in Singleton<CoopManager>.I.ClientList)
			{
				playerUnits.Add(pair.UnitParam);
			}
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			// In two-player co-op, takes every unit of each client.
			foreach (var pair in Singleton<CoopManager>.I.ClientList)
			{
				playerUnits.AddRange(pair.UnitParams);
			}
		}
		else
		{
			// In solo play, takes the current deck's hand units, then the helper if there is one.
			playerUnits.AddRange(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits);

			if (Singleton<GlobalDataManager>.I.m_Helper != null)
			{
				playerUnits.Add(Singleton<GlobalDataManager>.I.m_Helper);
			}
		}

		return playerUnits;
	}


	//フィールドに配置されているMapChipを取得
	private IEnumerator LoadInGameStageMap(QuestGenerateModel.Stage stageData, System.Action<StageData> onComplete)
	{
		// Loads the map's stage data, then makes sure its field table is in the cache, and hands
		// the StageData to onComplete. A missing asset or a cancellation returns null.
		List<string> paths = new List<string>();

		AssetModel stageDataAsset = null;
		string path = AssetModel.StageData.GetAssetPath(stageData.mapId);
		yield return StartCoroutine(LoadRequestAsync(path, this, (retAssets) =>
		{
			stageDataAsset = retAssets;
		}, true, false, true));
		if (stageDataAsset == null || !m_isInGameExecContinuation)
		{
			Util.SafeInvoke(onComplete, null);
			yield break;
		}
		StageData map = stageDataAsset.asset as StageData;
		paths.Clear();
		path = AssetModel.FieldTable.GetAssetPath(map.MapChipID);
		paths.Add(path);

		// Preloads the field table, so it is only downloaded or confirmed cached; it is not loaded
		// here.
		yield return StartCoroutine(LoadRequestAsync(paths, this, null, true, true, true));


		Util.SafeInvoke(onComplete, map);
	}

	//パス一個版の読み込み待ち
	private IEnumerator LoadRequestAsync(string path, UnityEngine.Object owner, System.Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
	{
		// The single-path form of the wait helper. Unlike LoadAsync it does not use the m_IsExec
		// gate, so in-game loads neither wait for public loads nor block them.
		List<string> paths = new List<string>();
		paths.Add(path);

		yield return StartCoroutine(LoadRequestAsync(paths, owner, (AssetsModel assets) =>
		{
			AssetModel asset = !isPreload ? assets.results[path] : null;
			Util.SafeInvoke(onComplete, asset);
		}
		, isAssetLoad, isPreload, isRetry));
	}

	//パスリスト版の読み込み待ち
	private IEnumerator LoadRequestAsync(List<string> paths, UnityEngine.Object owner, System.Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
	{
		// Polls a flag that LoadRequest's callback clears. There is no timeout here, and
		// isCallCompleteBeforeFatal is false.
		bool isLoad = true;
		AssetsModel asset = null;

		this.LoadRequest(paths, owner, (retAsset)=>{
			asset = retAsset;
			isLoad = false;
		}, isAssetLoad, isPreload, isRetry, false);

		while (isLoad)
		{
			yield return new WaitForEndOfFrame();
		}

		Util.SafeInvoke(onComplete, asset);
	}

	//読み込みリクエスト本体
	private void LoadRequest(List<string> paths, UnityEngine.Object owner, System.Action<AssetsModel> onComplete, bool isAssetLoad, bool isPreload, bool isRetry, bool isCallCompleteBeforeFatal = false, bool isNonCacheLoad = false)
	{
		// Duplicate paths are removed. requests then shrinks as each path is satisfied from memory
		// or from the disk cache.
		List<string> requests = paths.Distinct().ToList();
		AssetsModel assets = new AssetsModel();

		// Without asset bundles, every path goes straight to RequestAssets.
		if (NetworkManager.UseAssetBundle)
		{
			// Loops over a copy, because paths are removed from requests inside the loop.
			foreach (string path in requests.ToList())
			{
				int version = NetworkManager.GetAssetVersion(path);
				string cachePath = string.Empty;
				string url = NetworkManager.GetRequestURL(path);
				ResourceInfo info;
				if (this.m_ResourceInfos.TryGetValue(path, out info))
				{
					// A loaded entry with an old version has its disk cache and memory entry
					// dropped, and stays in requests to be downloaded. A matching entry is reused:
					// the owner is added and no request is sent.
					if (info.m_Version != version)
					{
						//バージョン違いは破棄して再取得
						NetworkManager.RemoveCache(path);
						this.RemoveAsset(path);
					}
					else
					{
						//読み込み済み
						requests.Remove(path);
						if (!info.m_Owners.Contains(owner))
						{
							info.m_Owners.Add(owner);
						}
						assets.results.Add(path, info.m_Asset);
					}
				}
				else if (!isNonCacheLoad && NetworkManager.IsVersionCached(url, version, out cachePath))
				{
					// A preload treats a version-matched cache file as done and loads nothing.
					// isNonCacheLoad skips this cache branch entirely.
					if (isPreload)
					{
						requests.Remove(path);
					}
					else
					{
						//キャッシュから読み込み
						AssetModel asset = new AssetModel();
						try
						{
							NetworkManager.I.totalLoadCount++;
							byte[] bytes = File.ReadAllBytes(cachePath);
							// Builds the bundle synchronously from the file's bytes. When asset
							// loading is asked for, the named asset is loaded and then
							// Unload(false) frees the bundle data but keeps the loaded object.
							asset.assetBundle = AssetBundle.CreateFromMemoryImmediate(bytes);
							if (isAssetLoad)
							{
								asset.asset = asset.assetBundle.Load(NetworkManager.PathToName(path));
								asset.assetBundle.Unload(false);
								asset.version = version;
							}
						}
						catch
						{
							// An unreadable or corrupt cache file is deleted, and the path stays
							// in requests so it is downloaded instead.
							NetworkManager.RemoveCache(path);
							continue;
						}
						requests.Remove(path);
						assets.results.Add(path, asset);
						this.AddAsset(path, asset, owner);
					}
				}
			}
		}

		if (!requests.Any())
		{
			Util.SafeInvoke(onComplete, assets);
		}

		// Passes a null name when only downloading, so NetworkManager fetches the bundle without
		// loading an asset from it.
		List<string> names = requests.Select(path => isAssetLoad ? NetworkManager.PathToName(path) : null).ToList();
		NetworkManager.I.RequestAssets(requests, names, (AssetsModel ret) =>
		{
			// A preload answers with an empty model and stores nothing in the table.
			if (isPreload)
			{
				Util.SafeInvoke(onComplete, new AssetsModel());
				return;
			}

			foreach (string path in requests)
			{
				// Each downloaded result goes through AddAsset. If a valid entry already exists,
				// the stored asset is kept, and the result holds that stored asset.
				ResourceInfo info = this.AddAsset(path, ret.results[path], owner);
				assets.results[path] = info.m_Asset;
				if (!info.IsValid())
				{
					// Only the error code of the last failing path is kept.
					assets.Error = info.GetErrorCode();
				}
			}

			// All results, including those reused earlier in this call, must be free of errors for
			// a plain success.
			if (assets.results.All(row => row.Value.Error == App.Network.Error.None))
			{
				Util.SafeInvoke(onComplete, assets);
			}
			else if (!isRetry)
			{
				Util.SafeInvoke(onComplete, assets);
			}
			else if (Singleton<UIManager>.IsValid())
			{
				//リトライ確認
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result result) =>
				{
					// Yes repeats the whole request with the original paths. Paths that succeeded
					// before are now found in the table. No goes to the Fatal scene, calling the
					// callback first only when isCallCompleteBeforeFatal is set.
					if (result == Dialog.Result.Yes)
					{
						this.LoadRequest(paths, owner, onComplete, isAssetLoad, false, true, isCallCompleteBeforeFatal, isNonCacheLoad);
					}
					else
					{
						if (isCallCompleteBeforeFatal)
						{
							Util.SafeInvoke(onComplete, assets);
						}
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// Without a UIManager there is no dialog: the Fatal scene starts and the callback
				// is not called.
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		}, isPreload);
	}

	/// 読み込み済みアセットを取得
	public UnityEngine.Object Load(string path)
	{
		// Returns only what is already in the table; this never triggers a load.
		if (!this.m_ResourceInfos.ContainsKey(path))
		{
			return null;
		}

		AssetModel asset = this.m_ResourceInfos[path].m_Asset;
		// Entries stored without an asset, but with a bundle, get the named asset loaded from the
		// bundle on first access.
		if (asset.asset == null && asset.assetBundle != null)
		{
			asset.asset = asset.assetBundle.Load(NetworkManager.PathToName(path));
		}
		return asset.asset;
	}

	/// 読み込み済みアセットを型指定で取得
	public T Load<T>(string path) where T : UnityEngine.Object
	{
		return this.Load(path) as T;
	}

	/// 読み込み済みアセットからコンポーネントを取得
	public T LoadComponent<T>(string path) where T : Component
	{
		// Returns null when the path is not loaded or the asset is not a GameObject.
		GameObject obj = this.Load(path) as GameObject;
		if (obj != null)
		{
			return obj.GetComponent<T>();
		}
		return null;
	}

	/// ダウンロードが必要なサイズを取得
	public int GetDownloadSize(List<string> paths)
	{
		// Without asset bundles nothing needs downloading.
		if (!NetworkManager.UseAssetBundle)
		{
			return 0;
		}

		List<string> requests = paths.Distinct().ToList();
		long size = 0L;
		for (int i = 0; i < requests.Count; i++)
		{
			string path = requests[i];
			NetworkManager.AssetBundleInfo bundleInfo = NetworkManager.GetAssetBundleInfo(path);
			ResourceInfo info;
			// A loaded entry counts toward the size only when its version differs from the bundle
			// info.
			if (this.m_ResourceInfos.TryGetValue(path, out info))
			{
				if (info.m_Version != bundleInfo.version)
				{
					size += bundleInfo.size;
				}
			}
			else
			{
				string cachePath = string.Empty;
				string url = NetworkManager.GetRequestURL(path);
				// An unloaded path counts unless the current version is already on disk.
				if (!NetworkManager.IsVersionCached(url, bundleInfo.version, out cachePath))
				{
					size += bundleInfo.size;
				}
			}
		}

		// The sum is kept as a long and capped: a total of 3,000,000,000 bytes returns 2147483647.
		if (int.MaxValue < size)
		{
			size = int.MaxValue;
		}
		return (int)size;
	}

	/// アセットバンドルをまとめてダウンロード
	public IEnumerator DownloadBundles(string[] paths, UnityEngine.Object owner, int parallelNum = PARALLE_NUM, bool ignoreLoadError = false)
	{
		if (!NetworkManager.UseAssetBundle)
		{
			yield break;
		}

		List<string> tmp = new List<string>();
		// Gathers uncached paths into batches of parallelNum. A batch is sent when it is full or
		// at the last path, so a final batch can be smaller or empty; an empty one returns from
		// LoadAsync at once.
		for (int i = 0; i < paths.Length; i++)
		{
			if (!NetworkManager.IsCached(paths[i]))
			{
				tmp.Add(paths[i]);
			}

			if (tmp.Count >= parallelNum || i >= paths.Length - 1)
			{
				bool hasError = false;
				do
				{
					hasError = false;
					// Downloads to the cache only (no asset loading, preload mode) and goes
					// through LoadAsync's m_IsExec gate.
					yield return StartCoroutine(LoadAsync(tmp, owner, (AssetsModel asset) => { }, false, true, true, false));

					// Success is judged by checking whether each path is now cached; the first
					// miss counts as an error unless ignoreLoadError is set.
					foreach (string p in tmp)
					{
						if (!NetworkManager.IsCached(p))
						{
							hasError = true;
							if (ignoreLoadError)
							{
								hasError = false;
							}
							break;
						}
					}

					// On an error, asks the user whether to retry. Yes ends the wait below and the
					// do-while sends the same batch again.
					if (hasError)
					{
						bool waiting = true;
						if (Singleton<UIManager>.IsValid())
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.AssetNotFound, (Dialog.Result result) =>
							{
								if (result == Dialog.Result.Yes)
								{
									waiting = false;
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}

						while (waiting)
						{
							yield return null;
						}
					}
				} while (hasError);

				tmp.Clear();
			}
		}
	}

	/// キャッシュ済みアセットバンドルを読み込む
	public IEnumerator PreloadBundles(string[] paths, UnityEngine.Object owner)
	{
		// Loads cached bundles synchronously through LoadBundleFromCache. After every
		// PreloadMaxProc paths that were not already loaded, it waits one frame, and paths missing
		// from the cache count toward that number too.
		int cnt = 0;
		for (int i = 0; i < paths.Length; i++)
		{
			string path = paths[i];
			if (this.IsLoaded(path))
			{
				continue;
			}

			AssetModel asset;
			if (NetworkManager.I.LoadBundleFromCache(path, out asset))
			{
				this.AddAsset(path, asset, owner);
			}

			cnt++;
			if (cnt >= PreloadMaxProc)
			{
				yield return null;
				cnt = 0;
			}
		}
	}

	/// キャッシュ済みアセットバンドルを非同期で読み込む
	public void PreloadBundleAsync(string[] paths, UnityEngine.Object owner)
	{
		// Without asset bundles nothing is queued.
		if (!NetworkManager.UseAssetBundle)
		{
			return;
		}

		foreach (string path in paths)
		{
			this.preloadRequests.Enqueue(new KeyValuePair<string, UnityEngine.Object>(path, owner));
		}

		// Starts only enough workers to bring the running count up to PreloadMaxProc. For example,
		// with 3 running it starts 7. StartCoroutine runs each one up to its first yield, so the
		// count rises during this loop.
		int procNum = PreloadMaxProc - this.m_preloadProcCount;
		for (int i = 0; i < procNum; i++)
		{
			StartCoroutine(PreloadProc());
		}
	}

	/// プリロード中か
	public bool IsPreloading()
	{
		return this.m_preloadProcCount > 0;
	}

	private IEnumerator PreloadProc()
	{
		// Exits before counting itself if the pool is already over its limit.
		if (this.m_preloadProcCount > PreloadMaxProc)
		{
			yield break;
		}

		this.m_preloadProcCount++;
		// Each worker takes requests until the shared queue is empty, then lowers the count and
		// ends.
		while (this.preloadRequests.Any())
		{
			KeyValuePair<string, UnityEngine.Object> request = this.preloadRequests.Dequeue();
			string path = request.Key;
			UnityEngine.Object owner = request.Value;
			// Requests whose owner has been destroyed are dropped.
			if (!owner)
			{
				continue;
			}

			// If the path is already loaded and valid, only the owner is added.
			if (this.AddAssetOwner(path, owner))
			{
				continue;
			}

			string url = NetworkManager.GetRequestURL(path);
			int version = NetworkManager.GetAssetVersion(path);
			string cachePath;
			bool isCached = NetworkManager.IsVersionCached(url, version, out cachePath);
			// Only paths already cached at the current version are loaded; anything else is
			// skipped without a download.
			if (!isCached)
			{
				continue;
			}

			url = "file://" + cachePath;
			using (WWW www = new WWW(url))
			{
				NetworkManager.I.totalLoadCount++;
				while (!www.isDone)
				{
					yield return 0;
					// Stops waiting once the owner is destroyed, and the request is then dropped.
					if (!owner)
					{
						break;
					}
				}

				if (!owner)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(www.error))
				{
					continue;
				}
				// Checks again, because another worker or load may have added this path during the
				// wait.
				if (this.AddAssetOwner(path, owner))
				{
					continue;
				}

				AssetBundle assetBundle = www.assetBundle;
				if (!assetBundle)
				{
					continue;
				}

				string assetName = NetworkManager.PathToName(path);
				// Loads the named asset, then frees the bundle data while keeping the loaded
				// object.
				UnityEngine.Object asset = assetBundle.Load(assetName);
				assetBundle.Unload(false);

				AssetModel model = new AssetModel();
				model.assetBundle = assetBundle;
				model.asset = asset;
				model.version = version;
				this.AddAsset(path, model, owner);
			}
		}
		this.m_preloadProcCount--;
	}

	/// 読み込み済みか
	public bool IsLoaded(string path)
	{
		return this.GetAssetModel(path) != null;
	}

	/// アセットを即時取得（キャッシュにあれば読み込む）
	public AssetModel GetAssetModelImmediate(string path, UnityEngine.Object owner)
	{
		// Returns the stored model if there is one; otherwise loads synchronously from the disk
		// cache and stores it under this owner.
		AssetModel asset = this.GetAssetModel(path);
		if (asset != null)
		{
			return asset;
		}

		if (NetworkManager.UseAssetBundle)
		{
			bool isLoaded = NetworkManager.I.LoadBundleFromCache(path, out asset);
			if (isLoaded)
			{
				this.AddAsset(path, asset, owner);
				return asset;
			}
		}
		return null;
	}

	/// 読み込み済みアセットを取得
	public AssetModel GetAssetModel(string path)
	{
		ResourceInfo info;
		this.m_ResourceInfos.TryGetValue(path, out info);
		return info == null ? null : info.m_Asset;
	}

	/// 所有者が持つリソース一覧を取得
	public Dictionary<string, ResourceInfo> GetResourceInfos(UnityEngine.Object owner)
	{
		// Returns a new dictionary of the entries that list this owner.
		Dictionary<string, ResourceInfo> infos = new Dictionary<string, ResourceInfo>();
		foreach (KeyValuePair<string, ResourceInfo> item in this.m_ResourceInfos)
		{
			if (item.Value.m_Owners.Contains(owner))
			{
				infos.Add(item.Key, item.Value);
			}
		}
		return infos;
	}

	/// アセットを解放
	public int Unload(string path, UnityEngine.Object owner)
	{
		List<string> paths = new List<string>();
		paths.Add(path);
		return this.Unload(paths, owner);
	}

	/// アセットを解放
	public int Unload(List<string> paths, UnityEngine.Object owner)
	{
		int count = 0;
		foreach (string path in paths)
		{
			if (!this.m_ResourceInfos.ContainsKey(path))
			{
				continue;
			}
			// Removes this owner, then sweeps the whole table, so other ownerless entries are
			// freed too. The returned count is the number of paths found, not the number of assets
			// freed.
			this.m_ResourceInfos[path].m_Owners.Remove(owner);
			this.CheckRemoveAllAsset(false);
			count++;
		}
		return count;
	}

	/// 所有者の持つアセットをすべて解放
	public int Unload(UnityEngine.Object owner)
	{
		// Collects the paths first, because Unload can remove entries from the table.
		List<string> paths = new List<string>();
		foreach (KeyValuePair<string, ResourceInfo> item in this.m_ResourceInfos)
		{
			if (item.Value.m_Owners.Contains(owner))
			{
				paths.Add(item.Key);
			}
		}
		return this.Unload(paths, owner);
	}

	/// 読み込み済みアセットに所有者を追加
	public bool AddAssetOwner(string path, UnityEngine.Object owner)
	{
		// Returns true only when a valid entry exists and now lists this owner. Callers use false
		// to mean a load is still needed.
		ResourceInfo info;
		if (!this.m_ResourceInfos.TryGetValue(path, out info))
		{
			return false;
		}
		if (!info.IsValid())
		{
			return false;
		}
		if (!info.m_Owners.Contains(owner))
		{
			info.m_Owners.Add(owner);
		}
		return true;
	}

	/// <summary>
	/// Creates the entry if it is missing, stores the asset only if the current one is invalid, and
	/// adds the owner once. The returned entry may therefore hold an earlier asset rather than the
	/// one passed in.
	/// </summary>
	private ResourceInfo AddAsset(string path, AssetModel asset, UnityEngine.Object owner)
	{
		ResourceInfo info;
		if (!this.m_ResourceInfos.TryGetValue(path, out info))
		{
			info = new ResourceInfo();
			this.m_ResourceInfos.Add(path, info);
		}
		if (!info.IsValid())
		{
			info.m_Asset = asset;
		}
		if (!info.m_Owners.Contains(owner))
		{
			info.m_Owners.Add(owner);
		}
		return info;
	}

	/// <summary>
	/// Unloads the bundle together with its loaded objects, clears the owners and removes the
	/// entry.
	/// </summary>
	private void RemoveAsset(string path)
	{
		if (this.m_ResourceInfos.ContainsKey(path))
		{
			AssetModel asset = this.m_ResourceInfos[path].m_Asset;
			asset.UnloadAssetBundle(true);
			this.m_ResourceInfos[path].m_Owners.Clear();
			this.m_ResourceInfos.Remove(path);
		}
	}

	/// <summary>
	/// Removes the entry when it has no owners left, or unconditionally when isForce is set.
	/// Returns whether it was removed.
	/// </summary>
	private bool CheckRemoveAsset(string path, bool isForce = false)
	{
		if (this.m_ResourceInfos.ContainsKey(path))
		{
			//破棄済みの所有者を除去
			this.m_ResourceInfos[path].m_Owners.Remove(null);
			if (!isForce && this.m_ResourceInfos[path].m_Owners.Count > 0)
			{
				return false;
			}
			this.RemoveAsset(path);
			return true;
		}
		return false;
	}

	/// 所有者のいないアセットをすべて解放
	public int CheckRemoveAllAsset(bool isForce = false)
	{
		int count = 0;
		// Copies the keys first, because entries are removed while looping.
		List<string> keys = this.m_ResourceInfos.Keys.ToList();
		foreach (string path in keys)
		{
			count += this.CheckRemoveAsset(path, isForce) ? 1 : 0;
		}
		return count;
	}
}
