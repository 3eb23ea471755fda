/*
 * Scrolls a material's _TexOffsetX and _TexOffsetY values over time. Start takes the renderer's
 * material and copies in each offset the shader provides. A null nullable marks an offset the
 * shader lacks, and such an axis is never read or written. Each frame, Update advances each
 * present offset by its speed times the game's 3D delta time, wraps it into 0 to 1, and writes
 * both back with UpdateParameter.
 */
using UnityEngine;

/// <summary>
/// 単純なUVスクロール制御クラス
/// </summary>
public class SimpleUVScroll : MonoBehaviour
{
	private const string	PROPERTY_TEXOFFSETX	=	"_TexOffsetX";
	
	private const string	PROPERTY_TEXOFFSETY	=	"_TexOffsetY";
	
	[SerializeField]
	private float speedX;
	
	[SerializeField]
	private float speedY;
	
	/// <summary>
	/// Null means the shader lacks the property; the OffsetX setter then ignores writes and the
	/// getter returns 0.
	/// </summary>
	private float? offsetX;
	
	private float? offsetY;
	
	private Material myMaterial;
	
	public float OffsetX
	{
		get
		{
			return ( IsOffsetX ) ? offsetX.Value : 0;
		}
		set
		{
			if( !IsOffsetX ) return;
			
			offsetX = value;
		}
	}
	
	public float OffsetY
	{
		get
		{
			return ( IsOffsetY ) ? offsetY.Value : 0;
		}
		set
		{
			if( !IsOffsetY ) return;
			
			offsetY = value;
		}
	}
	
	public bool IsOffsetX
	{
		get
		{
			return offsetX != null;
		}
	}
	
	public bool IsOffsetY
	{
		get
		{
			return offsetY != null;
		}
	}
	
	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
		if( renderer != null )
		{
			// renderer.material gives this renderer its own material instance, so scrolling does
			// not affect other objects.
			myMaterial = renderer.material;
			if( myMaterial != null )
			{
				if( myMaterial.HasProperty( PROPERTY_TEXOFFSETX ) )
				{
					offsetX = myMaterial.GetFloat( PROPERTY_TEXOFFSETX );
				}
				if( myMaterial.HasProperty( PROPERTY_TEXOFFSETY ) )
				{
					offsetY = myMaterial.GetFloat( PROPERTY_TEXOFFSETY );
				}
			}
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{
		if( IsOffsetX )
		{
			// Speeds within float.Epsilon of zero skip the update for that axis.
			if( float.Epsilon < speedX || speedX < -float.Epsilon )
			{
				// Repeat wraps the offset, e.g. 0.9 plus speed 0.5 times delta 0.4 gives 1.1,
				// stored as 0.1.
				OffsetX = Mathf.Repeat( OffsetX + speedX * Singleton<TimeManager>.I.DeltaTime3D, 1.0f );
			}
		}
		if( IsOffsetY )
		{
			if( float.Epsilon < speedY || speedY < -float.Epsilon )
			{
				OffsetY = Mathf.Repeat( OffsetY + speedY * Singleton<TimeManager>.I.DeltaTime3D, 1.0f );
			}
		}
		
		// Runs every frame even with zero speed, so offsets set from outside through OffsetX or
		// OffsetY still reach the material.
		UpdateParameter();
	}
	
	public void UpdateParameter()
	{
		if( myMaterial == null ) return;
		
		if( IsOffsetX )
		{
			myMaterial.SetFloat( PROPERTY_TEXOFFSETX, offsetX.Value );
		}
		if( IsOffsetY )
		{
			myMaterial.SetFloat( PROPERTY_TEXOFFSETY, offsetY.Value );
		}
	}
}
