/*
 * Singleton that posts JSON to the API host and downloads versioned asset bundles from the image
 * host, caching them on disk. API calls run as coroutines that poll a Task from Post, which
 * serializes the body, sends the token cookie, stores any new token from Set-Cookie, and turns
 * failures into a model with Error set. RequestCoroutine applies a successful model before calling
 * back. Downloads go through RequestAssetsCoroutine, which writes each bundle to the cache under
 * its escaped URL plus version and feeds the counters and byte totals behind the progress getters.
 * Awake copies the inspector hosts into static properties, which the static helpers read.
 */
using App.Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// 通信管理クラス
/// APIはAPP_HOSTへJSONをPOSTし、返ってきたJSONをモデルに反映する
/// アセットバンドルはIMG_HOSTから取得し、バージョン付きでキャッシュする
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
	/// <summary>アセットバンドルのバージョンとサイズ</summary>
	public struct AssetBundleInfo
	{
		public int version;
		public int size;

		public AssetBundleInfo(int version, int size)
		{
			this.version = version;
			this.size = size;
		}
	}

	/// <summary>アセットバージョン一覧ファイルの置き場所</summary>
	private const string ASSET_VERSION_DIR = "AssetVersion/";

	// トークンのクッキーは自分で送る（m_Token）: 受け取ったクッキーを溜めて送り直さない
	private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler() { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };

	/// <summary>
	/// IncludeFields is needed because the models expose public fields; AllowReadingFromString lets
	/// a quoted number such as "12" fill an int field.
	/// </summary>
	private static readonly JsonSerializerOptions s_JsonOptions = new JsonSerializerOptions() {
		IncludeFields = true,
		NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
		AllowTrailingCommas = true,
		ReadCommentHandling = JsonCommentHandling.Skip,
		Converters = { new XorIntConverter(), new XorFloatConverter() },
	};

	/// <summary>XorIntはJSONではただの数値</summary>
	private class XorIntConverter : System.Text.Json.Serialization.JsonConverter<XorInt>
	{
		public override XorInt Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// A string token such as "42" is parsed; a non-numeric string throws, which Post
			// reports as DecodeFailed. The int result relies on XorInt converting implicitly from
			// int.
			return reader.TokenType == JsonTokenType.String ? int.Parse(reader.GetString()) : reader.GetInt32();
		}

		public override void Write(Utf8JsonWriter writer, XorInt value, JsonSerializerOptions options)
		{
			writer.WriteNumberValue(value.value);
		}
	}

	/// <summary>XorFloatはJSONではただの数値</summary>
	private class XorFloatConverter : System.Text.Json.Serialization.JsonConverter<XorFloat>
	{
		public override XorFloat Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// The invariant culture keeps "1.5" parsing the same on devices whose locale uses a
			// comma as the decimal separator.
			return reader.TokenType == JsonTokenType.String ? float.Parse(reader.GetString(), System.Globalization.CultureInfo.InvariantCulture) : reader.GetSingle();
		}

		public override void Write(Utf8JsonWriter writer, XorFloat value, JsonSerializerOptions options)
		{
			writer.WriteNumberValue(value.value);
		}
	}

	[SerializeField]
	private string m_AppHost = string.Empty;	// APIサーバー（末尾は/）
	[SerializeField]
	private string m_ImgHost = string.Empty;	// アセット・画像サーバー（末尾は/）
	[SerializeField]
	private bool m_UseAssetBundle = true;

	/// <summary>
	/// Null until Awake runs; Post then fails building the Uri and reports InvalidURL.
	/// </summary>
	public static string APP_HOST { get; private set; }
	public static string IMG_HOST { get; private set; }
	public static bool UseAssetBundle { get; private set; }

	/// <summary>アセットバンドルのキャッシュ先</summary>
	public static string CacheDirectory { get { return Path.Combine(Application.persistentDataPath, "AssetCache"); } }
	/// <summary>以前のバージョンのキャッシュ先</summary>
	public static string OldCacheDirectory { get { return Path.Combine(Application.persistentDataPath, "cache"); } }
	public static bool HasOldCacheDirectory { get { return Directory.Exists(OldCacheDirectory); } }

	/// <summary>
	/// In the code here only LeaveSession writes this.
	/// </summary>
	public bool m_IsOnlineMode;
	/// <summary>
	/// Post fills this from the account when it is empty, and overwrites it, along with
	/// m_TokenTemp, whenever a token cookie arrives.
	/// </summary>
	public string m_Token;		// 通信に使うトークン
	public string m_TokenTemp;	// サーバーから新しく発行されたトークン（セーブされるまでの一時置き場）

	/// <summary>
	/// Incremented only for downloads, never reset here, so it moves together with
	/// totalDownloadCount.
	/// </summary>
	public int requestCompleteNum;	// 取得し終えたアセット数
	public int totalLoadCount;		// キャッシュから読み込んだ数
	public int totalDownloadCount;	// ダウンロードした数

	/// <summary>
	/// Counts API calls in flight, while m_LoadingNum counts running asset coroutines; IsConnecting
	/// is true while either is above 0.
	/// </summary>
	private int m_ConnectingNum;
	private int m_LoadingNum;
	/// <summary>
	/// One flag is shared by every preload; clearing it through SetPreload(false) cancels each path
	/// that a running preload has not started yet.
	/// </summary>
	private bool m_IsPreload;

	/// <summary>
	/// Reset at the start of every asset request and shared by all running requests.
	/// </summary>
	private long m_DownloadSizeTotal;
	private long m_DownloadSizeProgress;
	private bool m_IsShowTotalDownloadSize;
	private long m_ShowTotalSize;
	private long m_ShowTotalProgress;

	protected override void Awake()
	{
		base.Awake();
		APP_HOST = m_AppHost;
		IMG_HOST = m_ImgHost;
		UseAssetBundle = m_UseAssetBundle;
	}

	#region API

	public void Request<TSend, TModel>(string url, TSend send, Action<TModel> callBack, string cacheCheck = "") where TModel : BaseModel
	{
		// The coroutine runs on this component, so the callback fires on the main thread after the
		// request finishes.
		StartCoroutine(RequestCoroutine(url, send, callBack, cacheCheck));
	}

	public void Request<TModel>(string url, Action<TModel> callBack, string cacheCheck = "") where TModel : BaseModel
	{
		// Passes null as the body, which Post sends as {}.
		StartCoroutine(RequestCoroutine<object, TModel>(url, null, callBack, cacheCheck));
	}

	public IEnumerator RequestCoroutine<TModel>(string url, Action<TModel> callBack, string cacheCheck = "") where TModel : BaseModel
	{
		return RequestCoroutine<object, TModel>(url, null, callBack, cacheCheck);
	}

	/// <summary>
	/// リクエストを送り、応答をモデルにして返す
	/// cacheCheck: アイテムキャッシュファイルの更新チェック対象（空ならスキップ）
	/// </summary>
	public IEnumerator RequestCoroutine<TSend, TModel>(string url, TSend send, Action<TModel> callBack, string cacheCheck = "") where TModel : BaseModel
	{
		m_ConnectingNum++;
		Task<TModel> task = Post<TModel>(url, send);
		// Polling once per frame brings the result back to the main thread, because Post uses
		// ConfigureAwait(false) and may finish on a pool thread.
		while (!task.IsCompleted)
		{
			yield return null;
		}
		m_ConnectingNum--;

		TModel ret = task.Result;
		// Failed models reach the callback without Apply, and so do models with SkipResponse set.
		if (!ret.SkipResponse && ret.Error == Error.None)
		{
			ret.Apply();
		}
		if (callBack != null)
		{
			callBack(ret);
		}
	}

	/// <summary>
	/// 通信エラーのときはリトライ確認を出すリクエスト（リトライしない場合はonFatal）
	/// </summary>
	public void RetriableRequest<TSend, TModel>(string url, TSend send, Action<TModel> callBack, Action onFatal, string cacheCheck = "") where TModel : BaseModel
	{
		// Only the communication errors in IsCommunicationError open a dialog; any other result,
		// success or not, goes straight to callBack. Each Yes re-sends the same url and body with
		// no limit, and without a UIManager the call goes straight to onFatal.
		Request<TSend, TModel>(url, send, (TModel ret) => {
			if (!IsCommunicationError(ret.Error))
			{
				callBack(ret);
				return;
			}
			if (!Singleton<UIManager>.IsValid())
			{
				Util.SafeInvoke(onFatal);
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result result) => {
				if (result == Dialog.Result.Yes)
				{
					RetriableRequest(url, send, callBack, onFatal, cacheCheck);
				}
				else
				{
					Util.SafeInvoke(onFatal);
				}
			});
		}, cacheCheck);
	}

	/// <summary>通信中か</summary>
	public bool IsConnecting()
	{
		return m_ConnectingNum > 0 || m_LoadingNum > 0;
	}

	/// <summary>協力プレイのセッションから抜ける</summary>
	public void LeaveSession()
	{
		m_IsOnlineMode = false;
	}

	private static bool IsCommunicationError(Error error)
	{
		// InvalidURL, EmptyRecord and Unknown are not listed, so they reach callBack rather than
		// the retry dialog.
		return error == Error.TimeOut || error == Error.NotConnectInternet || error == Error.DetectHttpError || error == Error.DecodeFailed;
	}

	private async Task<TModel> Post<TModel>(string url, object send) where TModel : BaseModel
	{
		// Runs before the first await, so the token is picked up on the calling thread.
		if (string.IsNullOrEmpty(m_Token) && Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Account != null)
		{
			m_Token = Singleton<GlobalDataManager>.I.m_Account.token;
		}

		Error error = Error.None;
		string text = null;
		try
		{
			// The runtime type is serialized, so fields declared on a subclass are included.
			string body = send == null ? "{}" : JsonSerializer.Serialize(send, send.GetType(), s_JsonOptions);
			// Relative resolution: a host ending in api/ keeps that segment, while one without the
			// trailing slash has it replaced by url's first segment, which is why the host must
			// end with a slash.
			using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(APP_HOST), url)))
			{
				request.Content = new StringContent(body, Encoding.UTF8, "application/json");
				if (!string.IsNullOrEmpty(m_Token))
				{
					// Sent by hand because the handler has UseCookies off.
					request.Headers.Add("Cookie", "token=" + m_Token);
				}
				using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					IEnumerable<string> cookies;
					if (response.Headers.TryGetValues("Set-Cookie", out cookies))
					{
						foreach (string cookie in cookies)
						{
							if (cookie.StartsWith("token=", StringComparison.Ordinal))
							{
								// From "token=abc; Path=/", Substring(6) gives "abc; Path=/" and
								// the split keeps "abc"; this happens before the status check, so
								// an error response can still replace the token.
								m_Token = m_TokenTemp = cookie.Substring(6).Split(';')[0];
							}
						}
					}
					// Any non-2xx status becomes DetectHttpError, and the body is not read.
					if (response.IsSuccessStatusCode)
					{
						text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					}
					else
					{
						error = Error.DetectHttpError;
					}
				}
			}
		}
		catch (TaskCanceledException)
		{
			// HttpClient reports its 30-second timeout this way.
			error = Error.TimeOut;
		}
		catch (HttpRequestException)
		{
			error = Error.NotConnectInternet;
		}
		catch (UriFormatException)
		{
			error = Error.InvalidURL;
		}
		catch (ArgumentNullException)
		{
			// Raised when APP_HOST is still null before Awake.
			error = Error.InvalidURL;
		}
		catch (Exception)
		{
			error = Error.Unknown;	// 送信パラメータを JSON にできなかった等
		}

		if (error == Error.None)
		{
			try
			{
				// A body of null deserializes to null, giving EmptyRecord; malformed or empty text
				// throws, giving DecodeFailed.
				TModel model = (TModel)JsonSerializer.Deserialize(text, typeof(TModel), s_JsonOptions);
				if (model != null)
				{
					return model;
				}
				error = Error.EmptyRecord;
			}
			catch (Exception)
			{
				error = Error.DecodeFailed;
			}
		}

		// nonPublic true allows models whose parameterless constructor is not public; only Error
		// is set, and the other fields keep their initializer values.
		TModel failed = (TModel)Activator.CreateInstance(typeof(TModel), true);
		failed.Error = error;
		return failed;
	}

	#endregion

	#region アセット

	/// <summary>パスからアセット名（バンドル内の名前）を作る</summary>
	public static string PathToName(string path)
	{
		// "Area/Effect/fx.prefab" becomes "Area_Effect_fx.prefab", the asset name used inside the
		// bundle.
		return path.Replace('/', '_');
	}

	/// <summary>アセットの取得先URL</summary>
	public static string GetRequestURL(string path)
	{
		// Plain concatenation, so IMG_HOST must end with a slash.
		return IMG_HOST + path;
	}

	/// <summary>種類ごとのアセットバージョン一覧ファイルのパス</summary>
	public static string GetAssetVersionPath(string name)
	{
		// The name "weapon" gives AssetVersion/weapon.txt.
		return ASSET_VERSION_DIR + name + ".txt";
	}

	public static AssetBundleInfo GetAssetBundleInfo(string path)
	{
		if (!Singleton<GlobalDataManager>.IsValid())
		{
			return new AssetBundleInfo();
		}
		// Without GlobalDataManager, version and size both come back 0.
		if (path.StartsWith(ASSET_VERSION_DIR, StringComparison.Ordinal))
		{
			// 一覧ファイル自体のバージョンはサーバーから届いた情報を使う
			BaseModel.AssetVersionInfo versionInfo = Singleton<GlobalDataManager>.I.FindBundleVersionInfo(Path.GetFileNameWithoutExtension(path));
			return versionInfo == null ? new AssetBundleInfo() : new AssetBundleInfo(versionInfo.version, versionInfo.size);
		}
		// path is this method's own copy, so a rewrite made through ref never reaches the caller.
		return Singleton<GlobalDataManager>.I.SearchAssetBundleInfo(ref path);
	}

	public static int GetAssetVersion(string path)
	{
		return GetAssetBundleInfo(path).version;
	}

	private static string GetCacheName(string url)
	{
		// Escaping the whole URL turns / and : into % sequences, giving one flat file name.
		return Uri.EscapeDataString(url);
	}

	/// <summary>指定バージョンがキャッシュ済みか</summary>
	public static bool IsVersionCached(string url, int version, out string cachePath)
	{
		// Version 7 gives the file name <escaped url>.7 inside CacheDirectory.
		cachePath = Path.Combine(CacheDirectory, GetCacheName(url) + "." + version);
		return File.Exists(cachePath);
	}

	public static bool IsVersionCached(string url, int version)
	{
		string cachePath;
		return IsVersionCached(url, version, out cachePath);
	}

	/// <summary>最新バージョンがキャッシュ済みか</summary>
	public static bool IsCached(string path)
	{
		// An asset with no version info checks for the .0 file.
		return IsVersionCached(GetRequestURL(path), GetAssetVersion(path));
	}

	/// <summary>キャッシュを（全バージョン）削除</summary>
	public static void RemoveCache(string path)
	{
		if (!Directory.Exists(CacheDirectory))
		{
			return;
		}
		// The ".*" pattern deletes every cached version of this URL.
		foreach (string file in Directory.GetFiles(CacheDirectory, GetCacheName(GetRequestURL(path)) + ".*"))
		{
			File.Delete(file);
		}
	}

	/// <summary>キャッシュ済みのアセットバンドルを読み込む</summary>
	public bool LoadBundleFromCache(string path, out AssetModel asset)
	{
		asset = null;
		int version = GetAssetVersion(path);
		string cachePath;
		if (!IsVersionCached(GetRequestURL(path), version, out cachePath))
		{
			return false;
		}
		totalLoadCount++;
		asset = new AssetModel();
		// Reads only the current version's file; the load counter moves only on a cache hit.
		asset.assetBundle = AssetBundle.CreateFromMemoryImmediate(File.ReadAllBytes(cachePath));
		asset.asset = asset.assetBundle.Load(PathToName(path));
		// Unload(false) frees the bundle data but keeps the object already loaded.
		asset.assetBundle.Unload(false);
		asset.version = version;
		return true;
	}

	/// <summary>アセットバンドルをダウンロードする（namesの要素がnullのものはアセットを取り出さない）</summary>
	public void RequestAssets(List<string> paths, List<string> names, Action<AssetsModel> onComplete, bool isPreload)
	{
		// The argument order differs from the coroutine's: names comes second here and third
		// there.
		StartCoroutine(RequestAssetsCoroutine(paths, onComplete, names, isPreload));
	}

	public IEnumerator RequestAssetsCoroutine(List<string> paths, Action<AssetsModel> onComplete, List<string> names = null, bool isPreload = false)
	{
		AssetsModel ret = new AssetsModel();
		if (isPreload)
		{
			m_IsPreload = true;
		}
		m_LoadingNum++;
		// Sizes are summed before any download, so sizes 100 and 300 give a total of 400, while
		// progress grows by the byte counts actually received.
		m_DownloadSizeTotal = 0;
		m_DownloadSizeProgress = 0;
		foreach (string path in paths)
		{
			m_DownloadSizeTotal += GetAssetBundleInfo(path).size;
		}

		for (int i = 0; i < paths.Count; i++)
		{
			string path = paths[i];
			AssetModel asset = new AssetModel();
			ret.results[path] = asset;
			// Each path is checked before it starts, so cancelling marks every remaining path
			// ForceTimeOut, while finished ones stay cached.
			if (isPreload && !m_IsPreload)
			{
				// プリロードがキャンセルされた
				asset.Error = Error.ForceTimeOut;
				continue;
			}

			string url = GetRequestURL(path);
			int version = GetAssetVersion(path);
			using (WWW www = new WWW(url))
			{
				while (!www.isDone)
				{
					yield return null;
				}
				// A failed path does not stop the loop; ret.Error keeps the last failure's code.
				if (!string.IsNullOrEmpty(www.error))
				{
					asset.Error = Error.DetectAssetHttpError;
					ret.Error = asset.Error;
					continue;
				}

				byte[] bytes = www.bytes;
				string cachePath;
				// Older versions are deleted first, so each URL keeps one version on disk.
				RemoveCache(path);
				// Called only to build cachePath; its return value is ignored.
				IsVersionCached(url, version, out cachePath);
				Directory.CreateDirectory(CacheDirectory);
				File.WriteAllBytes(cachePath, bytes);
				totalDownloadCount++;
				requestCompleteNum++;
				m_DownloadSizeProgress += bytes.Length;
				if (m_IsShowTotalDownloadSize)
				{
					m_ShowTotalProgress += bytes.Length;
				}

				// A preload only fills the disk cache; no bundle is loaded and the version stays
				// 0.
				if (!isPreload)
				{
					// When names is given it needs an entry for every path; a null entry creates
					// the bundle but loads nothing and leaves it loaded.
					string name = names == null ? PathToName(path) : names[i];
					asset.assetBundle = AssetBundle.CreateFromMemoryImmediate(bytes);
					if (name != null)
					{
						asset.asset = asset.assetBundle.Load(name);
						asset.assetBundle.Unload(false);
					}
					asset.version = version;
				}
			}
		}

		m_LoadingNum--;
		if (isPreload)
		{
			m_IsPreload = false;
		}
		if (onComplete != null)
		{
			onComplete(ret);
		}
	}

	public void SetPreload(bool isPreload)
	{
		// Setting false while a preload runs cancels the paths it has not started.
		m_IsPreload = isPreload;
	}

	public bool IsPreload()
	{
		return m_IsPreload;
	}

	/// <summary>アセットを読み込み中か</summary>
	public bool IsLoading()
	{
		return m_LoadingNum > 0;
	}

	#endregion

	#region ダウンロードサイズ表示

	public void StartShowTotalDownloadSize(int size)
	{
		m_IsShowTotalDownloadSize = true;
		// Until FinishShowTotalDownloadSize, the size getters report this caller-given total and a
		// progress that adds up bytes across every asset request.
		m_ShowTotalSize = size;
		m_ShowTotalProgress = 0;
	}

	public void FinishShowTotalDownloadSize()
	{
		m_IsShowTotalDownloadSize = false;
	}

	public bool IsShowTotalDownloadSize()
	{
		return m_IsShowTotalDownloadSize;
	}

	/// <summary>ダウンロード中のアセットのサイズが分かっているか</summary>
	public bool IsShowDownloadSize()
	{
		return m_LoadingNum > 0 && m_DownloadSizeTotal > 0;
	}

	public int GetDownloadSizeTotal()
	{
		// Capped before the cast, so 3,000,000,000 bytes reads as 2,147,483,647.
		return (int)Math.Min(int.MaxValue, m_IsShowTotalDownloadSize ? m_ShowTotalSize : m_DownloadSizeTotal);
	}

	public int GetDownloadSizeProgress()
	{
		return (int)Math.Min(int.MaxValue, m_IsShowTotalDownloadSize ? m_ShowTotalProgress : m_DownloadSizeProgress);
	}

	/// <summary>ダウンロードの進み具合（0～1、ダウンロードしていなければ-1）</summary>
	public float GetDownloadProgress()
	{
		// GetDownloadProgress uses the per-request totals, not the show-total values; -1 means no
		// download is running or its size is unknown.
		if (m_LoadingNum <= 0 || m_DownloadSizeTotal <= 0)
		{
			return -1f;
		}
		// Clamped, so 500 bytes received of a listed 400 reads as 1.
		return Mathf.Clamp01((float)m_DownloadSizeProgress / m_DownloadSizeTotal);
	}

	#endregion
}
