/*
 * Holds race-killer master data fetched from path: groups keyed by group id, each with race and
 * ratio pairs, plus an initialized flag exposed through a property.
 */
using System.Collections.Generic;

public class RaceKillerMasterModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public static string path = "ajax/racekiller/master";

		public List<TargetGroup> groups = new List<TargetGroup>();

		private bool _initialized = false;
		public bool initilaized
		{
			get
			{
				return _initialized;
			}

			set
			{
				_initialized = value;
			}
		}
	}

	public class TargetGroup
	{
		public int groupId;
		public List<RaceParam> raceParams = new List<RaceParam>();
	}

	public class RaceParam
	{
		public int race;
		public int ratio;
	}
}
