/*
 * Holds the invite and renovation data the server returns. Remaining invite times arrive as
 * TimeSpan strings and are counted down locally from updatedTime, the moment the object was built.
 * The boost price is derived from the premium countdown. Renovation items expose their type string
 * as an enum.
 */
using System;
using UnityEngine;

public class ShareHousePeopleInfo
{
    public string helpUrl;
    public PeopleItemModel[] items;
    public int inviteNeedMoney;
    public int invitePremiumNeedMoney;
    public int premiumSkipMoneyPerHour;
    public bool enablePremiumInvite;

    /// <summary>
    /// 残り通常招待時間
    /// </summary>
    public string inviteRestTime;

    /// <summary>
    /// 残り高速化招待時間
    /// </summary>
    public string premiumInviteRestTime;

    /// <summary>
    /// タグ情報受信時間
    /// </summary>
    public DateTime updatedTime = DateTime.Now;

    /// <summary>
    /// 通常招待終了時間を計算
    /// </summary>
    /// <returns></returns>
    public TimeSpan GetInviteRemainingTime()
    {
        // A null or empty string counts as no time left before elapsed time is subtracted.
        var totalTime = !String.IsNullOrEmpty(inviteRestTime) ? TimeSpan.Parse(inviteRestTime) : TimeSpan.Zero;
        // Subtracts the time since updatedTime: a rest of "01:00:00" read 20 minutes ago gives 40
        // minutes. The result keeps falling below zero after the time runs out.
        return totalTime - new TimeSpan(DateTime.Now.Ticks - updatedTime.Ticks);
    }

    /// <summary>
    /// 高速化招待終了時間を計算
    /// </summary>
    /// <returns></returns>
    public TimeSpan GetPremiumInviteRemainingTime()
    {
        var totalTime = !String.IsNullOrEmpty(premiumInviteRestTime) ? TimeSpan.Parse(premiumInviteRestTime) : TimeSpan.Zero;
        return totalTime - new TimeSpan(DateTime.Now.Ticks - updatedTime.Ticks);
    }

    /// <summary>
    /// 招待スキップに必要な金額を計算
    /// </summary>
    /// <returns></returns>
    public int GetBoostMoney()
    {
        // Charges each started hour in full: 1h10m left gives TotalHours ≈ 1.17, which rounds up
        // to 2, times premiumSkipMoneyPerHour.
        return (int)(Math.Ceiling(GetPremiumInviteRemainingTime().TotalHours) * premiumSkipMoneyPerHour);
    }
}

public class PeopleItemModel
{
    public int id;
    public bool have;
    public bool show;
    public string[] favorites;
    public int rarity;
    public CardModel.Param card;
}

public class ShareHouseRenovationInfo
{
    public string helpUrl;
    public RenobationItemModel[] items;
}

public class RenobationItemModel
{
    public enum ModelType
    {
        Wall,
        Floor,
        Furniture
    }

    public int id;
    public int modelId;
    public string icon;
    public string model;
    public int money;
    public bool have;
    public bool show;
    public bool isLock;
    public string lockDesc;
    public string name;
    public string type;

    /// <summary>
    /// Parsed case-insensitively on each read, so "wall" and "WALL" both give Wall; Enum.Parse
    /// throws for a null or unknown name.
    /// </summary>
    public ModelType Type { get { return (ModelType)Enum.Parse(typeof(ModelType), type, true); } }
}
