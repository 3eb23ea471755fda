/*
 * Loads a comma-separated text asset from Resources into Datas, keyed by brigadeLv. Load skips the
 * first two lines and reads the third as column headers. Each later line is parsed by matching its
 * field position to a header name. Rows whose first field contains "#" are skipped, and when a
 * brigadeLv repeats, the first row wins.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 施設建設可能数テーブル
/// </summary>
public class BuildableTable
{
    /// <summary>
    /// 建設可能数データ
    /// </summary>
    public class Data
    {
        public int brigadeLv;
        public int buildId;     //施設ID
        public int buildLv;     //施設Lv
        public int buildNum;    //数
    }
    public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
    /// <summary>
    /// Header names in file order, looked up by field index when each row is parsed.
    /// </summary>
    private List<string> keys = new List<string>();
    
    /// <summary>
    /// データロード
    /// </summary>
    public void Load(string path)
    {
        Datas.Clear();
        TextAsset ta = Resources.Load(path) as TextAsset;
        // A missing or non-text asset leaves Datas empty.
        if (null == ta) return;
        using (StringReader tr = new StringReader(ta.text))
        {
            string line;
            line = tr.ReadLine();
            // The third line holds the column names that drive the switch below.
            line = tr.ReadLine();
            line = tr.ReadLine();
            string[] elements = line.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                keys.Add(elements[i]);
            }
            while ((line = tr.ReadLine()) != null)
            {
                // Removing spaces lets a field like " 3" parse as 3.
                line = line.Replace(" ", string.Empty);
                string[] lineElements = line.Split(',');
                Data value = new Data();

                if (lineElements[0].Contains("#"))
                {
                    continue;
                }

                for (int i = 0; i < lineElements.Length; i++)
                {
                    // Columns with other headers are ignored, so their Data fields stay 0.
                    switch (keys[i])
                    {
                        case "brigadeLv":
                            value.brigadeLv = int.Parse(lineElements[i]);
                            break;
                        case "buildId_0":
                            value.buildId = int.Parse(lineElements[i]);
                            break;
                        case "buildLv_0":
                            value.buildLv = int.Parse(lineElements[i]);
                            break;
                        case "buildNum_0":
                            value.buildNum = int.Parse(lineElements[i]);
                            break;
                    }
                }

                //同じidのデータはスルー(先勝ち)
                try
                {                                                                                 
                    // Add throws ArgumentException on a repeated key, and the empty catch keeps
                    // the earlier row.
                    Datas.Add(value.brigadeLv, value);            
                }
                catch (System.ArgumentException) {}
            }
        }
    }
}
