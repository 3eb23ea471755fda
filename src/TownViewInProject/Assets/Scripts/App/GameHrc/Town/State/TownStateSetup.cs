/*
 * Opens the town with a camera intro and then picks the next town state, with OnEnter and OnExit
 * bracketing the state with UI regulation. In home mode with no evolution or memory event, the
 * Setup step places the camera at a far start polar, fades in and tweens back to the saved or
 * default view. The FadeIn step that follows can be cut short by a mouse press. The Next step then
 * settles the camera and asks GetNextState where to go. In other modes the camera is set without
 * an intro and the state goes straight to idle.
 */
using UnityEngine;

public class TownStateSetup : StateBase<TownManager>
{
  enum Step
  {
    Setup = 0,
    FadeIn,
    Next,
    Max,
  }
  Step step;

  Polar endPolar = new Polar();
  Polar startPolar = new Polar();

  public TownStateSetup(TownManager b) : base(b) {}

  public override int GetID()
  {
    return (int)TownManager.StateID.Setup;
  }

  public override void Start()
  {
    owner.SetBGM();
  }

  public override void OnEnter(IState prev_state)
  {
    Singleton<TownManager>.I.InRegulateUI();
    base.OnEnter(prev_state);
  }

  public override void OnExit(IState next_state)
  {
    Singleton<TownManager>.I.OutRegulateUI();
    base.OnExit(next_state);
  }

  public override IState Update()
  {
    switch (step)
    {
    case Step.Setup:
      {
        //目標位置に移動 ホームモードならば
        if (owner.NowPlayingMode == TownManager.PlayingMode.MyHome
            && !Singleton<TownManager>.I.IsEvolu
            && !Singleton<TownManager>.I.IsSecondEvolu
            && !Singleton<TownManager>.I.IsCharaMemoryEvent)
        {

          //開始時の距離に応じてズームアニメーションを行う
          owner.MainCamera.IsPolarDirect = true;
          if (Singleton<GlobalDataManager>.I.m_Config.isTownSaveCameraPos)
          {
            owner.MainCamera.LoadTownCameraData();
          }
          else
          {
            owner.MainCamera.DragEndPos = owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = Vector3.zero;
          }
          owner.MainCamera.Apply();

          // The target view is the camera's polar after loading or resetting, kept as its own copy
          // apart from the object the camera holds.
          endPolar = (Polar)owner.MainCamera.endPolar.Clone();

          float time = 3.0f;
          float d = endPolar.d;
          float distance = TownCamera.defaultDistance;
          iTween.EaseType easetype = iTween.EaseType.easeInOutQuad;
          // The first visit also swings 45 degrees sideways and uses a 3 second ease-in-out. Later
          // visits keep the angle and use 1.5 seconds with ease-out.
          if (owner.IsFirstTown)
          {
            float rate = 1.0f;
            // The start distance is the smaller of the end distance and the default distance, each
            // multiplied by a factor: 1.5 for basement 1 or 3, otherwise 15. For example, with an
            // end distance of 20, a default of 30 and basement 1, the result is min(30, 45) = 30.
            if (Singleton<GlobalDataManager>.I.m_Player.town.basement == 1 ||
              Singleton<GlobalDataManager>.I.m_Player.town.basement == 3)
            {
              rate = 1.5f;
            }
            else
            {
              rate = 15.0f;
            }
            startPolar.d = Mathf.Min(d * rate, distance * rate);
            startPolar.v = 70.0f;

            startPolar.h = endPolar.h + 45.0f;

            // Clearing IsFirstTown makes every later setup take the shorter else branch.
            owner.IsFirstTown = false;
          }
          else
          {
            float rate = 1.0f;
            if (Singleton<GlobalDataManager>.I.m_Player.town.basement == 1 ||
              Singleton<GlobalDataManager>.I.m_Player.town.basement == 3)
            {
              rate = 1.5f;
            }
            else
            {
              rate = 15.0f;
            }
            startPolar.d = Mathf.Min(d * rate, distance * rate);
            startPolar.v = 70.0f;
            startPolar.h = endPolar.h;

            time = 1.5f;
            easetype = iTween.EaseType.easeOutQuad;
          }

          //強制的に開始位置に変える
          owner.MainCamera.endPolar = (Polar)startPolar.Clone();


          owner.MainCamera.Apply();

          //開始時にフェードインしていく
          Singleton<TransitionManager>.I.ColorIn(Color.white, 0.0f, 1.0f, null, () => OnCompleteFadeIn());

          step = Step.FadeIn;

          // The tween is named so that the FadeIn step can stop it. Each update lerps the camera
          // polar, and completion moves the step to Next.
          iTween.ValueTo(this.owner.gameObject, iTween.Hash(
          "name", "ValueToPolar",
          "from", 0.0f,
          "to", 1.0f,
          "time", time,
          "easetype", easetype,
          "onupdate", (System.Action<float>)((rate) =>
          {
            owner.MainCamera.endPolar = Polar.Lerp(startPolar, endPolar, rate);
            owner.MainCamera.Apply();
          }),
          "oncomplete", (System.Action)(() =>
          {
            step = Step.Next;
          })
          ));
        }
        else
        {
          if (Singleton<GlobalDataManager>.I.m_Config.isTownSaveCameraPos)
          {
            owner.MainCamera.LoadTownCameraData();
            owner.MainCamera.Apply();
          }
          else
          {
            owner.MainCamera.DragEndPos = owner.MainCamera.lookPosition = owner.MainCamera.lookPositionEnd = Vector3.zero;
          }

          //開始時にフェードインしていく
          Singleton<TransitionManager>.I.ColorIn(Color.white, 0.0f, 1.0f, null);

          // This branch switches to idle directly and skips GetNextState.
          owner.State.SetState(new TownStateIdle(owner), true);
        }
      }
      break;

    case Step.FadeIn:
      {
        //フリック中断
        if (Input.GetMouseButton(0))
        {
          iTween.StopByName(this.owner.gameObject, "ValueToPolar");
          step = Step.Next;
        }
      }
      break;

    case Step.Next:
      {
        owner.MainCamera.IsPolarDirect = false;

        owner.MainCamera.endPolar = (Polar)endPolar.Clone();

        return GetNextState(owner);
      }
    }

    return this;
  }

  //--------------------------------------------------
  // 次の行動を取得する
  //--------------------------------------------------
  public static IState GetNextState(TownManager owner)
  {
    // The checks run in order and the first match wins, so a bingo event comes before every
    // tutorial and idle is used only when none applies.
    if (Singleton<GlobalDataManager>.I.HasBingoInfo())
    {
      return new TownStateBingoEvent(owner);
    }
    else if (Singleton<GlobalDataManager>.I.EnableExploreTutorialTown)
    {
      return new TownStateExploreAppear(owner);
    } else if (TownStateBasementAppear.IsCanOpen())
    {
      return new TownStateBasementAppear(owner);
    }
    else if (TownStateBasementAppear3.IsCanOpen())
    {
      return new TownStateBasementAppear3(owner);
    }
    // 宝石生成装置生成
    else if (TownStateJewelGeneratorAppear.IsCanOpen())
    {
      return new TownStateJewelGeneratorAppear(owner);
    }
    else
    {
      return new TownStateIdle(owner);
    }
  }

  void OnCompleteFadeIn()
  {
  }
}
