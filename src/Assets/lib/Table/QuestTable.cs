/*
 * Parses a CSV text resource into a flat list of quest entries, each extending QuestModel.Param
 * with an area, a map position, an icon and up to five stage ids. Entries are kept in file order
 * and not indexed by questId, so repeated ids remain separate entries.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// クエストテーブル.
/// </summary>
public static class QuestTable
{
	#region Inner classes.
	// Dataクラス.
	public class Data : QuestModel.Param {
		public int areaId = 0;              // 所属エリアID.
		public int posX = 0;                // 位置X座標.
		public int posY = 0;                // 位置Y座標.
		public int iconPosX = 0;            // アイコン位置オフセットX.
		public int iconPosY = 0;            // アイコン位置オフセットY.
		/// <summary>
		/// Stage ids from the columns stageId0 through stageId4, in column order; blank cells are
		/// skipped, so the list has no gaps.
		/// </summary>
		public List<int> stages = new List<int>();
		public string iconName = string.Empty; // アイコン名.

		public Data() {}
	}
	#endregion
	
	#region Public members.
	/// <summary>
	/// クエストデータ互換.
	/// </summary>
	public static List<Data> LocalDatas = new List<Data>();
	#endregion

	
	#region Public Methods.
	/// <summary>
	/// ロード.
	/// </summary>
	/// <param name="path">Path.</param>
	public static void Load(string path)
	{
		// Cleared before the resource check, so a missing resource leaves the list empty.
		LocalDatas.Clear();
		TextAsset file = Resources.Load (path) as TextAsset;
		if(file == null) {
			return ;
		}

		using(StringReader sr = new StringReader(file.text)) {
			string line = sr.ReadLine();
			line = sr.ReadLine();
			line = sr.ReadLine();
			string[] keysa = line.Split(',');
			// Here the header keys are local, so each load matches cells against this file's
			// header alone.
			List<string> keys = new List<string>();
			for(int i = 0; i < keysa.Length; i++) {
				keys.Add(keysa[i]);
			}

			while((line = sr.ReadLine()) != null) {
				// Spaces are removed first, then each literal backslash-n pair becomes a real line
				// break, so names can carry line breaks.
				line = line.Replace(" ",string.Empty).Replace("\\n","\n");
				string[] el = line.Split(',');
				Data data = new Data ();

				//#が入っている場合無視
				if (el [0].Contains ("#") == true) {
					continue;
				}

				//キーで振り分け
				for(int i = 0; i < el.Length; i++) {
					string e = el[i];

					// Blank cells are skipped, so a missing number keeps its default instead of
					// reaching int.Parse.
					if(string.IsNullOrEmpty(el[i])) {
						continue;
					}

					switch(keys[i]) {
					case "stageId0":
						data.stages.Add (int.Parse (el [i]));
						break;
					case "stageId1":
						data.stages.Add (int.Parse (el [i]));
						break;
					case "stageId2":
						data.stages.Add (int.Parse (el [i]));
						break;
					case "stageId3":
						data.stages.Add (int.Parse (el [i]));
						break;
					case "stageId4":
						data.stages.Add (int.Parse (el [i]));
						break;
					case "questId":
						data.questId = int.Parse (e);
						break;
					case "area":
						data.areaId = int.Parse (e);
						break;
					case "name":
						data.name = e;
						break;
					case "requiredStamina":
						data.requiredStamina = int.Parse (e);
						break;
					case "msgAfter":
						break;
					case "posX":
						data.posX = int.Parse(e);
						break;
					case "posY":
						data.posY = int.Parse(e);
						break;
					case "iconPosX":
						data.iconPosX = int.Parse(e);
						break;
					case "iconPosY":
						data.iconPosY = int.Parse(e);
						break;
					case "iconPosName":
						data.iconName = e;
						break;
					}
				}
				// Every row whose first cell contains no # is added, even one that set no questId.
				LocalDatas.Add (data);
			}
		}
	}
	#endregion
}
