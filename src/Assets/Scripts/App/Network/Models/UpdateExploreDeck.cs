/*
 * Holds the reply from the explore deck update: result carries the updated explore entries and
 * cards, and starts with empty lists.
 */
using System.Collections.Generic;

public class UpdateExploreDeck : BaseModel
{
    public static string URL = "ajax/explore/updatedeck";


    public Param result = new Param();
    // リクエストパラメータ
    public class Param
    {
        public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
        public List<CardModel.Param> cards = new List<CardModel.Param>();
    }
}
