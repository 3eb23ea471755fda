/*
 * Models the building level-up call; it sends the target level and the money to spend, and reads
 * back a log text for a dialog.
 */
using UnityEngine;

public class ShareHouseLevelupBuildModel : BaseModel
{
    public class PostParameter
    {
        public int nextLevel;       // 次のレベル
        public int useMoney;        // 使用予定ソフトモニー
    }

    public class Param
    {
        public string dialogText;    // ログテキスト
    }

    public static string URL = "ajax/sharehouse/buildinglevelup";

    public Param result = new Param();
}
