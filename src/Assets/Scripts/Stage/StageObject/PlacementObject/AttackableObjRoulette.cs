/*
 * Runs an attackable roulette placement object. Its six slots, spin speed, slip, material prefix
 * and credit count come from the generate data's talkEventName string and hp, and are stored in
 * baseData the first time, so a later SetupQuestData call on the same data keeps used slots and
 * the remaining credit. Update runs a sub-state machine: it spins the wheel, eases it to a chosen
 * slot, bounces and blinks that slot, fires the slot's event, attack or monster spawn, then closes
 * the slot. A non-skill hit while the wheel spins picks a slot from the current angle minus a
 * random slip. In co-op the room owner picks the slot and broadcasts it; other clients copy the
 * stop and wait for the owner's selected signal before they act.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackableObjRoulette : PlacementObject
{
	/************************************************************/
	#region Constant Field
	
	private string mat_name = "obj_00230000";
	/// <summary>
	/// Suffix letters, one per slot, added to mat_name to find each slot's material on the wheel
	/// renderer. Its length, 6, is also the slot count used to wrap selected_num and to check slot
	/// indexes from co-op packets.
	/// </summary>
	private string[] itemWords = new string[] {"A", "B", "C", "D", "E", "F"};

	/// <summary>
	/// Sent as the integer packet value to tell mirrors that the owner has run the selected action.
	/// It is negative, so it never matches a slot index from 0 to 5.
	/// </summary>
	private const int PCT_INT_HOST_SELECTED = -10;

	private static readonly int invalidEffectId = 3132;

	private static string TEX_PATH_DIR = "TexturesDL/PlacementObject/Roulette/";

	/// <summary>
	/// Shared per-object data cast from baseData. Each accessor below returns a default, or does
	/// nothing, when the cast yields null.
	/// </summary>
	private InGameManager.AttackableObjRouletteData attackableObjRouletteData
	{
		get { return baseData as InGameManager.AttackableObjRouletteData; }
	}
	/// <summary>
	/// Becomes true once SetupQuestData has copied item types and credit into the shared data;
	/// later setups leave those two values alone.
	/// </summary>
	private bool IsFormat 
	{
		get{
			var dataRef = this.attackableObjRouletteData;
			return dataRef == null ? false : dataRef.isFormat;
		}
		set{
			var dataRef = this.attackableObjRouletteData;
			if (dataRef == null){ return; }
			dataRef.isFormat = value;
			return;
		}
	}
	/// <summary>
	/// Remaining spins. setCreditTex uses it as an index into creditNumTexs, so it must stay within
	/// 0..6.
	/// </summary>
	private int Credit 	
	{
		get{
			var dataRef = this.attackableObjRouletteData;
			return dataRef == null ? 0 : dataRef.credit;
		}
		set{
			var dataRef = this.attackableObjRouletteData;
			if (dataRef == null){ return; }
			dataRef.credit = value;
			return;
		}
	}

	private int GetItemTypesCount()
	{
		var dataRef = this.attackableObjRouletteData;
		return dataRef == null ? 0 : dataRef.itemTypes.Count();
	}
	/// <summary>
	/// Out-of-range indexes and missing data read as type 0, which the rest of the code treats as a
	/// closed slot.
	/// </summary>
	private int GetItemTypes( int idx )
	{
		var dataRef = this.attackableObjRouletteData;
		if( dataRef == null || idx < 0 || dataRef.itemTypes.Count() <= idx )
		{
			return 0;
		}
		return dataRef.itemTypes[idx];
	}
	private void SetItemTypes( int idx, int type )
	{
		var dataRef = this.attackableObjRouletteData;
		if( dataRef == null || idx < 0 || dataRef.itemTypes.Count() <= idx )
		{
			return;
		}
		dataRef.itemTypes[idx] = type;
	}
    /// <summary>
    /// Collects the distinct positive effect ids (field 3) of every five-field entry. Entries are
    /// split on '|' and fields on ':', so "2:10:fire:120:se01|1:5:gate:120:0" yields the single id
    /// 120.
    /// </summary>
    public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
    {
        List<int> ret = new List<int>();
        if (placementObject != null)
        {
            string evnetalk = placementObject.generateData.talkEventName;
            if (!string.IsNullOrEmpty(evnetalk))
            {
                string[] items = evnetalk.Split('|');

                for (int i = 0; i < items.Length; i++)
                {
                    string[] itemData = items[i].Split(':');
                    if (itemData.Length == 5)
                    {
                        int id = 0;
                        if (int.TryParse(itemData[3], out id))
                        {
                            if (0 < id && !ret.Contains(id))
                            {
                                ret.Add(id);
                            }
                        }
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Lists the textures that SetupRouletteItemTex loads: the close icon, credit digits 0..6, and
    /// one icn_ file per five-field entry, with duplicates dropped. The icn array has six slots, so
    /// the data may hold at most six five-field entries.
    /// </summary>
    public static List<string> GetPreLoadPaths(InGameManager.PlacementObject placementObject)
    {
        List<string> ret = new List<string>();

        {
            ret.Add(TEX_PATH_DIR + "icn_close.png");
        }
        {
            for (int i = 0; i < 7; ++i)
            {
                string path = TEX_PATH_DIR + "font_num_" + i + ".png";
                ret.Add(path);
            }
        }
        {
            string[] icn = new string[6];

            if (placementObject != null)
            {
                string evnetalk = placementObject.generateData.talkEventName;
                if (!string.IsNullOrEmpty(evnetalk))
                {
                    string[] items = evnetalk.Split('|');
                    int count = 0;
                    foreach (var it in items)
                    {
                        string[] itemData = it.Split(':');
                        if (itemData.Length == 5)
                        {
                            icn[count] = itemData[2];
                            count++;
                        }
                    }
                }
            }

            for (int i = 0; i < icn.Length; ++i)
            {
                string path = TEX_PATH_DIR + "icn_" + icn[i] + ".png";
                if (!ret.Contains(path))
                {
                    ret.Add(path);
                }
            }
        }
        return ret;
    }
	#endregion
	/************************************************************/
	#region Property & Field

	/*
	 * 回転にかかる時間は0.4f固定（減速含む）
	 * 回転速度はspd・360f
	 */
	private SubStateID sub_state;

	/// <summary>
	/// Countdown shared by the stop, wait and selected states. Each state that reads it first sets
	/// its own starting value.
	/// </summary>
	private float sub_state_timer = 1f;
	
	private float rouletteSpd = 0.5f;//1秒間に何回転するか
	private int slipMin = 0;//最小止まりズレ(Frame)
	/// <summary>
	/// Random.Range with int arguments excludes its upper bound, so slipMin 0 and slipMax 2 give a
	/// slip of 0 or 1 slot. A "slip" entry overrides only slipMax.
	/// </summary>
	private int slipMax = 2;//最大止まりズレ(Frame)
	
	public Animator animator;
	
	private EffectController effect;

	private Transform rouletteTransform = null;//Roulette本体のRotate対象
	private Transform transPlateA = null;
	private Transform transPlateB = null;
	private Transform transFrame = null;
	private Vector3 framePos0 = new Vector3(0,0,0);
	/// <summary>
	/// Height the frame moves at the peak of the bounce. Start sets it to twice the world-space
	/// height of the frame above the wheel.
	/// </summary>
	private float frameDist = 1.0f;
	
	//Roulette回転計算用
	private float rouletteAngle = 0f;//現在角度
	/// <summary>
	/// Set by the iTween completion callback. RoallingStopWait does nothing until it is true.
	/// </summary>
	private bool isRoallingStoped = false;//
	
	//選択中続けているかどうかの判定系まとめ
	private int selected_num = 0;//選択したNo
	/// <summary>
	/// Drives the blink: when (int)(selected_timer*100) % 20 is 10 or less the slot shows black,
	/// otherwise grey, so the colour flips about every 0.1 s.
	/// </summary>
	private float selected_timer = 0;//SelectedWaitの経過時間
	
	//Tex,Mat系
	private Texture[] itemTexs = new Texture[6];//Texture
	private Material[] itemMats = new Material[6];//番号を1の位としたMaterial
	private int[] itemEffects = new int[6];//ヒットエフェクト番号
	private string[] itemSounds = new string[6];//ヒット時音声
	private int[] itemValues = new int[6];
	private string[] itemTexNames = new string[6];
	private Texture texClose = null;
	private Texture[] creditNumTexs = new Texture[7];
	private Material matCreditA = null;
	private Material matCreditB = null;
	
	//使用するアイテムの情報
	private StageEvent[] itemEvents = new StageEvent[6];//Event
	/// <summary>
	/// Filled only for type 2 slots. It stays null when the slot value is not a key in
	/// AttackTable.Datas.
	/// </summary>
	private AttackTable.Data[] itemAttacks = new AttackTable.Data[6];//Attaack

	//ヒットした相手を保持(選択中に抜ける可能性はほぼないが、対策)
	private Player hitPlayer;

	//CO-OPで誰かが叩いたかどうかを管理
	private bool isHostSelected;

	#endregion
	/************************************************************/
	#region Method
	private enum ItemType
	{
		/// <summary>
		/// The numbering matches the raw type ints that the switches compare: 0 closed, 1 event, 2
		/// attack, 3 monster.
		/// </summary>
		None = 0,
		Event,
		Attack,
		Monster,
		Max,
	}
	
	private enum SubStateID
	{
		/// <summary>
		/// Idle moves straight to Roalling on the next Update. A hit moves Roalling to
		/// RoallingStopStart, which runs through the stop, wait and selected states and ends in
		/// Idle or NoCredit.
		/// </summary>
		Idle = 0,
		Roalling,
		RoallingStopStart,
		RoallingStopUpdate,
		RoallingStopWait,
		Selected,
		SelectedWait,
		NoCredit,
		Max,
	}
	#endregion
	/************************************************************/
	#region override
	protected override void Awake()
	{
		base.Awake();

		animator = GetComponent<Animator>();

		// Sets CoopMode before any hit can arrive, because HitReaction branches on it.
		updateCoopMode();
	}
	
	/// <summary>
	/// Five-field entries fill slots in order as type:value:texture:effect:sound. Two-field entries
	/// set spd, slip or mat. Slot types and Credit are written only while IsFormat is false;
	/// values, textures, effects and sounds are read again on every call.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		
		var data2 = this.baseData as InGameManager.PlacementObject;
		if (data2 == null || data2.generateData == null)
		{
			return;
		}
		{
			string evnetalk = data2.generateData.talkEventName;
			if (!string.IsNullOrEmpty(evnetalk))
			{
				string[] items = evnetalk.Split('|');

				int count = 0;
				foreach (var it in items)
				{
					string[] itemData = it.Split(':');
					if (itemData.Length == 5)
					{
						int outValue = 0;
						if (int.TryParse(itemData[0], out outValue))
						{
							if (IsFormat == false)
							{
								this.SetItemTypes(count, outValue);
							}
						}
						if (int.TryParse(itemData[1], out outValue))
						{
							this.itemValues[count] = outValue;
						}
						this.itemTexNames[count] = itemData[2];
						if (int.TryParse(itemData[3], out outValue))
						{
							this.itemEffects[count] = outValue;
						}
						this.itemSounds[count] = itemData[4];
						
						// count advances only for five-field entries, so two-field settings can
						// sit anywhere in the string without shifting slot indexes.
						count++;
					}
					else if( itemData.Length == 2 )
					{
						int outValue = 0;
						if( int.TryParse(itemData[1], out outValue) )
						{
							// 回転にかかる時間は0.4f固定（減速含む）
							// 回転速度はspd・360f
							if( itemData[0] == "spd" )
							{
								// spd is in hundredths of a turn per second; spd:50 gives 0.5
								// turns, that is 180 degrees per second.
								this.rouletteSpd = outValue * 0.01f;
								continue;
							}
							// slip
							if( itemData[0] == "slip")
							{
								this.slipMax = outValue;
								continue;
							}
							
						}
						// マテリアル名
						if( itemData[0] == "mat" )
						{
							this.mat_name = itemData[1];
							continue;
						}

					}
				}
			}
		}
		if ( IsFormat == false )
		{
			// The starting credit comes from the generate data's hp.
			this.Credit = data2.generateData.hp;
		}

		this.IsFormat = true;
	}
	
	protected override void Start()
	{
		base.Start();
		
		IsAttackable = true;

		Height = 1.5f;
		
		rouletteTransform = SearchTransform("roulette_rotate");

		transPlateA = SearchTransform("planeA");
		transPlateB = SearchTransform("planeB");
		transFrame = SearchTransform("frame");

		if (null != transFrame)
		{
			framePos0 = transFrame.localPosition;
			
			// RoallingStopUpdate multiplies this distance by the bounce offset to lift the frame.
			frameDist = (transFrame.position.y - rouletteTransform.position.y) * 2.0f;
		}

		animator = GetComponent<Animator>();
		
		SetupRouletteItemData();
		SetupRouletteItemTex();

		sub_state = SubStateID.Idle;
		// An object with no credit left starts in NoCredit and never spins.
		if( 0 >= Credit )
		{
			sub_state = SubStateID.NoCredit;
		}
	}

	/// <summary>
	/// Resolves each slot value into what selection needs. Type 1 finds the first StageEvent on the
	/// stage with a matching EventID, and type 2 looks up the attack. Type 3 and closed slots need
	/// nothing here, because SelectMonster reads itemValues directly.
	/// </summary>
	private void SetupRouletteItemData()
	{
		if (this.baseData != null)
		{
			var cfgData = this.baseData as InGameManager.PlacementObject;

			if (cfgData != null || cfgData.generateData != null) {
				for( int i = 0; i < itemValues.Length; i ++ )
				{
					// イベント
					switch( GetItemTypes(i) )
					{
					case 1:
						//EventIDの検索
						var staceObjRef = Singleton<StageManager>.I.stageObjects;
						for (int j = 0; j < staceObjRef.Count; j++)
						{
							var evRef = staceObjRef[j] as StageEvent;
							if (evRef == null){ continue; }
							if (evRef.EventID != itemValues[i]){ continue; }
							itemEvents[i] = evRef;
							break;
						}
						break;
				    // 攻撃
					case 2:
						if (AttackTable.Datas.ContainsKey(itemValues[i]))
						{
							itemAttacks[i] = AttackTable.Datas[itemValues[i]];
						}
						break;
				    default:
						continue;
				    }
				}
			}
		}
	}
	
	/// <summary>
	/// Loads the close icon, the digit textures and each slot icon. It then binds slot materials on
	/// the wheel by name (mat_name plus A..F) and the credit plate materials (mat_name plus "pla").
	/// </summary>
	private void SetupRouletteItemTex()
	{
		texClose = Singleton<ResourceManager>.I.Load( TEX_PATH_DIR + "icn_close.png") as Texture;

		for (int i = 0; i < this.creditNumTexs.Length; ++i )
		{
			creditNumTexs[i] = Singleton<ResourceManager>.I.Load(
				TEX_PATH_DIR + "font_num_" + i + ".png"
				) as Texture;
		}
		
		for( int i = 0; i < itemTexs.Length; i ++ )
		{
			itemTexs[i] = Singleton<ResourceManager>.I.Load(
				TEX_PATH_DIR + "icn_"+ itemTexNames[i] +".png"
			) as Texture;
		}

		var rend = rouletteTransform.GetComponent<Renderer>();
		if (null != rend)
		{
			foreach (var mat in rend.materials)
			{
				for (int i = 0; i < itemTexs.Length; i++ )
				{
					// Slots whose icon did not load are skipped, so their materials stay unbound.
					if (itemTexs[i] == null)
					{ 
						continue;
					}
					if ( mat.name.Contains( mat_name + itemWords[i]))
					{
						itemMats[i] = mat;
						if (GetItemTypes(i) == 0)//No credit => texClose
						{
							itemMats[i].mainTexture = texClose;
						}
						else
						{
							itemMats[i].mainTexture = itemTexs[i];
						}
					}
				}
			}
		}

		if (null != transPlateA)
		{
			var rendCredit = transPlateA.GetComponent<Renderer>();
			if (null != rendCredit)
			{
				foreach (var mat in rendCredit.materials)
				{
					if (mat.name.Contains(mat_name + "pla"))
					{
						matCreditA = mat;
					}
				}
			}
		}
		
		if (null != transPlateB)
		{
			var rendCredit = transPlateB.GetComponent<Renderer>();
			if (null != rendCredit)
			{
				foreach (var mat in rendCredit.materials)
				{
					if (mat.name.Contains(mat_name + "pla"))
					{
						matCreditB = mat;
					}
				}
			}
		}

		setCreditTex();
	}

	/// <summary>
	/// Shows the same Credit digit on both plates; Credit 3, for example, uses font_num_3.
	/// </summary>
	private void setCreditTex()
	{
		if (matCreditA != null)
		{
			matCreditA.mainTexture = creditNumTexs[Credit];
		}
		if (matCreditB != null )
		{
			matCreditB.mainTexture = creditNumTexs[Credit];
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		return;
	}
	
	protected override void Update()
	{
	
		base.Update();

		// Checked again every frame, so a change of room owner switches this object between
		// ORIGINAL and MIRROR.
		updateCoopMode();
		
		switch( sub_state )
		{
		case SubStateID.Idle:
			//選択したらそのへんのタイミングに勝手に移行させる
			sub_state_timer = 0.4f;
			sub_state = SubStateID.Roalling;
			break;
		case SubStateID.Roalling:
			//経過時間は必要ない
			if( null != rouletteTransform)
			{
				rouletteAngle += rouletteSpd * 360f * Singleton<TimeManager>.I.DeltaTime3D;
				// Only one turn is taken off per frame. A stop tween can leave the angle at, say,
				// 420, which the next spinning frame brings back near 60.
				if (rouletteAngle > 360f) { rouletteAngle -= 360f; }
				rouletteTransform.localRotation = Quaternion.Euler(0f, 0f, rouletteAngle);
			}
			break;
		case SubStateID.RoallingStopStart:

			{
				// The target is the angle at which getNowRouletteNum first reads selected_num, and
				// it always lies ahead of the current angle. Angle 100 reads 4; a slip of 1 picks
				// 3, so the target is 180. Angle 330 reads 0; a slip of 1 picks 5, so the else
				// branch gives 720-300=420, and the tween runs 330 to 420 instead of turning back.
				float targetAngle = 0f;
				
				if( getNowRouletteNum() >= selected_num )
				{
					targetAngle = 360f - (selected_num * 60f);
				}
				else
				{
					targetAngle = 360f - ((selected_num - ((int)itemWords.Length)) * 60f);
				}
				
				isRoallingStoped = false;
				// iTween moves the angle over 0.4 s while Update goes on to the bounce. The
				// completion callback stores the final angle and releases RoallingStopWait.
				iTween.ValueTo(
					base.gameObject,	
					iTween.Hash(
						"from", rouletteAngle, //起こす挙動での開始敵角度
						"to", targetAngle,	//起こす挙動での最終的原点まで戻る角度
						"time", 0.4f,		//動作時間 この間にアニメーションを行う
						"onupdate", (System.Action<float>)( (value) =>
                        {	
							rouletteTransform.localRotation = Quaternion.Euler(0f, 0f, value);
						} ),
						"oncomplete", (System.Action)( () => 
						{
							rouletteAngle = targetAngle;
							isRoallingStoped = true;
						}) //終了時に走らせるメソッド
				    )
				);

				sub_state_timer = 1.0f;
				selected_timer = 0.0f;
				sub_state = SubStateID.RoallingStopUpdate;

				//停止演出
			}
			break;
		case SubStateID.RoallingStopUpdate:
			//Yaxis
			sub_state_timer -= 4.0f * Singleton<TimeManager>.I.DeltaTime3D;
			
			float offset = Mathf.Sin( sub_state_timer * Mathf.Deg2Rad * 180 );
			rouletteTransform.localPosition = Vector3.up * offset * 1.0f;
			rouletteTransform.localScale = new Vector3( 1f + offset * 0.5f, 1f + offset * 0.5f, 1f + offset * 0.1f);
			
			transFrame.localPosition = framePos0 + (Vector3.up * offset * frameDist);
			transFrame.localScale = new Vector3( 1f + offset * 0.5f, 1f + offset * 0.5f, 1f + offset * 0.1f);
			
			if( sub_state_timer <= 0f )
			{
				// Snaps back to exact rest values, because the last frame's timer has usually gone
				// below zero.
				rouletteTransform.localPosition = Vector3.zero;
				rouletteTransform.localScale = Vector3.one;
				transFrame.localPosition = framePos0;
				transFrame.localScale = Vector3.one;
				
				sub_state_timer = 0.4f;
				sub_state = SubStateID.RoallingStopWait;
				//完全停止後演出
			}
			break;
		case SubStateID.RoallingStopWait:
			//演出がターゲットと当たっていたら
			if (this.isRoallingStoped)
			{
				// The 0.4 s blink starts only after the tween finishes, so the full stop takes the
				// longer of the two paths plus this wait.
				sub_state_timer -= Singleton<TimeManager>.I.DeltaTime3D;
				
				selected_timer += Singleton<TimeManager>.I.DeltaTime3D;
				
				itemMats[selected_num].SetColor("_AddColor", ((int)(selected_timer * 100f))%20 <= 10 ? new Color(0f,0f,0f,1f) : new Color(0.75f,0.75f,0.75f, 1f));
				
				if( sub_state_timer <= 0f )
				{				
					sub_state = SubStateID.Selected;
				}
			}
			break;
		case SubStateID.Selected:
			{
				bool chkSelect = false;
				// Standalone and owner clients act at once. A mirror keeps blinking until the
				// owner's PCT_INT_HOST_SELECTED packet sets isHostSelected.
				if ( this.CoopMode != CoopModeType.MIRROR )
				{
					chkSelect = true;
				}
				else if ( this.isHostSelected )
				{
					chkSelect = true;
				}
				// 何も選ばれていなかったら、選択
				if ( chkSelect )
				{
					this.startSelectedAction();
					sub_state_timer = 1.0f;
					sub_state = SubStateID.SelectedWait;
				}
				else
				{
					selected_timer += Singleton<TimeManager>.I.DeltaTime3D;
				
					itemMats[selected_num].SetColor("_AddColor", ((int)(selected_timer * 100f))%20 <= 10 ? new Color(0f,0f,0f,1f) : new Color(0.75f,0.75f,0.75f, 1f));
				}

			}
			break;
		case SubStateID.SelectedWait:
			// Blinks for 1 s, then clears the colour, puts the close icon on the used slot and
			// returns to Idle. It goes to NoCredit instead when no slot is open or Credit has
			// reached 0.
			sub_state_timer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (sub_state_timer > 0f)
			{
				selected_timer += Singleton<TimeManager>.I.DeltaTime3D;
				
				itemMats[selected_num].SetColor("_AddColor", ((int)(selected_timer * 100f))%20 <= 10 ? new Color(0f,0f,0f,1f) : new Color(0.75f,0.75f,0.75f, 1f));
			}
			else
			{
				itemMats[selected_num].SetColor("_AddColor", new Color(0,0,0,1f) );

				itemMats[selected_num].mainTexture = texClose;

				sub_state = SubStateID.Idle;
				
				// CHECK NoCredit State	
				bool noCredit = true;
				for( int i = 0; i < GetItemTypesCount(); i ++ )
				{
					if( GetItemTypes(i) != 0 )
					{
						noCredit = false;
						break;
					}
				}
				
				if( noCredit )
				{
					this.sub_state = SubStateID.NoCredit;
				}

				if( 0 >= Credit )
				{
					this.sub_state = SubStateID.NoCredit;
				}
			}
			break;
		case SubStateID.NoCredit:
			
			if ( IsTargetable )
				IsTargetable = false;
			break;
		}
	}
	#endregion
	/************************************************************/
	#region Method

	private void updateCoopMode()
	{
		// 協力プレイモード時はホスト(部屋主)のみ当たり判定有効(GimmickMovingFloorを参考に)
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// The room owner is ORIGINAL and decides results; other co-op clients are MIRROR.
		if( isCoop )
		{
			if( Singleton<CoopManager>.I.IsRoomOwner() )
			{
				this.CoopMode = CoopModeType.ORIGINAL;
			}
			else
			{
				this.CoopMode = CoopModeType.MIRROR;
			}
		}
		else
		{
			this.CoopMode = CoopModeType.STANDALONE;
		}
	}
	
	//現在ルーレットの指し示してる整数を取得(&位置が0した時に処理が変わるのでそれ数)
	private int getNowRouletteNum()
	{
		// The cast truncates (360 - angle) before the integer division by 60, so angle 100 gives
		// 260 / 60 = 4. An angle of exactly 0 gives 6, which startSelect wraps back into 0..5.
		return (int)(360f - rouletteAngle) / 60;
	}
	
	//停止スタート命令
	private void startSelect()
	{
		// Slip moves the pick back by up to slipMax-1 slots. A reading of 0 with slip 1 gives -1,
		// which wraps to 5, and a reading of 6 with slip 0 wraps to 0.
		selected_num = getNowRouletteNum() - Random.Range( slipMin, slipMax );
		if( selected_num < 0 )
		{
			selected_num += itemWords.Length;
		}
		if (selected_num >= itemWords.Length) { selected_num %= itemWords.Length; }
		
		// Only the owner broadcasts the pick. Mirrors receive it in HandleCoopEvent and enter
		// RoallingStopStart with the same index.
		if (CoopMode == CoopModeType.ORIGINAL)
		{
			Coop_Model_Integer model = new Coop_Model_Integer();
			model.IntegerValue = selected_num;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>( model, true, null );
		}
		
		sub_state = SubStateID.RoallingStopStart;
	}
	
	/// <summary>
	/// Closed or unknown slot types spend nothing. They only send the owner's selected signal so
	/// that mirrors stop waiting.
	/// </summary>
	private void startSelectedAction()
	{
		switch( GetItemTypes( selected_num ) )
		{
		case 1:
			SelectEvent();
			break;
		case 2:	
			SelectAttack();
			break;
		case 3:
			SelectMonster();
			break;
		default:
			onStertedSlectedActionCoopHostSelected();
			break;
		}
	}

	/// <summary>
	/// Common ending of the event, attack and monster actions: it sends the owner's selected
	/// signal, closes the slot, spends one credit and updates the plate digits.
	/// </summary>
	private void onStertedSlectedAction()
	{
		onStertedSlectedActionCoopHostSelected();

		SetItemTypes(selected_num, 0);
		Credit = Credit - 1;
		setCreditTex();
	}
	private void onStertedSlectedActionCoopHostSelected()
	{
		if ( CoopMode == CoopModeType.ORIGINAL )
		{
			Coop_Model_Integer model = new Coop_Model_Integer();
			model.IntegerValue = PCT_INT_HOST_SELECTED;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Integer>(model, true, null);
		}
	}

	/// <summary>
	/// In co-op the effect goes on the player who hit the roulette; otherwise it goes on the local
	/// character. Nothing plays when the target is missing or dead, or, in co-op, when it is a
	/// standalone character.
	/// </summary>
	private void playSelectEffects()
	{
		if( !Singleton<InGameManager>.IsValid() || !Singleton<CharacterManager>.IsValid() )
		{
			return; 
		}
		
		Player targetChara = null;
		
		if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop )
		{
			targetChara = this.hitPlayer;
		}
		else
		{
			targetChara = Singleton<CharacterManager>.I.myChara as Player;
		}
			
		if( (null == targetChara) || !targetChara.IsAlive() )
		{
			return;
		}
		
		if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && targetChara.IsStandalone )
		{
			// CO-OP時は対象キャラクターが応援・管理キャラクター時は何もしない
			return;
		}

		if (0 < itemEffects[selected_num])
		{
			EffectController eff =  Singleton<EffectManager>.I.Create(itemEffects[selected_num], targetChara.statusTransform.position, Quaternion.identity );
			if (null != eff)
			{
				// Effect ids 4902 and 5572 stay where they were created. Every other effect is
				// attached to the target's status transform and reset to its origin.
				switch (itemEffects[selected_num])
				{
				case 4902:
				case 5572:
					break;
				default:
					eff.Parent = targetChara.statusTransform;
					eff.LocalPosition = Vector3.zero;
					eff.LocalScale = Vector3.one;
					eff.LocalRotation = Quaternion.identity;
					break;
				}

				eff.isDependRotation = false;
			}
		}
		
		//Soundは気をつけて！(存在しない場合はLoad時のエラーでハングする)
		if ( "0" != itemSounds[selected_num] )
		{
			Singleton<SoundManager>.I.PlaySE ( itemSounds[selected_num] );
		}
	}
		
	protected virtual void SelectEvent()
	{
		playSelectEffects();
		
		StartCoroutine( "ChangeEventTrigger" );
	}
	
	//イベント実行中は処理が入るので、エフェクト等は先に実行しておく
	IEnumerator ChangeEventTrigger()
	{
		// Waiting for the end of the frame lets this frame's effect and sound start before the
		// event runs. The credit is spent even when no StageEvent was found for the slot.
		yield return new WaitForEndOfFrame();
		
		if( null != itemEvents[selected_num] )
		{
			itemEvents[selected_num].TouchCharacterForced( hitPlayer );
		}
		
		onStertedSlectedAction();
	}

	protected virtual void SelectAttack()
	{
		if( !Singleton<InGameManager>.IsValid() || !Singleton<CharacterManager>.IsValid() )
		{
			return;
		}
		
		Player targetChara = null;

		if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop )
		{
			targetChara = this.hitPlayer;
		}
		else
		{
			targetChara = Singleton<CharacterManager>.I.myChara as Player;
		}
		
		if( (null == targetChara) || !targetChara.IsAlive() )
		{
			return;
		}
		
		if ( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && targetChara.IsStandalone )
		{
			// CO-OP時は対象キャラクターが応援・管理キャラクター時は何もしない
			return;
		}
		
		// These early returns skip onStertedSlectedAction, so a missing target or attack leaves
		// the slot open and Credit unchanged.
		if( null == itemAttacks[selected_num] )
		{
			return;
		}
		
		playSelectEffects();
		
		// The attack box carries the slot's hit data. Heal effects are rebuilt as heals aimed at
		// the player, and any other effect goes through BeHurt at the player's weak point
		// transform.
		var ac = AttackCollision.CreateAttackBoxCollision( this, this.gameObject, itemAttacks[selected_num],
			0, Vector3.zero, Vector3.zero, string.Empty, 1.0f );
		
		
		switch (ac.hit.effect)
		{
		case Refer.Effect.Heal:
			{
				HealData healData = ac.CreateHealData(true, targetChara);
				HealData newHeal = new HealData(healData.HealValue,
					true, null, Refer.AttackTarget.Myself, false, false, true);
				
				targetChara.Heal(newHeal);
			}
			break;
		case Refer.Effect.SpHeal:
			{
				SpHealData healData = ac.CreateSpHealData(true);
				SpHealData newHeal = new SpHealData (healData.HealValue
					, true, Refer.AttackTarget.Myself, targetChara);
				
				targetChara.SpHeal(newHeal, false, true, false);
			}
			break;
		case Refer.Effect.BurstGaugeHeal:
			{
				BurstGaugeHealData healData = ac.CreateBurstGaugeHealData();
				BurstGaugeHealData newHeal = new BurstGaugeHealData(healData.HealValue
					, Refer.AttackTarget.Myself, targetChara);
				
				targetChara.BurstGaugeHeal(newHeal, false, true, false);
			}
			break;
		default:
			{
				Transform body = targetChara.GetWeakPointTransform( this );
				targetChara.BeHurt(body.gameObject, ac);
			}
			break;
		}
		
		onStertedSlectedAction();
	}

	/// <summary>
	/// Wakes every stage enemy whose appear value is 7 and whose group equals the slot value. Each
	/// one's hp is reset to maxHp, and the enemies are spawned one spawnId group at a time.
	/// </summary>
	protected virtual void SelectMonster()
	{
		playSelectEffects();

		var enemyList = Singleton<StageManager>.I.CurrentStage.enemies;
		var dicEnemys = new Dictionary<int, List<InGameManager.Enemy>>();
		// The Where predicate fills dicEnemys as a side effect, and ToArray forces it to run
		// before the dictionary is read.
		var enemys2 = System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Where( enemyList, (p) =>
		{
			bool flg = false;
			flg = (p.data.appear == 7 && itemValues[selected_num] == p.data.group);
			if (flg)
			{
				//dictに登録する
				if (false == dicEnemys.ContainsKey(p.data.spawnId))
				{
					dicEnemys.Add(p.data.spawnId, new List<InGameManager.Enemy>());
				}
				dicEnemys[p.data.spawnId].Add(p);
			}
			return flg;
		}));
		
		foreach ( var enemy in enemys2 )
		{
			enemy.questData.hp = enemy.questData.maxHp;
		}
		foreach (var mst in dicEnemys)
		{
			Singleton<StageManager>.I.SpawnEnemies(mst, false, false);
		}
		
		onStertedSlectedAction();
	}
	#endregion
	/************************************************************/
	#region AtkHitCallBack
	protected override void HitReaction(Collider collider)
	{
		AttackCollision ac = collider.GetComponent<AttackCollision>();
		if (ac == null) { return; }
		
		HitReaction(ac);
	}
	
	/// <summary>
	/// Skill hits, and hits while the wheel is not spinning, only play the guard effect. With no
	/// credit left, a normal hit does nothing.
	/// </summary>
	protected override void HitReaction(AttackCollision ac)
	{
		if ( IsSkill( ac ) || sub_state != SubStateID.Roalling )
		{
			playGardEffect();
			return;
		}
		
		if ( Credit > 0 )
		{
			hitPlayer = ac.Attacker as Player;

			// Every co-op client reports who hit it. Only a non-mirror starts the stop here; the
			// owner starts it for a mirror's hit when this TARGET packet arrives.
			if( (this.CoopMode == CoopModeType.MIRROR) || (this.CoopMode == CoopModeType.ORIGINAL) )
			{
				// CO-OP時に叩いたプレイヤーの情報をMIRROR側に通知
				Coop_Model_Target model = new Coop_Model_Target();
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( this );
				model.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId(hitPlayer);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Target>( model, true, null );
			}

			if (this.CoopMode != CoopModeType.MIRROR)
			{
				startSelect();
			}
		}
	}

	private bool IsSkill( AttackCollision ac )
	{
		// Attackers that are not players never count as skills.
		Player player = ac.Attacker as Player;
		if( player == null )
		{
			return false;
		}
		if( player.IsActionSkill( ac.skillId ) )
		{
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Destroys the previous guard effect first, so repeated hits leave only one on the object.
	/// </summary>
	private void playGardEffect()
	{
		Singleton<SoundManager>.I.Play (SoundManager.SE.guard);
		
		if( null != effect )
		{
			Singleton<EffectManager>.I.Destroy( effect, true );
			effect = null;
		}
		
		effect =  Singleton<EffectManager>.I.Create( invalidEffectId, transform );
		effect.LocalScale = Vector3.one;
		effect.Parent = myTransform;
	}
	
	#endregion
	protected override int GetDefaultHP()
	{
		return 1000000;
	}

	/// <summary>
	/// TARGET records the hitter on every client while the wheel spins, and the owner then starts
	/// the pick. INTEGER is acted on only by mirrors: a value from 0 to 5 is the owner's slot and
	/// starts a new wait for the owner's signal, and PCT_INT_HOST_SELECTED is that signal. Both
	/// cases return true even when they ignore the packet.
	/// </summary>
	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		switch( model.packet_type )
		{
			case PACKET_TYPE.TARGET:
			{
				// CO-OP時に叩いたプレイヤーのデータ
				Coop_Model_Target modelTarget = (Coop_Model_Target)model;
				Player player = Singleton<StageManager>.I.GetStageObject( modelTarget.TargetObjectId ) as Player;
				if( ( player != null ) && ( sub_state == SubStateID.Roalling ) )
				{
					hitPlayer = player;
					if ( CoopMode == CoopModeType.ORIGINAL )
					{
						startSelect();
					}
				}
				return true;
			}

			case PACKET_TYPE.INTEGER:
			{
				if ( CoopMode == CoopModeType.MIRROR )
				{
					// CO-OP時に停止位置のデータ
					var modelResult = model as Coop_Model_Integer;
					if (0 <= modelResult.IntegerValue && modelResult.IntegerValue < itemWords.Length)
					{
						selected_num = modelResult.IntegerValue;
						this.isHostSelected = false;
						sub_state = SubStateID.RoallingStopStart;
					}
					else if (modelResult.IntegerValue == PCT_INT_HOST_SELECTED)
					{
						this.isHostSelected = true;
					}
				}
				return true;
			}
			
			default:
			{
				return base.HandleCoopEvent(model);
			}
		}
	}
}
