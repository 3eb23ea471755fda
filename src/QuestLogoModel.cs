/*
 * Serializable data pairing an id with a list of logo resources, each holding a type code and a
 * path.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuestLogoModel
{
	public int id = 0;
	public List<LogoModel> resource = new List<LogoModel>();

	[Serializable]
	public class LogoModel
	{
		public int type = 0;
		public string path = null;
	}
}
