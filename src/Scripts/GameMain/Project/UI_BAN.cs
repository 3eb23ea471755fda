/*
 * Handles the account label on the ban screen by opening a pre-filled mail draft with the player's
 * id, level, name, local time, mail and app details.
 */
using System;
using UnityEngine;

public class UI_BAN : MonoBehaviour {

    public int m_UserId;

    //================================================================================
    // ボタンアクション
    //================================================================================
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Button Back":
                break;

            case "Label Account":
                int id = 0;
                // The id falls back to m_UserId when the player info id is 0 or negative.
                if(Singleton<GlobalDataManager>.I.m_Player.info.id > 0) {
                    id = Singleton<GlobalDataManager>.I.m_Player.info.id;
                }
                else {
                    id = m_UserId;
                }
                string level = string.Empty;
                // A level of 0 or less leaves the level field of the body empty.
                if(Singleton<GlobalDataManager>.I.m_Player.status.level > 0) {
                    level = Singleton<GlobalDataManager>.I.m_Player.status.level.ToString();
                }
                string name = Singleton<GlobalDataManager>.I.m_Player.info.name;
                string application_time = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                string player_id = Singleton<GlobalDataManager>.I.m_Player.info.advancedUserMail;
                string user_agent = NetworkNative.getDefaultUserAgent();
                string app_ver = NetworkNative.getNativeVersionName();

                string mail_to = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_ADDRESS);
                string mail_subject = MyEscapeURL(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_SUBJECT), id));
                string mail_body = MyEscapeURL(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_BODY),
                    name, level, application_time, player_id, user_agent, app_ver));

                // Subject and body are escaped before they are joined, so their spaces and symbols
                // can't break the mailto query.
                string url = "mailto:" + mail_to + "?subject=" + mail_subject + "&body=" + mail_body;

                Native.OpenURL(url);
                break;
        }
    }

    private string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
