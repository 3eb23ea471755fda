// A stand-in for the game's API and asset server (not the real server, which is not here): listens on this
// machine, keeps the accounts of a small data file (Accounts.json) and their state, and answers each request
// the game sends with the plainest answer its model reads, changing the account as the request asks.
// The API gets a JSON POST and answers the model's JSON (BaseModel: "error" 0 is success); the session token
// goes out as "Set-Cookie: token=" and comes back as "Cookie: token=". Assets are GETs under the same prefix:
// a file under Assets/ beside this file, or an [Asset] handler. Anything else: 404, which the game treats as
// a failed request (its own error dialog).
// The handlers stand in partial pieces of this class, one file a part of the game: each method marked [Api]
// or [Asset] is found by its attribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer : IDisposable
{
	/// <summary>Answers POST of the path (e.g. "ajax/quest/list") with the model's JSON: JsonNode Name(Call call).</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	sealed class ApiAttribute : Attribute
	{
		public readonly string Path;
		public ApiAttribute(string path) { Path = path; }
	}

	/// <summary>Answers GET of the path, or of every path under it when it ends with '/': byte[] Name(Call call).</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	sealed class AssetAttribute : Attribute
	{
		public readonly string Path;
		public AssetAttribute(string path) { Path = path; }
	}

	/// <summary>One request.</summary>
	sealed class Call
	{
		public string Path;
		/// <summary>The JSON body of an API request (empty for a GET or no body).</summary>
		public JsonObject Body;
		/// <summary>The account of the request's token; null when it sent none or one that no account holds.</summary>
		public JsonObject Account;
		/// <summary>Set to give the device a session token (Set-Cookie: token=).</summary>
		public string SetToken;
	}

	/// <summary>The game's JSON reads names as the models spell them; bools as true/false.</summary>
	static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };

	readonly HttpListener m_Listener = new HttpListener();
	readonly Action<string> m_Log;
	readonly string m_Base;	// the prefix's path, e.g. "/"
	readonly Dictionary<string, MethodInfo> m_Api = new Dictionary<string, MethodInfo>();
	List<KeyValuePair<string, MethodInfo>> m_Assets = new List<KeyValuePair<string, MethodInfo>>();
	/// <summary>Requests and the relay's frames come on several threads: each takes this lock.</summary>
	readonly object m_Lock = new object();

	/// <summary>Accounts.json: { "accounts": [ { "token", "email", "password", the account's state in the models' shapes ... } ] }</summary>
	readonly JsonObject m_Data;

	public GameServer(string prefix, Action<string> log = null, string dataFile = null)
	{
		if (!prefix.EndsWith("/")) prefix += "/";
		m_Listener.Prefixes.Add(prefix);
		m_Base = new Uri(prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
		m_Log = log ?? (s => Console.WriteLine("[server] " + s));
		m_Data = JsonNode.Parse(File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "Accounts.json"))).AsObject();
		foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		{
			foreach (ApiAttribute a in m.GetCustomAttributes<ApiAttribute>()) m_Api[a.Path] = m;
			foreach (AssetAttribute a in m.GetCustomAttributes<AssetAttribute>()) m_Assets.Add(new KeyValuePair<string, MethodInfo>(a.Path, m));
		}
		m_Assets = m_Assets.OrderByDescending(a => a.Key.Length).ToList();	// the longest path first (a stable order)
	}

	public void Start()
	{
		m_Listener.Start();
		StartRelay();
		new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public void Dispose()
	{
		StopRelay();
		if (m_Listener.IsListening) m_Listener.Stop();
		m_Listener.Close();
	}

	IEnumerable<JsonObject> Accounts { get { return m_Data["accounts"].AsArray().Select(a => a.AsObject()); } }

	JsonObject AccountOf(string token)
	{
		return string.IsNullOrEmpty(token) ? null : Accounts.FirstOrDefault(a => (string)a["token"] == token);
	}

	/// <summary>A copy of a part of the data, to put in an answer (a node has one parent).</summary>
	static JsonNode Copy(JsonNode node) { return node?.DeepClone(); }

	static JsonObject Error(int error) { return new JsonObject { ["error"] = error }; }

	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext context;
			try { context = m_Listener.GetContext(); }
			catch (Exception) { return; }	// stopped
			try { Answer(context); }
			catch (Exception e) { m_Log(context.Request.Url.AbsolutePath + ": " + e); try { context.Response.Abort(); } catch (Exception) { } }
		}
	}

	void Answer(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
		path = path.StartsWith(m_Base) ? path.Substring(m_Base.Length) : path.TrimStart('/');
		string text;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();

		Call call = new Call { Path = path, Body = new JsonObject() };
		if (!string.IsNullOrWhiteSpace(text) && JsonNode.Parse(text) is JsonObject body) call.Body = body;
		byte[] answer = null;
		string shown = "";
		lock (m_Lock)
		{
			call.Account = AccountOf(request.Cookies["token"]?.Value);
			if (request.HttpMethod == "POST" && m_Api.TryGetValue(path, out MethodInfo api))
			{
				JsonNode json = (JsonNode)Invoke(api, call);
				TutorialAnswer(call, json);	// a new player's tutorial step (Tutorial.cs)
				if (json != null)
				{
					shown = json.ToJsonString(s_Json);
					answer = Encoding.UTF8.GetBytes(shown);
					response.ContentType = "application/json; charset=utf-8";
				}
			}
			else if (request.HttpMethod == "GET")
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Assets", path);
				if (!path.Contains("..") && File.Exists(file)) answer = File.ReadAllBytes(file);
				foreach (KeyValuePair<string, MethodInfo> asset in m_Assets)
					if (answer == null && (asset.Key == path || (asset.Key.EndsWith("/") && path.StartsWith(asset.Key))))
						answer = (byte[])Invoke(asset.Value, call);
				if (answer != null) response.ContentType = "application/octet-stream";
			}
		}

		if (call.SetToken != null) response.Headers.Add("Set-Cookie", "token=" + call.SetToken + "; path=/");
		response.StatusCode = answer != null ? 200 : 404;
		response.KeepAlive = false;	// 答えごとに接続を閉じる: 間の空いた次の要求が、聞き手の落とした接続を使って失敗しないように
		m_Log(request.HttpMethod + " " + path + (text.Length > 2 ? " " + text : "") + " -> " + response.StatusCode + (shown.Length > 0 ? " " + (shown.Length > 300 ? shown.Substring(0, 300) + "..." : shown) : ""));
		if (answer != null)
		{
			response.ContentLength64 = answer.Length;
			response.OutputStream.Write(answer, 0, answer.Length);
		}
		response.Close();
	}

	object Invoke(MethodInfo m, Call call)
	{
		try { return m.Invoke(m.IsStatic ? null : this, new object[] { call }); }
		catch (TargetInvocationException e) { throw e.InnerException; }
	}

	// AssetBundleVersionModel: no error and no assetVersion list: no bundle list to update
	[Api("ajax/assetbundle/version")]
	JsonNode AssetVersion(Call call) { return new JsonObject(); }
}
