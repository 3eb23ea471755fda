/*
 * Sets this emotion button's label at startup to the localized message for its emotion type, using
 * the enum's integer value as an index into a six-entry message table.
 */
using UnityEngine;

public class UI_EmotionButton : MonoBehaviour
{
    public Refer.EmotionType emotionType;
    public UILabel nameLabel;

    void Start()
    {
		Message.Common_msg[] msgs = {
			Message.Common_msg.EMOTION_HANDWAVE ,
			Message.Common_msg.EMOTION_BOWING ,
			Message.Common_msg.EMOTION_BANZAI ,
			Message.Common_msg.EMOTION_HIGHFIVE ,
			Message.Common_msg.EMOTION_DOGEZA ,
			Message.Common_msg.EMOTION_DISTRESS
		};
        nameLabel.text = Singleton<MessageManager>.I.GetMessage(
			msgs[(int)emotionType]
		);
    }

    void Update()
    {
    }
}
