/*
 * Static helpers turn guild data into display strings and colours, and check the length of text
 * typed by the user. Role and accept-type texts come from the MessageManager message table.
 * Country names come from the shared static m_CountryInfoList, which must be filled before
 * GetCountryString can return any name. The input checks compare lengths against private limits
 * and never change the input.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildInfoHelper
{
    /// <summary> ギルドイベント進行中か. </summary>
    public enum GuildEventStatus
    {
        /// <summary>
        /// NotOpen is set to 0, so the following members take 1, 2 and 3 in order.
        /// </summary>
        NotOpen = 0,	//未オープン.
        Open,			//開催中.
        Counting,		//集計中.
        Finished		//終了.
    };

    // ギルド旗カラー数
    public const int GUILD_FLAG_COLOR_NUM = 9;
    // ギルド旗デザイン数
    public const int GUILD_FLAG_DESIGN_NUM = 17;
    // ギルド旗アクセサリ数
    public const int GUILD_FLAG_ACCESSORY_NUM = 7;
    
    /// <summary> ギルド名の最大文字数 </summary>
    private const int GUILD_NAME_MAX_LENGTH = 15;
    /// <summary> ギルドの説明文の最大文字数 </summary>
    private const int GUILD_DESCRIPTION_MAX_LENGTH = 100;
    /// <summary> ギルド検索のテキストの最小文字数 </summary>
    private const int GUILD_SEARCH_MIN_LENGTH = 2;
    
    /// <summary>　国マスタ情報　</summary>
    public static List<CountryInfoModel> m_CountryInfoList;

    /// <summary> ギルド旗スプライト名取得 </summary>
    public static string GetFlagSpriteName(int flagType)
    {
        //現状ギルド旗は1種類のみ
        string SpriteName = "icn_flag_guild";

        // flagType is ignored, so every flag type gets this same sprite name.
        return SpriteName;
    }

    /// <summary> ギルド旗色取得 </summary>
    public static Color GetFlagColor(int colorType)
    {
        // Ids 1 to 9 give a colour whose channels are 0-255 values divided by 255 into Unity's 0-1
        // range, e.g. 231/255 is about 0.906. Alpha is always 1. Any other id, including 0 and 10,
        // falls to opaque white.
        switch (colorType)
        {
            case 1: //レッド
                return new Color(231.0f / 255.0f, 77.0f / 255.0f, 77.0f / 255.0f, 1.0f);
            case 2: //イエロー
                return new Color(1.0f, 208.0f / 255.0f, 54.0f / 255.0f, 1.0f);
            case 3: //ブルー
                return new Color(53.0f / 255.0f, 118.0f / 255.0f, 243.0f / 255.0f, 1.0f);
            case 4: //パープル
                return new Color(133.0f / 255.0f, 67.0f / 255.0f, 191.0f / 255.0f, 1.0f);
            case 5: //ライトブルー
                return new Color(39.0f / 255.0f, 157.0f / 255.0f, 225.0f / 255.0f, 1.0f);            
            case 6: //グリーン
                return new Color(31.0f / 255.0f, 163.0f / 255.0f, 47.0f / 255.0f, 1.0f);
            case 7: //オレンジ
                return new Color(232.0f / 255.0f, 112.0f / 255.0f, 25.0f / 255.0f, 1.0f);
            case 8://ネイビー
                return new Color(41.0f / 255.0f, 58.0f / 255.0f, 97.0f / 255.0f, 1.0f);
            case 9: //ブラック
                return new Color(40.0f / 255.0f, 40.0f / 255.0f, 40.0f / 255.0f, 1.0f);
            default:
                return new Color(1.0f, 1.0f, 1.0f, 1f);
        }
    }

    /// <summary> 加入形態文字列取得 </summary>
    public static string GetAcceptTypeString(GuildInfoModel.GuildAcceptType acceptType)
    {
        // An accept type not listed here gets an empty string rather than a message.
        switch (acceptType)
        {
            case GuildInfoModel.GuildAcceptType.Public:
            {
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ACCEPTTYPE_PUBLIC);
            }
            case GuildInfoModel.GuildAcceptType.Approve:
            {
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ACCEPTTYPE_APPROVE);
            }
            case GuildInfoModel.GuildAcceptType.Private:
            {
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ACCEPTTYPE_PRIVATE);
            }
            default:
            {
                return string.Empty;
            }
        }
    }

    /// <summary> 国文字列取得 </summary>
    public static string GetCountryString(int country)
    {
        if (m_CountryInfoList != null)
        {
            // This is a linear search where the first entry with a matching id wins. An empty list
            // or an unknown id ends with an empty string.
            foreach (CountryInfoModel countryInfo in m_CountryInfoList)
            {
                if (countryInfo.id == country)
                {
                    return countryInfo.name;
                }
            }
        }

        return string.Empty;
    }

    /// <summary> ギルドでの役職文字列取得 </summary>
    public static string GetUserGuildRoleString(UserGuildInfoModel.UserGuildRole userGuildRole, bool isAce)
    {
        // Member adds nothing here, so a plain member who is not ace gets an empty string.
        string roleString = string.Empty;

        switch (userGuildRole)
        {
            case UserGuildInfoModel.UserGuildRole.Member:
            {
                // 特にここには追加しない.
                break;
            }
            case UserGuildInfoModel.UserGuildRole.Master:
            {
                roleString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MASTER);
                break;
            }
            case UserGuildInfoModel.UserGuildRole.SubMaster:
            {
                roleString = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_SUBMASTER);
                break;
            }
        }

        if (isAce)
        {
            // The slash is added only after a role text. Master plus ace gives "master/ace", while
            // Member plus ace gives only the ace text.
            if (!string.IsNullOrEmpty(roleString))
            {
                roleString += "/";
            }

            roleString += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_ACE);
        }

        return roleString;
    }

    /// <summary>
    /// Unlike GetUserGuildRoleString, this returns a single title. The ace flag only matters for
    /// Member and is ignored for Master and SubMaster. Unknown roles give an empty string.
    /// </summary>
    public static string GetUserGuildRoleTitleString(UserGuildInfoModel.UserGuildRole userGuildRole, bool isAce)
    {
        switch (userGuildRole)
        {
            case UserGuildInfoModel.UserGuildRole.Member:
            {
                if (isAce)
                {
                    return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_ACE);
                }
                else
                {
                    return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MEMBER);
                }
            }
            case UserGuildInfoModel.UserGuildRole.Master:
            {
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_MASTER);
            }
            case UserGuildInfoModel.UserGuildRole.SubMaster:
            {
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ROLE_SUBMASTER);
            }
            default:
            {
                return string.Empty;
            }
        }
    }

    /// <summary> メンバー人数文字列取得 </summary>
    public static string GetMemberCount(int memberCount, int maxMemberCount)
    {
        // For example, 12 and 30 give "12/30". Neither value is range-checked.
        return memberCount + "/" + maxMemberCount;
    }

    /// <summary> ギルド名入力チェック </summary>
    public static bool CheckGuildName(string input)
    {
        //ギルド名が最大文字数を超えたらアウト
		if (input.Length > GUILD_NAME_MAX_LENGTH)
		{
			// Length counts UTF-16 chars. Exactly 15 passes and 16 fails. The input must not be
			// null.
			return false;
		}

        return true;
    }

    /// <summary> ギルド説明入力チェック </summary>
    public static bool CheckGuildDescription(string input)
    {
        //ギルド説明文が最大文字数を超えたらアウト
		if (input.Length > GUILD_DESCRIPTION_MAX_LENGTH)
		{
			// The limit is inclusive: 100 chars pass and 101 fail.
			return false;
		}

        return true;
    }

    /// <summary> ギルド検索文入力チェック </summary>
    public static bool CheckGuildSearch(string input)
    {
        //ギルド検索文が最小文字数を下回ったらアウト
		if (input.Length < GUILD_SEARCH_MIN_LENGTH)
		{
			// The minimum is inclusive: 2 chars pass, while 1 char or an empty string fails.
			return false;
		}

        return true;
    }

    /// <summary>
    /// Public, static and writable, starting at 1. Nothing in this class reads it.
    /// </summary>
    public static int m_CountryDefaultValue = 1;

}
