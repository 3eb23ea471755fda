/*
 * Collects per-action damage entries in one lazily created shared instance and keeps a running
 * total. Callers add entries through the static AddDamageLog. GetLogs returns the live list, and
 * ClearLogs empties it and zeroes the total.
 */
using System.Collections.Generic;

public class ActionDamageLogManager
{
	private static ActionDamageLogManager _instance;

	public class ActionDamageLog
	{
		public int actionId;
		public string monsterName;
		public int damage;
		public string element;
	}

	private List<ActionDamageLog> actionDamageLogs = new List<ActionDamageLog>();

	public int damageSum;

	public static ActionDamageLogManager instance
	{
		get
		{
			if (_instance == null) _instance = new ActionDamageLogManager();
			return _instance;
		}
	}

	public static void AddDamageLog(DamageData damageData, int damage, int elementDamage, string monsterName)
	{
		ActionDamageLogManager.instance.AddLog(damageData, damage, elementDamage, monsterName);
	}

	private void AddLog(DamageData damageData, int damage, int elementDamage, string monsterName)
	{
		ActionDamageLog log = new ActionDamageLog();
		log.actionId = damageData.SkillId;
		log.damage = damage;
		log.monsterName = monsterName;
		// element starts null, and the prefix plus the number builds the text: a Fire hit with
		// elementDamage 120 gives "火 : 120", while None or any unlisted element gives just "120".
		switch (damageData.Element)
		{
			case Refer.ElementType.None:
				log.element += string.Empty;
				break;
			case Refer.ElementType.Fire:
				log.element += "火 : ";
				break;
			case Refer.ElementType.Water:
				log.element += "水 : ";
				break;
			case Refer.ElementType.Thunder:
				log.element += "雷 : ";
				break;
			case Refer.ElementType.Dark:
				log.element += "闇 : ";
				break;
			case Refer.ElementType.Light:
				log.element += "光 : ";
				break;
		}
		log.element += elementDamage;

		this.actionDamageLogs.Add(log);
		// The total counts both parts, so damage 300 with elementDamage 120 adds 420.
		this.damageSum += damage;
		this.damageSum += elementDamage;
	}

	public List<ActionDamageLog> GetLogs()
	{
		return actionDamageLogs;
	}

	public void ClearLogs()
	{
		this.actionDamageLogs.Clear();
		this.damageSum = 0;
	}

}
