/*
 * Defines one board message entry and the board and message type codes. The class adds no response
 * fields beyond those in BaseModel. Each Param carries sender details, text fields and separate
 * card, weapon and unit equipment objects, all created up front.
 */
using System;
public class BoardMessageModel : BaseModel
{
    [Serializable]
    public class Param
    {
        public string timestamp;
        public int alreadyRead;
        public int type;
        public int guildId;
        public int lobbyId;
        public string partyId;
        public string message = string.Empty;
        public string description1 = string.Empty;
        public string description2 = string.Empty;
        public string description3 = string.Empty;
        public string systemMessage = String.Empty;
        public int gameType = 0;
        public CoopQuestModel.Quest questData;
        public bool following;

        public HelperUserInfo userInfo    = new HelperUserInfo();
        public UserStatusModel.Param userStatus = new UserStatusModel.Param();
        public CardModel.Param       card       = new CardModel.Param();
        public WeaponModel.Param     weapon     = new WeaponModel.Param();
        public bool follower;


        public UnitModel.Param Unit {
            get {
                // Reading Unit changes equipment. A missing card, or one whose UcId is 0, is
                // replaced by the standalone card field, and the weapon is replaced the same way
                // when its UwId is 0, so after a read equipment refers to those same objects.
                // Setting Unit replaces equipment outright, and the next read fills in any gaps
                // again.
                if (equipment.Card == null || equipment.Card.UcId == 0) {
                    equipment.Card = this.card;
                }
                if (equipment.Weapon == null || equipment.Weapon.UwId == 0) {
                    equipment.Weapon = this.weapon;
                }
                return equipment;
            }
            set {
                equipment = value;
            }
        }
        public UnitModel.Param equipment = new UnitModel.Param();
        public bool IsMe {
            get {
                // Compares the sender's id with the player id held in GlobalDataManager, reading
                // the singleton on every call.
                return this.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id;
            }
        }
    }

    public enum BoardType {
        None = -1,
        Global = 1, // グローバルチャット
        Guild = 2,  // ギルドチャット
    }

    public enum MessageType {
        Default = 1,
        RequestJoinGuild = 2,   // ギルド参加申請
        GuildMatching = 3,      // ギルドマッチング
        SystemMessage = 4,      // システムメッセージ
        TwoPlayCoopMatching = 5,       // 2人プレイマッチング
        Scout = 6,      // 集会所への案内
    }
}
