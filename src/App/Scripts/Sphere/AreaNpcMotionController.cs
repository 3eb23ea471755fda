/*
 * Makes an area NPC play a random emotion at a fixed interval and return to its idle motion
 * afterwards. SetUp must be called first; until then, or while the interval is zero or less,
 * Update does nothing.
 */
using System;
using UnityEngine;

public class AreaNpcMotionController : MonoBehaviour
{
    private Player m_Player = null;
    private float m_Interval = 0;
    private float m_Timer = 0;
    private Quaternion m_DefaultRotate;

    public void SetUp(Player p,float interval,Quaternion defaultRotate)
    {
        m_Player = p;
        m_Interval = interval;
        m_Timer = 0;
        m_DefaultRotate = defaultRotate;
        p.PlayMotionAreaNpcIdle();
    }

    // インターバルごとにエモーションを再生する
    private void Update()
    {
        if (m_Player == null || m_Interval <= 0)
        {
            return;
        }

        // Example: with interval 5, the emotion fires on the first frame the total exceeds 5;
        // resetting the timer drops any overshoot.
        m_Timer +=  Singleton<TimeManager>.I.DeltaTime3D;
        if (m_Interval < m_Timer)
        {
            bool isTalk = true;

            // 会話中とダイスロールの場合はエモーションモーションを再生しない
            if (Singleton<UIManager>.I.CommonUI.IsTalkActive() ||
                (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.Menu != null && Singleton<OutGameManager>.I.Menu.Roulette != null))
            {
                // An emotion is still requested, only with isTalk false, while a talk is active or
                // a roulette menu exists.
                isTalk = false;
            }

            // Random.Range with integer bounds excludes the maximum, so the emotion value is 0, 1
            // or 2.
            Refer.EmotionType emotionType = (Refer.EmotionType)UnityEngine.Random.Range(0, 3);

            var action = m_Player.PlayEmotion(emotionType, isTalk);
            if (action != null)
            {
                // 再生し終わったら待機モーションに遷移する
                action.onCompleteAction = () =>
                {
                    if (m_Player != null)
                    {
                        m_Player.PlayMotionAreaNpcIdle();
                    }
                };
            }
            // The rotation resets to the default every cycle, whether or not an action came back.
            m_Player.TargetRotate = m_DefaultRotate;

            m_Timer = 0;
        }
    }

}
