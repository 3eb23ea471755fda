/*
 * Opens one of three agreement URLs through NotificationManager, chosen by the pressed object's
 * name; any name other than Terms1, Terms2 or Terms3 does nothing.
 */
using UnityEngine;

public class UI_GachaTermsLink : MonoBehaviour
{
    private void OnButton(GameObject pressedObj)
    {
        string name = pressedObj.name;
        switch( name )
        {
        case "Terms1":
            Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Crystal );
            break;
        case "Terms2":
            Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Syotori );
            break;
        case "Terms3":
            Singleton<NotificationManager>.I.Open( GlobalDataManager.NotificationUrl_Agreement_Kessai );
            break;
        }
    }
}
