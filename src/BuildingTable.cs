/*
 * Loads the facility master table from a CSV text asset in Resources into Datas, keyed by
 * buildingId. The first two lines are skipped and the third gives the column names. Each later row
 * is read cell by cell against those names, rows whose first cell contains "#" are skipped, and
 * the first row for a given buildingId wins.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 施設テーブル
/// </summary>
public class BuildingTable
{
    /// <summary>
    /// 施設データ
    /// </summary>
    public class Data
    {
        public string name;
        public int buildingId;  //Key値
        public int category;
        public int shop;
        public int gridX;
        public int gridZ;
        public int move;
        public int keep;
        public int actionMode;  //施設のうごき
        public int actionParam; //施設のうごきのパラメータ
    }
    public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
    /// <summary>
    /// Header names in order; keys[i] says which field cell i of each row sets.
    /// </summary>
    private List<string> keys = new List<string>();
    
    /// <summary>
    /// データロード
    /// </summary>
    public void Load(string path)
    {
        Datas.Clear();
        TextAsset ta = Resources.Load(path) as TextAsset;
        // A missing or non-text asset returns with Datas empty.
        if (null == ta) return;
        using (StringReader tr = new StringReader(ta.text))
        {
            string line;
            line = tr.ReadLine();
            line = tr.ReadLine();
            line = tr.ReadLine();
            string[] elements = line.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                keys.Add(elements[i]);
            }
            while ((line = tr.ReadLine()) != null)
            {
                // All spaces are removed before splitting, including inside the name column, so
                // "Town Hall" is stored as "TownHall".
                line = line.Replace(" ", string.Empty);
                string[] lineElements = line.Split(',');
                Data value = new Data();

                if (lineElements[0].Contains("#"))
                {
                    continue;
                }

                // Cells are matched by position only; a row with more cells than header names
                // makes keys[i] throw ArgumentOutOfRangeException.
                for (int i = 0; i < lineElements.Length; i++)
                {
                    switch (keys[i])
                    {
                        case "name":
                            value.name = lineElements[i];
                            break;
                        case "buildingId":
                            // Unknown header names fall through the switch and are ignored;
                            // without a buildingId column every row gets key 0 and only the first
                            // is kept.
                            value.buildingId = int.Parse(lineElements[i]);
                            break;
                        case "category":
                            value.category = int.Parse(lineElements[i]);
                            break;
                        case "shop":
                            value.shop = int.Parse(lineElements[i]);
                            break;
                        case "gridX":
                            value.gridX = int.Parse(lineElements[i]);
                            break;
                        case "gridZ":
                            value.gridZ = int.Parse(lineElements[i]);
                            break;
                        case "move":
                            value.move = int.Parse(lineElements[i]);
                            break;
                        case "keep":
                            value.keep = int.Parse(lineElements[i]);
                            break;
                        case "actionMode":
                            value.actionMode = int.Parse(lineElements[i]);
                            break;
                        case "actionParam":
                            value.actionParam = int.Parse(lineElements[i]);
                            break;
                    }
                }

                //同じidのデータはスルー(先勝ち)
                try
                {
                    // Dictionary.Add throws ArgumentException on an existing key, and catching it
                    // is what drops later duplicates.
                    Datas.Add(value.buildingId, value);
                }
                catch (System.ArgumentException) {}
            }
        }
    }
}
