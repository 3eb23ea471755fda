/*
 * Turns single-finger drags into a virtual stick and drives the skill icons drawn around it.
 * Gesture events subscribed in OnEnable feed OnTouchDown and OnTouch. These map the finger into UI
 * coordinates, start the power controller at the first contact, and set StickDirection to the drag
 * offset clamped to stickMaxRadius; OnTouchUp clears it. Other code calls UpdatePowerStick and the
 * slot-numbered icon and gauge methods. Each slot is a SpriteClass pair of charge and sweep
 * sprites. A per-slot isChargeStart flag lets a gauge take over once the charge clip ends, and
 * Update spreads the sprites out from the point StartPuniconAnime recorded.
 */
using UnityEngine;

public class VirtualStick : MonoBehaviour {
	/// <summary>
	/// Measured in UI units after the screen mapping below. StickDirection never grows longer than
	/// this.
	/// </summary>
	public const	float		stickMaxRadius			= 250f;	//バーチャルスティックの動かせる範囲
	
	/// <summary>
	/// This field and miniStickTexturePosition both hold the UI position where the current press
	/// began. The moved position is the latest finger position, unclamped.
	/// </summary>
	private			Vector2		stickTexturePosition;			//ミニスティック描画の中心
	public			Vector2		StickDirection;					//方向
	private			Vector2		miniStickTexturePosition;		//タップした位置
	private			Vector2		miniStickTextureMovedPosition;

	//エフェクトに使う変数
	public	PowerController		powerController;

	[SerializeField]
	private	SpriteClass[]		arrPunicon;						// パニコン
	private	Vector3				puniconChargeStartPosition;		// 移動開始座標
	/// <summary>
	/// Mathf.Lerp clamps this to 0..1, so the sprites rest at their end offsets once it reaches 1.
	/// </summary>
	private	float				puniconChargeT;					// 補完
	/// <summary>
	/// Set when a press has started the controller. OnTouch uses it to tell a new press from a
	/// drag.
	/// </summary>
	private	bool				isPressing;						// ボタンを押しているかどうか.

	/// <summary>
	/// One flag per slot. It is set when a charge clip starts and cleared by the first gauge update
	/// after that clip has ended.
	/// </summary>
	private	bool[]				isChargeStart = new bool[4];
	/// <summary>
	/// Equal RGB components make this a grey, used as the recast fill color.
	/// </summary>
	private	Color				recastGaugeColor = new Color(0.627451f, 0.627451f, 0.627451f, 1f);	// リキャストのゲージ色

	public bool IsDispVirtualStick{ get ; private set; }
	public bool IsCharging{ get; set; }
	public bool IsDuringTouch { get; set; }

	void Awake()
	{
		// powerController must already be assigned in the inspector, since this call forwards to
		// it.
		SetVirtualStickDisp(false);
		IsDuringTouch = false;
	}
	// Use this for initialization
	void Start () {
		IsCharging = false;
		StickDirection = Vector2.zero;

	}
	
	// Update is called once per frame
	void Update () {

		UpdatePuniconChargeSprite();
	}

	void OnEnable()
	{
		// Every handler added here is removed in OnDisable, so the two methods must stay paired.
		Gesture.onTouchE		+= OnTouch;
		Gesture.onTouchDownE	+= OnTouchDown;
		Gesture.onTouchUpE		+= OnTouchUp;
		Gesture.onSwipeStartE	+= OnSwipeStart;
		Gesture.onShortTapE		+= OnShortTap;
		Gesture.onLongTapE		+= OnLongTap;
		miniStickTexturePosition = stickTexturePosition = Vector2.zero;
		StickDirection = Vector2.zero;
	}

	//イベントハンドラの解除
	void OnDisable()
	{
		Gesture.onTouchE		-= OnTouch;
		Gesture.onTouchDownE	-= OnTouchDown;
		Gesture.onTouchUpE		-= OnTouchUp;
		Gesture.onShortTapE		-= OnShortTap;
		Gesture.onLongTapE		-= OnLongTap;
		Gesture.onSwipeStartE	-= OnSwipeStart;

	}

