/*
 * Keeps monster parameters in a static dictionary keyed by monster id and answers element
 * matchups. Setup rebuilds the dictionary from a quest's generated monster list, copying
 * resistances, status tolerances, races, skills and style data. Load instead parses a CSV text
 * resource that fills only ids, names, style, some resistances and sensor values. Both clear the
 * dictionary first, so the last call decides its contents. The static IsAdvantage and
 * IsDisAdvantage map a block type and an element onto fixed sets of pairs, and Data's instance
 * versions apply them to the monster's blockType.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 敵テーブル.
/// </summary>
public static partial class MonsterTable 
{
	#region Public Methods.
	/// <summary>
	/// 指定した敵の属性が有利かどうかを判別.
	/// </summary>
	/// <returns><c>true</c>, if advantage was ised, <c>false</c> otherwise.</returns>
	/// <param name="block">ブロック.</param>
	/// <param name="element">Element.</param>
	public static bool IsAdvantage(Refer.BlockType block, Refer.ElementType element)
	{
		// True for exactly five block/element pairs: Flame–Water, Thunder–Fire, Water–Thunder,
		// Dark–Light and Light–Dark. Every other pair is false, including an element against its
		// matching block.
		bool result = false;

		if(block == Refer.BlockType.Flame && element == Refer.ElementType.Water) {
			result = true;
		} else if(block == Refer.BlockType.Thunder && element == Refer.ElementType.Fire) {
			result = true;
		} else if(block == Refer.BlockType.Water && element == Refer.ElementType.Thunder) {
			result = true;
		} else if(block == Refer.BlockType.Dark && element == Refer.ElementType.Light) {
			result = true;
		} else if(block == Refer.BlockType.Light && element == Refer.ElementType.Dark) {
			result = true;
		}

		return result;
	}
	/// <summary>
	/// 指定した敵が不利かどうかを判別.
	/// </summary>
	/// <returns><c>true</c>, if dis advantage was ised, <c>false</c> otherwise.</returns>
	/// <param name="block">ブロック.</param>
	/// <param name="element">Element.</param>
	public static bool IsDisAdvantage(Refer.BlockType block, Refer.ElementType element)
	{
		// True for only three pairs: Flame–Thunder, Thunder–Water and Water–Fire. Dark and Light
		// blocks never return true here, and no pair is true in both this method and IsAdvantage.
		bool result = false;
		
		if(block == Refer.BlockType.Flame && element == Refer.ElementType.Thunder) {
			result = true;
		} else if(block == Refer.BlockType.Thunder && element == Refer.ElementType.Water) {
			result = true;
		} else if(block == Refer.BlockType.Water && element == Refer.ElementType.Fire) {
			result = true;
		}

		return result;
	}
	#endregion

	#region Inner classes.
	/// <summary>
	/// モンスター管理クラス.
	/// </summary>
	public class Data {
		/// <summary>
		/// Key used in Datas by both Setup and Load.
		/// </summary>
		public int monsterId;
		public string monsterName;
		public int styleId;

		//防具耐性
		public int fireBlock;
		public int waterBlock;
		public int thunderBlock;
		public int darkBlock;
		public int lightBlock;
		
		//武器属性
		public int slashBlock;
		public int beatBlock;
		public int stabBlock;
		public int magicBlock;
		public int monsterBlock;
		
		//吸収属性
		public int fireAbsorpt;
		public int waterAbsorpt;
		public int thunderAbsorpt;
		public int blackAbsorpt;
		public int whiteAbsorpt;
		
		//敵感知距離
		public float sensorRadius;
		
		//敵感知角度
		public float sensorAngle;
		
		//移動速度
		public float speed;

		//当たり判定高さ
		public float height;

		/// <summary>
		/// Knockback and stagger values come only from Setup; Load leaves them at 0.
		/// </summary>
		public int knockBack1;
		public int knockBack2;
		public int knockBack3;
		public int faint;

		// 状態異常耐性
		public int flame;					// 炎上. 
		public int slow;					// スロウ.
		public int shock;					// 感電.
		public int dontmove;				// 威圧.
		public int poison;					// 毒.
		public int dark;					// 暗闇.
		public int freeze;					// 凍結.
		public int sleep;					// 睡眠.
		public int infect;					// 呪い (force_infect).
		public int stickiness;				// 粘り気.
		public int timescale;				// 鈍足.
		public int timestop;				// 速足.
		public int actioncancel;			// 怯み.
		// 上位..
		public int superiorsleep;			// 上位睡眠.
		public int superiorflame;			// 上位炎上.
		public int lockon;					// 無敵貫通.
		public int dominant;				// 支配.
		public int superiorfaint;			// 上位よろめき.

		// よわ.
		public int atkDown;					// ATKダウン間隔.
		public int defDown;					// DEFダウン間隔.
		public int elementDown;				// 属性威力ダウン間隔.
		public int sprDown;					// SPRダウン間隔.
		public int statusDown;				// ステータス異常耐性ダウン間隔.

		// いや.
		public int paramDown;				// 全パラメータダウン間隔.
		public int healAndEnhanceBlock;		// 回復、強化(バフ)遮断間隔.
		public int weakDown;				// 弱化属性耐性ダウン間隔.

		//敵種identifier.
		public int race;	//BattleDefine.h.
		public int race2;	//BattleDefine.h.
		public int race3;	//BattleDefine.h.

		public int modelId;
		public int shaderType;

		public int motionSubType;

		// 使用スキル.
		public List<int> skills = new List<int>();
		public int appearSkillId;     // 登場時スキル.
		public int bossCameraSkillId; // ボスカメラ演出スキル.
		public int deathSkillId;      // 戦闘不能時スキル.

		/// <summary>
		/// シェーダー強制切り替え時パラメータ. 
		/// </summary>
		public CardModel.Param.ExtendData cardExtendData;
		/// <summary>
		/// デフォルトデータ ( extend の条件が true の時 default を上書き ).
		/// </summary>
		public Dictionary<int,CardModel.Param.DefaultData> defaultData;

		// アドバイス情報.
		public List<QuestGenerateModel.MonsterAdviceParam> adviceInfo;

		/// <summary>
		/// 協力クエストの敵の戦闘スタイル.
		/// </summary>
		public int weaponClass;
		/// <summary>
		/// 協力クエストの敵の戦闘スタイルサブ.
		/// </summary>
		public int weaponSubId;

		// 戦闘スタイルプルダウンの属性.
		public int blockType;

		public Data() {}
		
		/// <summary>
		/// 攻撃属性。自分が有利かどうかを判定.
		/// </summary>
		/// <returns><c>true</c>, if advantage was ised, <c>false</c> otherwise.</returns>
		/// <param name="element">Element.</param>
		public bool IsAdvantage(Refer.ElementType element) {
			// Casts the stored int blockType to Refer.BlockType and defers to the static table, so
			// a blockType matching none of the listed cases returns false.
			return MonsterTable.IsAdvantage((Refer.BlockType)this.blockType, element);
		}
		
		/// <summary>
		/// 攻撃属性。自分が不利かどうかを判定.
		/// </summary>
		/// <returns><c>true</c>, if advantage was ised, <c>false</c> otherwise.</returns>
		/// <param name="element">Element.</param>
		public bool IsDisAdvantage(Refer.ElementType element) {
			// Same cast as IsAdvantage; only Flame, Thunder and Water block types can return true.
			return MonsterTable.IsDisAdvantage((Refer.BlockType)this.blockType, element);
		}
		
	}
	#endregion

	#region Public members.
	/// <summary>
	/// 敵テーブル.
	/// </summary>
	/// <value>The datas.</value>
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();
	#endregion

	#region Protected members.
	/// <summary>
	/// csvのキー.
	/// </summary>
	private static List<string> keys = new List<string>();
	#endregion

	/// <summary>
	/// Replaces the table with one Data per quest monster. A repeated id makes Dictionary.Add
	/// throw, whereas Load keeps the first row for an id. cardExtendData and defaultData are not
	/// set here.
	/// </summary>
	public static void Setup(QuestGenerateModel.Param quest) {
		Datas.Clear();
		foreach(var m in quest.monsters) {
			var data = new Data();
			data.monsterId = m.id;
			data.monsterName = m.name;
			data.styleId = m.styleId;
			data.fireBlock = m.fireBlock;
			data.waterBlock = m.waterBlock;
			data.thunderBlock = m.thunderBlock;
			data.darkBlock = m.darkBlock;
			data.lightBlock = m.lightBlock;
			data.slashBlock = m.slashBlock;
			data.beatBlock = m.beatBlock;
			data.stabBlock = m.stabBlock;
			data.magicBlock = m.magicBlock;
			data.monsterBlock = m.monsterBlock;
			data.fireAbsorpt = m.fireAbsorpt;
			data.waterAbsorpt = m.waterAbsorpt;
			data.thunderAbsorpt = m.thunderAbsorpt;
			data.blackAbsorpt = m.blackAbsorpt;
			data.whiteAbsorpt = m.whiteAbsorpt;
			// The quest's range and angle become the sensor radius and sensor angle.
			data.sensorRadius = m.range;
			data.sensorAngle = m.angle;
			data.speed = m.speed;
			data.knockBack1 = m.knockBack1;
			data.knockBack2 = m.knockBack2;
			data.knockBack3 = m.knockBack3;
			data.faint = m.faint;
			data.superiorfaint = m.superiorfaint;
			data.flame = m.flame;
			data.slow = m.slow;
			data.poison = m.poison;
			data.dark = m.dark;
			data.freeze = m.freeze;
			data.shock = m.shock;
			data.dontmove = m.dontmove;
			data.sleep = m.sleep;
			data.infect = m.infect;
			data.stickiness = m.stickiness;
			data.timescale = m.timescale;
			data.timestop = m.timestop;
			data.actioncancel = m.actioncancel;
			data.superiorsleep = m.superiorsleep;
			data.superiorflame = m.superiorflame;
			data.lockon = m.lockon;
			data.dominant = m.dominant;
			data.atkDown = m.atkDown;
			data.defDown = m.defDown;
			data.elementDown = m.elementDown;
			data.sprDown = m.sprDown;
			data.statusDown = m.statusDown;
			data.paramDown = m.paramDown;
			data.healAndEnhanceBlock = m.healAndEnhanceBlock;
			data.weakDown = m.weakDown;
			data.modelId = m.modelId;
			data.height = m.height;
			data.race = m.race;
			data.race2 = m.race2;
			data.race3 = m.race3;
			data.motionSubType = m.motionSubType;
			data.shaderType = m.shaderType;
			data.styleId	= m.styleId;
			data.weaponClass = m.weaponClass;
			data.weaponSubId = m.weaponSubId;

			// Only non-zero skill slots are kept, in slot order, so gaps close: skillId1 = 5,
			// skillId2 = 0 and skillId3 = 9 give skills [5, 9].
			if (m.skillId1 != 0) {
				data.skills.Add (m.skillId1);
			}
			
			if (m.skillId2 != 0) {
				data.skills.Add (m.skillId2);
			}
			
			if (m.skillId3 != 0) {
				data.skills.Add (m.skillId3);
			}
			
			if (m.skillId4 != 0) {
				data.skills.Add (m.skillId4);
			}
			
			if (m.skillId5 != 0) {
				data.skills.Add (m.skillId5);
			}
			
			if (m.skillId6 != 0) {
				data.skills.Add (m.skillId6);
			}
			
			if (m.skillId7 != 0) {
				data.skills.Add (m.skillId7);
			}
			
			if (m.skillId8 != 0) {
				data.skills.Add (m.skillId8);
			}
			
			if (m.skillId9 != 0) {
				data.skills.Add (m.skillId9);
			}
			
			if (m.skillId10 != 0) {
				data.skills.Add (m.skillId10);
			}
			
			if (m.skillId11 != 0) {
				data.skills.Add (m.skillId11);
			}
			
			if (m.skillId12 != 0) {
				data.skills.Add (m.skillId12);
			}

			data.appearSkillId = m.appearSkillId;
			data.bossCameraSkillId = m.bossCameraSkillId;
			data.deathSkillId = m.deathSkillId;
			data.blockType = m.blockType;
			// The advice list is assigned by reference, so this Data and the quest data share one
			// list.
			data.adviceInfo = m.adviceInfo;
			Datas.Add(data.monsterId, data);
		}
	}
	
	public static void Load(string path) {
		// Cleared before the resource check, so a missing resource leaves the table empty.
		Datas.Clear();

		TextAsset file = Resources.Load (path) as TextAsset;

		if(file == null) {
			return;
		}

		using (StringReader sr = new StringReader(file.text)) {
			// Skips two lines and reads the third as the header; its names are appended to keys
			// and matched to cells by position.
			string line = sr.ReadLine ();
			line = sr.ReadLine ();
			line = sr.ReadLine ();
			string[] keysa = line.Split (',');
			for (int i=0; i<keysa.Length; i++) {
				keys.Add (keysa [i]);
			}

			while ((line = sr.ReadLine ()) != null) {
				// Spaces are stripped from the whole row, names included.
				line = line.Replace(" ",string.Empty);
				string[] el = line.Split (',');

				// A fresh Data for each row. Fields with no case below, such as darkBlock,
				// lightBlock, absorption, status tolerances and skills, keep their defaults.
				Data data = new Data ();

				//#が入っている場合無視する
				if (el [0].Contains ("#") == true) {
					continue;
				}
				
				// There is no check against the header width, so each row must have no more cells
				// than the header.
				for (int i=0; i<el.Length; i++) {

					// Numeric columns use int.Parse or float.Parse, so an empty or non-numeric
					// cell throws out of Load and ends the load.
					switch(keys [i]) {
					case "monsterId":
						data.monsterId = int.Parse (el [i]);
						break;
						
					case "name":
						data.monsterName = (el [i]);
						break;

					case "styleId":
						data.styleId = int.Parse(el[i]);
						break;
						
					case "fireBlock":
						data.fireBlock = int.Parse(el[i]);
						break;
						
					case "waterBlock":
						data.waterBlock = int.Parse(el[i]);
						break;
						
					case "thunderBlock":
						data.thunderBlock = int.Parse(el[i]);
						break;
											
					case "slashBlock":
						data.slashBlock = int.Parse(el[i]);
						break;

					case "beatBlock":
						data.beatBlock = int.Parse(el[i]);
						break;

					case "stabBlock":
						data.stabBlock = int.Parse(el[i]);
						break;
						
					case "magicBlock":
						data.magicBlock = int.Parse(el[i]);
						break;

					case "monsterBlock":
						data.monsterBlock = int.Parse(el[i]);
						break;
						
					case "range":
						data.sensorRadius = float.Parse(el[i]);
						break;
						
					case "angle":
						data.sensorAngle = float.Parse(el[i]);
						break;
						
					case "speed":
						data.speed = float.Parse(el[i]);
						break;
					}
				}
				try
				{
					// Dictionary.Add throws ArgumentException for an id already present. Catching
					// it keeps the first row for each id and drops the later ones. A header
					// without a monsterId column stores every row under 0.
					Datas.Add (data.monsterId, data);
				}
				catch(System.ArgumentException)
				{
				}
			}
		}
	}
}
