/*
 * Edits the morning and afternoon jewel notification times and their on/off switches. Open stores
 * an optional close callback, sets both titles from the two reset hours, and loads the wheels and
 * toggles from the global config. OK writes the wheel and toggle values back into that config
 * before closing, while the back button closes without writing anything.
 */
using System;
using UnityEngine;
using App.Network;

/// <summary>
/// ジュエル生成通知設定画面
/// </summary>
public class UI_JewelGeneratorNotificationSettings : MonoBehaviour {
	
	[SerializeField]
	private UI_NumberDrumRoll			m_DrumRollAMHours		= null;
	[SerializeField]
	private UI_NumberDrumRoll			m_DrumRollAMMinutes		= null;
	[SerializeField]
	private UI_NumberDrumRoll			m_DrumRollPMHours		= null;
	[SerializeField]
	private UI_NumberDrumRoll			m_DrumRollPMMinutes		= null;
	[SerializeField]
	private UI_Toggle					m_ToggleAm				= null;
	[SerializeField]
	private UI_Toggle					m_TogglePm				= null;
    [SerializeField]
    private UILabel                     m_TitleAm               = null;
    [SerializeField]
    private UILabel                     m_TitlePm               = null;

	private System.Action				m_OnClose				= null;

	private ConfigModel.Param			configModel;				// config情報
	

	public void Open(System.Action onClose = null) {
		m_OnClose = onClose;

		configModel = GlobalDataManager.I.m_Config;

        // Each title is formatted with the hour of its own reset time.
        m_TitleAm.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_JEWEL_GENERATOR_NOTIFICATION_SETTINGS_TIME_TITLE), TownManager.JEWEL_GENERATE_RESET_TIME_AM.Hours.ToString());
        m_TitlePm.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_JEWEL_GENERATOR_NOTIFICATION_SETTINGS_TIME_TITLE), TownManager.JEWEL_GENERATE_RESET_TIME_PM.Hours.ToString());

        SetUpAllButtons();
	}

	/// <summary>
	/// 各ルーレットボタンの設定
	/// </summary>
	private void SetUpAllButtons()
    {
        int crystalAmHour = TownManager.JEWEL_GENERATE_RESET_TIME_AM.Hours;
        int crystalPmHour = TownManager.JEWEL_GENERATE_RESET_TIME_PM.Hours;

		// The hour wheels get the reset hour and that hour plus 11 as their second and third
		// arguments, for example 4 and 15, giving a twelve-hour window that starts at the reset
		// hour.
		m_DrumRollAMHours.Setup(configModel.jewelGeneratorNotificationAm.hour, crystalAmHour, crystalAmHour + 12 - 1, 1, 24);
		m_DrumRollAMMinutes.Setup(configModel.jewelGeneratorNotificationAm.minute, 0, 59, 15, -1);
		m_DrumRollPMHours.Setup(configModel.jewelGeneratorNotificationPm.hour, crystalPmHour, crystalPmHour + 12 - 1, 1, 24);
		m_DrumRollPMMinutes.Setup(configModel.jewelGeneratorNotificationPm.minute, 0, 59, 15, -1);

        m_ToggleAm.IsValid = configModel.jewelGeneratorNotificationAm.enable;
        m_TogglePm.IsValid = configModel.jewelGeneratorNotificationPm.enable;
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickClose()
	{
		Close();
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	public void OnButtonOK()
	{
		// サーバー送信前に情報を更新しておく
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationAm.hour = m_DrumRollAMHours.GetCurrentValue();
		// These values change only the global config held in memory; no request is made in this
		// class.
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationAm.minute = m_DrumRollAMMinutes.GetCurrentValue();
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationPm.hour = m_DrumRollPMHours.GetCurrentValue();
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationPm.minute = m_DrumRollPMMinutes.GetCurrentValue();
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationAm.enable = m_ToggleAm.IsValid;
		GlobalDataManager.I.m_Config.jewelGeneratorNotificationPm.enable = m_TogglePm.IsValid;

		Close();
	}

	public void Close()
	{
		// The callback runs before the object is hidden and destroyed. Destroy takes effect after
		// the frame, so Unload still runs with this component as the owner.
		if(m_OnClose != null){
			m_OnClose();
		}
		gameObject.SetActive(false);
		Destroy(gameObject);
		ResourceManager.I.Unload(this);
	}
}
