/*
 * Holds a logger's name and its handler list; AddHandler skips a handler that is already
 * registered, so each one appears at most once.
 */
using System.Collections.Generic;

/// <summary>
/// 名前付きのロガー（Logging.GetLoggerで取得）
/// </summary>
public class Logger
{
	private readonly List<LogHandler> m_Handlers = new List<LogHandler>();

	public Logger(string name)
	{
		this.name = name;
	}

	public string name { get; private set; }

	public void AddHandler(LogHandler handler)
	{
		if (!m_Handlers.Contains(handler))
		{
			m_Handlers.Add(handler);
		}
	}
}
