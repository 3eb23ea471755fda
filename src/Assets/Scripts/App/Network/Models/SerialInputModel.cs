/*
 * Serial code entry: Request carries the id and the code, and result returns the server's message
 * text.
 */
using System;

// シリアルコード入力
public class SerialInputModel : BaseModel
{
	public class Request
	{
		public static string URL = "ajax/serial/input";

		public int id;
		public string code;
	}

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public string message;		// 入力結果のメッセージ
	}
}
