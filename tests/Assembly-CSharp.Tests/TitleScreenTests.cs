using System.Reflection;
using UnityEngine;
using Xunit;

// Title screen: its background telling it the intro animation ended, the Game Center sign-in and its time-out.
public class TitleScreenTests
{
	[Fact]
	public void BackgroundReportsTheEndOfItsAnimationOnce()
	{
		GameObject back = new GameObject("Titleback");
		Animation bg = back.AddComponent<Animation>();
		Animator logo = back.AddComponent<Animator>();
		AnimationClip clip = new AnimationClip { name = "in", length = 1f };
		bg.clip = clip;
		UI_TitleBack title = back.AddComponent<UI_TitleBack>();
		Set(title, "m_AnimationBG", bg);	// as the prefab holds them
		Set(title, "m_AnimatorLogo", logo);
		int ended = 0;
		title.m_OnAnimationEnd = () => ended++;
		bg.Play();

		EngineLoop.RunFrames(30);
		Assert.Equal(0, ended);		// still playing
		EngineLoop.RunFrames(40);
		Assert.Equal(1, ended);
		EngineLoop.RunFrames(5);
		Assert.Equal(1, ended);
		Object.Destroy(back);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void SignInAnswerCancelsTheTimeOutDialog()
	{
		GameObject screen = new GameObject("UI_Title");
		UI_Title title = screen.AddComponent<UI_Title>();
		int answers = 0, errors = 0;
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception && text.Contains("UI_Title")) errors++; });
		title.RequestLocalSigninToGameCenterWrap((success, sendParam) => { answers++; Assert.False(success); });
		float frame = EngineLoop.frameTime;
		EngineLoop.frameTime = 0.7f;
		EngineLoop.RunFrames(60);	// past the 30 s time-out: no dialog asked for (there is no UI to show one)
		EngineLoop.frameTime = frame;
		Application.RegisterLogCallback(null);
		Assert.Equal(1, answers);
		Assert.Equal(0, errors);
		Object.Destroy(screen);
		EngineLoop.RunFrame();
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
