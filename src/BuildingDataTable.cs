/*
 * Loads the facility level table from a CSV text asset in Resources into Datas, keyed by each
 * row's level. Load skips two lines, takes the third as column names and passes each data row to
 * LoadData. LoadData maps cells onto Data fields by the name at the same position. The card_N and
 * num_N columns build the items list of unlock materials instead of single fields. Rows whose
 * first cell contains "#" are skipped, and a repeated level keeps the first row read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 施設データテーブル
/// </summary>
public class BuildingDataTable
{
    /// <summary>
    /// 開放素材要素
    /// </summary>
    public class ItemData
    {
        public int itemId;
        public int itemNum;
    }

    /// <summary>
    /// 施設レベルUPの開放素材IDと個数は配列で持つ
    /// </summary>
    public class Data
    {
        public int level;
        public string modelId;
        public int gold;
        public int ether;
        public int time;
        public int exp;
        public int costUp;
        public int staminaUp;
        public int skillGaugeUp;
        public int weaponUp;
        public int hpUp;
        public int atkUp;
        public int defUp;
        public int hitUp;
        public int agiUp;
        public int getGold;
        public int getGoldMax;
        public int maxGold;
        /// <summary>
        /// Holds one entry per card_N/num_N pair whose num cell is filled, in column order; it
        /// stays empty when no such pair is filled.
        /// </summary>
        public List<ItemData> items = new List<ItemData>();
    }
    
    public Dictionary<int, Data> Datas = new Dictionary<int, Data>();
    /// <summary>
    /// Header names in order, rebuilt on every Load; LoadData reads keys[i] for cell i, so it
    /// depends on the header having been read first.
    /// </summary>
    protected List<string> keys = new List<string>();
    
    public BuildingDataTable()
    {
    }
    
    public void Load(string path)
    {
        Datas.Clear();
        // Without this, a second Load would append the new header after the old names, and cells
        // would still be matched against the first file's columns.
        keys.Clear();

        TextAsset ta = Resources.Load(path) as TextAsset;
        if (null == ta) return;
        using (StringReader tr = new StringReader(ta.text))
        {
            string line;
            line = tr.ReadLine();
            line = tr.ReadLine();
            // The third line is the header; it is split as is, so its names must match the case
            // labels exactly, including "weaponUP" and "DefUp".
            line = tr.ReadLine();
            string[] elements = line.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                keys.Add(elements[i]);
            }
            while ((line = tr.ReadLine()) != null)
            {
                // Spaces are stripped from data rows only, so a model value such as "tree 2" is
                // stored as "tree2".
                line = line.Replace(" ", string.Empty);
                string[] lineElements = line.Split(',');
                Data value = new Data();

                if (lineElements[0].Contains("#"))
                {
                    continue;
                }
                
                // LoadData fills value from the row; the level it sets becomes the dictionary key,
                // or 0 when the header has no "lv" column.
                LoadData(value, lineElements);

                //同じidのデータはスルー(先勝ち)
                try
                {
                    Datas.Add(value.level, value);
                }
                catch (System.ArgumentException) {}
            }
        }
    }

    void LoadData(Data value, string[] lineElements)
    {
        int i;
        // Pending material shared across the loop: card_N writes its id and the matching num_N
        // finishes it. Because the pending object is only replaced after a num cell adds it, each
        // pair must appear with card before num in the header.
        ItemData item = new ItemData();
        for(i = 0; i < lineElements.Length; ++i)
        {
            switch (keys[i])
            {
                case "lv":
                    // Every numeric column goes through int.Parse, so an empty or non-numeric cell
                    // in these columns throws FormatException and ends the whole Load.
                    value.level = int.Parse(lineElements[i]);
                    break;

                case "model":
                    value.modelId = lineElements[i];
                    break;

                case "gold":
                    value.gold = int.Parse(lineElements[i]);
                    break;

                case "ether":
                    value.ether = int.Parse(lineElements[i]);
                    break;

                case "time":
                    value.time = int.Parse(lineElements[i]);
                    break;

                case "exp":
                    value.exp = int.Parse(lineElements[i]);
                    break;

                case "costUp":
                    value.costUp = int.Parse(lineElements[i]);
                    break;

                case "staminaUp":
                    value.staminaUp = int.Parse(lineElements[i]);
                    break;

                case "skillGaugeUp":
                    value.skillGaugeUp = int.Parse(lineElements[i]);
                    break;

                case "weaponUP":
                    value.weaponUp = int.Parse(lineElements[i]);
                    break;

                case "hpUp":
                    value.hpUp = int.Parse(lineElements[i]);
                    break;

                case "atkUp":
                    value.atkUp = int.Parse(lineElements[i]);
                    break;

                case "DefUp":
                    value.defUp = int.Parse(lineElements[i]);
                    break;

                case "hitUp":
                    value.hitUp = int.Parse(lineElements[i]);
                    break;

                case "agiUp":
                    value.agiUp = int.Parse(lineElements[i]);
                    break;

                case "getGold":
                    value.getGold = int.Parse(lineElements[i]);
                    break;

                case "getGoldMax":
                    value.getGoldMax = int.Parse(lineElements[i]);
                    break;

                case "maxGold":
                    value.maxGold = int.Parse(lineElements[i]);
                    break;

                case "card_0":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemId = int.Parse(lineElements[i]);
                    }
                    break;

                // Example: card_0=501, num_0=3, with card_1 and num_1 empty, gives items [{501,
                // 3}]. If instead card_1 is empty but num_1=2, a second entry {0, 2} is added,
                // because the fresh pending item has id 0.
                case "num_0":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemNum = int.Parse(lineElements[i]);
                        // Adding the object and then replacing it keeps each list entry distinct;
                        // reusing one instance would make every entry show the last pair.
                        value.items.Add(item);
                        item = new ItemData();
                    }
                    break;

                case "card_1":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemId = int.Parse(lineElements[i]);
                    }
                    break;

                case "num_1":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemNum = int.Parse(lineElements[i]);
                        value.items.Add(item);
                        item = new ItemData();
                    }
                    break;

                case "card_2":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemId = int.Parse(lineElements[i]);
                    }
                    break;

                case "num_2":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemNum = int.Parse(lineElements[i]);
                        value.items.Add(item);
                        item = new ItemData();
                    }
                    break;

                case "card_3":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemId = int.Parse(lineElements[i]);
                    }
                    break;

                case "num_3":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemNum = int.Parse(lineElements[i]);
                        value.items.Add(item);
                        item = new ItemData();
                    }
                    break;

                case "card_4":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemId = int.Parse(lineElements[i]);
                    }
                    break;

                case "num_4":
                    if (lineElements[i] != string.Empty)
                    {
                        item.itemNum = int.Parse(lineElements[i]);
                        value.items.Add(item);
                        item = new ItemData();
                    }
                    break;
            }
        }
    }
}
