/*
 * Colors one gem on a guild skill board by its skill's learn state, and animates the refraction of
 * learned gems. Setup binds the skill and the board, whose openMaterials and closeMaterials are
 * indexed by ColorType. SetPrev binds the prerequisite skill. Start caches the child gem, and each
 * Update advances timer and runs UpdateColor. UpdateColor picks a color from skill.type and
 * effectType, derives a status from the prerequisite, and applies an open or closed material.
 */
using UnityEngine;

public class GuildSoulBoardGem : MonoBehaviour
{

	#region Constructor and Destructor

	/// <summary>
	/// gemの色
	/// </summary>
	public enum ColorType
	{
		White = 0,
		Red,
		Orange,
		Yellow,
		Green,
		Blue,
		Magenta,

		Max,
	}

	#endregion

	#region Accsessor and Mutator

	/// <summary>
	/// Call this before the first Start, because UpdateColor reads skill and soulBoard without null
	/// checks.
	/// </summary>
	public void Setup( GuildSkillTreeListModel.Skill skill, UI_GuildSkillTree soulBoard )
	{
		this.skill = skill;
		this.soulBoard = soulBoard;
	}

	/// <summary>
	/// If prev is left null, the gem is active only when skill.prevNo is 0.
	/// </summary>
	public void SetPrev( GuildSkillTreeListModel.Skill prev )
	{
		this.prev = prev;
	}

	#endregion

	#region Function

	/// <summary>
	/// Sets the palse.
	/// </summary>
	public void SetPalse(float blight)
	{
	}

	#endregion

	#region Overrode

	void Start()
	{
		gem = this.transform.FindChild("lunerare").gameObject;

		UpdateColor();
	}

	void Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		UpdateColor();
	}

	#endregion

	#region PrivateFunction

	//	独自実装
	
	void UpdateColor()
	{
		// Type 1 maps effectType through parameterColors, where 0–6 are valid. Type 2 maps it
		// through questBonusColors, where 0–5 are valid. Any other type keeps the previous
		// colorType, which is White before the first assignment.
		if( skill.type == 1 )
		{
			colorType = parameterColors[skill.effectType];
		}
		else if( skill.type == 2 )
		{
			colorType = questBonusColors[skill.effectType];
		}

		int statusType = 0;
		bool activate = false;
		// A gem is active when its prerequisite is learned (learnStatus 2), or when no
		// prerequisite is bound and prevNo is 0. An inactive gem is drawn as status 0 whatever its
		// own learnStatus.
		if(prev == null)
		{
			if( skill.prevNo == 0)
			{
				activate = true;
			}
		}
		else
		{
			if(prev.learnStatus == 2)
			{
				activate = true;
			}
		}

		if( activate == true )
		{
			statusType = skill.learnStatus;
		}
		else
		{
			statusType = 0;
		}

		if( gem != null )
		{
			// Edits to sharedMaterial reach every renderer that uses the material. All open gems
			// of one color therefore share one color and one refraction offset, and the last gem
			// updated in a frame sets it.
			if( statusType == 2 )
			{
				gem.renderer.sharedMaterial = soulBoard.openMaterials[(int)colorType];
				gem.renderer.sharedMaterial.color = colors[2, (int)colorType];
				gem.renderer.sharedMaterial.SetFloat("_RefractPower", 1.0f );
				float offsetRadius = 1.0f;
				// At 120 degrees per timer unit the offset makes one turn every 3 units: timer
				// 0.75 gives 90 degrees and offset (1, 0).
				float offsetAngle = Mathf.Deg2Rad * timer * 120f;
				float x = Mathf.Sin( offsetAngle ) * offsetRadius;
				float y = Mathf.Cos( offsetAngle ) * offsetRadius;
				gem.renderer.sharedMaterial.SetTextureOffset("_RefractTex", new Vector2( x, y ));
				
			}
			else
			{
				// Statuses other than 2 index the colors rows directly: 0 and 1 pick the first two
				// rows, 3 picks the fourth, and 4 or more is out of range.
				gem.renderer.sharedMaterial = soulBoard.closeMaterials[(int)colorType];
				gem.renderer.sharedMaterial.color = colors[statusType, (int)colorType];
				gem.renderer.sharedMaterial.SetFloat("_RefractPower", 0.0f );
				gem.renderer.sharedMaterial.SetTextureOffset("_RefractTex", Vector2.zero );
			}
		}
	}

	#endregion

	#region PrivateField
	
	UnityEngine.Color[,] colors = new UnityEngine.Color[,] 
	{ 
		{//未開放
		new UnityEngine.Color( 0.500f, 0.500f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.250f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.000f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.500f, 1.00f )
		},
		{//習得可能
		new UnityEngine.Color( 0.500f, 0.500f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.250f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.000f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.500f, 1.00f )
		},
		{//習得済み
		new UnityEngine.Color( 0.500f, 0.500f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.250f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.500f, 0.000f, 1.00f ),
		new UnityEngine.Color( 0.000f, 0.000f, 0.500f, 1.00f ),
		new UnityEngine.Color( 0.500f, 0.000f, 0.500f, 1.00f )
		},
		{//習得済み(白)
		new UnityEngine.Color( 0.537f, 0.537f, 0.537f, 1.00f ),
		new UnityEngine.Color( 1.000f, 0.353f, 0.353f, 1.00f ),
		new UnityEngine.Color( 1.000f, 0.553f, 0.353f, 1.00f ),
		new UnityEngine.Color( 1.000f, 0.768f, 0.353f, 1.00f ),
		new UnityEngine.Color( 0.020f, 0.572f, 0.353f, 1.00f ),
		new UnityEngine.Color( 0.168f, 0.325f, 0.674f, 1.00f ),
		new UnityEngine.Color( 0.588f, 0.427f, 0.756f, 1.00f )
		}
    
  };
	GameObject gem;
	ColorType colorType;
	GuildSkillTreeListModel.Skill skill;
	GuildSkillTreeListModel.Skill prev;
	/// <summary>
	/// This array is indexed by effectType and does not follow the enum order: effectType 4 gives
	/// Magenta (material index 6), and 6 gives Blue (index 5).
	/// </summary>
	ColorType[] parameterColors = new ColorType[] 
	{ 
		ColorType.White,
		ColorType.Red,
		ColorType.Orange,
		ColorType.Yellow,
		ColorType.Magenta,
		ColorType.Green,
		ColorType.Blue,
	};

	/// <summary>
	/// A new ColorType array holds White, the zero value, in each of its six slots.
	/// </summary>
	ColorType[] questBonusColors = new ColorType[6];

	private float timer = 0.0f;
	private UI_GuildSkillTree soulBoard;

	#endregion
}