	//1フィンガー（うえのやつのみ呼ばれる）
	void OnTouchDown( Vector2 pos ) {

		// Input is dropped while the stage reports no user control or a warp. Without a
		// StageManager these checks are skipped.
		if( Singleton<StageManager>.IsValid() ){
			if( !Singleton<StageManager>.I.IsUserControlable() )return;
			if( Singleton<StageManager>.I.IsDuringWarp )		return;
			
		}

		//仮想スティックにタッチしてたらReturn
		if( UICamera.lastHit.collider != null ) return;

		// Only one finger drives the stick; events arriving while more touches are present are
		// ignored.
		if( Input.touchCount > 1 ) return;
		
		StickDirection = Vector2.zero;
		
		SetVirtualJoyStickTexturePositionOnTouchDown(pos);
		IsDuringTouch = true;
	}


	void OnTouch(Vector2 pos){

		if( Singleton<StageManager>.IsValid() ){
			if( !Singleton<StageManager>.I.IsUserControlable() )return;
			if( Singleton<StageManager>.I.IsDuringWarp )		return;
			
		}

		//仮想スティックにタッチしてたらReturn
		if( UICamera.lastHit.collider != null ) return;
	
		if( Input.touchCount > 1 )return;
		// If the touch-down was refused by the guards, the stick starts here instead, so its
		// origin is the first accepted position.
		if( isPressing == false ) {
			StickDirection = Vector2.zero;
			SetVirtualJoyStickTexturePositionOnTouchDown(pos);
			IsDuringTouch = true;
		}
		else{
			SetVirtualJoyStickTexturePositionOnTouch(pos);
		}

	}
	

	bool IsValidOperate()
	{
		if( !Singleton<CharacterManager>.IsValid() ) return false;
		
		Character character = Singleton<CharacterManager>.I.myChara;
		if( character == null )					  return false;

		// 捕食されている場合はアクションを実行できない.
		if( character.IsBindOnlyCatch )			  return false;
		if( character.IsPredation() )			  return false;

		return true;
	}

	//指が離れたらNull
	void OnTouchUp( Vector2 pos ) {
		
		if( Input.touchCount > 1 ) return;

		// Only when the player character can't act does this handler end the controller itself.
		if( !IsValidOperate() ){
			powerController.EndController(false);
		}

		// Every accepted release clears all press state, whatever the character's state.
		StickDirection = Vector2.zero;
		IsCharging = false;
		isPressing = false;
		IsDuringTouch = false;

	}


	void OnShortTap(Vector2 pos)
	{
	}

	void OnLongTap(Tap tap)
	{
	}

	void OnSwipeStart(SwipeInfo sw)
	{
		if( Singleton<StageManager>.IsValid() ){
			if( !Singleton<StageManager>.I.IsUserControlable() )return;
			if( Singleton<StageManager>.I.IsDuringWarp )		return;
			
		}
		
		//仮想スティックにタッチしてたらReturn
		if( UICamera.lastHit.collider != null ) return;
		
		if( Input.touchCount > 1 )return;
	}
	
	public void SetVirtualStickDisp(bool flag){
		IsDispVirtualStick = flag;
		powerController.SetVisible(flag);
	}

	
	//ボタンの判定を行っているColliderを移動する //仮想スティックの中心地点のColliderのずれを更新する
	private void SetVirtualJoyStickTexturePositionOnTouchDown( Vector2 pos ) {
		// Maps screen pixels to UI coordinates centred on the screen. Example: UI width 1280,
		// Screen.width 1920 and pos.x 960 give -640 + 0.5 * 1280 = 0, the centre. Note that
		// width/2 is integer division.
		int width	= Singleton<UIManager>.I.ScreenWidth;
		int height	= Singleton<UIManager>.I.ScreenHeight;

		miniStickTexturePosition = stickTexturePosition = new Vector2(
			-width/2 + pos.x/Screen.width * width,
			-height/2 + pos.y/Screen.height * height);

		powerController.StartController(new Vector3(stickTexturePosition.x, stickTexturePosition.y, 0));
		isPressing = true;

	}
	
