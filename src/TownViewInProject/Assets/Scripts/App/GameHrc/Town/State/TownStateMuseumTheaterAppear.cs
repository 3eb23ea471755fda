/*
 * Plays a short camera move onto the museum theater building and then returns to walking. Start
 * finds the building whose data id is 99 and falls back to idle if there is none. It then locks
 * that building against targeting, puts the camera in edit mode, places a pointing finger on the
 * building and disables camera move and zoom. Update eases the camera toward the building for two
 * seconds, waits two more seconds, fades in, restores walk mode and goes to idle. OnExit unlocks
 * the building and removes the finger.
 */
using UnityEngine;

/// <summary>
/// 博物館劇場出現ステート
/// </summary>
public class TownStateMuseumTheaterAppear : StateBase<TownManager>
{
  //--------------------------------------------------
  // メンバ
  //--------------------------------------------------
  const float time = 2;
  const float waitTime = 2;
  GameObject m_FingerObj = null;

  Building targetBuilding;

  float timer;
  float waitTimer;

  Polar endPolar = new Polar();
  Polar startPolar = new Polar();
  Vector3 startPos = Vector3.zero;

  //--------------------------------------------------
  // 公開関数
  //--------------------------------------------------
  //--------------------------------------------------
  // コンストラクタ
  //--------------------------------------------------
  public TownStateMuseumTheaterAppear(TownManager b) : base(b) { }

  //---------------------------------------------
  // 自分のIDを取得する
  //---------------------------------------------
  public override int GetID()
  {
    return (int)TownManager.StateID.MuseumAppear;
  }

  //--------------------------------------------------
  // 開始
  //--------------------------------------------------
  public override void Start()
  {
    targetBuilding = owner.Buildings.Find(v => v.Data.bId == 99);
    if (targetBuilding == null)
    {
      owner.State.SetState(new TownStateIdle(owner), true);
      return;
    }
    targetBuilding.GetComponent<MuseumProjecter>().isTargetableLock = true;
    base.Start();

    timer = 0;

    TownCamera mainCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
    mainCamera.SetupEditMode(Vector3.zero, false);

    CreateTutorialFinger(targetBuilding.gameObject);
    owner.MainCamera.IsEnableMove = false;
    owner.MainCamera.IsEnableZoom = false;

    // The move starts from the world origin, the same point passed to SetupEditMode above.
    startPos = Vector3.zero;
    startPolar.d = 40.0f;
    startPolar.v = 50.0f;
    startPolar.h = 30.0f;

    // The two polars differ only in distance, 40 to 30, so the move is a zoom-in at fixed angles.
    endPolar.d = 30.0f;
    endPolar.v = 50.0f;
    endPolar.h = 30.0f;
  }

  //--------------------------------------------------
  // 更新
  //--------------------------------------------------
  public override IState Update()
  {
    base.Update();

    if (timer >= time)
    {
      // waitTimer starts at its default of zero and only counts once the move phase has finished.
      if (waitTimer >= waitTime)
      {
        Singleton<TransitionManager>.I.FadeIn(0.0f, 0.5f, null);

        TownCamera mainCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
        mainCamera.SetupWalkMode(Singleton<CharacterManager>.I.myChara);

        return new TownStateIdle(owner);
      }

      waitTimer += Singleton<TimeManager>.I.DeltaTime3D;
    }
    else
    {
      float rate = timer / time;

      // Eases the linear rate with 1 - cos(rate × 90°), which starts slow and ends fast. For
      // example, at timer 1 of 2 the linear 0.5 becomes 1 - cos 45° ≈ 0.29.
      rate = 1.0f - Mathf.Cos(Mathf.Deg2Rad * rate * 90.0f);

      // The look target ends 1.5 units above the building model's position.
      owner.MainCamera.DragEndPos = Vector3.Lerp(startPos, targetBuilding.ModelObject.transform.position + new Vector3(0, 1.5f, 0), rate);
      owner.MainCamera.EditPolar = Polar.Lerp(startPolar, endPolar, rate);

      timer += Singleton<TimeManager>.I.DeltaTime3D;
    }

    return this;
  }

  public void CreateTutorialFinger(GameObject targetObj)
  {
    DeleteFingerObj();

    m_FingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
    m_FingerObj.transform.parent = targetObj.transform;
    m_FingerObj.transform.localScale = Vector3.one * 0.025f;
    UI_Finger finger = m_FingerObj.GetComponent<UI_Finger>();
    finger.m_ConstTarget = targetObj.GetComponent<Building>().ModelObject;
    finger.m_ConstPrevOffset = new Vector3(0, 2);
    finger.m_ConstTargetCamera = Singleton<TownManager>.I.PlayerCanera;
    finger.m_IsAutoDestroy = true;
    finger.Depth = 8;
  }

  void OnCompleteFadeIn()
  {
  }

  private void DeleteFingerObj()
  {
    if (null != m_FingerObj)
    {
      GameObject.Destroy(m_FingerObj);
      m_FingerObj = null;
    }
  }

  public override void OnExit(IState next_state)
  {
    targetBuilding.GetComponent<MuseumProjecter>().isTargetableLock = false;
    DeleteFingerObj();
  }
}
