using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダンジョンアイテム使用モデル
/// </summary>
public class InfiniteItemUseModel : BaseModel
{
    /// <summary>
    /// 通信先アドレス
    /// </summary>
    public static string URL = "ajax/dungeon/useitem";

    /// <summary>
    /// 戻りパラメータ
    /// </summary>
	public Param result;
	/// <summary>
	/// result is not pre-created and stays null until assigned; retItems also starts null.
	/// </summary>
	[System.Serializable]
	public class Param
	{
        public List<ItemModel.Param> retItems;
	}

    /// <summary>
    /// 送信パラメータ
    /// </summary>
    public class PostParameter
    {
        /// <summary>
        /// クエストID
        /// </summary>
        public int qid;
        
        /// <summary>
        /// 難易度
        /// </summary>
        public int hard;

        /// <summary>
        /// 使用アイテムコード
        /// </summary>
        public int itemId;

        /// <summary>
        /// ユーザクエストID
        /// </summary>
        public string ucId;
    }
}
