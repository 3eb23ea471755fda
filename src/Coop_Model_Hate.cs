/*
 * Carries a hate list as three parallel lists, matched by index: target stage object ids,
 * accumulation and volatilization. The HateMap setter clears all three and refills them from
 * HateWrapper entries, turning each key object into its StageManager id. The getter builds new
 * wrappers by looking each id up again.
 */
using UnityEngine;
using System.Collections.Generic;


public class Coop_Model_Hate : Coop_Model_Base
{
	public List<int>		tids = new List<int>();
	public List<float> 		acs  = new List<float>();
	public List<float>		vls  = new List<float>();

	public List<Character.HateWrapper> HateMap
	{
		get
		{
			var ret = new List<Character.HateWrapper>();

			// The loop runs to tids.Count and reads acs[i] and vls[i], so those two lists need at
			// least as many entries as tids.
			for( int i = 0; i < tids.Count; i++ )
			{
				StageObject 	so 	= Singleton<StageManager>.I.GetStageObject( tids[i]);
				ret.Add( new Character.HateWrapper( so, new Hate(){ Accumulation = acs[i], Volatilization = vls[i]}));
			}

			return ret;
		}
		set
		{
			tids.Clear();
			acs.Clear();
			vls.Clear();

			for( int i = 0; i < value.Count; i++ )
			{
				var w = value[i];

				int		k 	= Singleton<StageManager>.I.GetStageObjectId(w.Key);
				var  	v 	= w.Value;
				tids.Add( k );
				acs.Add( v.Accumulation );
				vls.Add( v.Volatilization );
			}
		}
	}

	public Coop_Model_Hate()
	{
		packet_type = PACKET_TYPE.HATE;
	}
}
