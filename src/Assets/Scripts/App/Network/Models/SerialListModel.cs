/*
 * Reply for the serial code list; each Serial gives an id, a name and an end date in WcatDateTime
 * form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// シリアルコード一覧
public class SerialListModel : BaseModel
{
	public static string URL = "ajax/serial/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<SerialListModel.Serial> serials = new List<SerialListModel.Serial>();
	}

	public class Serial
	{
		public BaseModel.WcatDateTime endDate;
		public int id;
		public string name;
	}
}