	private void SetVirtualJoyStickTexturePositionOnTouch( Vector2 pos ) {
		int width	= Singleton<UIManager>.I.ScreenWidth;
		int height	= Singleton<UIManager>.I.ScreenHeight;
		
		miniStickTextureMovedPosition = new Vector2(
			-width/2 + pos.x/Screen.width * width,
			-height/2 + pos.y/Screen.height * height);

		// Both Vector2 values convert to Vector3 with z 0, so this is the plain 2D distance from
		// the press origin.
		float dist = Vector3.Distance(miniStickTexturePosition, miniStickTextureMovedPosition);
		
		Vector3 stickPos = Vector3.zero;
		//スティックの移動量に制限をかける(あんまり大きく見えないけど円的な範囲になってる)
		if( dist < stickMaxRadius){
			stickPos = new Vector3(miniStickTextureMovedPosition.x, miniStickTextureMovedPosition.y, 0);
		}
		else {
			Vector2 add = ((miniStickTextureMovedPosition - miniStickTexturePosition).normalized * stickMaxRadius);
			stickPos = new Vector3(miniStickTexturePosition.x + add.x, miniStickTexturePosition.y + add.y, 0);
		}

		// The offset is not normalized, so its length runs from 0 to 250.
		StickDirection = new Vector2((stickPos.x - miniStickTexturePosition.x),(stickPos.y - miniStickTexturePosition.y));

	}

	public void UpdatePowerStick()
	{
		// Passes the unclamped finger position; the clamp applies only to StickDirection.
		powerController.MoveController(new Vector3(miniStickTextureMovedPosition.x, miniStickTextureMovedPosition.y, 0));
	}

	public void OnTouchUpArrowAction(){

		for(int i=0;i<arrPunicon.Length;i++)
		{
			arrPunicon[i].SetActive( false );
		}
		powerController.EndController(false);

		// Clearing the flags stops a later gauge update from swapping the charge sprite for the
		// gauge.
		for( int i=0;i<isChargeStart.Length;i++)
		{
			isChargeStart[i] = false;
		}

	}

	public void HideMoveCircleForced(){
		// Unlike SetVirtualStickDisp, this leaves IsDispVirtualStick unchanged.
		powerController.SetVisible(false);
	}

	public void StartPuniconAnime()
	{
		puniconChargeT = 0;
		puniconChargeStartPosition = powerController.transform.localPosition;
		// Sweep sprites start one unit lower in z than the charge sprites.
		Vector3 	curPosition = new Vector3(puniconChargeStartPosition.x, puniconChargeStartPosition.y, puniconChargeStartPosition.z - 1f);

		for( int i=0; i<arrPunicon.Length; i++ )
		{
			arrPunicon[i].chargeSprite.transform.localPosition	= puniconChargeStartPosition;
			arrPunicon[i].sweepSprite.transform.localPosition	= curPosition;
		}
	}

	private void UpdatePuniconChargeSprite()
	{
		// At 5 per unit of DeltaTime3D, the spread completes after 0.2 of that time.
		puniconChargeT += 5f * Singleton<TimeManager>.I.DeltaTime3D;

		// End offsets per slot: 0 at (-159.5, 170), 1 at (159.5, 170), 2 at (0, -244), 3 at
		// (159.5, -244).
		float[] xArray = new float[4]
		{
			Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x - 159.5f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x + 159.5f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x + 0.00f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.x, puniconChargeStartPosition.x + 159.5f, puniconChargeT),
		};

		float[] yArray = new float[4]
		{
			Mathf.Lerp(puniconChargeStartPosition.y, puniconChargeStartPosition.y + 170f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.y, puniconChargeStartPosition.y + 170f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.y, puniconChargeStartPosition.y - 170f - 74f, puniconChargeT),
			Mathf.Lerp(puniconChargeStartPosition.y, puniconChargeStartPosition.y - 170f - 74f, puniconChargeT),
		};


		SpriteClass cue;

