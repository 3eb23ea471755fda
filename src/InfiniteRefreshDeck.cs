using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ダンジョン デッキリフレッシュモデル
/// </summary>
public class InfiniteRefreshDeck : BaseModel
{
    /// <summary>
    /// 通信先アドレス
    /// </summary>
    public static string URL = "ajax/dungeon/refreshdeck";

    /// <summary>
    /// 戻りパラメータ
    /// </summary>
    public Param result;
    /// <summary>
    /// result is not pre-created, but once a Param exists both lists start empty.
    /// </summary>
    public class Param
    {
        public List<DeckModel.Param> decks = new List<DeckModel.Param>();
        public List<CardModel.Param> cards = new List<CardModel.Param>();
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
    }
}
