/*
 * Notification dialog loaded from a Resources prefab. Create parents it without keeping world
 * position, resets its scale and returns the component. The ButtonOK handler destroys the dialog's
 * own object, and other button names do nothing.
 */
using UnityEngine;

namespace SoulBoard
{
    //! @brief 限界突破で虹のチケットを獲得したことを知らせるダイアログです。
    public class LimitBreakGetDialog : MonoBehaviour
    {
        public static LimitBreakGetDialog Create(Transform parent)
        {
            var obj = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/LimitBreakGetDialog")) as GameObject;
            obj.transform.SetParent(parent, false);
            obj.transform.localScale = Vector3.one;
            return obj.GetComponent<LimitBreakGetDialog>();
        }

        void OnButton(GameObject buttonObj)
        {
            switch (buttonObj.name)
            {
                case "ButtonOK":
                    Destroy(gameObject);
                    break;
            }
        }
    }
}
