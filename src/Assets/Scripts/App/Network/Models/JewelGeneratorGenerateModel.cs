/*
 * Holds the generate response: dialogText, jewelNum, presentNum and userBoostStatus, inside a
 * result object that is never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 魔法石生成
public class JewelGeneratorGenerateModel : BaseModel
{
	public static string URL = "ajax/town/jewelgenerator/generate";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public string dialogText;
		public int jewelNum;
		public int presentNum;
		public int userBoostStatus;
	}
}
