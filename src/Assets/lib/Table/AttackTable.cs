/*
 * Holds attack definitions in a static dictionary keyed by attack id, where each attack carries a
 * list of hit records indexed by order number. Two methods fill the dictionary, and each clears it
 * first, so the last call decides its contents. Load parses a CSV text resource in which several
 * rows can share an attack id and add hits by order number. Setup copies a quest's generated
 * attack list instead. The other static helpers walk the quest's attacks directly to collect
 * effect ids, bullet prefab ids, sound names and image paths, and Exists checks the current table.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public partial class AttackTable {
	/// <summary>
	/// One hit of an attack, stored as integer parameters taken from a table row or from quest
	/// data; attackId and orderId stay -1 until a source sets them.
	/// </summary>
	public class HitData {
		public int attackId = -1;
		public int orderId = -1;
		public int knockBack = 0;		   //ノックバック距離
		public int knockBackSpeed = 0;	 //ノックバック速度
		public int faint = 0;			  //よろめく確率
		public int stat = 0;			   //付与ステータスID
		public int statGain = 0;           //ステータス移行率
		public int statVal1 = 0;		   //ステータス効果の値
		public int statVal2 = 0;		   //ステータス効果の値
		public int value = 0;			  //威力
		public int rate = 0;			   //命中率%
		public int rateHitEffect = 0;      //命中されずリアクションが発生する確率.
		public int num0 = 0;			   //調整用数値0
		public int num1 = 0;			   //調整用数値1
		public int num2 = 0;			   //調整用数値2
		public int targetType = 0;	   //0:前方扇状 1:単体 2:前方矩形
		public int target = 0;			  //0:敵のみ 1:味方のみ 2:敵と味方
		public int effect = 0;			  //エフェクト種別
		public int type = 0;			   //計算方法の記述
		public string placementObjectId = string.Empty; //配置するオブジェクトID.
		public int elem = 0;			   //属性
		public int elemAtk = 0;			   //属性倍率
		public int attribute = 0;		   //攻撃属性
		public int isLongRange = 0;		 // 攻撃範囲タイプ (1:遠隔型 0:近接型)
		public int gaugeVal = 0;		   // ゲージ増減値.
		public int barrierEffect = 0;      // バリアエフェクト種類(0:特に無し).
		public HitData() { }

		/// <summary>
		/// Copies the hit parameters from quest data, mapping val to value and hitEffect to
		/// rateHitEffect; attackId is left at -1 here and Setup assigns it afterwards.
		/// </summary>
		public HitData(QuestGenerateModel.Attack.HitInfo hi) {
			orderId = hi.orderId;
			knockBack = hi.knockBack;
			knockBackSpeed = hi.knockBackSpeed;
			faint = hi.faint;
			stat = hi.stat;
			statGain = hi.statGain;
			statVal1 = hi.statVal1;
			statVal2 = hi.statVal2;
			value = hi.val;
			rate = hi.rate;
			rateHitEffect = hi.hitEffect;
			num0 = hi.num0;
			num1 = hi.num1;
			num2 = hi.num2;
			targetType = hi.targetType;
			target = hi.target;
			effect = hi.effect;
			type = hi.type;
			placementObjectId = hi.placementObjectId;
			elem = hi.elem;
			elemAtk = hi.elemAtk;
			attribute = hi.attribute;
			isLongRange = hi.isLongRange;
			gaugeVal = hi.gaugeVal;
		}

		/// <summary>
		/// HitDataのクローン化.
		/// GCが発生するため設置時以外は呼ばないこと.
		/// </summary>
		/// <param name="hi">Hi.</param>
		public HitData(AttackTable.HitData hi) {
			// Copies every field, barrierEffect included, so the copy can be changed without
			// touching the table entry it came from.
			attackId = hi.attackId;
			orderId = hi.orderId;
			knockBack = hi.knockBack;
			knockBackSpeed = hi.knockBackSpeed;
			faint = hi.faint;
			stat = hi.stat;
			statGain = hi.statGain;
			statVal1 = hi.statVal1;
			statVal2 = hi.statVal2;
			value = hi.value;
			rate = hi.rate;
			rateHitEffect = hi.rateHitEffect;
			num0 = hi.num0;
			num1 = hi.num1;
			num2 = hi.num2;
			targetType = hi.targetType;
			target = hi.target;
			effect = hi.effect;
			type = hi.type;
			placementObjectId = hi.placementObjectId;
			elem = hi.elem;
			elemAtk = hi.elemAtk;
			attribute = hi.attribute;
			isLongRange = hi.isLongRange;
			gaugeVal = hi.gaugeVal;
			barrierEffect = hi.barrierEffect;
		}

		/// <summary>
		/// ScriptableObject's Hit # Param
		/// </summary>
		/// <value>The num0.</value>
		public float Num0 {
			// Reads num0 through GetTypeValue, so with type Rate10 a stored 25 comes back as 2.5.
			get {
				return GetTypeValue(num0);
			}
			set {
				// The setter scales by the current type, so type must be set before assigning.
				// With Rate10, 2.57 becomes (int)25.7 = 25; with any other type the fraction is
				// dropped. Changing type later reinterprets the stored integer.
				switch((Refer.ValueType)type) {
				case Refer.ValueType.Rate10:
					num0 = (int)(value*10);
					break;
				default:
					num0 = (int)value;
					break;
				}
			}
		}
		
		/// <summary>
		/// ScriptableObject's Hit # Param
		/// </summary>
		/// <value>The num1.</value>
		public float Num1 {
			get {
				return GetTypeValue(num1);
			}
			set {
				// Same type-dependent scaling as Num0, applied to num1.
				switch((Refer.ValueType)type) {
				case Refer.ValueType.Rate10:
					num1 = (int)(value*10);
					break;
				default:
					num1 = (int)value;
					break;
				}
			}
		}
		
		/// <summary>
		/// ScriptableObject's Hit # Param
		/// </summary>
		/// <value>The num2.</value>
		public float Num2 {
			get {
				return GetTypeValue(num2);
			}
			set {
				// Same type-dependent scaling as Num0, applied to num2.
				switch((Refer.ValueType)type) {
				case Refer.ValueType.Rate10:
					num2 = (int)(value*10);
					break;
				default:
					num2 = (int)value;
					break;
				}
			}
		}

		/// <summary>
		/// Turns a stored integer into the exposed float: only Rate10 divides by 10, and every
		/// other type returns the integer unchanged.
		/// </summary>
		private float GetTypeValue(int value) {
			float f = value;
			switch((Refer.ValueType)type) {
			case Refer.ValueType.Rate10:
				f /= 10f;
				break;
			}
			return f;
		}

		/// <summary>
		/// True only when effect equals ResKnockOver; IsBlast and IsUpper below test effect against
		/// their own HitEffect values in the same way.
		/// </summary>
		public bool IsKnockBack {
			get {
				return (effect == (int)Refer.HitEffect.ResKnockOver);
			}
		}
		
		public bool IsBlast {
			get {
				return (effect == (int)Refer.HitEffect.Blast);
			}
		}
		
		public bool IsUpper {
			get {
				return (effect == (int)Refer.HitEffect.Upper);
			}
		}

		/// <summary>
		/// 遠隔攻撃かどうか.
		/// </summary>
		/// <value><c>true</c> if is long range; otherwise, <c>false</c>.</value>
		public bool IsLongRange {
			// Any positive isLongRange counts as ranged; zero and negative values count as close
			// range.
			get { return (isLongRange > 0); }
		}
	}
	
	/// <summary>
	/// One attack: its id, name, action id, and its hits indexed by order number.
	/// </summary>
	public class Data {
		public int attackId;				
		public string attackName;			
		public string actionId;
		public List<HitData> hitDatas = new List<HitData>();			
		public Data() {}
		
		/// <summary>
		/// Dataのクローン化.
		/// GCが発生するため設置時以外は呼ばないこと.
		/// </summary>
		/// <param name="data">Data.</param>
		public Data(AttackTable.Data data) {
			// Builds a new HitData copy for each hit, so the clone's list and hits are independent
			// of the source.
			attackId = data.attackId;
			attackName = data.attackName;
			actionId = data.actionId;
			foreach(var hitData in data.hitDatas) {
				hitDatas.Add(new HitData(hitData));
			}
		}
	}
	
	/// <summary>
	/// Attack table keyed by attack id, shared by Load and Setup; both clear it before filling.
	/// </summary>
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	
	
	/// <summary>
	/// Column names from Load's header row, matched to each row's cells by position.
	/// </summary>
	private static List<string> keys = new List<string>();
	
	public static void Load(string path) {
		// Cleared before the resource check, so a missing resource leaves the table empty.
		Datas.Clear();
		
		TextAsset file = Resources.Load(path) as TextAsset;
		
		if(file == null) {
			return;
		}

		using (StringReader sr = new StringReader(file.text)) {
			// The first two lines are skipped; the third is the header that names each column.
			string line = sr.ReadLine();
			line = sr.ReadLine();
			line = sr.ReadLine();
			string[] keysa = line.Split(',');
			for(int i = 0; i < keysa.Length; i++) {
				keys.Add(keysa[i]);
			}

			while((line = sr.ReadLine()) != null) {
				// All spaces are removed from the row before splitting, including spaces inside
				// names.
				line = line.Replace(" ",string.Empty);
				string[] el = line.Split(',');
				

				Data data = null;
				
				//#が入っている場合無視
				if(el[0].Contains("#") == true) {
					continue;
				}
				
				// Order number of the hit this row writes to. The header must put atkId before
				// every other column and orderNo before any per-hit column; otherwise the writes
				// below hit a null data or index -1.
				int orderId = -1;
				for(int i = 0; i < el.Length; i++) {
					// Cells past the header's width are ignored.
					if(i >= keys.Count) {
						break;
					}
					int iVal;

					switch(keys[i]) {
					case "atkId":
						int attackId = -1;
						// A row whose attack id already exists adds to that attack instead of
						// creating a new one, so one attack can span several rows, one per hit.
						if (int.TryParse (el [i], out attackId) == true) {
							if (Datas.ContainsKey (attackId) == true) {
								data = Datas [attackId];
							} else {
								data = new Data ();
								data.attackId = attackId;
								Datas.Add (attackId, data);
							}
						} else {
							// A non-numeric atkId discards the row: this Data is never stored, and
							// setting i to el.Length ends the cell loop.
							data = new Data ();
							data.attackId = -1;
							i = el.Length;
							break;
						}
						break;
					case "name":
						data.attackName = el[i];
						break;
					case "actId":
						data.actionId = el[i];
						break;
					case "orderNo":
						// Grows the hit list with default hits up to index orderId. For example,
						// orderNo 2 on an empty list adds three hits at 0, 1 and 2, and a lower
						// orderNo in a later row reuses an existing slot.
						orderId = int.Parse(el[i]);
						while(data.hitDatas.Count < orderId+1) {
							data.hitDatas.Add(new HitData());
						}
						break;
					case "val":
						data.hitDatas[orderId].value = int.Parse(el[i]);
						break;
					case "num0":
						data.hitDatas[orderId].num0 = int.Parse(el[i]);
						break;
					case "num1":
						data.hitDatas[orderId].num1 = int.Parse(el[i]);
						break;
					case "num2":
						data.hitDatas[orderId].num2 = int.Parse(el[i]);
						break;
					case "element":
						data.hitDatas[orderId].elem = int.Parse(el[i]);
						break;				
					case "targetType":
						data.hitDatas[orderId].targetType = int.Parse(el[i]);
						break;
					case "target":
						data.hitDatas[orderId].target = int.Parse(el[i]);
						break;
					case "effect":
						iVal = 0;
						// Unlike the other hit columns, an effect cell that won't parse leaves the
						// previous value instead of throwing.
						if (int.TryParse (el [i], out iVal) == true) {
							data.hitDatas[orderId].effect = iVal;
						}
						break;
					case "type":
						data.hitDatas[orderId].type = int.Parse(el[i]);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// クエストのマスターデータを使ってデータを構築.
	/// </summary>
	/// <param name="quest">Quest.</param>
	public static void Setup(QuestGenerateModel.Param quest) {
		// Replaces the table with the quest's attacks; a repeated atkId makes Dictionary.Add
		// throw.
		Datas.Clear();

		foreach(var atk in quest.attacks) {
			var d = new Data();
			d.attackId = atk.atkId;
			d.attackName = atk.name;
			d.actionId = atk.actId;

			foreach(var hit in atk.hits) {
				var newHit = new AttackTable.HitData(hit);
				// Stamps the owning attack id onto each hit, since the HitInfo constructor leaves
				// it at -1.
				newHit.attackId = atk.atkId;
				d.hitDatas.Add(newHit);
			}
			Datas.Add(d.attackId, d);
		}
	}

	public static List<int> GetEffectIds(QuestGenerateModel.Param quest) {
		var ids = new List<int>();

		foreach(var atk in quest.attacks) {
			// Ids from all attacks are concatenated without removing duplicates.
			ids.AddRange(atk.GetEffectIds());
		}

		return ids;
	}

	public static List<int> GetWeaponBulletPrefabIds(QuestGenerateModel.Param quest) {
		var ids = new List<int>();

		var atks = quest.attacks;
		for( int i=0; i<atks.Count; i++ ) {
			var actId = atks[i].actId;
			if( !string.IsNullOrEmpty(actId) ) {
				// An attack with an action id also contributes the bullet prefab ids of its action
				// table, when the load yields an ActionObjectTable.
				var table = Singleton<CharacterManager>.I.LoadAction( actId ) as ActionObjectTable;
				if( table != null ) {
					ids.AddRange( table.GetBulletPrefabIds() );
				}
			}

			// Every attack then adds its own ids to the same list, whether or not it has an action
			// id.
			atks[i].GetBulletPrefabIds(ids);
		}

		return ids;
	}

	public static void GetSeNameList(QuestGenerateModel.Param quest, List<string> o_seNameList ) {
		int attackCount = quest.attacks.Count;
		for( int i=0; i<attackCount; ++i ) {
			// Appends to the caller's list without clearing it, as do the BGM and image path
			// helpers below.
			quest.attacks[i].GetSeNameList( o_seNameList );
		}
	}

	public static void GetBgmNameList(QuestGenerateModel.Param quest, List<string> bgmNameList ) {
		int attackCount = quest.attacks.Count;
		for( int i=0; i<attackCount; ++i ) {
			quest.attacks[i].GetBgmNameList( bgmNameList );
		}
	}

	/// <summary>
	/// QuestParamに展開されている情報から、イメージパス一覧を作成します.
	/// </summary>
	/// <param name="quest">Quest.</param>
	public static void GetImagePathList(QuestGenerateModel.Param quest, List<string> imagePathList) {
		int attackCount = quest.attacks.Count;
		for( int i=0; i<attackCount; ++i ) {
			quest.attacks[i].GetImagePathList( imagePathList );
		}
	}
	
	public static bool Exists(int atkId, int orderNo) {
		// True when the attack is in the table and orderNo passes Util.Within against its hit
		// list.
		return Datas.ContainsKey(atkId) && Util.Within(Datas[atkId].hitDatas, orderNo);
	}
}
