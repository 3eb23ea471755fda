/*
 * Holds one guild member's record: guild membership, helper info, status, and the union-slot unit
 * with a separate card and weapon. The Unit getter patches equipment in place, copying in that
 * card or weapon when the unit's own is null or has an id of zero or less, and then returns the
 * same equipment object.
 */
using App.Network;
using System;

public class UserGuildInfoModel : BaseModel
{

    /// <summary>
    /// Values follow declaration order: Member 0, Master 1, SubMaster 2.
    /// </summary>
    public enum UserGuildRole
    {
        Member,     // 所属メンバー
        Master,     // ギルマス
        SubMaster,  // 副ギルマス
    }

    [Serializable]
    public class Param
    {
        public GuildInfo            guildInfo;
        public HelperUserInfo       userInfo       = new HelperUserInfo();
        public UserStatusModel.Param userStatus     = new UserStatusModel.Param();
        public UnitModel.Param      equipment      = new UnitModel.Param();    // ユニオンユニット
        public CardModel.Param      card           = new CardModel.Param();
        public WeaponModel.Param    weapon         = new WeaponModel.Param();

        public UnitModel.Param Unit
        {
            get
            {
                // ユニオン枠のユニットにカード・武器データが入ってないケースがある。
                // (今のところメインデッキでしか発生してないけど含めておく)
                if (equipment.Card == null || equipment.Card.UcId <= 0 )
                    equipment.Card = card;
                if (equipment.Weapon == null || equipment.Weapon.UwId <= 0 )
                    equipment.Weapon = weapon;

                return equipment;
            }
            set
            {
               equipment = value;
            }
        }

        public class GuildInfo
        {
            public int  userId;
            public int  guildId;
            public int  role;
            public int  ranking;
            public int  rankingPoint;
            public bool following;
        }
    }
}
