/*
 * Configures a carryable paint pen and, while a player carries it, tracks whether that player is
 * waiting on a skill or sweeping. The placement's variable string sets the pen texture name,
 * colour, size and sweep tuning; GetPreLoadPaths builds the same three texture paths for loading
 * ahead, and setupPen loads them at Start. Each LateUpdate reads the carrier's state: a waiting
 * skill clears sweep progress and tracks stick movement, and a running sweep skill advances
 * SweepVol toward 1 and records positions. IsPainting is only ever set false within this class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// ペイントペン
/// </summary>
public class PushableCarryableObjectPaintPen : PushableCarryableObjectDispModel
{
	/// <summary>
	/// ペン先テクスチャ置き場パス
	/// </summary>
	private static string TEX_PATH_DIR = "TexturesDL/PlacementObject/PaintPaper/";

	/// <summary>
	/// 初期ペン先テクスチャ名
	/// </summary>
	private static string TEX_PEN_DEFAULT = "default";

	/// <summary>
	/// パラメータ：ペン先テクスチャ名
	/// </summary>
	protected string paramPenName = TEX_PEN_DEFAULT;

	/// <summary>
	/// パラメータ：ペン先テクスチャ作成に使用するPenSize
	/// </summary>
	protected float paramPenSize = 200;

	/// <summary>
	/// パラメータ：スイープ移動速度
	/// </summary>
	protected float paramPenSweepSpeed = 3;

	/// <summary>
	/// パラメータ：スイープ無効にする棒入力差分値
	/// </summary>
	protected float paramSweepStickDiff = 200;

	/// <summary>
	/// ペイントペンの現在色
	/// </summary>
	public Color currentColor = Color.black;

	/// <summary>
	/// ペン先テクスチャ(base)
	/// </summary>
	private Texture2D texPenOn;
	/// <summary>
	/// ペン先テクスチャ(move)
	/// </summary>
	private Texture2D texPenMove;
	/// <summary>
	/// ペン先テクスチャ(スイープ)
	/// </summary>
	private Texture2D texPenSweep;

	/// <summary>
	/// スイープフラグ補正用
	/// </summary>
	protected bool sweep_valid = false;
	/// <summary>
	/// 棒入力差分値
	/// </summary>
	protected float stick_vol_diff = 0;
	/// <summary>
	/// 前回の棒入力値
	/// </summary>
	protected float stick_vol_last = 0;

	/// <summary>
	/// ペン先、ペンSizeのサイズ取得
	/// </summary>
	public float PenSize
	{
		get
		{
			return this.paramPenSize;
		}
	}

	/// <summary>
	/// ペン先テクスチャ取得(base)
	/// </summary>
	public Texture2D GetTexPenOn
	{
		get
		{
			return this.texPenOn;
		}
	}
	/// <summary>
	/// ペン先テクスチャ取得(move)
	/// </summary>
	public Texture2D GetTexPenMove
	{
		get
		{
			return this.texPenMove;
		}
	}
	/// <summary>
	/// ペン先テクスチャ取得(スイープ)
	/// </summary>
	public Texture2D GetTexPenSweep
	{
		get
		{
			return this.texPenSweep;
		}
	}

	/// <summary>
	/// お絵描きフラグ
	/// </summary>
	public bool IsPainting { get; set; }

	/// <summary>
	/// ペンスイープフラグ
	/// </summary>
	public bool IsSweep { get; set; }

	/// <summary>
	/// ペンスイープ直移動修正フラグ
	/// </summary>
	public bool IsSweepImpact { get; set; }

	/// <summary>
	/// ペンスイープ位置情報(進行度合い)
	/// </summary>
	public float SweepVol { get; set; }

	/// <summary>
	/// ペンスイープ位置情報前回値(進行度合い)
	/// </summary>
	public float SweepVolPre { get; set; }

	/// <summary>
	/// ペンスイープ位置情報(ペンの位置)
	/// </summary>
	public Vector3 SweepPos { get; set; }

	/// <summary>
	/// ペンスイープ位置情報前回値(ペンの位置)
	/// </summary>
	public Vector3 SweepPosPre { get; set; }


	/// <summary>
	/// 配置情報から事前ロードを行うリソースPath取得
	/// </summary>
	/// <param name="pd"></param>
	/// <returns></returns>
	public static List<string> GetPreLoadPaths(InGameManager.PlacementObject pd)
	{
		// Parses only PenName, with the same '|' and key:value rules as setParam, so the returned
		// paths match what setupPen loads later; e.g. PenName:red gives pen_red_on.png,
		// pen_red_move.png and pen_red_sweep.png, and null data gives the default pen's paths.
		List<string> list = new List<string>();

		string paramPenName = TEX_PEN_DEFAULT;

		// パラメータ生成
		if (pd != null && pd.generateData != null) {
			string variable = pd.generateData.variable;
			if (!string.IsNullOrEmpty(variable)) {
				string[] strs = variable.Split('|');
				foreach (string pair in strs) {
					if (string.IsNullOrEmpty(pair)) continue;

					string[] keyValue = pair.Split(':');
					if (keyValue.Count() != 2) continue;

					string key = keyValue[0];
					switch (key) {
						case "PenName":// テクスチャ名
							paramPenName = keyValue[1];
							break;
					}
				}
			}
		}

		// リソースパス設定
		list.Add(TEX_PATH_DIR + "pen_" + paramPenName + "_on.png");
		list.Add(TEX_PATH_DIR + "pen_" + paramPenName + "_move.png");
		list.Add(TEX_PATH_DIR + "pen_" + paramPenName + "_sweep.png");

		return list;
	}




    /// <summary>
    /// クエスト時の配置設定
    /// </summary>
    /// <param name="data">配置情報</param>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

		// Runs after base.SetupQuestData and reads this.baseData instead of the data argument.
		setParam();
    }


	private void setParam()
	{
		// 生成時失敗
		if (!(this.baseData is InGameManager.PlacementObject)) {
			return;
		}

		InGameManager.PlacementObject pd = this.baseData as InGameManager.PlacementObject;
		if (pd == null) return;
		if (pd.generateData == null) return;

		string variable = pd.generateData.variable;
		if (string.IsNullOrEmpty(variable)) return;

		string[] strs = variable.Split('|');
		foreach (string pair in strs) {
			if (string.IsNullOrEmpty(pair)) continue;

			string[] keyValue = pair.Split(':');
			if (keyValue.Count() != 2) continue;

			string key = keyValue[0];
			switch (key) {
				case "PenName": // テクスチャ名
					this.paramPenName = keyValue[1];
					// continue here moves on to the next pair, skipping the integer parse below.
					continue;
				case "colR":    // 色 R
					// Colour parts are parsed with the invariant culture so a '.' decimal point
					// reads the same on any device locale; each key overrides one channel of the
					// default black.
					this.currentColor.r = float.Parse(keyValue[1], CultureInfo.InvariantCulture);
					continue;
				case "colG":    // 色 G
					this.currentColor.g = float.Parse(keyValue[1], CultureInfo.InvariantCulture);
					continue;
				case "colB":    // 色 B
					this.currentColor.b = float.Parse(keyValue[1], CultureInfo.InvariantCulture);
					continue;
				case "colA":    // 色 A
					this.currentColor.a = float.Parse(keyValue[1], CultureInfo.InvariantCulture);
					continue;
			}

			int num = 0;
			if (int.TryParse(keyValue[1], out num)) {
				switch (key) {
					case "PenSize": // ペンSIZE
						this.paramPenSize = num;
						continue;
					case "SwpSpd":  // スイープSpeed
						// SwpSpd is given in thousandths: SwpSpd:500 makes the speed 0.5, so
						// SweepVol takes about 2 time units to reach 1, while the default 3 takes
						// about a third of one.
						this.paramPenSweepSpeed = num * 0.001f;
						continue;
					case "SwpBrdr": // スイープ入力差分値
						this.paramSweepStickDiff = num;
						continue;
				}
			}
		}
	}



	/// <summary>
	/// Start
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		// setupPen builds texture paths from paramPenName, so a custom pen name only takes effect
		// if it was set before Start.
		this.setupPen();
		
	}
	
	/// <summary>
	/// Setup
	/// </summary>
	private void setupPen()
	{
		this.IsPainting	= false;
		this.IsSweep	= false;
		this.IsSweepImpact	= false;
		this.SweepVol = this.SweepVolPre = 0;
		this.SweepPos = this.SweepPosPre = Vector3.zero;

		// Each texture is loaded only while its field is still null, so a repeated setup keeps the
		// textures already loaded.
		if(null == this.texPenOn){
			texPenOn = (Texture2D)ResourceManager.I.Load(TEX_PATH_DIR + "pen_" + this.paramPenName + "_on.png");
		}
		if(null == this.texPenMove){
			texPenMove = (Texture2D)ResourceManager.I.Load(TEX_PATH_DIR + "pen_" + this.paramPenName + "_move.png");
		}
		if(null == this.texPenSweep){
			texPenSweep = (Texture2D)ResourceManager.I.Load(TEX_PATH_DIR + "pen_" + this.paramPenName + "_sweep.png");
		}
    }
	
	/// <summary>
	/// 当たり判定
	/// </summary>
	/// <param name="collider">対象</param>
    protected override void OnTriggerEnter(Collider collider)
	{

	}

    /// <summary>
    /// Destroy
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

	/// <summary>
	/// Mapでのアイコン描画を行うかどうか
	/// </summary>
	/// <returns>trueで描画</returns>
	public override bool IsDispInMiniMap()
    {
        return false;
    }

	/// <summary>
	/// 魔法道具で使う時の空の制限
	/// </summary>
	/// <returns>飛べなくするならtrue</returns>
	public override bool IsDisableFlying()
	{
		return true;
	}


	/// <summary>
	/// LateUpdate
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
		
		// 持たれてるとき
		if (this.CurrentStateId == CarryableObjectBase.StateID.Carryed)
		{
			// Looks up the carrier by m_carryPlayerId every frame; a missing or dead carrier skips
			// every update below and leaves all flags as they were.
			Player player = (Player)StageManager.I.GetStageObject (this.m_carryPlayerId);
			if (player != null && (player.IsDead() != true))
			{
				bool isSkillWaiting = false;
				// Only Move and Idle states expose IsSkillWaiting; in any other state, such as a
				// running action, it counts as false.
				if(player.StateContext.CurrentState as PlayerStateMove != null){  	// Move
					isSkillWaiting = ( player.StateContext.CurrentState as PlayerStateMove).IsSkillWaiting;
				}else if(player.StateContext.CurrentState as CharacterStateIdle != null){	// Idle
					isSkillWaiting = ( player.StateContext.CurrentState as CharacterStateIdle).IsSkillWaiting;
				}
				
				// 棒ブレ状態でスイープ取り消し
				UserController userController = player.controller as UserController;
				if (userController != null)
				{
					// sweep invalid
					if (isSkillWaiting == false)
					{
						// When a skill wait ends, a smoothed stick change above
						// paramSweepStickDiff times frame time calls InvokeNormalAttack; with the
						// default 200 and a frame of 0.016 the threshold is 3.2.
						if (this.sweep_valid == true && this.stick_vol_diff > (this.paramSweepStickDiff * TimeManager.I.DeltaTime3D))
						{
							userController.InvokeNormalAttack ();
						}
						this.stick_vol_diff = 0;
						this.sweep_valid = false;
					}
					// sweep valid
					else
					{
						this.sweep_valid = true;
						
						// スティック入力量取得
						float stick_vol_new = userController.virtualStick.StickDirection.magnitude;
						// Smoothing weighted 0.75 toward the newest change: from a zero diff, a
						// stick magnitude going from 0.2 to 1.0 gives 0.6, while releasing the
						// stick gives a negative value that cannot pass a positive threshold.
						this.stick_vol_diff = (this.stick_vol_diff * 0.25f) + ((stick_vol_new - this.stick_vol_last) * 0.75f);
						this.stick_vol_last = stick_vol_new;
					}
				}
				
				// スキル待機中
				if (isSkillWaiting == true)
				{
					// 向き補正
					player.IsLookAtMoveDirectionInv = true;
					
					this.IsSweep = false;
					this.IsSweepImpact = false;
					// Progress is cleared while waiting, but SweepPos keeps its last value and
					// only SweepPosPre is zeroed.
					this.SweepVolPre = this.SweepVol = 0;
					this.SweepPosPre = Vector3.zero;
				}
				// 使われていない
				else
				{
					// 向き補正
					player.IsLookAtMoveDirectionInv = false;
					
					// お絵描きフラグOFF
					this.IsPainting = false;
				}

				// スキル待機中でなければ
				if (isSkillWaiting == false)
				{
					// スイープスキルの有無
					bool isSkillSweep = false;
					PlayerStateAction stateAction = player.StateContext.CurrentState as PlayerStateAction;
					if (stateAction != null) {
						// The current action counts as a sweep when the ActionSkillTable entry for
						// its SkillId has the sweep type.
						if (ActionSkillTable.Datas [stateAction.SkillId].type == (int)PlayerSkill.eType.sweep) {
							isSkillSweep = true;
						}
					}
					
					// スイープ中
					if (isSkillSweep == true){
						// IsSweepImpact is true only on the first frame of a sweep, when IsSweep
						// was still false.
						this.IsSweepImpact = (this.IsSweep == false);
						this.IsSweep = true;
						this.SweepVolPre = this.SweepVol;
						// SweepVol grows by frame time times paramPenSweepSpeed and is clamped at
						// 1, and SweepVolPre keeps the previous frame's value for comparison.
						this.SweepVol += TimeManager.I.DeltaTime3D * this.paramPenSweepSpeed;
						if (1f < this.SweepVol) this.SweepVol = 1f;
						
						// Posは方向が分かりやすいように取得できたとこを保存する
						this.SweepPosPre = this.SweepPos;
						this.SweepPos = player.myTransform.position;
						
					// スイープしていない
					}else{
						this.IsSweepImpact = this.IsSweep = false;
						this.SweepVolPre = this.SweepVol = 0;
						this.SweepPosPre = this.SweepPos = Vector3.zero;
					}
				}
			}
		}
	}

	/// <summary>
	/// 持ち上げから離したときに呼ばれる
	/// </summary>
	public override void OnLoseObjectImpl()
	{
		Player player = (Player)StageManager.I.GetStageObject (this.m_carryPlayerId);
		if (player != null && (player.IsDead() != true))
		{
			// 向き補正を強制OFF
			player.IsLookAtMoveDirectionInv = false;
		}

		base.OnLoseObjectImpl();
	}



}
