/*
 * Shakes or bobs this object's local position with a single iTween named "shake", each mode using
 * its Inspector ShakeInfo. SetShakeMode stops any running shake, resets position per ResetMode,
 * records the start position and starts the new effect. QUAKE_H, QUAKE_V and FURY loop
 * ShakePosition, COLD shakes once and then returns to the start, and FUWA ping-pongs between the
 * start and start plus unitVector. When isShakeUpper is false, LateUpdate mirrors upward offsets
 * below the start, so the object only moves down.
 */
using UnityEngine;

public class UI_TalkShake : MonoBehaviour
{
    public enum Mode
    {
        NONE = 0,
        QUAKE_H = 1,
        QUAKE_V = 2,
        FURY = 3,
        COLD = 4,
        FUWA = 5,

    }

    public enum ResetMode
    {
        NONE = 0,
        ZERO = 1,
        LAST_SHAKE_START_POS = 2
    }

    /// <summary>
    /// unitVector is the shake amount for the shake modes and the target offset for FUWA; easeType
    /// is read only by FUWA.
    /// </summary>
    [System.Serializable]
    public class ShakeInfo
    {
        public float duration;
        public Vector3 unitVector;
        public iTween.EaseType easeType;
    }

    [SerializeField]
    public ShakeInfo ShakeQuake_H;
    [SerializeField]
    public ShakeInfo ShakeQUake_V;
    [SerializeField]
    public ShakeInfo ShakeFury;
    [SerializeField]
    public ShakeInfo ShakeCOLD;
    [SerializeField]
    public ShakeInfo ShakeFUWA;


    Mode m_CurrentShakeMode = Mode.NONE;
    Vector3 lastStartPos = new Vector3();

    public bool isShakeUpper = true;

    string mEaseNameShake = "shake";

    /// <summary>
    /// StopShake runs before lastStartPos is read, so with the default ZERO the recorded start is
    /// (0,0,0) whatever the position was before.
    /// </summary>
    public void SetShakeMode(Mode mode, ResetMode reset = ResetMode.ZERO)
    {
        StopShake(reset);

        lastStartPos = this.gameObject.transform.localPosition;

        ShakeInfo info = null;
        // Passed only to COLD, the one mode without a loop, so the object returns to its start
        // when the shake ends.
        System.Action onComplete = () =>
        {
            StopShake(ResetMode.LAST_SHAKE_START_POS);
        };

        switch (mode)
        {
            case Mode.QUAKE_H:
                info = this.ShakeQuake_H;
                {
                    iTween.ShakePosition(
                        this.gameObject,
                        iTween.Hash(
                            "name", mEaseNameShake,
                            "time", info.duration,
                            "amount", info.unitVector,
                            "islocal", true,
                            "looptype", iTween.LoopType.loop
                        )
                    );
                }
                break;

            case Mode.QUAKE_V:
                info = this.ShakeQUake_V;
                {
                    iTween.ShakePosition(
                        this.gameObject,
                        iTween.Hash(
                            "name", mEaseNameShake,
                            "time", info.duration,
                            "amount", info.unitVector,
                            "islocal", true,
                            "looptype", iTween.LoopType.loop
                        )
                    );
                }
                break;

            case Mode.FURY:
                info = this.ShakeFury;
                {
                    iTween.ShakePosition(
                        this.gameObject,
                        iTween.Hash(
                            "name", mEaseNameShake,
                            "time", info.duration,
                            "amount", info.unitVector,
                            "islocal", true,
                            "looptype", iTween.LoopType.loop
                        )
                     );
                }
                break;

            case Mode.COLD:
                info = this.ShakeCOLD;
                {
                    iTween.ShakePosition(
                        this.gameObject,
                        iTween.Hash(
                            "name", mEaseNameShake,
                            "time", info.duration,
                            "amount", info.unitVector,
                            "islocal", true,
                            "oncomplete", onComplete
                        )
                    );
                }
                break;

            case Mode.FUWA:
                info = this.ShakeFUWA;
                {
                    iTween.MoveTo(
                        this.gameObject,
                        iTween.Hash(
                            "name", mEaseNameShake,
                            "position", info.unitVector + this.lastStartPos,
                            "time", info.duration,
                            "islocal", true,
                            "looptype", iTween.LoopType.pingPong,
                            "easetype", info.easeType
                        )
                    );
                }
                break;

            default:
                break;
        }

        // Stored after the switch, so NONE also ends up here and disables LateUpdate.
        m_CurrentShakeMode = mode;
    }

    /// <summary>
    /// Stops every iTween on this object but leaves m_CurrentShakeMode and the position unchanged.
    /// </summary>
    public void StopAll()
    {
        iTween.Stop(this.gameObject);
    }

    public void StopShake(ResetMode reset)
    {
        m_CurrentShakeMode = Mode.NONE;

        // Only the named shake tween is stopped; other tweens on the object keep running.
        iTween.StopByName(this.gameObject, mEaseNameShake);

        if (reset == ResetMode.NONE)
        {
            // do nothing
        }
        else if (reset == ResetMode.ZERO)
        {
            this.gameObject.transform.localPosition = Vector3.zero;
        }
        else if (reset == ResetMode.LAST_SHAKE_START_POS)
        {
            this.gameObject.transform.localPosition = lastStartPos;
        }

    }

    /// <summary>
    /// Reflects upward offsets downward: start y 10 and current y 13 give dif 3, so y becomes 7;
    /// positions at or below the start are left alone.
    /// </summary>
    public void LateUpdate()
    {
        if (m_CurrentShakeMode == Mode.NONE)
        {
            return;
        }

        if (isShakeUpper == true)
        {
            return;
        }


        var lastY = this.lastStartPos.y;
        var nowY = this.transform.localPosition.y;

        var dif = nowY - lastY;

        if (dif <= 0f)
        {
            return;
        }

        var pos = this.transform.localPosition;
        pos.y = lastY - dif;
        this.transform.localPosition = pos;
    }





}
