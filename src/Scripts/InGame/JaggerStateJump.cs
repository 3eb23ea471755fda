/*
 * Moves a character to a set point in a three-phase jump: a 0.25 s charge, a move of up to 0.3 s,
 * and a 0.25 s recovery, after which it goes idle. Setup must provide the target before Start
 * records the start position and plays animationName. The shared time counter is reset at each
 * phase change.
 */
using UnityEngine;

public class JaggerStateJump : CharacterState
{
    public enum TargetDirection
    {
        Front,
        Back,
        Left,
        Right,
    }

    enum Step
    {
        Charge,
        Jump,
        Stop,
    }

    [HideInInspector]
    public float time;

    Step step;
    Vector3 startPosition;
    Vector3 endPosition;
    bool isRotate;

    public string animationName = "anm_11000005";

    public JaggerStateJump(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 45;
    }

    public Vector3 TargetPosition
    {
        get { return endPosition; }
    }

    public bool IsRotate
    {
        get { return isRotate; }
    }

    public void Setup(Vector3 targetPosition, bool isRotate)
    {
        // ターゲットの設定
        endPosition = targetPosition;
        this.isRotate = isRotate;
    }

    public override void Start()
    {
        base.Start();
        // 初期位置の取得
        startPosition = owner.myTransform.position;

        owner.ActingAction = Character.ActingActionMode.Normal;

        // ジャンプの技は何くるか分からないからアニメーションを止める
        owner.animation.Stop();

        owner.PlayAnime(animationName);

        // 初期ステップの決定
        step = Step.Charge;
        // time is added after the switch, so the first Update still sees 0.
        time = 0;
    }

    public override IState Update()
    {
        switch (step)
        {
            // ジャンプ前段
            case Step.Charge:
                // 前段が終わったら
                if (time >= 0.25f)
                {
                    // ターゲットに回る
                    if (isRotate)
                    {
                        // Turns toward the target from the current position when Setup asked for
                        // rotation.
                        owner.TargetRotate = Util.LookRotation(endPosition - owner.myTransform.position);
                    }

                    Vector3 axis = endPosition - startPosition;

                    // 移動方向を決める
                    owner.MoveDirection = axis.normalized;
                    // The speed covers the whole start-to-target distance in 0.3 s; from (0,0,0)
                    // to (6,0,0) it is 20 units per second along (1,0,0).
                    owner.MoveSpeed = axis.magnitude / 0.3f;

                    // ジャンプ中に移動
                    step = Step.Jump;
                    time = 0;
                }
                break;

            // 移動
            case Step.Jump:
                // 移動方向=target-myPositionの時、以下の演算は、+値
                if (Vector3.Dot(owner.MoveDirection, (endPosition - owner.myTransform.position).normalized) <= 0 || time >= 0.3f)
                {
                    // The move ends early once the target is passed and the dot product drops to
                    // zero or below, or after 0.3 s.
                    owner.MoveSpeed = 0;
                    time = 0;

                    // ジャンプ後
                    step = Step.Stop;
                }
                break;
            // ジャンプ後硬直
            case Step.Stop:
                if (time >= 0.25f)
                {
                    owner.Idle(false);
                }
                break;
        }

        time += TimeManager.I.DeltaTime3D;
        return this;
    }

    public override void OnExit(IState next_state)
    {
        // Clears the acting mode on any exit.
        owner.ActingAction = Character.ActingActionMode.None;
    }
}
