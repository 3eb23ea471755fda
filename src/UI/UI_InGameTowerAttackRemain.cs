/*
 * Drives the in-game remaining-time and floor-count display, with a warning effect as the time
 * limit runs out. Open stores a callback and calls Setup, which clones one digit prefab per timer
 * slot plus two digits each for the current and total floor counts. Other code pushes values in
 * through SetTime, SetFloor, AddTime and SubTime. Each Update then repositions the timer and floor
 * groups, redraws the digits and colours the digits and the four red border sprites. Close
 * destroys the cloned digits and invokes the callback it is given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_InGameTowerAttackRemain : MonoBehaviour
{
	
    //残り5秒以下になるとワーニング演出を開始する

    //--------------------------------------------------
    //Unityパラメータ

    [SerializeField]
    private GameObject rootObj;

    [SerializeField]
    public GameObject objTimerRoot;               // 残り時間担当ルートGameObject.
    [SerializeField]
    public GameObject objTimerNumsRoot;           // 残り時間数字担当ルートGameObject.
    [SerializeField]
	private List<GameObject> objTimerNums;        // 残り時間数字担当GameObject.
    [SerializeField]
    private exSprite spriteTimerNumColon;         // 残り時間担当's「:」表示スプライト.
    [SerializeField]
    private exSprite spriteTimerNumPeriod;        // 残り時間担当's「.」表示スプライト.

	[SerializeField]
    public GameObject objFloorRoot;               // 最大到達数担当ルートGameObject.
    [SerializeField]
    public GameObject objFloorNums;               // 階数担当GameObject.
    [SerializeField]
    private exSprite spriteFloorIcon;             // 階数担当's「階数スプライト.
    [SerializeField]
    private exSprite spriteFloorSlash;            // 階数担当's「/」表示スプライト.
    [SerializeField]
    private exSprite spriteFloorUnit;             // 階数担当's「F」表示スプライト.
	[SerializeField]
    private exSprite spriteValueHeader;           // 合計HP表示スプライト.
    [SerializeField]
    private exSprite spriteTotalValueHeader;      // 合算HP表示スプライト.

    [SerializeField]
    private exSprite spriteWaveTop;              // ワーニング演出用wave's上部分表示スプライト.
    [SerializeField]
    private exSprite spriteWaveLeft;             // ワーニング演出用wave's左部分表示スプライト.
    [SerializeField]
    private exSprite spriteWaveRight;            // ワーニング演出用wave's右部分表示スプライト.
    [SerializeField]
    private exSprite spriteWaveBottom;           // ワーニング演出用wave's下部分表示スプライト.

    /// <summary>
    /// Close完了通知.
    /// </summary>
    [HideInInspector]
    public Action onComplete;

	//--------------------------------------------------


    public enum PushedButton
    {
        Close = 0,    // 閉じる
        Option,       // オプション
        Retire,       // リタイア
    }

    /// <summary>
    /// Both colours are rebuilt in every Update pass, so the values assigned here and in Setup only
    /// matter before the first frame.
    /// </summary>
    private Color numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private Color waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// Written only by SetTime. Update reads it for the digits, the pulse timing and the warning
    /// colour, so the display stays at 0 until SetTime is first called.
    /// </summary>
    private float m_leastTime = 0;               // 残り時間.
    /// <summary>
    /// Compared with m_leastTime in updateTimer to detect when a 0.2 s, 1/3 s or 1 s boundary has
    /// been crossed since the previous value.
    /// </summary>
    private float m_prevRemainingTimeF = 0;           // 前回のタイム.

    /// <summary>
    /// AddTime sets this to 1 and SubTime sets the other to 0.3. updateTimer counts both down by UI
    /// delta time, and while they are above zero the matching colour level rises.
    /// </summary>
    private float m_extendTimeAdd = 0.0f;             // 残り時間延長.
    private float m_extendTimeSub = 0.0f;             // 残り時間減算.
    /// <summary>
    /// Both levels stay within 0 to 1. Update tints the timer digits green or red by these amounts,
    /// and green wins when both are non-zero.
    /// </summary>
    private float m_extendTimeGreenLevel = 0.0f;      // 増加色状態ランク.
    private float m_extendTimeRedLevel = 0.0f;        // 減算色状態ランク.

    /// <summary>
    /// Set by SetFloor and reset to 0 by Setup. updateFloor shows it with the two m_nowFloorNums
    /// digits.
    /// </summary>
    private int m_leastFloor;                     // 残り階数.

    /// <summary>
    /// Each list holds the digit components cloned in Setup. Close destroys their GameObjects and
    /// empties the lists.
    /// </summary>
    private List<UI_InGameTimeAttackRemainTimeNum> m_timeNums = new List<UI_InGameTimeAttackRemainTimeNum>();      // 残り時間数字格納用.
    private List<UI_InGameTimeAttackRemainTimeNum> m_nowFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>();  // 現在の階数格納用.
    private List<UI_InGameTimeAttackRemainTimeNum> m_totalFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>(); // トータル到達階数数格納用.

    /// <summary>
    /// Only ever 1 in this code. The pulse tweens in updateTimer scale away from it and back to it.
    /// </summary>
    private float m_timeBaseScale = 1.0f;         //残り時間ベーススケール値.
    /// <summary>
    /// Recorded in Setup. AddTime, SubTime and their tween callbacks restore the timer root to this
    /// position after a shake or bounce moves it.
    /// </summary>
    private Vector3 objTimerNums_pos = Vector3.zero;    //残り時間GameObjectポジション記憶用.

    /// <summary>
    /// Seconds since the floor value last changed. updateFloor turns it into a 0..1 bounce over 0.8
    /// s.
    /// </summary>
    private float m_NowFloorAnimationTime;
    /// <summary>
    /// Floor value seen by the previous updateFloor call. A mismatch restarts the bounce animation.
    /// </summary>
    private int m_LastUpdateFloor = 0;

    /// <summary>
    /// Below this many seconds the digits turn red and the border fades in. At 2.5 s the alpha is 1
    /// - 2.5/5 = 0.5.
    /// </summary>
    private const float WarningTime = 5.0f;     // ワーニング演出が始まる時間.

    /// <summary>
    /// Stores the callback in onComplete and then builds the digits. Open, or a direct call to
    /// Setup, must run before Update so the digit lists are filled.
    /// </summary>
    public void Open(Action inOnComplete)
    {
        this.onComplete = inOnComplete;

        Setup();
    }

    /// <summary>
    /// Resets all timer state and clones fresh digit objects. Calling it again without Close leaves
    /// the previous clones in the scene, because the lists are cleared but the objects are not
    /// destroyed.
    /// </summary>
    public void Setup()
    {
		numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        waveColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        m_leastTime = 0;
        m_prevRemainingTimeF = 0;

        m_extendTimeAdd = 0.0f;
        m_extendTimeSub = 0.0f;
        m_extendTimeGreenLevel = 0.0f;
        m_extendTimeRedLevel = 0.0f;

        //--------------------
        // 残り時間数値.
        objTimerNums_pos = objTimerNumsRoot.transform.localPosition;
        // 一度初期化.
        m_timeNums.Clear();

        // 数値6つ分作成.
        foreach (GameObject obj in objTimerNums)
        {
            // One digit clone per entry in objTimerNums, each sitting at the origin of its slot.
            // updateTimer only writes digits when exactly six exist.
            GameObject clone = Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
            clone.transform.parent = obj.transform;
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale = Vector3.one;

            UI_InGameTimeAttackRemainTimeNum component = clone.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
            // Each digit is opened with an empty callback, so nothing is notified when a digit
            // finishes.
            component.Open(()=>{});
            m_timeNums.Add(component);
        }

		//--------------------------------------------------
		//--------------------
		//メインフロア
		//--------------------

		m_leastFloor = 0;
		// The headers start hidden outside basement mode. updateFloor re-evaluates this check
		// every frame and shows or hides them again.
		if ( Singleton<InGameManager>.IsValid() == true
			 && Singleton<InGameManager>.I.IsTowerAttackBasementMode == true ) {
			//最大到達数数値.

		} else {
			//非表示へ
			spriteValueHeader.gameObject.SetActive( false );
			spriteTotalValueHeader.gameObject.SetActive( false );
		}

        // 一度初期化.
        m_nowFloorNums.Clear();

        // 数値作成.
        for( int i = 0; i<2; i++ ) {
 
            // Floor digits all share the objFloorNums parent and start inactive. updateFloor
            // activates as many as the value needs and gives each its own position and scale.
            GameObject clone = Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
            clone.transform.parent = objFloorNums.transform;
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale = Vector3.one;

            UI_InGameTimeAttackRemainTimeNum component = clone.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
            component.Open(()=>{});
            component.gameObject.SetActive( false );
            m_nowFloorNums.Add(component);
        }

        // 一度初期化.
        m_totalFloorNums.Clear();

        // 数値作成.
        for( int i = 0; i<2; i++ ) {
 
            // The total-floor digits are built the same way as the current-floor ones. They differ
            // only in the scale and position that updateFloor gives them.
            GameObject clone = Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
            clone.transform.parent = objFloorNums.transform;
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale = Vector3.one;

            UI_InGameTimeAttackRemainTimeNum component = clone.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
            component.Open(()=>{});
            component.gameObject.SetActive( false );
            m_totalFloorNums.Add(component);
        }

    }

    /// <summary>
    /// Runs once per frame. It first decides visibility, then lays out the timer and floor groups
    /// for the friend-icon side and basement mode, then redraws the values and finally applies the
    /// warning and extend colours.
    /// </summary>
    void Update()
    {
        var width = Singleton<InGameManager>.I.InGameUI.panelWidth;
        var height = Singleton<InGameManager>.I.InGameUI.panelHeight;

        // Because this constant is false, the dialog check reduces to hiding the display while a
        // common dialog is open and the game is not co-op.
        const bool IsCoopInviteConfirmMode = false;
        var IsCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if ( Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !(IsCoop || IsCoopInviteConfirmMode)) {
            rootObj.gameObject.SetActive( false );
            return;
        }
        // Returning early skips every timer and colour update, so the tweens and colour levels
        // stay frozen while the display is hidden.
        if( Singleton<InGameManager>.I.IsMissionFinished() ) { //メッセージ表示などに移行するときは非表示.
            rootObj.gameObject.SetActive( false );
            return;
        }
        rootObj.gameObject.SetActive( true );

        //ゲームが完了していないかの確認.
        if ( !Singleton<InGameManager>.I.HasTowerAttackTimeLimit ) {
            //残り時間非表示.

            //合計スコア（残り階数）移動.
            Vector3 newPosFloor = objFloorRoot.transform.localPosition;
            // With no time limit the timer is hidden further down and only the floor group is
            // placed, at x -75.
            newPosFloor.x = -75.0f;
            objFloorRoot.transform.localPosition = newPosFloor;

        }else if ( Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft ) {
            //フレンド左
            //残り時間右にずらします.
            Vector3 newPosTimer = objTimerRoot.transform.localPosition;
            // With the friend icon on the left, the timer sits at x -30 and the floor group at x
            // 115. Basement mode shifts both 35 units left, to -65 and 80.
            newPosTimer.x = -30;
            if( Singleton<InGameManager>.IsValid() &&
                Singleton<InGameManager>.I.IsTowerAttackBasementMode ) {
              newPosTimer.x -= 35.0f;
            }
            objTimerRoot.transform.localPosition = newPosTimer;

            //合計スコア（残り階数）右に移動.
            Vector3 newPosFloor = objFloorRoot.transform.localPosition;
            newPosFloor.x = 115.0f;
            if( Singleton<InGameManager>.IsValid() &&
                Singleton<InGameManager>.I.IsTowerAttackBasementMode ) {
              newPosFloor.x -= 35.0f;
            }
            objFloorRoot.transform.localPosition = newPosFloor;
        }else {
            //フレンド右.
            //残り時間左に
            Vector3 newPosTimer = objTimerRoot.transform.localPosition;
            // With the friend icon on the right, the timer sits at x 20 and basement mode moves it
            // to 55. The floor group stays at -275 in both modes.
            newPosTimer.x = 20;
            if( Singleton<InGameManager>.IsValid() &&
                Singleton<InGameManager>.I.IsTowerAttackBasementMode ) {
              newPosTimer.x += 35.0f;
            }
            objTimerRoot.transform.localPosition = newPosTimer;

            //合計スコア（残り階数）左に移動.
            Vector3 newPosFloor = objFloorRoot.transform.localPosition;
            newPosFloor.x = -275.0f;
            objFloorRoot.transform.localPosition = newPosFloor;

        }

        //残り時間.
        if ( Singleton<InGameManager>.I.HasTowerAttackTimeLimit ) {
            // Without a time limit, updateTimer never runs. The green and red levels then keep
            // whatever values they had, and the warning branches below are skipped.
            updateTimer();
        } else {
            objTimerRoot.SetActive( false );
        }

        //合計到達階数.
        updateFloor();

		// A value of -1 means no warning is active. Both stay -1 at 5 s or more, or when there is
		// no limit, which keeps the digits white and the border hidden.
		float numAlpha = -1.0f;
        float waveAlpha = -1.0f;

        //タイムオーバーなら
        if ( m_leastTime <= 0.0f && Singleton<InGameManager>.I.HasTowerAttackTimeLimit ) {

            waveColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            // Here m_leastTime is zero or below, so the alpha is at least 1. For example, -1 s
            // gives 1 + 0.2 = 1.2.
            waveColor.a = 1.0f - m_leastTime / WarningTime;    // WarningTime秒でフェードする.

            numAlpha = waveAlpha = 1.0f;
        }
        //ワーニング中なら
        else if ( m_leastTime < WarningTime && Singleton<InGameManager>.I.HasTowerAttackTimeLimit ) {

            waveColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            waveColor.a = 1.0f - m_leastTime / WarningTime;    // WarningTime秒でフェードする.

            // The warning ramps linearly as time runs out. At 4 s the digit and border alpha is
            // 0.2, and at 1 s it is 0.8.
            numAlpha = waveAlpha = 1.0f - m_leastTime / WarningTime;
        }

        //--------------------
        //『:』と、1つの数字の色を変更中間色の設定.
        numColor = new Color( 1.0f,1.0f,1.0f,1.0f );
        
        // Lowering red and blue leaves green. A level of 0.5 gives the colour (0.5, 1, 0.5).
        if ( m_extendTimeGreenLevel > 0 ) {   // 増加色状態
            numColor.r = numColor.b = 1.0f - m_extendTimeGreenLevel;
        }

        else if ( m_extendTimeRedLevel > 0 ) {   // 減算色状態
            numColor.g = numColor.b = 1.0f - m_extendTimeRedLevel;
        }
        else if ( numAlpha > 0.0f ){
            // The warning tint lowers green and blue. At 2.5 s the digits become (1, 0.5, 0.5),
            // and at 0 s they are pure red.
            numColor.b = numColor.g = 1.0f - numAlpha;
        }       

        //残り時間数字のアルファを変更.
        foreach(UI_InGameTimeAttackRemainTimeNum numClass in m_timeNums) {
            numClass.SetColor(numColor);
        }

        //『:』と『.』のアルファを変更
        spriteTimerNumColon.color = numColor;
        spriteTimerNumPeriod.color = numColor;

        //--------------------
        //水色の枠部分.
        if ( waveAlpha > 0.0f ){

            //アクティブに.
            spriteWaveTop.gameObject.SetActive( true );
            spriteWaveLeft.gameObject.SetActive( true );
            spriteWaveRight.gameObject.SetActive( true );
            spriteWaveBottom.gameObject.SetActive( true );

            // アルファー&サイズ指定.
            if ( spriteWaveTop != null ){
                // The top and bottom strips take the panel width as their height value, and the
                // side strips take the panel height.
                spriteWaveTop.height = (int)width;    //アスペクト2対1　幅は２倍いらない

                spriteWaveTop.color = waveColor;
            }

            if ( spriteWaveBottom != null ){
                spriteWaveBottom.height = (int)width;

                Vector3 newPos = spriteWaveBottom.transform.localPosition;
                // The bottom strip is moved down by the full panel height. The side strips go to
                // plus and minus half the panel width, truncated to whole units.
                newPos.y = height * -1.0f;
                spriteWaveBottom.transform.localPosition = newPos;

                spriteWaveBottom.color = waveColor;
            }

            if ( spriteWaveLeft != null ){
                spriteWaveLeft.height =(int)height;

                Vector3 newPos = spriteWaveLeft.transform.localPosition;
                newPos.x = (int)(width * -0.5f);
                spriteWaveLeft.transform.localPosition = newPos;

                spriteWaveLeft.color = waveColor;
            }

            if ( spriteWaveRight != null ){
                spriteWaveRight.height = (int)height;

                Vector3 newPos = spriteWaveRight.transform.localPosition;
                newPos.x = (int)(width * 0.5f);
                spriteWaveRight.transform.localPosition = newPos;

                spriteWaveRight.color = waveColor;
            }

        }
        //強制非表示.
        else {
            // The border is hidden whenever waveAlpha stayed at -1, so it only appears under a
            // time limit in the last 5 s or after time has run out.
            spriteWaveTop.gameObject.SetActive( false );
            spriteWaveLeft.gameObject.SetActive( false );
            spriteWaveRight.gameObject.SetActive( false );
            spriteWaveBottom.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Lays out the row from left to right, carrying the running x in iconPos. The order is:
    /// optional value header, current-floor digits, slash, optional total header, total-floor
    /// digits, then the F unit. Each element's position depends on where the previous one ended.
    /// </summary>
    private void updateFloor(){
        Color numColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        int max = 0;

        int total_max = 0;

        //一番左
        Vector3 iconPos = new Vector3(0.0f, 0.0f, 0.0f);

        // The row starts 30 units right of the floor icon. Basement mode adds 5 more, places the
        // value header there, and then skips 50 units past it.
        iconPos.x += (spriteFloorIcon.transform.localPosition.x+30.0f);
        //一番左
        if ( Singleton<InGameManager>.IsValid() == true
             && Singleton<InGameManager>.I.IsTowerAttackBasementMode == true ) {
          iconPos.x += 5.0f;

          spriteValueHeader.gameObject.SetActive( true );

          var pos = spriteValueHeader.transform.localPosition;
          spriteValueHeader.transform.localPosition = new Vector3( iconPos.x, pos.y, pos.z );
          iconPos.x = iconPos.x + 50.0f;

        } else {
          spriteValueHeader.gameObject.SetActive( false );
        }

        // A changed floor value restarts the bounce animation from zero.
        if ( m_LastUpdateFloor != m_leastFloor ) {
            m_NowFloorAnimationTime = 0.0f;            
        }

        // Floor 1 is pinned to the animation's end time, so it appears at full size without the
        // red bounce.
        if ( m_leastFloor == 1 ) {
            m_NowFloorAnimationTime = 0.8f;
        }

        m_LastUpdateFloor = m_leastFloor;
        const float AnimationTime = 0.8f;

        // 残り時間の桁数を求める.
        int flore = m_leastFloor;
        int i = 0;
        int div = 1;
        // Counts the digits needed, capped at the two digit objects. For floor 7, i=0 gives n=7
        // and max=1, then i=1 gives n=0 and stops. For 123 the cap gives max=2.
        for ( i = 0; i< m_nowFloorNums.Count; i++ ) {

            // 現在の桁数を求める.
            int n = flore;

            if ( i > 0 ) {
                n = n / div;
            }

            // 現在の桁数が0ならブレイク.
            if ( n <= 0 ) {
                break;
            }

            div = div * 10;

            max++;
        }

        // 桁数最低でも1桁分は表示する.
        if ( max < 1 ) {
            // A value of zero or less still shows one digit.
            max = 1;
        }

        //ここから下は位置用
		float scale = 1.25f;
		float numScale = scale;
        div = 1;
        // The value stays 1 outside tower time-attack, so the digits then sit at their final scale
        // and stay white.
        float iTweenValue = 1.0f;
        //--演出
        if ( Singleton<InGameManager>.I.IsTowerTimeAttack == true ) {
            // Progress over 0.8 s runs through iTween's bounce easing. The colour goes from red to
            // white, and the scale goes from 5 times to 1 times the 1.25 base.
            iTweenValue = Mathf.Clamp01( m_NowFloorAnimationTime / AnimationTime );
            iTweenValue = iTween.easeOutBounce( 0, 1, iTweenValue );

            m_NowFloorAnimationTime += Time.deltaTime;

            numColor = Color.Lerp( Color.red,Color.white, iTweenValue);
        }
        // 数値の表示可否の設定.
        i = 0;
        float floorBaseX = iconPos.x;
        foreach( UI_InGameTimeAttackRemainTimeNum num in m_nowFloorNums ) {

          if ( max > i ) {

              // 表示する数値の求める.
              int n = flore;

              if ( i > 0 ) {
                  n = n / div;
              }

              // Digit i shows (floor / 10^i) mod 10. For floor 42, digit 0 shows 2 and digit 1
              // shows 4.
              n = n % 10;

              num.SetNum( n );

              // アクティブに.
              num.gameObject.SetActive(true);

              // アルファー指定.
              num.SetColor( numColor );

              //スケールアニメ
              Vector3 nowNumScale = new Vector3(
			  	numScale ,
			  	numScale ,
			  	1.0f );
              
              // With iTweenValue at 0 a digit is drawn at 6.25, five times its 1.25 base scale,
              // and it shrinks back to 1.25 as the bounce completes.
              num.transform.localScale = Vector3.Lerp( nowNumScale * 5 , nowNumScale,iTweenValue);

              //位置
              num.transform.localPosition = new Vector3(floorBaseX
                                                        + 30.0f*(max - i),
                                                        3.0f,
                                                        0.0f);

              // 1桁目だけ.
              if ( i == 0) {
                  // Digit i sits at base + 30 × (max − i), so the ones digit is rightmost. With
                  // two digits, the ones digit is at +60 and the tens digit at +30, and the slash
                  // then goes 25 past the ones digit.
                  Vector3 pos = num.transform.localPosition;

                  iconPos.x = pos.x + 25.0f;
              }
          }
          // 非表示に.
          else {
              num.gameObject.SetActive(false);
          }

          div = div * 10;
          i++;
        }

        //残り階数の『スラッシュF』の位置を変更
        Vector3 slashPos = spriteFloorSlash.transform.localPosition;
        // The slash goes where the current-floor digits end. The next 10 units are the gap before
        // the total section.
        spriteFloorSlash.transform.localPosition = new Vector3(iconPos.x,
                                                               slashPos.y,
                                                               slashPos.z);

        iconPos.x = iconPos.x + 10.0f;


        //トータル
        if ( Singleton<InGameManager>.IsValid() == true
            && Singleton<InGameManager>.I.IsTowerAttackBasementMode == true ) {
          iconPos.x += 10.0f;
          spriteTotalValueHeader.gameObject.SetActive( true );

          var val = spriteTotalValueHeader.transform.localPosition;
          spriteTotalValueHeader.transform.localPosition = new Vector3( iconPos.x, val.y, val.z );

          iconPos.x = iconPos.x + 9;
        } else {
          spriteTotalValueHeader.gameObject.SetActive( false );
        }

        // 残り時間の桁数を求める.
        flore = Singleton<InGameManager>.I.TowerAttackFloorLevelTotal;
        // The total comes straight from the game manager every frame, not from SetFloor. It uses
        // the same two-digit count and a minimum of one digit.
        i = 0;
        div = 1;
        for ( i = 0; i< m_totalFloorNums.Count; i++ ) {

            // 現在の桁数を求める.
            int n = flore;

            if ( i > 0 ) {
                n = n / div;
            }

            // 現在の桁数が0ならブレイク.
            if ( n <= 0 ) {
                break;
            }

            div = div * 10;

            total_max++;
        }

        // 桁数最低でも1桁分は表示する.
        if ( total_max < 1 ) {
            total_max = 1;
        }

        //ここから下は位置用
        float total_scale = 0.5f;
        float totalBaseX = iconPos.x;
        div = 1;
        // 数値の表示可否の設定.
        for ( i = 0; i< m_totalFloorNums.Count; i++ ) {

            // Total digits use 0.5 scale, 20-unit spacing and y -12, so they sit smaller and lower
            // than the current floor. They share its animated colour but not its scale bounce.
            UI_InGameTimeAttackRemainTimeNum num = m_totalFloorNums[i];

            if ( total_max > i ) {

                // 表示する数値の求める.
                int n = flore;

                if ( i > 0 ) {
                    n = n / div;
                }

                n = n % 10;

                num.SetNum( n );

                // アクティブに.
                num.gameObject.SetActive(true);

                // アルファー指定.
                num.SetColor( numColor );

                //スケールアニメ
                num.transform.localScale = new Vector3(total_scale,
                                                       total_scale,
                                                       1.0f);

                //位置
                num.transform.localPosition = new Vector3(totalBaseX
                                                          + 20.0f*(total_max - i),
                                                          -12.0f,
                                                          0.0f);

                // 1桁目だけ.
                if ( i == 0) {
                    // The F unit is placed 10 units right of the ones digit of the total.
                    iconPos.x = num.transform.localPosition.x + 10.0f;
                }
            }
            // 非表示に.
            else {
                num.gameObject.SetActive(false);
            }

            div = div * 10;
        }


        //残り階数の『F』の位置を変更
        if ( !Singleton<InGameManager>.IsValid() ||
           !Singleton<InGameManager>.I.IsTowerAttackBasementMode ) {
          // The F unit only follows the row outside basement mode. In basement mode it is
          // deactivated, and nothing here reactivates it.
          Vector3 unitPos = spriteFloorUnit.transform.localPosition;
          spriteFloorUnit.transform.localPosition = new Vector3(iconPos.x,
                                                                unitPos.y,
                                                                unitPos.z);
        } else {
          //強制非表示
          spriteFloorUnit.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Pulses the timer digits at a rate set by the time left, writes the six digits, and advances
    /// the green and red tint levels. Update calls it only when a time limit exists.
    /// </summary>
    private void updateTimer()
    {
        //--------------------
        //時間が０になったっかの確認とその演出.
        //(延長SE　と　減少SEが被らないようにする為.
        //増加しているWAITタイム中は、SEを流さない.)
        if ( m_extendTimeAdd <= 0.0f ) {
            //残り３秒以下になったら、数字を点滅.
            if ( m_leastTime <= 3.0f ) {
                // At 3 s or less, a pulse fires whenever floor(t × 5) changes, which is every 0.2
                // s. For example, 2.41 s then 2.39 s gives 12 and then 11, so a pulse fires. Each
                // pulse restarts the named scale tween from 1.1.
                if ( (int)(m_prevRemainingTimeF * 5.0f) != (int)(m_leastTime * 5.0f) ) {   // 計測0.2秒経っているか.

                    // tween停止.
                    iTween.StopByName( objTimerNumsRoot, "RemainingScale" );

                    objTimerNumsRoot.transform.localScale = Vector3.one * m_timeBaseScale * 1.1f;

                    iTween.ScaleTo( objTimerNumsRoot.gameObject ,iTween.Hash( "name" , "RemainingScale" , "scale", Vector3.one * m_timeBaseScale , "time" , 0.5f ));
                }
            }

            //0.3秒ごとに数字を少しお
            else if ( m_leastTime <= 5.0f ) {
                // Between 3 s and 5 s the check uses t × 3, so a 1.05 pulse fires every third of a
                // second.
                if ( (int)(m_prevRemainingTimeF * 3.0f) != (int)(m_leastTime * 3.0f) ) {

                    // tween停止.
                    iTween.StopByName( objTimerNumsRoot, "RemainingScale" );

                    objTimerNumsRoot.transform.localScale = Vector3.one * m_timeBaseScale * 1.05f;

                    iTween.ScaleTo( objTimerNumsRoot.gameObject ,iTween.Hash( "name" , "RemainingScale" , "scale", Vector3.one * m_timeBaseScale , "time" , 0.5f ));
                }
            }

            // 1秒毎に数字を少しおおきく.
            else {
                // Above 5 s the digits pulse once per whole-second change. No pulses fire while an
                // AddTime window is open.
                if ( (int)(m_prevRemainingTimeF) != (int)(m_leastTime) ) {

                    // tween停止.
                    iTween.StopByName( objTimerNumsRoot, "RemainingScale" );

                    objTimerNumsRoot.transform.localScale = Vector3.one * m_timeBaseScale * 1.05f;

                    iTween.ScaleTo( objTimerNumsRoot.gameObject ,iTween.Hash( "name" , "RemainingScale" , "scale", Vector3.one * m_timeBaseScale , "time" , 0.5f ));
                }
            }
        }


        // The six slots read as minutes tens, minutes ones, seconds tens, seconds ones and two
        // hundredths digits. 83.456 s gives min 1, sec 23 and hundredths 45.
        if ( m_timeNums.Count == 6) {// MM : ss . 00

          int min = (int)(m_leastTime / 60);   // 分.
          int sec = (int)m_leastTime % 60;     // 秒.
          int msec = (int)(m_leastTime * 100) % 100;    // ミリ秒.

          // The leading minutes digit is hidden when minutes are under 10, so 83.456 s shows as
          // 1:23.45.
          m_timeNums[0].gameObject.SetActive(min/10 >0);
          m_timeNums[0].SetNum(min / 10);
          m_timeNums[1].SetNum(min % 10);
          m_timeNums[2].SetNum(sec / 10);
          m_timeNums[3].SetNum(sec % 10);
          m_timeNums[4].SetNum(msec / 10);
          m_timeNums[5].SetNum(msec % 10);
        }

        //--------------------
        //時間増加色の変更を計算.
        if ( m_extendTimeAdd > 0 ) {
            // After AddTime the window lasts 1 s of UI time. Green climbs at 4 per second, so it
            // reaches 1 in 0.25 s, then falls back to 0 over 0.25 s once the window ends.
            m_extendTimeAdd -= 1.0f * Singleton<TimeManager>.I.DeltaTimeUI;    // m_extendTimeAddは1から減算

            m_extendTimeGreenLevel += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI; // m_extendTimeGreenLevelは0から増加
        } else {
            m_extendTimeAdd = 0;

            m_extendTimeGreenLevel -= 4.0f * Singleton<TimeManager>.I.DeltaTimeUI; // m_extendTimeGreenLevelは0へ減算
        }

        //0〜１内に丸める処理.
        if ( m_extendTimeGreenLevel > 1.0f ) {
            m_extendTimeGreenLevel = 1.0f;
        }
        if ( m_extendTimeGreenLevel < 0 ) {
            m_extendTimeGreenLevel = 0;
        }


        //--------------------
        //時間減算色の変更を計算.
        if ( m_extendTimeSub > 0 ) {
            // SubTime opens a 0.3 s window. Red climbs at 4 per second to 1.2, which is clamped to
            // 1, then fades over 0.25 s.
            m_extendTimeSub -= 1.0f * Singleton<TimeManager>.I.DeltaTimeUI;    // m_extendTimeSubは1から減算

            m_extendTimeRedLevel += 4.0f * Singleton<TimeManager>.I.DeltaTimeUI; // m_extendTimeRedLevelは0から増加
        } else {
            m_extendTimeSub = 0;

            m_extendTimeRedLevel -= 4.0f * Singleton<TimeManager>.I.DeltaTimeUI; // m_extendTimeRedLevelは0へ減算
        }
        //0〜１内に丸める処理.
        if ( m_extendTimeRedLevel > 1.0f ) {
            m_extendTimeRedLevel = 1.0f;
        }
        if ( m_extendTimeRedLevel < 0 ) {
            m_extendTimeRedLevel = 0;
        }
    }

    // 残り時間を差し込む.
    public void SetTime( float leastTime, float prevRemainingTime ) {

        // Both values come from the caller. The previous time must be the last value shown, or the
        // pulse boundary checks in updateTimer fire at the wrong moments.
        m_leastTime = leastTime;

        m_prevRemainingTimeF = prevRemainingTime;
    }

    // 残り時間を増やす.
    public void AddTime( float addTime ) {

        // This opens the green tint window, which also suppresses the remaining-time pulses for 1
        // s.
        m_extendTimeAdd = 1.0f;

        //--------------------
        //tween停止.
        iTween.Stop( objTimerNumsRoot.gameObject );

        // The bounce starts larger for bigger additions. 5 s gives 1.1 + 0.5 = 1.6, and anything
        // from 9 s upward is capped at 2.0.
        float setScale = 1.1f + addTime * 0.1f;
        if ( setScale > 2.0f ) {
            setScale = 2.0f;
        }

        // Stopping every tween on the root and resetting its position first keeps an interrupted
        // shake or pulse from leaving it offset.
        objTimerNumsRoot.transform.localScale = Vector3.one * setScale;
        objTimerNumsRoot.transform.localPosition = objTimerNums_pos;

        // Eases back to scale 1 over 0.3 s. The completion callback snaps the position and scale
        // to their rest values in case the easing overshot.
        iTween.ScaleTo(
            objTimerNumsRoot.gameObject,

            iTween.Hash(
                "name","iTweenAddTime" ,
                "scale",Vector3.one,
                "time",0.3f,
                "easetype" , iTween.EaseType.easeInOutBack ,

                // 完了時に移動させている位置を初期値に戻す.
                "oncomplete", (Action)(()=>{
                    objTimerNumsRoot.transform.localPosition = objTimerNums_pos;
                    objTimerNumsRoot.transform.localScale = Vector3.one;

                })
            )
        );
    }

    // 残り時間を減らす.
    public void SubTime( float subTime ) {
        // This opens the red tint window for 0.3 s. AddTime sets 1 instead.
        m_extendTimeSub = 0.3f;

        // The shake amplitude grows with the amount removed. 2 s gives 0.1 horizontally and 0.05
        // vertically, and 4 s or more hits the 0.2 cap.
        float setScale = subTime * 0.05f;
        if ( setScale > 0.2f ) {
            setScale = 0.2f;
        }

        //--------------------
        //tween停止
        iTween.Stop( objTimerNumsRoot.gameObject );

        objTimerNumsRoot.transform.localScale = Vector3.one;
        objTimerNumsRoot.transform.localPosition = objTimerNums_pos;

        // The shake ignores time scale and lasts 0.2 s. When it completes, the root returns to its
        // recorded position and scale 1.
        iTween.ShakePosition(
            objTimerNumsRoot.gameObject,

            iTween.Hash(
                "name", "iTweenSubTime" ,
                "x",setScale,
                "y",setScale * 0.5f,
                "time" , 0.2f,

                "oncomplete" , (Action)(()=>{
                    objTimerNumsRoot.transform.localPosition = objTimerNums_pos;
                    objTimerNumsRoot.transform.localScale = Vector3.one;

                }) ,
                "ignoretimescale" , true

            )
        );
    }

    // 残り時間数の最小を差し込む.
    public void SetFloor( int least ) {            
        // Stores the value that updateFloor shows in the current-floor digits. A change from the
        // previous frame restarts the bounce.
        m_leastFloor = least;
    }

    /// <summary>
    /// Destroys every cloned digit and empties the lists, then invokes the callback passed here
    /// rather than the one stored by Open.
    /// </summary>
    public void Close(Action onComplete)
    {
        foreach (UI_InGameTimeAttackRemainTimeNum num in m_timeNums) {
            Destroy(num.gameObject);
        }
        m_timeNums.Clear();

        foreach (UI_InGameTimeAttackRemainTimeNum num in m_nowFloorNums) {
            Destroy(num.gameObject);
        }
        m_nowFloorNums.Clear();

        foreach (UI_InGameTimeAttackRemainTimeNum num in m_totalFloorNums) {
            Destroy(num.gameObject);
        }
        m_totalFloorNums.Clear();

        if (onComplete != null)
            onComplete();
    }
}
