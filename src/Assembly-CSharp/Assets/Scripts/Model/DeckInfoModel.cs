/*
 * Deck info model: the result carries footer data, banner names, a combine-success flag and
 * optional lock messages, with accessors that fall back to common messages when none is given.
 */
using System;

//カード編成: モデルクラス
public class DeckInfoModel : BaseModel
{
  [Serializable]
  public class Param
  {
	public FooterData footerData = new FooterData();
	public string topWeaponBanner;
	public string weaponCombineBanner;
	public bool isCombineSuccessUp;
	public string weaponCombineLockMsg;
	public string weaponSkillChangeLockMsg;

    public string GetWeaponCombineLockMsg()
    {
        // A non-empty weaponCombineLockMsg wins; otherwise the common lock-help message is looked
        // up and each "<br>" is replaced with Environment.NewLine.
        if (!string.IsNullOrEmpty(weaponCombineLockMsg))
        {
            return weaponCombineLockMsg;
        }

        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOCK_HELP_WEAPONCOMP_MSG).Replace("<br>", System.Environment.NewLine);
    }

    public string GetWeaponSkillChangeLockMsg()
    {
        // Same fallback rule as the combine lock message, using the skill-change lock-help
        // message.
        if (!string.IsNullOrEmpty(weaponSkillChangeLockMsg))
        {
            return weaponSkillChangeLockMsg;
        }

        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOCK_HELP_SKILLCHG_MSG).Replace("<br>", System.Environment.NewLine);
    }
  }

  // リクエストURL保存用変数
  public static readonly string URL 
    = "ajax/deck/info";

  public static string GetButtonBannerPath(string filename)
  {
    // Plain concatenation with no extension added, so "a.png" becomes
    // "TexturesDL/Inn/ButtonBanner/a.png".
    return "TexturesDL/Inn/ButtonBanner/" + filename;
  }

  public Param result = new Param();
}
