/*
 * View event requesting playback of the Refer.EmotionType given at construction, under the
 * PlayEmotion id.
 */
namespace CoopPortal
{
	/// <summary>
	/// エモーションの再生
	/// </summary>
	public class PlayEmotionViewEvent : ViewEventBase
	{
		public PlayEmotionViewEvent(Refer.EmotionType emotionType)
		{
			EmotionType	= emotionType;
		}


		public Refer.EmotionType EmotionType { get; private set; }


		public override ViewEventId GetEventId()
		{
			return ViewEventId.PlayEmotion;
		}
	}

}
