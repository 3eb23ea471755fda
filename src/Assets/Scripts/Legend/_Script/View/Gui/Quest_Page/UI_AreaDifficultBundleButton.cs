/*
 * Switches the quest list between Normal, Hard and Nightmare, using one background object and one
 * circle texture per difficulty. Any of the three sets may be left unassigned. Setup reads the
 * saved LastQuestDifficulty and shows the lock icon when Nightmare is not allowed. It then
 * highlights the saved difficulty, or hides every set when the matching parts are missing.
 * OnButton picks the next available difficulty into nowDifficulty. If Nightmare is allowed, Update
 * commits it to the save data and reloads the area scene 0.7 seconds after the last tap; otherwise
 * the commit happens on the tap itself. CancelChangeOutGame drops the pending choice.
 */
using UnityEngine;


/// <summary>
/// [V2]難易度変更 ボタンのBGデザインが変わったクエスト一覧画面で使う
/// </summary>
public class UI_AreaDifficultBundleButton : MonoBehaviour
{
	private const float Interval = 0.7f;

	[SerializeField]
	private GameObject normalBG;
	[SerializeField]
	private GameObject hardBG;
	[SerializeField]
    private GameObject nightmareBG;

	[SerializeField]
	private UITexture normalCircle;
	[SerializeField]
	private UITexture hardCircle;
	[SerializeField]
    private UITexture nightmareCircle;
	[SerializeField]
	private UISprite lockIcon;

	private Vector3 validPos;
	private Vector3 validScale;
	private Vector3 invalidPos;
	private Vector3 invalidScale;

	private float time;
	private AreaModel.Param.Difficulty nowDifficulty;

