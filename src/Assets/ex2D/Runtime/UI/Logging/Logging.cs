/*
 * Keeps one Logger per name in a static dictionary, creating it on the first request, and maps a
 * numeric level to a name by thresholds, so 35 gives WARNING and anything below 10 gives NOTSET.
 */
using System.Collections.Generic;

/// <summary>
/// ロガーの取得とログレベル名
/// </summary>
public static class Logging
{
	private static readonly Dictionary<string, Logger> s_Loggers = new Dictionary<string, Logger>();

	/// <summary>名前ごとに1つのロガー</summary>
	public static Logger GetLogger(string name)
	{
		Logger logger;
		if (!s_Loggers.TryGetValue(name, out logger))
		{
			logger = new Logger(name);
			s_Loggers.Add(name, logger);
		}
		return logger;
	}

	public static string GetLevelName(int level)
	{
		if (level >= 50) return "CRITICAL";
		if (level >= 40) return "ERROR";
		if (level >= 30) return "WARNING";
		if (level >= 20) return "INFO";
		if (level >= 10) return "DEBUG";
		return "NOTSET";
	}
}
