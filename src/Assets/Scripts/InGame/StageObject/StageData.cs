/*
 * Serializable asset holding one stage's layout and settings. These cover its name, map chip id,
 * boss flag, two BGM ids, scale, ten integer properties, camera angles, distances and offset,
 * outline sizes and obliqueness. It also holds lists of saved warp boxes, enemy spawns, treasure
 * boxes, objects, doors, events, actions and attaches, plus two sets of category, time zone and
 * weather. Objects, Events, Actions, Attachs and Properties have no setter, so those are only
 * changed in place or through CopyFrom. CopyFrom overwrites everything from another StageData with
 * new lists, and IsChip classifies the asset by its map chip id and name.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StageData : ScriptableObject {
	[SerializeField] private string		stageName;
	[SerializeField] private int		mapChipID = 0;
	[SerializeField] private bool		isBoss = false;
	[SerializeField] private PlayerStart.SaveData	playerStart;
	[SerializeField] public OrderingActionTable orderingActionTable;

	[SerializeField] private string		defaultBgmID = "None";
	[SerializeField] private string		defaultBgmID2 = "None";
	[SerializeField] private Vector3	baseScale = Vector3.one;
	/// <summary>
	/// This array holds 10 entries by default. CopyFrom copies into it, so it must be at least as
	/// long as the source's array.
	/// </summary>
	[SerializeField] private int[]		properties = new int[10];

	[SerializeField] private float		cameraDegH			= -20f;
	[SerializeField] private float		cameraDegV			= 55f;
	[SerializeField] private float		cameraDistanceMin	= 5f;
	[SerializeField] private float		cameraDistanceMax	= 15f;
	[SerializeField] private float		cameraDistanceDefault	= 10f;
	[SerializeField] private Vector3	cameraOffset		= Vector3.zero;
	[SerializeField] private float		outLineSizeMin = 0.003f;
	[SerializeField] private float		outLineSizeMax = 0.0025f;
	[SerializeField] private Vector2	obliqueness		= new Vector2(0f,-0.3f);

	[SerializeField] private List<TouchWarpBox.SaveData> touchWarpBoxies = new List<TouchWarpBox.SaveData>();
	[SerializeField] private List<EnemySpawnPoint.SaveData> enemySpawns = new List<EnemySpawnPoint.SaveData>();
	[SerializeField] private List<TreasureBoxSpawnPoint.SaveData> treasureBoxs = new List<TreasureBoxSpawnPoint.SaveData>();
	[SerializeField] private List<PlacementObject.SaveData> objects = new List<PlacementObject.SaveData>();
	[SerializeField] private List<Door.SaveData> doors = new List<Door.SaveData>();
	[SerializeField] private List<StageEvent.SaveData> events = new List<StageEvent.SaveData>();
	[SerializeField] private List<Action> actions = new List<Action>();
	[SerializeField] private List<Attach> attachs = new List<Attach>();
	[SerializeField] private Refer.StageCategory stageCategory1;
	[SerializeField] private Refer.TimeZone timeZone1 = Refer.TimeZone.Day;
	[SerializeField] private Refer.Weather weather1;
	[SerializeField] private Refer.StageCategory stageCategory2;
	[SerializeField] private Refer.TimeZone timeZone2 = Refer.TimeZone.Day;
	[SerializeField] private Refer.Weather weather2;

	public string StageName{get{return stageName;} set{stageName = value;}}
	public int MapChipID{get{return mapChipID;} set{mapChipID = value;}}
	public string DefaultBgmID{get{return defaultBgmID;} set{defaultBgmID = value;}}
	public string DefaultBgmID2{get{return defaultBgmID2;} set{defaultBgmID2 = value;}}
	public Vector3 BaseScale{get{return baseScale;} set{baseScale = value;}}
	public int[] Properties { get { return properties; } }
	public bool IsBoss{get{return isBoss;} set{isBoss = value;}}
	public float CameraDegH		{get{return cameraDegH;} set{cameraDegH = value;}}
	public float CameraDegV		{get{return cameraDegV;} set{cameraDegV = value;}}
	public float CameraDistanceMin			{get{return cameraDistanceMin;} set{cameraDistanceMin = value;}}
	public float CameraDistanceMax			{get{return cameraDistanceMax;} set{cameraDistanceMax = value;}}
	public float CameraDistanceDefault		{get{return cameraDistanceDefault;} set{cameraDistanceDefault = value;}}
	public Vector3 CameraOffset {get{return cameraOffset;} set{cameraOffset = value;}}
	public float OutLineSizeMin {get{return outLineSizeMin;} set{outLineSizeMin = value;}}
	public float OutLineSizeMax {get{return outLineSizeMax;} set{outLineSizeMax = value;}}
	public Vector2 Obliqueness 	{ get { return obliqueness; } set { obliqueness = value; } }
	public PlayerStart.SaveData PlayerStart{get{return playerStart;} set{playerStart = value;}}
	public List<TouchWarpBox.SaveData> TouchWarpBoxies{get{return touchWarpBoxies;} set{touchWarpBoxies = value;}}
	public List<EnemySpawnPoint.SaveData> EnemySpawns {get{return enemySpawns;} set{enemySpawns = value;}}
	public List<TreasureBoxSpawnPoint.SaveData> TreasureBoxs{get{return treasureBoxs;} set{treasureBoxs = value;}}
	public List<PlacementObject.SaveData> Objects{get{return objects;}}
	public List<Door.SaveData> Doors {get{return doors;} set{doors = value;}}
	public List<StageEvent.SaveData> Events {get{return events;}}
	public List<Action> Actions { get { return actions; } }
	public List<Attach> Attachs { get { return attachs; } }
	public Refer.StageCategory StageCategory1 { get { return stageCategory1; } set { stageCategory1 = value; } }
	public Refer.TimeZone TimeZone1 { get { return timeZone1; } set { timeZone1 = value; } }
	public Refer.Weather Weather1 { get { return weather1; } set { weather1 = value; } }
	public Refer.StageCategory StageCategory2 { get { return stageCategory2; } set { stageCategory2 = value; } }
	public Refer.TimeZone TimeZone2 { get { return timeZone2; } set { timeZone2 = value; } }
	public Refer.Weather Weather2 { get { return weather2; } set { weather2 = value; } }

	/// <summary>
	/// Each list field gets a fresh List with the source's elements, so adding or removing entries
	/// in one asset does not affect the other. This method does not clone the elements themselves.
	/// </summary>
	public void CopyFrom(StageData src) {
		stageName					= src.StageName;
		mapChipID					= src.MapChipID;
		defaultBgmID				= src.DefaultBgmID;
		defaultBgmID2				= src.DefaultBgmID2;
		baseScale					= src.BaseScale;
		// Copies the source's full length into the existing array; a longer source array makes
		// Array.Copy throw ArgumentException.
		System.Array.Copy(src.Properties, properties, src.Properties.LongLength);
		isBoss						= src.IsBoss;
		cameraDegH					= src.CameraDegH;
		cameraDegV					= src.CameraDegV;
		cameraDistanceMin			= src.CameraDistanceMin;
		cameraDistanceMax			= src.CameraDistanceMax;
		cameraDistanceDefault		= src.CameraDistanceDefault;
		cameraOffset				= src.CameraOffset;
		outLineSizeMin				= src.OutLineSizeMin;
		outLineSizeMax				= src.OutLineSizeMax;
		obliqueness					= src.Obliqueness;
		// PlayerStart.SaveData is a class, so afterwards both assets share the same player start
		// object.
		playerStart					= src.PlayerStart;
		TouchWarpBox.SaveData[] touchs			= new TouchWarpBox.SaveData[src.TouchWarpBoxies.Count];
		src.TouchWarpBoxies.CopyTo(touchs);
		touchWarpBoxies				= new List<TouchWarpBox.SaveData>(touchs);
		EnemySpawnPoint.SaveData[] enemySpawns	= new EnemySpawnPoint.SaveData[src.EnemySpawns.Count];
		src.EnemySpawns.CopyTo(enemySpawns);
		this.enemySpawns			= new List<EnemySpawnPoint.SaveData>(enemySpawns);
		TreasureBoxSpawnPoint.SaveData[] treasures = new TreasureBoxSpawnPoint.SaveData[src.TreasureBoxs.Count];
		src.TreasureBoxs.CopyTo(treasures);
		treasureBoxs				= new List<TreasureBoxSpawnPoint.SaveData>(treasures);
		Door.SaveData[] ds			= new Door.SaveData[src.Doors.Count];
		src.Doors.CopyTo(ds);
		doors						= new List<Door.SaveData>(ds);
		StageEvent.SaveData[] evts	= new StageEvent.SaveData[src.Events.Count];
		src.Events.CopyTo(evts);
		events						= new List<StageEvent.SaveData>(evts);
		stageCategory1				  = src.StageCategory1;
		// Reads the source's private time zone fields directly; the properties return the same
		// values.
		timeZone1					  = src.timeZone1;
		weather1					  = src.Weather1;
		stageCategory2				  = src.StageCategory2;
		timeZone2					  = src.timeZone2;
		weather2					  = src.Weather2;

		// The table reference is assigned as is, not copied.
		orderingActionTable = src.orderingActionTable;

		// Objects, Actions and Attachs have no setters, so their backing fields are replaced here
		// directly. Action and Attach are classes, so the new lists reference the same instances
		// as src.
		PlacementObject.SaveData[] os = new PlacementObject.SaveData[src.Objects.Count];
		Action[] ars				  = new Action[src.Actions.Count];
		Attach[] ats				  = new Attach[src.Attachs.Count];
		src.Objects.CopyTo(os);
		src.Actions.CopyTo(ars);
		src.Attachs.CopyTo(ats);
		objects						= new List<PlacementObject.SaveData>(os);
		actions						  = new List<Action>(ars);
		attachs						  = new List<Attach>(ats);

	}
	/// <summary>
	/// A stage counts as a chip when it has a nonzero map chip id or no name. MapChipID 3 gives
	/// true, MapChipID 0 with an empty name gives true, and MapChipID 0 with a name gives false.
	/// </summary>
	public bool IsChip() {
		if( MapChipID!=0 ) return true;
		if( string.IsNullOrEmpty(stageName) ) return true;
		return false;
	}
	#region Action定義
	/// <summary>
	/// Named entry holding a list of OrderingActionTable executers.
	/// </summary>
	[System.Serializable]
	public class Action 
	{
		public string name = string.Empty;
		public List<OrderingActionTable.Executer> events = new List<OrderingActionTable.Executer>();
	}
	#endregion

	#region Attach定義
	/// <summary>
	/// Pairs an action id with a trigger and an obj value; all three default to -1, since
	/// Trigger.None is -1.
	/// </summary>
	[System.Serializable]
	public class Attach 
	{
		public enum Trigger
		{
			Create,
			Touch,
			Attack,
			Destroy,
			EnemyZero,
			/// <summary>
			/// Max follows the five real triggers, so it equals 5, while None sits outside that
			/// range at -1.
			/// </summary>
			Max,
			None = -1,
		}
		public int				actionId	= -1;
		public Trigger			trigger		= Trigger.None;
		public int				obj			= -1;
	}
	#endregion
}
