/*
 * Shows the building's image, description and required build time, and can make the time label
 * pulse. Setup clears and hides the texture and starts an asynchronous load that shows it once the
 * asset arrives. It then fills the labels, resets the time colour to white and moves posY down by
 * the background height plus 15. SetRestTimeText, AnimationBuildText and ChangeTimeValueColor
 * update the time label afterwards.
 */
using UnityEngine;
using System;

public class UI_BuildingConfirmInfo : MonoBehaviour
{
	[SerializeField]
	private UISprite		bgSprite;
	[SerializeField]
	private UITexture		buildingTexture;
	[SerializeField]
	private GameObject		commentObject;
	[SerializeField]
	private UILabel			commentLabel;
	[SerializeField]
	private UILabel			timeLabel;
	[SerializeField]
	private UILabel			timeValueLabel;

	/// <summary>
	/// Scale curve for the pop. It rises to 1 at the midpoint and falls back to 0, so the label
	/// grows toward the changed scale and returns to normal size. At 0.4 of the tween the scale is
	/// 1 + 0.8 × 0.5 = 1.4.
	/// </summary>
	[SerializeField]
	private	AnimationCurve	textPop	= new AnimationCurve(
		new Keyframe( 0f, 0f ),
		new Keyframe( 0.4f, 0.8f ),
		new Keyframe( 0.5f, 1f ),
		new Keyframe( 0.6f, 0.8f ),
		new Keyframe( 1f, 0f ) );
	private	Vector3	changed	= new Vector3( 1.5f, 1.5f, 1.5f );
	private	float	duration	= 0.2f;

	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		gameObject.SetActive( true );

		buildingTexture.gameObject.SetActive( false );
		buildingTexture.mainTexture	= null;
		// The texture stays hidden until the load completes, and a null asset leaves it hidden.
		// The callback checks buildingTexture before using it.
		StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( info.GetImagePath( 0 ), this, ( AssetModel asset ) =>
		{
			if( asset == null ) return;
			Texture2D texture	= asset.asset as Texture2D;
			if( buildingTexture != null )
			{
				buildingTexture.mainTexture	= texture;
				buildingTexture.gameObject.SetActive( true );
			}
		}, true , false, true, false ) );

		commentLabel.text	= data.description;
		timeLabel.text		= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_NEED_TIME );
		// info.time is a number of seconds; for example, 3600 becomes a one-hour TimeSpan.
		timeValueLabel.text	= TownManager.GetRemainingTimeString( new TimeSpan( 0, 0, info.time ) );

		ChangeTimeValueColor( Color.white );

		Vector3	pos	= transform.localPosition;
		pos.y	= posY;
		transform.localPosition	= pos;
		posY -= GetHeight( data, info );
	}

	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		return	bgSprite.height + 15;
	}

	public void SetRestTimeText( int restTime )
	{
		timeValueLabel.text	= TownManager.GetRemainingTimeString( new TimeSpan( 0, 0, restTime ) );
	}

	// アニメーション
	public void AnimationBuildText()
	{
		TweenScale	tween	= TweenScale.Begin( timeValueLabel.gameObject, duration, changed );
		tween.from	= new Vector3( 1f, 1f, 1f );
		tween.animationCurve	= textPop;
	}

	public void ChangeTimeValueColor( Color color )
	{
		timeValueLabel.GetComponent<UILabel>().color	= color;
	}
}
