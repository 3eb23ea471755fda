/*
 * Runs the jewel generator's first-appearance tutorial as a town state. IsCanOpen lets it be
 * chosen only when the town manager is ready, the save flag asks for the tutorial and some
 * building reports itself as a jewel generator. Start finds that building again and drops straight
 * to idle if it is missing or is not a JewelGenerator. Otherwise it locks the UI and camera, aims
 * the camera at the generator and plays its appear production. The production callback opens a
 * talk, and the talk's end callback does the cleanup: it adds a pointing finger, switches to idle,
 * marks the talk and flag as done and lifts the locks.
 */
using UnityEngine;

/// <summary>
/// 宝石生成装置 出現ステート
/// </summary>
public class TownStateJewelGeneratorAppear : StateBase<TownManager>
{
  // **************************************************
  // 定数
  // **************************************************
  // トーク名
  public const string TALK_NAME = "talk_tutorial_jewelstone_v2";

  /// <summary>
  /// 宝石生成装置生成検索
  /// </summary>
  /// <returns></returns>
  public static bool IsCanOpen()
  {
    // TownManager準備出来てなかったりしたら不可
    if (!Singleton<TownManager>.IsValid()) return false;
    
    // チュートリアルを行うか、フラグを取得する.
    bool is_jewel_generator_tutorial = Singleton<GlobalDataManager>.I.m_CommonSaveData.isJewelGeneratorTutorial;
    // チュートリアルを行わない場合は不可
    if (is_jewel_generator_tutorial == false) return false;

    // 宝石生成装置が無ければ不可
    Building building = Singleton<TownManager>.I.Buildings.Find(v => v.IsJewelGenerator());
    if (building == null) return false;
    
    // 通過
    return true;
  }

  // **************************************************
  // 公開関数
  // **************************************************
  //--------------------------------------------------
  // コンストラクタ
  //--------------------------------------------------
  public TownStateJewelGeneratorAppear(TownManager b) : base(b) {}

  //---------------------------------------------
  // 自分のIDを取得する
  //---------------------------------------------
  public override int GetID()
  {
    return (int)TownManager.StateID.JewelGeneratorAppear;
  }

  //--------------------------------------------------
  // 開始
  //--------------------------------------------------
  public override void Start()
  {
    // The building is looked up again here rather than passed in, so Start does not depend on
    // IsCanOpen having been checked before the state was set.
    Building building = owner.Buildings.Find(v => v.IsJewelGenerator());
    if (building == null)
    {
      owner.State.SetState(new TownStateIdle(owner), true);
      return;
    }
    // IsJewelGenerator alone does not guarantee this component type, so a failed cast is handled
    // the same way as a missing building.
    JewelGenerator jewelGenerator = building as JewelGenerator;
    if (jewelGenerator == null)
    {
      owner.State.SetState(new TownStateIdle(owner), true);
      return;
    }
    jewelGenerator.DoingTutorial = true;

    StartProduction(jewelGenerator);
  }

  /// <summary>
  /// 生産演出実行
  /// </summary>
  private void StartProduction(JewelGenerator jewelGenerator)
  {
    owner.InRegulateUI();
    owner.SetRegulateCamera(true);
    // The UI camera stays off through the production and the talk, and OnEndTalk turns it back on.
    Singleton<UIManager>.I.UICamera.camera.enabled = false;
    // 宝石生成装置生成にカメラが行くように設定
    owner.MainCamera.DragEndPos = jewelGenerator.transform.position;
    jewelGenerator.ProductToAppear(delegate()
    {
      // シーケンスの会話を開く
      owner.m_Talk = Singleton<UIManager>.I.CommonUI.OpenTalk(TALK_NAME, owner.gameObject, owner.Data.bgmName, () => OnEndTalk(jewelGenerator));
      // The talk is kept alive after it closes, so OnEndTalk can still reach owner.m_Talk and
      // destroy it itself.
      owner.m_Talk.m_AutoDestroy = false;
    });
  }

  /// <summary>
  /// 会話が終了
  /// </summary>
  private void OnEndTalk(JewelGenerator jewelGenerator)
  {
    CreateTutorialFinger(jewelGenerator);
    owner.m_Talk.Destroy();
    //UIカメラを無視するように再設定
    Singleton<UIManager>.I.UICamera.camera.enabled = true;
    owner.State.SetState(new TownStateIdle(owner), true);
    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TALK_NAME);
    owner.RequestJewelGeneratorInfo(null);
    // 表示時に出るアニメーション確定
    Singleton<GlobalDataManager>.I.m_CommonSaveData.isJewelGeneratorTutorial = false;
    Singleton<GlobalDataManager>.I.EnableJewelGeneratorDefaultNotification();
    jewelGenerator.SwichModelOnEndTalk();
    owner.OutRegulateUI();
    owner.SetRegulateCamera(false);
  }
  public void CreateTutorialFinger( JewelGenerator target )
  {
    // Any earlier finger on the generator is destroyed first, so repeated calls leave a single
    // finger.
    if (null != target.fingerObj)
    {
      GameObject.Destroy(target.fingerObj);
      target.fingerObj = null;
    }

    target.fingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
    // The finger is parented to the generator, so the 0.05 scale is relative to the generator's
    // transform.
    target.fingerObj.transform.parent = target.transform;
    target.fingerObj.transform.localScale = Vector3.one * 0.05f;
    UI_Finger finger = target.fingerObj.GetComponent<UI_Finger>();
    finger.m_ConstTarget = target.gameObject;
    finger.m_ConstPrevOffset = new Vector3(0, 9);
    finger.m_ConstTargetCamera = owner.PlayerCanera;
    finger.m_IsAutoDestroy = true;
    finger.Depth = 8;
  }

}
