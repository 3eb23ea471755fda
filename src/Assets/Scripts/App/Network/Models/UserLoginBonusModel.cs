/*
 * Holds the login bonus reply: the login counts and day position, the day's reward list with the
 * reward granted, and a separate campaign reward. Every nested object starts constructed, so a
 * fresh result holds no null parts.
 */
using System.Collections.Generic;


public class UserLoginBonusModel : BaseModel
{
    public Param result = new Param();

    public class Param
    {
        public LoginBonusInfo loginBonus = new LoginBonusInfo();
        public CampaignBonusInfo campaignbonus = new CampaignBonusInfo();

        public class LoginBonusInfo
        {
            public int totalLoginCount;
            public int lapCount;
            public int dayNumber;                                               // 何日目
            public List<PresentModel.Param> loginBonusList
                    = new List<PresentModel.Param>();
            public PresentModel.Param getLoginBonus = new PresentModel.Param();
        }

        public class CampaignBonusInfo
        {
            public PresentModel.Param getCampaignBonus = new PresentModel.Param();
        }
    }
}
