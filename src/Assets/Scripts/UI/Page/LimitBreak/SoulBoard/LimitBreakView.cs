/*
 * Shows the limit-break panel: a row of star icons, a scrollable list area exposed as ListRoot, OK
 * and Cancel buttons and a warning label. CreateStars must run before ReserveLimitBreakStep,
 * because it fills the star array; it must also run before ApplyMaxStyle, because it records
 * whether any star is locked. Open and Close play one TweenPosition forward and in reverse, and
 * button clicks are ignored while either is running. OK and Cancel clicks reach bound listeners
 * through RaiseEvent as an EventArg.
 */
using System;
using UnityEngine;
using System.Collections;
using Message;


namespace SoulBoard
{


    public class LimitBreakView : LimitBreakViewBase
	{
        [SerializeField]
        UIScrollView m_ScrollView;
        [SerializeField]
        UIGrid m_grid;

        //left
        [SerializeField]
        UILabel m_LabelLimitBreakProgress;

        //center
        [SerializeField]
        UILabel m_LabelMaxMessage;

        [SerializeField]
        UILabel m_labelWarning;

        [SerializeField]
        Transform m_StarsParent;

        [SerializeField]
        int m_MaxStarsNum;

        //right
        [SerializeField]
        UIButton m_ButtonOK;

        [SerializeField]
        UIButton m_ButtonCancel;

        [SerializeField]
        Color m_selectedStarColor;
        [SerializeField]
        Color m_defaultStarColor;

        [SerializeField]
        int m_rootHeightOnMax;
        [SerializeField]
        UISprite m_spriteRoot;

        [SerializeField]
        TweenPosition m_tween;

        LimitBreakStarIcon[] m_starIcons;
        /// <summary>
        /// True from Open until the forward tween finishes.
        /// </summary>
        bool m_isOpen = false;
        /// <summary>
        /// Never cleared once Close sets it, so Close runs once and buttons stay ignored
        /// afterwards.
        /// </summary>
        bool m_isClose = false;
        bool m_isLocked = false;

        public class EventArg : ILimitBreakViewEventArg
        {
			public enum EventType
            {
                CONFIRM_LIMIT_BREAK,//限界突破
                CANCEL,             //キャンセル
            }

            public EventType Type;
		}
	
        public static LimitBreakView Create(Transform parent)
        {
            var obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/LimitBreakView")) as GameObject;
            obj.transform.SetParent(parent, false);
            obj.transform.localScale = Vector3.one;
            return obj.GetComponent<LimitBreakView>();
        }

        public Action OnCancel { get; set; }

        public Transform ListRoot
        {
            get
            {
                return m_ScrollView.transform;
            }
        }

        public void CreateStars(int count, int max)
        {
            // Always builds m_MaxStarsNum stars whatever max is. With count 2, max 3 and five
            // stars, stars 0-1 animate, star 2 stays plain, stars 3-4 are locked, and m_isLocked
            // becomes true.
            m_starIcons = new LimitBreakStarIcon[m_MaxStarsNum];
            for (int i = 0; i < m_MaxStarsNum; i++)
            {
                var star = LimitBreakStarIcon.Create(m_StarsParent);
                if (i < count) star.StartRainbow();
                m_isLocked |= (max <= i);
                star.SetLock(max <= i);
                m_starIcons[i] = star;
            }
        }

        public void UpdateLimitBreakLabel(int count)
        {
            // Shows count against m_MaxStarsNum rather than the unit's own maximum, joined by the
            // common slash message.
            m_LabelLimitBreakProgress.text = string.Format("{0}{1}{2}", count, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_SLASH), m_MaxStarsNum);
        }

        public void Open()
        {
            StartCoroutine(_Open());

        }

        private IEnumerator _Open()
        {
            m_isOpen = true;
            m_tween.onFinished.Add(new EventDelegate(() =>
            {
                m_isOpen = false;
            }));
            m_tween.PlayForward();
            // The grid repositions and the scroll view resets one frame after the tween starts.
            yield return null;
            m_grid.Reposition();
            m_ScrollView.ResetPosition();
        }

        public void Close()
        {
            if (m_isClose) return;
            m_isClose = true;
            // OnCancel fires only after the reverse tween finishes, not when Close is called.
            m_tween.onFinished.Add(new EventDelegate(() =>
            {
                Util.SafeInvoke(OnCancel);
            }));
            m_tween.PlayReverse();
        }

        public void ApplyMaxStyle()
        {
            m_ScrollView.transform.parent.gameObject.SetActive(false);
            m_spriteRoot.height = m_rootHeightOnMax;
            m_ButtonCancel.gameObject.SetActive(false);
            m_ButtonOK.gameObject.SetActive(false);
            // The warning stays visible only when CreateStars locked some stars.
            if (!m_isLocked) m_labelWarning.gameObject.SetActive(false);
        }

        public void ApplyDefaultStyle()
        {
            m_LabelMaxMessage.gameObject.SetActive(false);
        }

        public void SetLimitBreakWarningString( string str )
        {
            m_labelWarning.text = str;
        }

        public void SetOKButtonEnabled(bool isEnabled)
        {
            m_ButtonOK.isEnabled = isEnabled;
        }

        public void ReserveLimitBreakStep(int currentStep, int stepNum)
        {
            int reserveStep = currentStep + stepNum;
            // Stars below currentStep are left as they are. From currentStep on, the next stepNum
            // stars get the selected color and the rest the default, e.g. current 2 and step 1
            // colors star 2 as selected and star 3 onward as default.
            for (int i = currentStep; i < m_MaxStarsNum; i++)
            {
                m_starIcons[i].SetColor(i >= reserveStep ? m_defaultStarColor : m_selectedStarColor);
            }
        }

        void OnButton(GameObject buttonObj)
        {
            if (m_isClose || m_isOpen)
                return;

            // Buttons are matched by GameObject name, so renaming them in the prefab stops their
            // events.
            switch (buttonObj.name)
            {
                case "ButtonOK":
                    // A new EventArg defaults to CONFIRM_LIMIT_BREAK, the enum's first value.
                    RaiseEvent(new EventArg());
                    break;
                case "ButtonCancel":
                    var arg = new EventArg(); arg.Type = EventArg.EventType.CANCEL;
                    RaiseEvent(arg);
                    break;
            }
        }
    }

}