		for( int i=0; i<arrPunicon.Length; i++ )
		{
			cue = arrPunicon[i];

			// Only active sprites are moved. Charge sprites sit at z 5 and sweep sprites at z 4.
			if( cue.chargeSprite.gameObject.activeInHierarchy )
				cue.chargeSprite.transform.localPosition    = new Vector3( xArray[i], yArray[i], 5f );

			if( cue.sweepSprite.gameObject.activeInHierarchy )
				cue.sweepSprite.transform.localPosition    = new Vector3( xArray[i], yArray[i], 4f );
		}
	}

	/// <summary> タッチ用のチャージ用スプライトの表示フラグの設定 </summary>
	/// <param name="flag"> 表示する場合はtrue、非表示にする場合はfalse </param>
	public void SetChargeSprite( int slotNo, bool flag )
	{
		// Returns without change for a slot past the array end, or when Unity reports the charge
		// object as destroyed.
		if( slotNo >= arrPunicon.Length || arrPunicon[slotNo].chargeSprite.gameObject == null ) return;

		arrPunicon[slotNo].chargeSprite.gameObject.SetActive( flag );
	}

	/// <summary> 指定されたスロットのパニコンの表示フラグの設定 </summary>
	/// <param name="flag"> 表示する場合はtrue、非表示にする場合はfalse </param>
	/// <param name="isPlayAnim"> パニコンのアニメーションをスプライトに反映させる場合はtrue、しない場合はfalse </param>
	public void SetPunicon( int slotNo, bool flag, bool isPlayAnim = true )
	{
		if( slotNo < 0 || arrPunicon.Length <= slotNo ) return;

		SpriteClass targetSprite = arrPunicon[slotNo];

		// The charge sprite is switched on whatever flag is; flag only picks the clip.
		targetSprite.chargeSprite.gameObject.SetActive( true );

		if( isPlayAnim )
		{
			// Slots 0 and 1 count as action skills. An unusable skill plays the impossible clip
			// instead.
			string animName = ( IsActionSkill( slotNo ) ? "pnicon_ani_new" : "punicon_ani_weapon" );
			targetSprite.chargeAnim.Play( flag ? animName : "pnicon_ani_impossible" );

			powerController.SetVisibleChargeBaseSprite( slotNo, flag );

			// Marks the slot so that the first gauge update after this clip stops swaps the charge
			// sprite for the gauge.
			isChargeStart[slotNo] = true;
		}
	}

	/// <summary> 指定されたスロットのパニコンのスウィープの表示フラグと再生アニメーションの設定 </summary>
	/// <param name="flag"> 表示する場合はtrue、非表示にする場合はfalse </param>
	/// <param name="isPlayAnim"> パニコンのスウィープのアニメーションをスプライトに反映させる場合はtrue、しない場合はfalse </param>
	public void SetPuniconSweep( int slotNo, bool flag, bool isPlayAnim = true )
	{
		if( slotNo < 0 || arrPunicon.Length <= slotNo ) return;

		SpriteClass targetSprite = arrPunicon[slotNo];

		targetSprite.sweepSprite.gameObject.SetActive( flag );

		if( flag )
		{
			// Hiding never plays a clip. Showing plays sweepani unless isPlayAnim is false.
			if( isPlayAnim ) targetSprite.sweepAnim.Play( "sweepani" );
		}
	}

	/// <summary> 指定されたスロットのパニコンの色の設定 </summary>
	/// <param name="color"> 設定する色 </param>
	public void SetPuniconSpriteColor( int slotNo, Color color )
	{
		if( slotNo < 0 || arrPunicon.Length <= slotNo ) return;

		arrPunicon[slotNo].chargeSprite.color = color;
	}

	/// <summary> 召喚モンスター能力所有時のスキルフレームの表示フラグの設定 </summary>
	/// <param name="active"> 起動中であるならばtrue、そうでないならfalse </param>
	/// <param name="skillBan"> スキルを使用できないならばtrue、そうでないならfalse </param>
	public void ChangeSpecialSkillFrame( int slotNo, bool active, bool skillBan )
	{
		// There is no range check here, so slotNo must be valid.
		SpriteClass targetSprite = arrPunicon[slotNo];

		targetSprite.chargeSprite.gameObject.SetActive( false );	// ゲージ背景部分の消灯

		// True when the sweep sprite is currently hidden.
		bool isVisible = !targetSprite.sweepSprite.gameObject.activeInHierarchy;

		// エフェクトオブジェクトの再生
		powerController.PlayFullChargeEffect( slotNo, active, skillBan );

		bool isFullCharge = ( active && !skillBan );

		// 引数のパラメータと表示されているか否かが違う場合は見た目を代える
		if( isVisible || !isFullCharge ) SetPuniconSweep( slotNo, isFullCharge, true );
	}

	/// <summary> ゲージ表示の割合を設定 </summary>
	public void UpdateChargeGauge( int slotNo, float rate )
	{
		SpriteClass targetSprite = arrPunicon[slotNo];

		// ゲージ開始時にエフェクトが切れている場合は、ゲージの種類を描画
		exSpriteAnimState _animState = targetSprite.chargeAnim.GetCurrentAnimation();

		// Runs once per charge start. The gauge appears only after the charge clip has ended, and
		// the charge sprite is hidden if the controller shows its charge base.
		if( isChargeStart[slotNo] && _animState == null )
		{
			isChargeStart[slotNo] = false;

			powerController.SetVisibleGaugeSprite( slotNo, true );

			if( powerController.GetVisibleChargeBaseSprite( slotNo ) )
				targetSprite.chargeSprite.gameObject.SetActive( false );
		}

		powerController.UpdateChargeSkillGauge( slotNo, rate, targetSprite.chargeSprite.color );
	}

	/// <summary> リキャスト中のスキルゲージ表示をする </summary>
	/// <param name="rate"> 溜まっているゲージの割合 </param>
	public void UpdateRecastGauge( int slotNo, float rate, bool isBeforeSkill )
	{
		SpriteClass targetSprite = arrPunicon[slotNo];

		// ゲージ開始時にエフェクトが切れている場合は、ゲージの種類を描画
		exSpriteAnimState _animState = targetSprite.chargeAnim.GetCurrentAnimation();

		if( isChargeStart[slotNo] && _animState == null )
		{
			isChargeStart[slotNo] = false;

			// Only this recast variant forwards isBeforeSkill to the controller's visibility call.
			powerController.SetVisibleGaugeSprite( slotNo, true, isBeforeSkill );

			if( powerController.GetVisibleChargeBaseSprite( slotNo ) )
				targetSprite.chargeSprite.gameObject.SetActive( false );
		}

		powerController.UpdateRecastSkillGauge( slotNo, rate, targetSprite.chargeSprite.color, recastGaugeColor );
	}

	/// <summary> スキルのゲージをクリアする </summary>
	public void ResetRecastGauge( int slotNo )
	{
		// SetPunicon skips setting the flag when no clip plays, so it is set here to let the next
		// gauge update rebuild the gauge.
		SetPunicon( slotNo, true, false );

		isChargeStart[slotNo] = true;

		powerController.SetVisibleGaugeSprite( slotNo, false );
	}

	/// <summary> 指定してるスロットないのゲージを隠す </summary>
	public void HideGauge( int slotNo )
	{
		// Same steps as ResetRecastGauge.
		SetPunicon( slotNo, true, false );

		isChargeStart[slotNo] = true;

		powerController.SetVisibleGaugeSprite( slotNo, false );
	}

	private bool IsActionSkill( int slotNo )
	{
		if( slotNo < 0 || arrPunicon.Length <= slotNo ) return false;

		// Slots 0 and 1 are action skills. Any other valid slot is not, and an invalid slot gives
		// false.
		if( slotNo <= 1 ) return true;

		return false;
	}

	/// <summary> 現在再生中のアニメーションだけ最後まで再生する </summary>
	public void FinishGaugeAnimation( int slotNo )
	{
		if( slotNo < 0 || arrPunicon.Length <= slotNo ) return;

		SpriteClass targetSprite = arrPunicon[slotNo];
		exSpriteAnimation _exAnime = targetSprite.chargeAnim;
		exSpriteAnimState exState = _exAnime.GetCurrentAnimation();

		// Does nothing when no clip is playing. Otherwise Play receives the state's own name and
		// its length.
		if( exState != null )
		{
			_exAnime.Play( exState.name, exState.length );
		}
	}

	/// <summary> パニコンの１つ分を管理するクラス </summary>
	[System.Serializable]
	class SpriteClass
	{
		/// <summary> チャージ用のスプライト </summary>
		public exSprite			chargeSprite;
		/// <summary> スキル選択状態 </summary>
		public exSprite			sweepSprite;

		/// <summary>
		/// Unless set, these stay null, and the getters then look the component up on every access.
		/// </summary>
		private exSpriteAnimation _chargeAnim = null;
		private exSpriteAnimation _sweepAnim = null;

		public exSpriteAnimation chargeAnim
		{
			get { return ( _chargeAnim != null ? _chargeAnim : chargeSprite.GetComponent<exSpriteAnimation>() ); }
		}

		public exSpriteAnimation sweepAnim
		{
			get { return ( _sweepAnim != null ? _sweepAnim : sweepSprite.GetComponent<exSpriteAnimation>() ); }
		}

		/// <summary> ゲージ用スプライトの活性設定 </summary>
		public void SetActive( bool visible )
		{
			// Both sprites are switched off whatever value visible has.
			chargeSprite.gameObject.SetActive( false );	// ゲージ背景部分の消灯
			sweepSprite.gameObject.SetActive( false );	// ゲージ部分の消灯
		}
	}
}
