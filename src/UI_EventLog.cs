/*
 * Animates one log line. Appear slides it in sideways to its resting position, MoveToY shifts it
 * vertically, and RemoveStart slides it up before marking it ready to destroy. The state field
 * follows these steps as iTween completion callbacks arrive, and Release resets it for reuse.
 */
using UnityEngine;

public class UI_EventLog : CachedObject
{
    public const float hight = 32f;

    public UISprite bg;

    public UILabel label;

    Vector3 basePos;

    public State state;

    public enum State
    {
        AppearWait,
        Appear,
        Idle,
        Move,
        Remove,
        DestroyWait,
    }

    public void Appear(string text, float delay, bool isLeft)
    {
        label.text = text;
        // The background is sized to the text and offset by half its width toward the side the
        // line enters from. For example, isLeft with a 100-wide label puts it at x -50.
        bg.width = label.width;

        if (isLeft)
        {
            bg.transform.localPosition = new Vector3(-bg.width * 0.5f, 0f, 0f);
        }
        else
        {
            bg.transform.localPosition = new Vector3(bg.width * 0.5f, 0f, 0f);
        }

        // The current local position becomes the resting point. The line starts displaced by the
        // label width and tweens back over 0.5 s after delay, and state changes only when that
        // tween completes.
        basePos = transform.localPosition;
        if(isLeft)
        {
            transform.localPosition = basePos + new Vector3(label.width, 0f, 0f);
        }
        else
        {
            transform.localPosition = basePos + new Vector3(-label.width, 0f, 0f);
        }

        iTween.MoveTo(gameObject, iTween.Hash("position", basePos,
            "islocal", true,
            "time", 0.5f,
            "delay", delay,
            "oncomplete", "OnCompleteMove"));
    }

    void OnCompleteMove()
    {
        // Both Appear and MoveToY end here, so both finish in Idle.
        state = State.Idle;
    }

    public void MoveToY(float localY, float time = 0.3f)
    {
        state = State.Move;
        iTween.MoveTo(gameObject, iTween.Hash("y", localY,
            "islocal", true,
            "time", time,
            "oncomplete", "OnCompleteMove"));
    }

    public void RemoveStart(bool isFlow = false)
    {
        state = State.Remove;
        // Both paths tween to local y 32, equal to hight; isFlow skips the 0.5 s delay and
        // shortens the move from 0.3 s to 0.1 s.
        if(isFlow)
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", 32f,
            "islocal", true,
            "time", 0.1f,
            "oncomplete", "OnCompleteRemove"));
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("y", 32f,
            "islocal", true,
            "time", 0.3f,
            "delay", 0.5f,
            "oncomplete", "OnCompleteRemove"));
        }
        
    }

    void OnCompleteRemove()
    {
        state = State.DestroyWait;
    }

    void Update()
    {

    }

    public override void Release()
    {
        // AppearWait is also the enum's default value, so a released entry starts from the same
        // state as a new one.
        state = State.AppearWait;
        Util.RemoveiTween(gameObject, true);
        base.Release();
    }
}
