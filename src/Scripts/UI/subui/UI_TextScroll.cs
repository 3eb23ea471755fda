/*
 * Scrolls a UILabel's text when it is wider than size_max by cutting characters instead of moving
 * the label. SetupTextScroll captures the label and its text. ShowupTextScroll restores the full
 * text and decides whether scrolling is needed. Update then drives a timer through a start wait, a
 * scrolling phase and an end wait, calling updateTextScroll each frame. That method drops
 * timer_scroll_num characters from the front and trims the tail until the rest fits.
 */
using UnityEngine;

public class UI_TextScroll : MonoBehaviour
{
	private UILabel			labelTextDisp;
	private float			timer_scroll;
	private int				timer_scroll_num;
	private	int				cut_num;
	private	int				cut_num_max;
	private bool			isScroll;
	public	float			size_max = 100.0f;
	/// <summary>
	/// Timer units per second; each whole unit shifts the text by one character, so 6 means six
	/// characters per second.
	/// </summary>
	private	float			speed = 6.0f;
	private float			time_wait_start = 1.0f;
	private float			time_wait_end = 2.0f;
	private float			timer_wait_start = 1.0f;
	private float			timer_wait_end = 1.0f;
	string 					text_org = string.Empty;

	void Start () {
		ShowupTextScroll ();
	}
	
	void Awake () {
		ShowupTextScroll ();
	}
	
	public void SetupTextScroll() {
		isScroll = false;
		timer_scroll = 0.0f;
		timer_scroll_num = -1;
		timer_wait_start = time_wait_start;
		timer_wait_end = time_wait_end;
		cut_num = cut_num_max = 0;
		text_org = string.Empty;
		labelTextDisp = GetComponent<UILabel>();
		if (null == labelTextDisp) {
			return;
		}
		labelTextDisp.UpdateNGUIText ();
		text_org = labelTextDisp.text;
		
		cut_num_max = text_org.Length;
		
		ShowupTextScroll ();
	}
	// ////////////////////////////////////////////////////////////////////////////
	public void ShowupTextScroll()
	{
		// labelTextDisp is set only by SetupTextScroll, so the calls from Start and Awake return
		// here until setup has run.
		if (null == labelTextDisp) {
			return;
		}
		timer_scroll_num = -1;
		if(null != labelTextDisp){
			labelTextDisp.text = text_org;
			// Scrolling is needed only when the full text is wider than size_max.
			isScroll = size_max < labelTextDisp.width;
		}

		this.updateTextScroll ();
	}
	
	// ////////////////////////////////////////////////////////////////////////////
	private bool	updateTextScroll()
	{
		if (null == labelTextDisp) {
			return false;
		}
		if(((Behaviour)labelTextDisp).isActiveAndEnabled == false){
			return false;
		}
		if (!isScroll) {
			return false;
		}
	
		bool fl = false;
		bool fo = false;
		int cl = this.cut_num;
		// Recomputes only when the integer part of the timer changes, that is once per shifted
		// character.
		if( timer_scroll_num != (int)timer_scroll )
		{
			timer_scroll_num = (int)timer_scroll;
			// Adjusts the tail cut one character at a time, growing it while the text is too wide
			// or shrinking it while narrower, and stops on the first step that needs neither.
			for(int i=0 ; i<cut_num_max ; i++ )
			{
				// Once the offset and cut leave no characters, cut_num becomes 0, which makes
				// Update switch to the end wait.
				if(cl < 0 || cut_num_max - cl - timer_scroll_num < 1) {
					cut_num = 0;
					return false;
				}
				labelTextDisp.text = text_org.Substring( timer_scroll_num, cut_num_max - cl - timer_scroll_num );
				if( false == fo && size_max < labelTextDisp.width )
				{
					cl++;
					fl = true;
					cut_num = cl;
				}
				else if( false == fl && size_max > labelTextDisp.width )
				{
					cut_num = cl;
					cl--;
					fo = true;
				}
				else
				{
					labelTextDisp.text = text_org.Substring( timer_scroll_num, cut_num_max-cut_num - timer_scroll_num );
					return true;
				}
			}
		}
		return false;
	}

	// ////////////////////////////////////////////////////////////////////////////
	void Update ()
	{
		if (null == labelTextDisp) {
			return;
		}
		if (isScroll) {
			if (timer_wait_start > 0) {
				timer_wait_start -= Time.deltaTime;
			} else if (cut_num > 0) {
				timer_scroll += Time.deltaTime * speed;
			} else if (timer_wait_end > 0) {
				timer_wait_end -= Time.deltaTime;
			} else {
				// Resets the timer and both waits, so the scroll starts over from the full text.
				timer_scroll = 0;
				timer_wait_start = time_wait_start;
				timer_wait_end = time_wait_end;
			}
			updateTextScroll ();
		}
	}
}
