/*
 * Lays out one terms panel. SetTerms sizes the label and background from the text's line count,
 * shows a link label under the text when both link text and URL are given, and stores the URL.
 * Height then reports the background height, and a press opens the stored URL.
 */
using UnityEngine;

public class UI_GachaTermsRune : MonoBehaviour
{
    public float Height{get{return m_height;}}

    [SerializeField]
    private float m_height;

    [SerializeField]
	private UISprite spriteBG;
    [SerializeField]
    private UILabel labelTerms;
    [SerializeField]
    private UILabel labelTermsLink;
	
    private string m_linkUrl;

	/// <summary>
	/// Counts the '\n' characters plus one, so "a\nb" gives 2; null or empty text counts as one
	/// line.
	/// </summary>
	private int getStringLineCount(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return 1;
		}
        return str.Length - str.Replace("\n", string.Empty).Length + 1; 
	}

    public void SetTerms(bool isChara, string term, string linkWard, string linkUrl)
    {
        if(null != labelTerms && null != spriteBG)
        {
            this.labelTerms.text = term;
			int lastLine = this.getStringLineCount(term);
			bool existLink = false;

			if (string.IsNullOrEmpty(linkWard) == false 
				&& string.IsNullOrEmpty(linkUrl) == false)
			{
				existLink = true;
				// Reserves two extra lines of room for the link row.
				lastLine += 2;
			}

            // With 3 text lines, a link and fontSize 20, this gives 20 * (5 + 2) = 140, and the
            // background below becomes 184.
            this.labelTerms.height = this.labelTerms.fontSize * (lastLine+2);

            spriteBG.height = labelTerms.height + 44;
            m_height = spriteBG.height;

			if (existLink == true)
			{
				labelTermsLink.gameObject.SetActive(true);
				labelTermsLink.text = linkWard;

				Vector3 linkPos = labelTermsLink.transform.localPosition;
    	        // lastLine already includes the two link lines here, so the link sits that many
    	        // font heights below the terms label.
    	        linkPos.y = labelTerms.transform.localPosition.y - (this.labelTerms.fontSize * lastLine);
        	    labelTermsLink.transform.localPosition = linkPos;

				m_linkUrl = Singleton<NotificationManager>.I.ReplaceUrl( NetworkManager.APP_HOST + linkUrl );
			}
			else
			{
				labelTermsLink.gameObject.SetActive(false);
				// Clearing the URL means a later press opens an empty string rather than a link
				// from an earlier call.
				m_linkUrl = string.Empty;
			}
        }
    }

    private void OnButton(GameObject pressedObj)
    {
		Singleton<NotificationManager>.I.Open( m_linkUrl );
    }
}
