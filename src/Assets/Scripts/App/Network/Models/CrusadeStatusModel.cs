/*
 * Snapshot of a crusade expedition: the boss's name, level and health, floor counts and SP
 * regeneration rates for the normal, hard and nightmare difficulties, rewards tied to floor
 * targets, and the player's floor and point progress. Every nested object and list is created with
 * the model. Reading any section before it is filled therefore gives zeros or empty lists, not
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 討伐遠征の状態
public class CrusadeStatusModel : BaseModel
{
	public BossMonster bossMonster = new BossMonster();
	public ModeValue eventFloors = new ModeValue();
	public Rewards rewards = new Rewards();
	public ModeRate spRegenRate = new ModeRate();
	public UserStatus userStatus = new UserStatus();

	public class BossMonster
	{
		public string name;
		public int level;
		public int hp;
		public float maxHp;
	}

	public class ModeValue
	{
		public int normal;
		public int hard;
		public int nightmare;
	}

	public class ModeRate
	{
		public float normal;
		public float hard;
		public float nightmare;
	}

	public class Rewards
	{
		public List<FloorPresent> rewardFloorPresents = new List<FloorPresent>();
	}

	// 到達階層の報酬
	public class FloorPresent
	{
		public int targetNum;
		public List<GlobalDataManager.Item> items = new List<GlobalDataManager.Item>();
	}

	public class UserStatus
	{
		public int floor;
		public int maxFloor;
		public int point;
		public int maxPoint;
		public int totalPoint;
	}
}
