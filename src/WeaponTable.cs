/*
 * Loads the equipment table from a CSV text asset in Resources into the static Datas, keyed by
 * weaponId, so one shared table serves every caller. The first two lines are skipped, the third
 * names the columns, and each data row is mapped cell by cell onto a Data. Rows whose first cell
 * contains "#" are skipped, and the first row for an id wins.
 */
using System.Collections.Generic;

using System.IO;
using UnityEngine;

/// <summary>
/// 装備テーブル
/// </summary>
public class WeaponTable
{
    /// <summary>
    /// 装備データ
    /// </summary>
    public class Data
    {
        public int weaponId;
        public string weaponName;
        public int rarity;
        public int ability;
        public int attack;
        public int defense;
        public int hit;
        public int agi;
        public int rank;
        public int prevId;
        
        /// <summary>
        /// The weapon type is the id's ten-thousands part and above: weaponId 23005 gives 23005 /
        /// 10000 = 2, which is cast to Refer.WeaponType. Integer division truncates toward zero.
        /// </summary>
        public Refer.WeaponType WeaponType { get { 
            return (Refer.WeaponType)(weaponId / 10000);}}
    }

    public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();
    /// <summary>
    /// Header names in order; position i of a data row is read as column keys[i].
    /// </summary>
    private static List<string> keys = new List<string>();
    
    /// <summary>
    /// データロード
    /// </summary>
    public static void Load(string path)
    {
        Datas.Clear();
        TextAsset ta = Resources.Load(path) as TextAsset;
        // A missing or non-text asset returns with Datas already emptied.
        if (null == ta) return;
        using (StringReader tr = new StringReader(ta.text))
        {
            string line;
            line    = tr.ReadLine();
            line    = tr.ReadLine();
            line    = tr.ReadLine();
            string[] elements = line.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                keys.Add(elements[i]);
            }
            while ((line = tr.ReadLine()) != null)
            {
                // Removing all spaces also strips them from weapon names.
                line = line.Replace(" ", string.Empty);
                string[] lineElements = line.Split(',');
                Data data = new Data();

                if (lineElements[0].Contains("#"))  {   continue; }

                for (int i = 0; i < lineElements.Length; i++)
                {
                    switch (keys[i])
                    {
                        // The header uses short names: "id" fills weaponId, "atk" fills attack and
                        // "def" fills defense, while columns not listed here are skipped.
                        case "id":
                            data.weaponId = int.Parse(lineElements[i]);
                            break;
                        case "name":
                            data.weaponName= lineElements[i];
                            break;
                        case "rarity":
                            data.rarity = int.Parse(lineElements[i]);
                            break;
                        case "atk":
                            data.attack = int.Parse(lineElements[i]);
                            break;
                        case "def":
                            data.defense = int.Parse(lineElements[i]);
                            break;
                        case "hit":
                            data.hit = int.Parse(lineElements[i]);
                            break;
                        case "agi":
                            data.agi = int.Parse(lineElements[i]);
                            break;
                        case "ability":
                            data.ability = int.Parse(lineElements[i]);
                            break;
                        case "rank":
                            data.rank = int.Parse(lineElements[i]);
                            break;
                        case "prevId":
                            data.prevId = int.Parse(lineElements[i]);
                            break;
                    }
                }

                //同じidのデータはスルー(先勝ち)
                try
                {
                    // When the header lacks "id", every row is keyed to 0 and only the first
                    // survives.
                    Datas.Add(data.weaponId, data);
                }
                catch (System.ArgumentException) {}
            }
        }
    }
}
