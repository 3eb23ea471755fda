/*
 * Shows one quest row, with a star and the difficulty, the quest name and a toggle. IsOn is true
 * only when the toggle object is active and valid, so rows with a hidden toggle always report off.
 * SetValid reports every change, including ones made in code, to the owner's callback. Setup calls
 * SetValid before storing onChanged, so the starting state does not reach the new callback.
 */
using System;
using UnityEngine;

namespace CoopPortal
{
    public class RoomFilterQuestListItem : MonoBehaviour
    {
        public const string AssetPath = "UI/Prefabs/Coop/RoomFilterQuestListItem";

        [SerializeField]
        UI_Toggle m_Toggle = null;

        [SerializeField]
        UILabel m_Difficulty = null;

        [SerializeField]
        UILabel m_QuestName = null;

        public int QuestId
        {
            get;
            private set;
        }

        System.Action<RoomFilterQuestListItem> m_OnChanged;


        public bool IsOn
        {
            get
            {
                return m_Toggle.gameObject.activeSelf && m_Toggle.IsValid;
            }
        }

        public void Setup(bool isOn, QuestModel quest, System.Action<RoomFilterQuestListItem> onChanged = null)
        {
            SetValid(isOn);

            m_Toggle.SetDelegate(OnChangeToggle);
            
            m_Difficulty.text = "★" + quest.Difficulty.ToString();
            m_QuestName.text = quest.Param.name;

            QuestId = quest.QuestId;

            m_OnChanged = onChanged;
        }

        public void SetToggleActive( bool isActive )
        {
            m_Toggle.gameObject.SetActive(isActive);
        }

        public void SetValid(bool isOn)
        {
            m_Toggle.IsValid = isOn;
            OnChangeToggle(isOn);
        }

        //-------------------
        void OnClickTogle(GameObject obj)
        {
            m_Toggle.OnButton(obj);
        }

        /// <summary>
        /// Passes the row itself rather than the bool; listeners read IsOn and QuestId.
        /// </summary>
        void OnChangeToggle(bool isOn)
        {
            Util.SafeInvoke(m_OnChanged, this);
        }
    }
}
