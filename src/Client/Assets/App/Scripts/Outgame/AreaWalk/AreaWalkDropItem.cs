/*
 * Acts as a pickup that fires once, on the first collider entering its trigger. On that entry it
 * hides and zeroes the player's virtual stick, idles the player character, plays the item's sound
 * or a default treasure sound, queues the open animations and spawns the drop-item dialog. Closing
 * the dialog restores the stick, destroys the dialog and calls the callback given to Open. After
 * that first entry, disabling the object destroys it.
 */
using UnityEngine;

public class AreaWalkDropItem : MonoBehaviour
{
    private QuestListModel.Param.WalkDropItem data = null;
    private System.Action onEnterCallback = null;
    /// <summary>
    /// Stays true until the first trigger entry. It gates both the one-time pickup and the
    /// destroy-on-disable behaviour.
    /// </summary>
    private bool isFirstEnter = true;

    public void Open(QuestListModel.Param.WalkDropItem in_data, System.Action onEnter = null)
    {
        this.onEnterCallback = onEnter;
        this.data = in_data;
    }

    public void Update()
    {
    }

    public void OnDisable()
    {
        if (!this.isFirstEnter)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (this.isFirstEnter)
        {
            if (null != Singleton<CharacterManager>.I.myChara)
            {
                // 仮想スティック非表示
                if (null != Singleton<CharacterManager>.I.myChara.controller)
                {
                    AreaWalkUserController controller = Singleton<CharacterManager>.I.myChara.controller as AreaWalkUserController;
                    if (null != controller)
                    {
                        controller.virtualStick.SetVirtualStickDisp(false);
                        controller.virtualStick.HideMoveCircleForced();
                        controller.virtualStick.StickDirection = Vector2.zero;
                        controller.virtualStick.gameObject.SetActive(false);
                    }
                }

                Singleton<CharacterManager>.I.myChara.Idle(false);
            }
            // data must already be set by Open before any entry. An empty se falls back to the
            // built-in treasure sound.
            if (string.IsNullOrEmpty(this.data.se))
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.treasure, false, 0);
            }
            else
            {
                Singleton<SoundManager>.I.PlaySE(this.data.se, false, 0, false, false);
            }
            if (null != this.animation)
            {
                // Queued so OPEN plays first and OPEN_IDLE follows it.
                this.animation.PlayQueued("OPEN");
                this.animation.PlayQueued("OPEN_IDLE");
            }
            // 状態変化
            Animator animator = this.GetComponent<Animator>();
            if (null != animator)
            {
                animator.SetBool("isValid", true);
            }


            // ダイアログ生成
            this.GenerateDialogDropItem();
        }
        // Cleared after the first entry, so any later entry, from any collider, does nothing.
        this.isFirstEnter = false;
    }

    private void GenerateDialogDropItem()
    {
        GameObject tmpObj = Instantiate(Resources.Load("UI/Prefabs/UI_AreaWalkDropItem")) as GameObject;
        // Placed under the current out-game menu, then reset to its local origin and unit scale.
        tmpObj.transform.parent = Singleton<OutGameManager>.I.Menu.gameObject.transform;  // WalkControlMenuの下にUI_AreaWalkDropItemを配置
        tmpObj.transform.localPosition = Vector3.zero;
        tmpObj.transform.localScale = Vector3.one;

        UI_AreaWalkDropItem areamap = tmpObj.GetComponent<UI_AreaWalkDropItem>();
        // The close callback undoes the stick changes made on entry before it destroys the dialog
        // and notifies the owner.
        areamap.Open(this.data, () =>
        {
            if (null != Singleton<CharacterManager>.I.myChara && null != Singleton<CharacterManager>.I.myChara.controller)
            {
                AreaWalkUserController controller = Singleton<CharacterManager>.I.myChara.controller as AreaWalkUserController;
                if (null != controller)
                {
                    controller.virtualStick.SetVirtualStickDisp(true);
                    controller.virtualStick.HideMoveCircleForced();
                    controller.virtualStick.StickDirection = Vector2.zero;
                    controller.virtualStick.gameObject.SetActive(true);
                }
            }
            GameObject.Destroy(tmpObj);
            if (null != this.onEnterCallback)
            {
                this.onEnterCallback();
            }
        });
    }
}
