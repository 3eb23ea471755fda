/*
 * Protected aliases that read and write effectId and effectSkillId under the short names esn and
 * eso.
 */
using UnityEngine;

public abstract partial class CharacterStatus
{
	/// <summary>エフェクト再生に使われるID（effectId の別名）</summary>
	protected int esn
	{
		get { return effectId; }
		set { effectId = value; }
	}

	/// <summary>エフェクトを出したスキルのID（effectSkillId の別名）</summary>
	protected int eso
	{
		get { return effectSkillId; }
		set { effectSkillId = value; }
	}
}
