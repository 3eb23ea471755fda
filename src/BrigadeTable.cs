/*
 * Loads a CSV text asset from Resources into Datas, one Data per row keyed by brigadeLv. The first
 * two lines are skipped, the third names the columns, and each later row is matched to those names
 * by position; rows whose first cell contains "#" are skipped.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 基地経験値テーブル
/// </summary>
public class BrigadeTable
{
    /// <summary>
    /// 経験値データ
    /// </summary>
    public class Data
    {
        public int brigadeLv;   //Key値
        public int exp;         //次のレベルに必要な経験値
        public int limit;       //上限フラグ
    }
    public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
    /// <summary>
    /// Column names in header order; cell i of a data row is read as the column keys[i].
    /// </summary>
    private List<string> keys = new List<string>();
    
    /// <summary>
    /// データロード
    /// </summary>
    public void Load(string path)
    {
        Datas.Clear();
        TextAsset ta = Resources.Load(path) as TextAsset;
        // A missing or non-text asset leaves Datas empty and returns without error.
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
                // Every space is removed before splitting, so "12, 300" reads as the cells 12 and
                // 300.
                line = line.Replace(" ", string.Empty);
                string[] lineElements = line.Split(',');
                Data value = new Data();

                if (lineElements[0].Contains("#"))
                {
                    continue;
                }

                for (int i = 0; i < lineElements.Length; i++)
                {
                    // Columns other than the three named ones are ignored, and a column absent
                    // from the header leaves that field at 0.
                    switch (keys[i])
                    {
                        case "brigadeLv":
                            value.brigadeLv = int.Parse(lineElements[i]);
                            break;
                        case "exp":
                            value.exp = int.Parse(lineElements[i]);
                            break;
                        case "limit":
                            value.limit = int.Parse(lineElements[i]);
                            break;
                    }
                }

                //同じidのデータはスルー(先勝ち)
                try
                {                                                                                 
                    Datas.Add(value.brigadeLv, value);            
                }
                catch (System.ArgumentException) {}
            }
        }
    }
}
