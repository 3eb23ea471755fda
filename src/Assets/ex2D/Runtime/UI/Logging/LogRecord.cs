using System;

/// <summary>
/// ログ1件
/// </summary>
public class LogRecord
{
	public DateTime time;
	public string loggerName;
	public int level;				// 10:DEBUG 20:INFO 30:WARNING 40:ERROR 50:CRITICAL
	public string formattedMessage;
}
