/*
 * Shows one event entry: a description label with an optional difficulty suffix, an asynchronously
 * loaded banner and a status badge. setQuestStatus chooses which badge sprites are visible. For
 * new entries, playNewAnimation runs a squash-and-stretch loop on the new-entry background that
 * restarts itself. Taps go to the callback supplied by the event list.
 */
using UnityEngine;

public class UI_MuseumStoryViewerEventListItem : MonoBehaviour
{

	public UILabel LabelButton;
	public UITexture TexButton;

	public UISprite m_SpriteNewBG;
	public UISpriteAnimation m_SpriteNewShine;
	public UISprite m_SpriteComplete;

	private System.Action m_OnButton;
	private MuseumStoryViewerEventListModel.Item item_param;

	public void Open( MuseumStoryViewerEventListModel.Item in_item_param, int category, System.Action onButton )
	{
		this.m_OnButton = onButton;
		this.item_param = in_item_param;

		this.TexButton.gameObject.SetActive( false );

		// With no description the label is hidden. Otherwise the difficulty name is appended in
		// brackets, so description "Act 1" with difficulty "Hard" gives "Act 1( Hard )".
		if( string.IsNullOrEmpty( item_param.description ) ) {
			this.LabelButton.gameObject.SetActive( false );
		} else {
			this.LabelButton.gameObject.SetActive( true );
			this.LabelButton.text = item_param.description;

			string temp_text = string.Empty;
			if( !string.IsNullOrEmpty( item_param.difficultyName ) ) {
				temp_text = string.Format( "( {0} )", item_param.difficultyName );
			}
			LabelButton.text += temp_text;
		}
		// The banner stays hidden until its texture arrives. Unlike the category icon, it keeps
		// the widget's own size.
		if( string.IsNullOrEmpty( item_param.bannerImg ) == false ) {
			Singleton<ResourceManager>.I.LoadAsyncRequest( item_param.GetImgPath(), this,
				delegate( AssetModel asset ) {
					if( this.TexButton != null ) {
						this.TexButton.mainTexture = asset.asset as Texture2D;
						this.TexButton.gameObject.SetActive( true );
					}
				},
				true, false
			);
		}

		setQuestStatus( item_param.status );
	}

	/// <summary>
	/// New shows the background and shine and starts the loop. Completed shows only the complete
	/// sprite. NotComplete, and any other value, hides all three.
	/// </summary>
	public virtual void setQuestStatus( int status ){
		switch( status ){
			case (int)MuseumStoryViewerEventListModel.StatusType.New:		//未開始
				this.m_SpriteNewBG.gameObject.SetActive( true );
				this.m_SpriteNewShine.gameObject.SetActive( true );
				this.m_SpriteComplete.gameObject.SetActive( false );

				playNewAnimation( m_SpriteNewBG.gameObject, m_SpriteNewShine );
				break;
			case (int)MuseumStoryViewerEventListModel.StatusType.Completed:				//終了
				this.m_SpriteNewBG.gameObject.SetActive( false );
				this.m_SpriteNewShine.gameObject.SetActive( false );
				this.m_SpriteComplete.gameObject.SetActive( true );
				break;
			case (int)MuseumStoryViewerEventListModel.StatusType.NotComplete:	//途中
			default:	
				this.m_SpriteNewBG.gameObject.SetActive( false );
				this.m_SpriteNewShine.gameObject.SetActive( false );
				this.m_SpriteComplete.gameObject.SetActive( false );
				break;
		}
	}

	public void playNewAnimation( GameObject obj, UISpriteAnimation spriteAnimation ) {
		// Stops any earlier tween with the same name, so repeated calls cannot stack loops on one
		// object.
		iTween.StopByName( obj, "NewAnimation" );

		Vector3 startScale = new Vector3( 1.25f, 0.5f, 1.0f );

		// After the stretch, this restarts the shine sprite animation, waits 1.75 s, snaps back to
		// the squashed start scale in 0.01 s, then calls playNewAnimation again. One cycle takes
		// about 0.75 + 1.75 + 0.01 = 2.51 s.
		System.Action onScaleComplete = () => {
			spriteAnimation.Reset();

			System.Action onComplete = () => {
				playNewAnimation( obj, spriteAnimation );
			};

			iTween.ScaleTo(
				obj,
				iTween.Hash(
					"name", "NewAnimation",
					"scale", startScale,
					"islocal", true,
					"time", 0.01f,
					"delay", 1.75f,
					"oncomplete", onComplete
				)
			);

		};

		// Starts squashed at 1.25 x 0.5 and springs to full scale with an elastic ease over 0.75
		// s.
		obj.transform.localScale = startScale;

		iTween.ScaleTo(
			obj,
			iTween.Hash(
				"name", "NewAnimation",
				"scale", Vector3.one,
				"islocal", true,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", onScaleComplete
			)
		);
	}

	void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name ) {
		}
		
		// The switch has no cases, so every button name reaches the callback.
		if( m_OnButton != null ) {
			m_OnButton();
		}
	}

	void OnDestroy()
	{
		// Releases the assets loaded with this item as owner, including the banner.
		Singleton<ResourceManager>.I.Unload( this );
	}
}
