// A stand-in for the game's API and asset server (not the real server, which is not here): listens on this
// machine and answers the requests the game's boot sends with the plainest answers its models read.
// It keeps no accounts and sells nothing. The API gets a JSON POST and answers the model's JSON
// (BaseModel: "error" 0 is success); assets are GETs under the same prefix. Anything else: 404, which the
// game treats as a failed request (its own error dialog).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public sealed class GameServer : IDisposable
{
	// API (POST, JSON) -> answer. The shapes are those of the game's models (src/).
	static readonly Dictionary<string, string> s_Api = new Dictionary<string, string>
	{
		// CheckRegisterModel: no account is kept here, so the device is not registered (Error.ERR_AUTH_FAILED = 1004);
		// RegisterManager then takes the player as new and goes on to the asset version
		{ "ajax/regist/checkregister", "{\"error\":1004}" },
		// AssetBundleVersionModel: no error and no assetVersion list: no bundle list to update
		{ "ajax/assetbundle/version", "{}" },
	};

	// Assets (GET) -> bytes. A data bundle is the packed data itself (the engine stand-in's bundle). The masters
	// are MessagePack maps of the model's fields (GlobalDataManager: MsgPack ObjectPacker); an empty map (0x80)
	// is a master with no rows (PassiveSkillModel.Param: no skill groups, RaceNameMasterModel.Param: no race names).
	static readonly Dictionary<string, byte[]> s_Assets = new Dictionary<string, byte[]>
	{
		{ "Data/PassiveSkillGroup.bytes", new byte[] { 0x80 } },
		{ "Data/RaceNameMaster.bytes", new byte[] { 0x80 } },
	};

	readonly HttpListener m_Listener = new HttpListener();
	readonly Action<string> m_Log;
	readonly string m_Base;	// the prefix's path, e.g. "/"

	public GameServer(string prefix, Action<string> log = null)
	{
		if (!prefix.EndsWith("/")) prefix += "/";
		m_Listener.Prefixes.Add(prefix);
		m_Base = new Uri(prefix.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
		m_Log = log ?? (s => Console.WriteLine("[server] " + s));
	}

	public void Start()
	{
		m_Listener.Start();
		new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public void Dispose()
	{
		if (m_Listener.IsListening) m_Listener.Stop();
		m_Listener.Close();
	}

	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext context;
			try { context = m_Listener.GetContext(); }
			catch (Exception) { return; }	// stopped
			try { Answer(context); }
			catch (Exception e) { m_Log(context.Request.Url.AbsolutePath + ": " + e.Message); }
		}
	}

	void Answer(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
		path = path.StartsWith(m_Base) ? path.Substring(m_Base.Length) : path.TrimStart('/');
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) reader.ReadToEnd();

		byte[] body = null;
		if (request.HttpMethod == "POST" && s_Api.TryGetValue(path, out string json))
		{
			body = Encoding.UTF8.GetBytes(json);
			response.ContentType = "application/json; charset=utf-8";
		}
		else if (request.HttpMethod == "GET" && s_Assets.TryGetValue(path, out body))
			response.ContentType = "application/octet-stream";

		response.StatusCode = body != null ? 200 : 404;
		m_Log(request.HttpMethod + " " + path + " -> " + response.StatusCode + (body != null && response.ContentType.StartsWith("application/json") ? " " + Encoding.UTF8.GetString(body) : ""));
		if (body != null)
		{
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}
		response.Close();
	}
}
