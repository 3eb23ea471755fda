/*
 * Plays a looping "new" badge animation with iTween. The icon is squashed, springs back to normal
 * scale with an elastic ease, waits, squashes again and repeats when NewAnimation is called from
 * its own completion. Every tween carries one name, which is how StopAnimation halts the loop.
 */
using System;
using UnityEngine;

public class UI_NewIcon : MonoBehaviour
{
	private const string ITWEEN_ANIM_NAME = "NewAnim";
    
	public GameObject m_newIcon;
    public UISpriteAnimation m_newAnimation;
        
	public bool m_playAutomatically = false;
	public bool m_refreshAutomatically = false;

	public void Start()
	{
		if(m_playAutomatically)
			PlayAnimation();
	}
	public void OnEnable()
	{
		// OnEnable and OnDisable restart and stop the loop only when both auto flags are set;
		// Start needs only m_playAutomatically.
		if(m_playAutomatically && m_refreshAutomatically)
			PlayAnimation();
	}
	public void OnDisable()
	{
		if(m_playAutomatically && m_refreshAutomatically)
			StopAnimation();
	}

	public void PlayAnimation()
	{
		NewAnimation(m_newIcon, m_newAnimation);
	}
    public void StopAnimation()
    {
		iTween.StopByName(m_newIcon, ITWEEN_ANIM_NAME);
    }

	public static void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		if(obj != null)
		{
			// The sprite animation is reset and any earlier named tween is stopped, so each cycle
			// begins fresh.
			spriteAnimation.Reset();
			iTween.StopByName(obj, ITWEEN_ANIM_NAME);
			Vector3 startScale = new Vector3(1.25f, 0.5f, 1.0f);
            Action restart = () =>
            {
                if (obj != null)
                {
                    // A near-instant tween back to the squashed scale after a 1.75 second pause;
                    // its completion starts the next cycle.
                    iTween.ScaleTo(
                        obj, iTween.Hash(
                            "name", ITWEEN_ANIM_NAME,
                            "scale", startScale,
                            "islocal", true,
                            "time", 0.01f,
                            "delay", 1.75f,
                            "oncomplete", (Action)(() => NewAnimation(obj, spriteAnimation)))
                        );
                }
            };
		
			if(obj != null)
			{
				obj.transform.localScale = startScale;
				iTween.ScaleTo(obj, iTween.Hash("name", ITWEEN_ANIM_NAME, "scale", 
				                                Vector3.one, "islocal", true, 
				                                "time", 0.75f, "easetype", iTween.EaseType.easeOutElastic, "oncomplete", restart));
			}
		}
	}
	
}
