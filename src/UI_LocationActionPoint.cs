/*
 * Shows the player's action points and the time until the next point, working both out from a
 * saved point count, the time recovery started and the server time. SetupActionPoint stores the
 * parameters, and Update then recomputes the labels every frame. All notification toggles write
 * one shared config flag and are refreshed together.
 */
using System;
using UnityEngine;

public class UI_LocationActionPoint : MonoBehaviour
{
	// 初期化用


	private LocationModel.ActionPointParam m_param;

	public void Start()
	{
		bool notificationEnable = Singleton<GlobalDataManager>.I.m_Config.actionPointNotification.enable;

		// Each toggle starts from the saved config flag and sends its changes to SetNotification.
		foreach (UI_Toggle toggle in m_notificationToggles)
		{
			toggle.IsValid = notificationEnable;
			toggle.SetDelegate(this.SetNotification);
		}
	}

	public void SetNotification(bool check)
	{
		Singleton<GlobalDataManager>.I.m_Config.actionPointNotification.enable = check;

		foreach (UI_Toggle toggle in m_notificationToggles)
		{
			toggle.IsValid = check;
		}
	}
	
	// 外部用

	public void SetupActionPoint(LocationModel.ActionPointParam p)
	{
		m_param = p;
		Update();
	}
	
	protected void Update()
	{
		DateTime now = Util.DateAtomToDateTime(m_param.refreshedActionAt.date);  // 保存しているアクションポイントの回復がスタートした時刻
		DateTime nowServer = Singleton<GlobalDataManager>.I.GetServerTime();

		TimeSpan elapsedTime = nowServer - now; // アクションポイント回復がスタートしてからの時間


		int actionPoint = m_param.actionPoint; // 保存しているアクションポイント
		int maxActionPoint = m_param.maxActionPoint; // アクションポイントの上限値
		int recoveryTime = m_param.recoveryTime; // アクションポイントが1UP回復するまでの時間

		// (回復開始時から回復したアクションポイント)と(保存しているアクションポイント)を足し合わせている
		int currentActionPoint = actionPoint + (int)(elapsedTime.TotalSeconds / recoveryTime);

		// Recovered points are the whole recovery intervals since the start time. With 3 saved
		// points, recoveryTime 300 and 1000 s elapsed, the count is 3 + 3 = 6. At or above the
		// maximum, the display clamps to max/max and shows zero time.
		if ( currentActionPoint >= maxActionPoint ) 
		{
			// アクションポイントが上限値を超えた場合
			m_staminaNum.text = string.Format( "{0}/{1}", maxActionPoint, maxActionPoint );
			m_staminaTime.text = "00:00:00";
			m_staminaDesc.SetActive( false );
			if(m_staminaDescFull)
			{
				m_staminaDescFull.SetActive(true);
			}
		}
		else
		{
			// アクションポイントが上限値を超えていない場合

			// アクション回復が始まってから第何秒？
			int sec = (int)elapsedTime.TotalSeconds % recoveryTime;

			// These are the seconds left until the next point. In the example above, 1000 % 300 =
			// 100, so 200 s remain. The clamp keeps the shown time between 1 s and one full
			// interval.
			var currentActionTimeSpan = TimeSpan.FromSeconds(Mathf.Clamp( (recoveryTime - sec), 1, recoveryTime));

			m_staminaNum.text = string.Format( "{0}/{1}", currentActionPoint, maxActionPoint );
			m_staminaTime.text = TownManager.GetRemainingTimeString( currentActionTimeSpan );

			m_staminaDesc.SetActive( true );
			if(m_staminaDescFull)
			{
				m_staminaDescFull.SetActive(false);
			}
		}
	}
	
	[SerializeField] private GameObject m_staminaDesc;
	[SerializeField] private GameObject m_staminaDescFull;
	[SerializeField] private UILabel m_staminaTime;
	[SerializeField] private UILabel m_staminaNum;
	[SerializeField] private UI_Toggle[] m_notificationToggles;
}
