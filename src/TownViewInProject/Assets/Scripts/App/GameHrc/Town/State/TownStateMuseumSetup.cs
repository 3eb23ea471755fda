/*
 * Sets up the town on entry and can play the museum basement talk first. Start sets the BGM and
 * walking mode. If the basement tutorial flag is set, Start hides the main and UI cameras, fades
 * in and opens the talk, and Update holds in Wait until the talk's end callback restores the
 * cameras, records the tutorial and sets the step to Next. Update turns Next into idle. OnExit
 * fades in from black over two seconds and points the player character at the city bases.
 */
using UnityEngine;

public class TownStateMuseumSetup : StateBase<TownManager>
{
  public static string PRE_LOAD_PATH_CUT_SCENE = "CutScene/Prefabs/CutScene_0009.prefab";

  public const string TALK_NAME = "talk_museum_start";


  enum Step
  {
    Setup = 0,
    FadeIn,
    Next,
    Wait,
    Max,
  }
  /// <summary>
  /// Because the step starts at Next, the first Update already leaves for idle when the tutorial
  /// branch in Start is not taken.
  /// </summary>
  Step step = Step.Next;

  public override int GetID()
  {
    return (int)TownManager.StateID.Setup;
  }

  public TownStateMuseumSetup(TownManager b) : base(b) { }

  public override void Start()
  {
    owner.SetBGM();

    owner.SetupWalkingMode();

    if (Singleton<GlobalDataManager>.I.tutorialMuseumBasementIn)
    {
      step = Step.Wait;
      owner.MainCamera.gameObject.SetActive(false);
      Singleton<UIManager>.I.UICamera.camera.enabled = false;
      Singleton<TransitionManager>.I.ColorIn(new TransitionManager.TransitionInfo());
      owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(TALK_NAME, owner.gameObject, Singleton<TownManager>.I.Data.bgmName, () =>
      {
          owner.SetBGM();
          owner.m_Talk.Destroy();
          owner.MainCamera.gameObject.SetActive(true);
          Singleton<UIManager>.I.UICamera.camera.enabled = true;
          Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(GlobalDataManager.MUSEUM_BASEMENT_IN);

          Color col;

          // Black is set as the fade color before the state is left, which matches the black
          // ColorIn that OnExit starts.
          col = Color.black;
          Singleton<TransitionManager>.I.SetFadePlaneColor(col);
          step = Step.Next;
      });
    }
  }

  public override IState Update()
  {
    switch (step)
    {
    case Step.Next:
      return new TownStateIdle(owner);
    }

    return this;
  }

  public override void OnExit(IState next_state)
  {
    TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
    transitionInfo.color = Color.black;
    transitionInfo.delay = 0;
    transitionInfo.time = 2;
    transitionInfo.onStart = null;
    transitionInfo.onComplete = null;
    transitionInfo.isShowHint = false;
    Singleton<TransitionManager>.I.ColorIn(transitionInfo);
    //ターゲットを建物立体物に設定
    Singleton<CharacterManager>.I.myChara.SetTargetObject(Singleton<TownManager>.I.CityBases);
    //追跡を強制的にリセットする
    Singleton<CharacterManager>.I.myChara.FoceLookupTarget();
  }
}
