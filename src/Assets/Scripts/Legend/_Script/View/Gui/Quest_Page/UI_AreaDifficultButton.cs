/*
 * Switches the quest list difficulty using three backgrounds and three circle-and-frame pairs, and
 * no reference is null-checked, so every one must be assigned. Setup and CancelChangeOutGame draw
 * the saved LastQuestDifficulty. OnButton cycles onward from the tapped button's name and reports
 * the choice through ConfirmNewModeQuest. When Nightmare is allowed it then starts a 0.7 second
 * timer; otherwise it saves and reloads the area scene at once. Update commits the pending choice
 * when the timer runs out, if it still differs from the saved one.
 */
using UnityEngine;


/// <summary>
/// [V1]難易度変更 ボタンの単体（3つとも）のクエスト一覧画面で使う
/// </summary>
public class UI_AreaDifficultButton : MonoBehaviour
{
	private const float Interval = 0.7f;

	[SerializeField]
	private GameObject normalBG;
	[SerializeField]
	private GameObject hardBG;
	[SerializeField]
	private GameObject nightmareBG;

	[SerializeField]
	private UISprite normalCircleFrame;
	[SerializeField]
	private UISprite hardCircleFrame;
	[SerializeField]
	private UISprite nightmareCircleFrame;
	[SerializeField]
	private UISprite normalCircle;
	[SerializeField]
	private UISprite hardCircle;
	[SerializeField]
	private UISprite nightmareCircle;
	[SerializeField]
	private UISprite lockIcon;

	private Vector3 validPos;
	private Vector3 validScale;
	private Vector3 invalidPos;
	private Vector3 invalidScale;

	/// <summary>
	/// Seconds left before the pending difficulty is committed; zero means there is no pending
	/// change.
	/// </summary>
	private float time;
	private AreaModel.Param.Difficulty nowDifficulty;

	private Color grayColor = new Color(0.5f, 0.5f, 0.5f);
	private Color clearColor = new Color(255f, 255f, 255f);

	/// <summary>
	/// 後始末
	/// </summary>
	public void CleanUp()
	{
        
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup()
	{
		// Only the Nightmare frame's active state follows ShowNightmare, and the lock icon is
		// shown when Nightmare is not allowed.
		nightmareCircleFrame.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ShowNightmare);
		lockIcon.gameObject.SetActive(!Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare);

		switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
		{
			case AreaModel.Param.Difficulty.Normal:
				changeToNormalUI();
				break;
			case AreaModel.Param.Difficulty.Hard:
				changeToHardUI();
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				changeToNightmareUI();
				break;
		}
	}

	/// <summary>
	/// 最初の更新処理の直前に呼ばれるメソッド
	/// </summary>
	private void Start()
	{
		time = 0f;

		nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
	}

	private void Update()
	{
		// Each tap resets time, so the commit comes 0.7 seconds after the last tap; choosing the
		// saved difficulty again pauses the countdown.
		if (time > 0f && nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
		{
			//時間経過処理
			time -= Singleton<TimeManager>.I.DeltaTimeUI;
			if (time <= 0f)
			{
				//Idを格納
				Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;

				//一定時間を超えたのでシーン遷移
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);

				time = 0f;
			}
		}
	}

	public void CancelChangeOutGame()
	{
		// Making the pending choice equal the saved value stops Update before it commits.
		nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

		switch (nowDifficulty)
		{
			case AreaModel.Param.Difficulty.Normal:
				changeToNormalUI();
				break;
			case AreaModel.Param.Difficulty.Hard:
				changeToHardUI();
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				changeToNightmareUI();
				break;
		}
	}

	private void OnButton(GameObject btn)
	{
		// The cycle is fixed: Normal goes to Hard, Hard goes to Nightmare when allowed or else
		// Normal, and Nightmare goes to Normal. For example, with Nightmare allowed, three taps go
		// Hard, Nightmare, Normal, each restarting the timer.
		switch(btn.gameObject.name)
		{
		case "Normal":
			changeToHardUI();
			nowDifficulty = AreaModel.Param.Difficulty.Hard;
			break;
		case "Hard":
            if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
			{
				changeToNightmareUI();
				nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
			}
			else
			{
				changeToNormalUI();
				nowDifficulty = AreaModel.Param.Difficulty.Normal;
			}
			break;
		case "Nightmare":
			changeToNormalUI();
			nowDifficulty = AreaModel.Param.Difficulty.Normal;
			break;
		}

		// Called on every tap with the new choice, before the timer decides whether that choice is
		// committed.
		Singleton<GlobalDataManager>.I.ConfirmNewModeQuest(nowDifficulty);
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare)
		{
			time = Interval;
		}
		else
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty = nowDifficulty;

			//クエスト画面に遷移する
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
	}

	/// <summary>
	/// Exactly one background is active; its circle and frame get clearColor and the other two
	/// pairs grayColor.
	/// </summary>
	private void changeToNormalUI()
	{
		normalBG.gameObject.SetActive( true );
		hardBG.gameObject.SetActive( false );
		nightmareBG.gameObject.SetActive( false );

		normalCircle.color = clearColor;
		normalCircleFrame.color = clearColor;
		hardCircle.color = grayColor;
		hardCircleFrame.color = grayColor;
		nightmareCircle.color = grayColor;
		nightmareCircleFrame.color = grayColor;
	}

	private void changeToHardUI()
	{
		normalBG.gameObject.SetActive( false );
		hardBG.gameObject.SetActive( true );
		nightmareBG.gameObject.SetActive( false );
		
		normalCircle.color = grayColor;
		normalCircleFrame.color = grayColor;
		hardCircle.color = clearColor;
		hardCircleFrame.color = clearColor;
		nightmareCircle.color = grayColor;
		nightmareCircleFrame.color = grayColor;
	}

	private void changeToNightmareUI()
	{
		normalBG.gameObject.SetActive( false );
		hardBG.gameObject.SetActive( false );
		nightmareBG.gameObject.SetActive( true );
		
		normalCircle.color = grayColor;
		normalCircleFrame.color = grayColor;
		hardCircle.color = grayColor;
		hardCircleFrame.color = grayColor;
		nightmareCircle.color = clearColor;
		nightmareCircleFrame.color = clearColor;
	}

}