	private Color grayColor = new Color( 0.5f, 0.5f, 0.5f );
	private Color clearColor = new Color( 255f, 255f, 255f );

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
		// ShowNightmare and AllowNightmare are read separately, so the Nightmare circle can appear
		// together with the lock icon.
		nightmareCircle.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_CurrentArea.questList.ShowNightmare );
		lockIcon.gameObject.SetActive( !Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare );

		// If the parts for the saved difficulty are missing, every assigned set is deactivated,
		// which makes IsShowUI return false. A value outside the three cases changes nothing.
		switch( Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty )
		{
			case AreaModel.Param.Difficulty.Normal:
				if( IsEnableChangeUINormal( ) )
				{
					ChangeToNormalUI( );
				}
				else
				{
					ChangeAllUIVisible( false );
				}
				break;
			case AreaModel.Param.Difficulty.Hard:
				if( IsEnableChangeUIHard( ) )
				{
					ChangeToHardUI( );
				}
				else
				{
					ChangeAllUIVisible( false );
				}
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				if( IsEnableChangeUINightmare( ) )
				{
					ChangeToNightmareUI( );
				}
				else
				{
					ChangeAllUIVisible( false );
				}
				break;
		}
	}

	/// <summary>
	/// 最初の更新処理の直前に呼ばれるメソッド
	/// </summary>
	private void Start()
	{
		time = 0f;

		// Starts equal to the saved difficulty, so Update does nothing until a tap changes it.
		nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;
	}

	private void Update()
	{
		// Counts down only while the pending choice differs from the saved one. Each tap resets
		// time to Interval, so the scene change comes 0.7 seconds after the last tap. Cycling back
		// to the saved difficulty pauses the countdown.
		if (time > 0f && nowDifficulty != Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
		{
			//時間経過処理
			time -= Singleton<TimeManager>.I.DeltaTimeUI;
			// The save data is written only here or in OnButton, so CancelChangeOutGame still
			// reads the old value before this point.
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
		// Making nowDifficulty equal the saved value stops Update from committing, even though
		// time is left as it was.
		nowDifficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty;

		switch( nowDifficulty )
		{
			case AreaModel.Param.Difficulty.Normal:
				ChangeToNormalUI( );
				break;
			case AreaModel.Param.Difficulty.Hard:
				ChangeToHardUI( );
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				ChangeToNightmareUI( );
				break;
		}
	}

	private void OnButton( GameObject btn )
	{
		// The tapped name is the difficulty currently shown. Normal moves to Hard, or else to
		// Nightmare if allowed. Hard moves to Nightmare if allowed, or else Normal. Nightmare
		// moves to Normal, or else Hard. If no branch applies, nowDifficulty is kept but the code
		// below still runs.
		switch(btn.gameObject.name)
		{
		case "Normal":
            if( IsEnableChangeUIHard( ) )
            {
				ChangeToHardUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Hard;
            }
            else if( IsEnableChangeUINightmare( ) && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare )
            {
				ChangeToNightmareUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
            }
			break;
		case "Hard":
            if( IsEnableChangeUINightmare( ) && Singleton<GlobalDataManager>.I.m_CurrentArea.questList.AllowNightmare )
            {
				ChangeToNightmareUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Nightmare;
            }
            else if( IsEnableChangeUINormal( ) )
            {
				ChangeToNormalUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Normal;
            }
			break;
		case "Nightmare":
            if( IsEnableChangeUINormal( ) )
            {
				ChangeToNormalUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Normal;
            }
            else if( IsEnableChangeUIHard( ) )
            {
				ChangeToHardUI( );
				nowDifficulty = AreaModel.Param.Difficulty.Hard;
            }
			break;
		}

        // Example: with Nightmare not allowed, tapping Hard selects Normal and saves and reloads
        // at once. With Nightmare allowed, the same tap selects Nightmare and only starts the 0.7
        // second timer.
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
    /// A difficulty is usable only when both its background and its circle are assigned; the enable
    /// and visibility helpers skip unusable ones.
    /// </summary>
    private bool IsEnableChangeUINormal( )
    {
        if( normalBG == null || normalCircle == null )
        {
            return false;
        }
        return true;
    }

    private bool IsEnableChangeUIHard( )
    {
        if( hardBG == null || hardCircle == null )
        {
            return false;
        }
        return true;
    }

    private bool IsEnableChangeUINightmare( )
    {
        if( nightmareBG == null || nightmareCircle == null )
        {
            return false;
        }
        return true;
    }

	/// <summary>
	/// Only the selected difficulty's background is active. Its circle gets clearColor and the
	/// others grayColor, while the circles keep their active state.
	/// </summary>
	private void ChangeNormalUIEnable( bool enable )
    {
        if( IsEnableChangeUINormal( ) )
        {
            normalBG.gameObject.SetActive( enable );
            normalCircle.color = enable ? clearColor : grayColor;
        }
	}

	private void ChangeHardUIEnable( bool enable )
    {
        if( IsEnableChangeUIHard( ) )
        {
            hardBG.gameObject.SetActive( enable );
            hardCircle.color = enable ? clearColor : grayColor;
        }
	}

	private void ChangeNightmareUIEnable( bool enable )
    {
        if( IsEnableChangeUINightmare( ) )
        {
            nightmareBG.gameObject.SetActive( enable );
			nightmareCircle.color = enable ? clearColor : grayColor;
        }
	}

	private void ChangeToNormalUI( )
	{
		ChangeNormalUIEnable( true );
		ChangeHardUIEnable( false );
		ChangeNightmareUIEnable( false );
	}

	private void ChangeToHardUI( )
	{
		ChangeNormalUIEnable( false );
		ChangeHardUIEnable( true );
		ChangeNightmareUIEnable( false );
	}

	private void ChangeToNightmareUI( )
	{
		ChangeNormalUIEnable( false );
		ChangeHardUIEnable( false );
		ChangeNightmareUIEnable( true );
	}

	/// <summary>
	/// UIが表示されている間はすべて非表示にして、
	/// UIが非表示を解除する時はすべて表示にするメソッド
	/// </summary>
	private void ChangeAllUIVisible( bool enable )
	{
        // Unlike the colour helpers, this changes the active state of the circles as well as of
        // the backgrounds.
        if( IsEnableChangeUINormal( ) )
        {
            normalBG.gameObject.SetActive( enable );
            normalCircle.gameObject.SetActive( enable );
        }
        if( IsEnableChangeUIHard( ) )
        {
            hardBG.gameObject.SetActive( enable );
            hardCircle.gameObject.SetActive( enable );
        }
        if( IsEnableChangeUINightmare( ) )
        {
            nightmareBG.gameObject.SetActive( enable );
            nightmareCircle.gameObject.SetActive( enable );
        }
	}

	/// <summary>
	/// UIが表示されるのかされないのか判定するメソッド
	/// </summary>
	public bool IsShowUI( )
	{
        // True if any assigned background or circle is active in the hierarchy, which also
        // requires its parents to be active.
        bool result = false;
		if( IsEnableChangeUINormal( ) )
		{
			result |= normalBG.gameObject.activeInHierarchy;
			result |= normalCircle.gameObject.activeInHierarchy;
		}
        if( IsEnableChangeUIHard( ) )
		{
			result |= hardBG.gameObject.activeInHierarchy;
			result |= hardCircle.gameObject.activeInHierarchy;
		}
        if( IsEnableChangeUINightmare( ) )
		{
			result |= nightmareBG.gameObject.activeInHierarchy;
			result |= nightmareCircle.gameObject.activeInHierarchy;
		}
		return result;
	}
}
