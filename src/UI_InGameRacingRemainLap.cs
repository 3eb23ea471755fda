/*
 * Shows a short blinking popup announcing either the current lap out of the total or the final
 * lap. Open picks textures and a sound from the lap state in InGameManager. Update blinks the root
 * and closes after 1.5 s, and Close runs the callback before destroying the popup.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UI_InGameRacingRemainLap : MonoBehaviour
{
    // 周回数の最大数
    const int RAP_MAX = 9;

    public enum MyResourceType {
		lap_num_0,
		lap_num_1,
		lap_num_2,
		lap_num_3,
		lap_num_4,
		lap_num_5,
		lap_num_6,
		lap_num_7,
		lap_num_8,
		lap_num_9,
		lap_num_slash,
		lap_title,
		final_lap,
	};
	/// <summary>
	/// Indexes 0 to 9 hold the digit textures, so a lap count can be used directly as an index.
	/// </summary>
	static string[] MyResourceTypeFilePaths = {
	    "TexturesDL/Quest/GameTypeRacing/lap_num_0.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_1.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_2.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_3.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_4.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_5.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_6.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_7.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_8.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_9.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_num_slash.png",
	    "TexturesDL/Quest/GameTypeRacing/lap_title.png",
	    "TexturesDL/Quest/GameTypeRacing/final_lap.png",
	};
    public static List<string> GetPreLoadPaths()
    {
        return MyResourceTypeFilePaths.ToList();
    }

    public GameObject
    objRoot;

    public GameObject objLapCountRoot;
    public GameObject objFinalLapRoot;

	public UITexture
		texTitle;
	public UITexture
		texLap;
	public UITexture
		texTotalLap;
	public UITexture
		texSlash;
    public UITexture texFinalLap;


	[HideInInspector]
	public System.Action
		onComplete;


	float time_counter;
	public void Open(System.Action inOnComplete)
	{
		this.onComplete = inOnComplete;

		Texture tex = null;

        // The counter view is used only when the total is 1 to 9 and the current lap is 1 to 8 and
        // below the total, which keeps both indexes on digit textures. Every other case, such as
        // lap 3 of 3, shows the final-lap banner.
        if (Singleton<InGameManager>.I.RacingLapTotal > 0
                && Singleton<InGameManager>.I.RacingLapTotal <= 9
                && Singleton<InGameManager>.I.RacingLap > 0
                && Singleton<InGameManager>.I.RacingLap < 9
                && Singleton<InGameManager>.I.RacingLap < Singleton<InGameManager>.I.RacingLapTotal )
        {

            Texture2D texTitle = Singleton<ResourceManager>.I.Load(MyResourceTypeFilePaths[(int)MyResourceType.lap_title]) as Texture2D;
            tex = texTitle;
            if (null != texTitle)
            {
                this.texTitle.mainTexture = tex;
            }

            Texture2D texLapSlash = Singleton<ResourceManager>.I.Load(MyResourceTypeFilePaths[(int)MyResourceType.lap_num_slash]) as Texture2D;
            tex = texLapSlash;
            if (null != texLapSlash)
            {
                this.texSlash.mainTexture = tex;
            }

            // The lap numbers index the path table directly, so lap 2 of 3 loads lap_num_2 and
            // lap_num_3.
            Texture2D texLapCount = Singleton<ResourceManager>.I.Load(MyResourceTypeFilePaths[Singleton<InGameManager>.I.RacingLap]) as Texture2D;
            tex = texLapCount;
            if (null != texLapCount)
            {
                this.texLap.mainTexture = tex;
            }


            Texture2D texLapTotalCount = Singleton<ResourceManager>.I.Load(MyResourceTypeFilePaths[Singleton<InGameManager>.I.RacingLapTotal]) as Texture2D;
            tex = texLapTotalCount;
            if (null != texLapTotalCount)
            {
                this.texTotalLap.mainTexture = tex;
            }

            this.objLapCountRoot.SetActive(true);
            this.objFinalLapRoot.SetActive(false);

            Singleton<SoundManager>.I.Play(SoundManager.SE.racing_lap_count, false, 0.0f);
        }
        else
        {
            Texture2D texLapFinalTitle = Singleton<ResourceManager>.I.Load(MyResourceTypeFilePaths[(int)MyResourceType.final_lap]) as Texture2D;
            tex = texLapFinalTitle;
            if (null != texLapFinalTitle)
            {
                this.texFinalLap.mainTexture = tex;
            }

            this.objLapCountRoot.SetActive(false);
            this.objFinalLapRoot.SetActive(true);

            Singleton<SoundManager>.I.Play(SoundManager.SE.racing_lap_final, false, 0.0f);
        }
	}

	// 更新
	public void Update()
	{
		// Advances by the 3D delta time, not the UI delta time used by the HUD timer.
		time_counter += Singleton<TimeManager>.I.DeltaTime3D;

		// (int)(t * 40) % 10 < 5 shows the root for 0.125 s and hides it for 0.125 s, a 0.25 s
		// cycle, so it blinks six times before closing at 1.5 s.
		this.objRoot.SetActive( (int)( time_counter* 40 ) %10 < 5 );

		if(time_counter > 1.5f)
		{

			this.Close(this.onComplete);
		}
	}

	/// <summary>
	/// Invokes the callback first and then destroys this popup's GameObject.
	/// </summary>
	public void Close(System.Action onComplete)
	{
		if (null != onComplete) {
			onComplete ();
		}
		GameObject.Destroy (this.gameObject);
	}
}
