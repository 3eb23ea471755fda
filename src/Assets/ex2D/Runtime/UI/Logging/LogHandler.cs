/*
 * Base class for log outputs: a subclass implements Emit and calls Format, which uses the optional
 * formatter or falls back to the record's formattedMessage.
 */
using System;

/// <summary>
/// ログの出力先の基底クラス
/// </summary>
public abstract class LogHandler
{
	/// <summary>1件を文字列にする（未設定ならメッセージのみ）</summary>
	public Func<LogRecord, string> formatter;

	protected LogHandler()
	{
	}

	protected string Format(LogRecord record)
	{
		return formatter != null ? formatter(record) : record.formattedMessage;
	}

	/// <summary>1件を出力する</summary>
	protected abstract void Emit(LogRecord record);
}
