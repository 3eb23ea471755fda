/*
 * A difficulty toggle that steps Normal to Hard, then Hard to Nightmare when mode 3 is open, or
 * back to Normal when it is not, and Nightmare back to Normal. Setup hides the button when fewer
 * than two modes exist and paints the saved difficulty. Each press repaints the button and sets
 * nowDifficulty. With Nightmare open, saving and switching to the InfinitePortal scene wait for
 * Interval in Update, and each press restarts the wait; without Nightmare the choice is saved at
 * once. CancelChangeOutGame returns the button to the saved value, which stops the countdown.
 */
using UnityEngine;

public class UI_InfiniteDifficultButton : MonoBehaviour {

    [SerializeField]
    GameObject normalBG;
    [SerializeField]
    GameObject hardBG;
    [SerializeField]
    GameObject nightmareBG;
    [SerializeField]
    UISprite normalCircleFrame;
    [SerializeField]
    UISprite hardCircleFrame;
    [SerializeField]
    UISprite nightmareCircleFrame;
    [SerializeField]
    UISprite normalCircle;
    [SerializeField]
    UISprite hardCircle;
    [SerializeField]
    UISprite nightmareCircle;
    [SerializeField]
    UISprite lockIcon;

    private Vector3 validPos;
    private Vector3 validScale;
    private Vector3 invalidPos;
    private Vector3 invalidScale;
    /// <summary>
    /// Set by Setup from modeList; it decides both the Hard step and whether presses are delayed.
    /// </summary>
    private bool isOpenNightMeare;
    /// <summary>
    /// The countdown length, in the same units as TimeManager.DeltaTimeUI.
    /// </summary>
    private float Interval = 0.7f;
    private float time;
    private AreaModel.Param.Difficulty nowDifficulty;
    /// <summary>
    /// The tint for the circles of the two difficulties that are not selected.
    /// </summary>
    private Color grayColor = new Color(0.5f, 0.5f, 0.5f);
    private Color clearColor = new Color(255, 255, 255);

	public void CleanUp () 
	{

    }

    public void Setup(InfiniteTopModel.Param param)
    {
        // With fewer than two modes there is nothing to toggle, so the whole button is
        // deactivated.
        if (param.modeList.Count < 2)
        {
            this.gameObject.SetActive(false);
            return;
        }

        // Mode value 3 marks Nightmare as available; its frame is only shown then.
        isOpenNightMeare = param.modeList.Contains(3);
        nightmareCircleFrame.gameObject.SetActive(isOpenNightMeare);
        lockIcon.gameObject.SetActive(false);

        // A saved value that is none of the three leaves the button unpainted.
        switch ((AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue) {
            case AreaModel.Param.Difficulty.Normal:
                changeToNormalUI();
                break;
            case AreaModel.Param.Difficulty.Hard:
                changeToHardUI();
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                changeToNightmareUI();
                break;
            default:
                break;
        }
    }

    void Start()
    {
        time = 0;
        // The starting nowDifficulty matches the save, so Update does nothing until a press
        // changes it.
        nowDifficulty = (AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
    }

    void Update()
    {
        // The countdown runs only while the pending choice differs from the save. If presses cycle
        // back to the saved value, it halts and nothing is committed.
        if(time > 0 && (int)nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue)
        {
            time -= Singleton<TimeManager>.I.DeltaTimeUI;
            if(time <= 0)
            {
                // The save is written before the scene change so the reloaded portal reads the new
                // difficulty.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue = (int)nowDifficulty;
                SceneManager.ChangeOutGame(OutGameManager.Scene.InfinitePortal);
                time = 0;
            }
        }
    }

    public void CancelChangeOutGame()
    {
        // Resetting nowDifficulty to the saved value is what stops Update from committing.
        nowDifficulty = (AreaModel.Param.Difficulty)Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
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
            default:
                break;
        }
    }

    void OnButton(GameObject btn)
    {
        // The name of the pressed object picks the next difficulty, for example "Normal" leads to
        // Hard.
        switch (btn.gameObject.name)
        {
            case "Normal":
                changeToHardUI();
                nowDifficulty = AreaModel.Param.Difficulty.Hard;
                break;
            case "Hard":
                if (isOpenNightMeare)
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
            default:
                break;
        }

        // With three difficulties the choice is delayed so the player can keep cycling; with two
        // it is committed on the first press.
        if(isOpenNightMeare)
        {
            time = Interval;
        }
        else
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue = (int)nowDifficulty;
            SceneManager.ChangeOutGame(OutGameManager.Scene.InfinitePortal);
        }
    }

    /// <summary>
    /// Each changeToXUI shows only that difficulty's background and tints the other two circles and
    /// frames gray.
    /// </summary>
    private void changeToNormalUI()
    {
        normalBG.gameObject.SetActive(true);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(false);
        normalCircle.color = clearColor;
        normalCircleFrame.color = clearColor;
        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;
    }

    private void changeToHardUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(true);
        nightmareBG.gameObject.SetActive(false);
        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = clearColor;
        hardCircleFrame.color = clearColor;
        nightmareCircle.color = grayColor;
        nightmareCircleFrame.color = grayColor;
    }

    private void changeToNightmareUI()
    {
        normalBG.gameObject.SetActive(false);
        hardBG.gameObject.SetActive(false);
        nightmareBG.gameObject.SetActive(true);
        normalCircle.color = grayColor;
        normalCircleFrame.color = grayColor;
        hardCircle.color = grayColor;
        hardCircleFrame.color = grayColor;
        nightmareCircle.color = clearColor;
        nightmareCircleFrame.color = clearColor;
    }
}
