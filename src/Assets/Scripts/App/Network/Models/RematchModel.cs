/*
 * Rematch endpoint path: the request sends no fields, and the reply returns an inviteCode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 協力プレイの再戦
public class RematchModel : BaseModel
{
	public static string path = "ajax/room/rematch";

	public Param result = new Param();

	public class SendParam
	{
	}

	[Serializable]
	public class Param
	{
		public string inviteCode;
	}
}
