/*
 * Card-change model whose result pairs a deck list with one card; decks has no initializer and
 * stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

// カード編成: ユニット編成情報変更モデルクラス
public class DeckCardChangeModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/change-card";

  [Serializable]
  public class Param
  {
    public List<DeckModel.Param> decks;
    public CardModel.Param       card       = new CardModel.Param();
  }

  public Param result = new Param();
}
