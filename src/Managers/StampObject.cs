/*
 * Shows a stamp image in a UI widget that pops in, holds, and shrinks away using iTween scale
 * tweens. In the lobby style it also slides in from the side; the in-game styles follow a player's
 * head on screen. Setup must run once before Init, because ChangeStyle removes and re-adds keys in
 * the tween tables that Setup fills, and Hashtable.Add throws on a duplicate key. ShowStamp starts
 * a cycle: Open's tween completes into Close, whose tween completes into Idle. iTween calls these
 * by name on this object, and isEnable marks a cycle as running.
 */
using UnityEngine;
using System.Collections;

public class StampObject : MonoBehaviour {
	public enum StampStyleName {
		Lobby = 0,
		InGame,
		InGame_Left,
		InGame_Right,
	}
    [SerializeField]
    private const float STAMP_IN_TIME = 0.2f;
    [SerializeField]
    private const float STAMP_OUT_TIME = 0.15f;
    [SerializeField]
    private const float STAMP_VIEW_TIME = 1.0f;
    private const float SqrCloseDistance = 900f;

    [SerializeField]
	private UISprite LobbyFrame;

    [SerializeField]
	private UISprite OnHeadFrame;

    [SerializeField]
	private UISprite SideFrame;

	public UITexture stampTexture;

	public UISprite currentFrameSprite;

	public Player targetPlayer;
	private Texture2D nextTex;

	//面倒なのでvisibleの代わりに使う
	public bool isEnable = false;

    [SerializeField]
    private int imageId = -1;
	private int nextId = -1;

    [SerializeField]
    private UILabel userNameLabel;

    [SerializeField]
	private StampStyleName style;

	public int baseDepth = 100;

	private float sideY = 0f;

	private float stampScale = 1.0f;
	private bool neverInCamera = true;
    [SerializeField]
	private float inGameScale = 0.7f;
    [SerializeField]
	private float outGameScale = 1.2f;

	private iTween.EaseType openEaseType;

	private iTween.EaseType closeEaseType;

	/// <summary>
	/// Tween argument tables reused on every cycle. Values are read when the table is passed to
	/// iTween, so any change must replace the key before the call.
	/// </summary>
	private Hashtable openHash = new Hashtable();
	private Hashtable closeHash = new Hashtable();
	private Hashtable reopenHash = new Hashtable();
	private Hashtable moveHash = new Hashtable();

    [SerializeField]
    private Vector3 startPos;
	public Vector3 stampOffset;
	public Vector3 sideOffset;
    private Vector3 lastPosition;
	private float headOffsetBase = 0.04f;
	private float headOffsetCoefficient = 0.005f;

	public void Setup ()
	{
		this.openEaseType = iTween.EaseType.easeOutBack;
		this.closeEaseType = iTween.EaseType.easeInSine;

		this.userNameLabel.text = string.Empty;

		this.LobbyFrame.gameObject.SetActive(false);
		this.OnHeadFrame.gameObject.SetActive(false);
		this.SideFrame.gameObject.SetActive(false);

		this.stampTexture.gameObject.SetActive(false);
		this.userNameLabel.gameObject.SetActive(false);

		// The open scale is the initial 1.0 here; ChangeStyle swaps x/y/z for the style's scale.
		this.openHash.Add("name" , "open");
		this.openHash.Add("x" , this.stampScale);
		this.openHash.Add("y" , this.stampScale);
		this.openHash.Add("z" , this.stampScale);
		this.openHash.Add("islocal" , true);
		this.openHash.Add("delay" , 0.01f);
		this.openHash.Add("time" , STAMP_IN_TIME);
		this.openHash.Add("easetype" , this.openEaseType);
		this.openHash.Add("oncomplete" , "Close");

		this.moveHash.Add("name" , "moveOpen");
		this.moveHash.Add("position" , Vector3.zero);
		this.moveHash.Add("islocal" , true);
		this.moveHash.Add("delay" , 0.01f);
		this.moveHash.Add("time" , STAMP_IN_TIME);
		this.moveHash.Add("easetype" , this.closeEaseType);

		this.closeHash.Add("name" , "close");
		this.closeHash.Add("x" , 0);
		this.closeHash.Add("y" , 0);
		this.closeHash.Add("z" , 0);
		this.closeHash.Add("islocal" , true);
		// The 1.0 delay is the time the stamp stays fully visible before shrinking.
		this.closeHash.Add("delay" , 1.0f);
		this.closeHash.Add("time" , STAMP_OUT_TIME);
		this.closeHash.Add("easetype" , this.closeEaseType);
		this.closeHash.Add("oncomplete" , "Idle");

		this.reopenHash.Add("name" , "reopen");
		this.reopenHash.Add("x" , 0);
		this.reopenHash.Add("y" , 0);
		this.reopenHash.Add("z" , 0);
		this.reopenHash.Add("islocal" , true);
		// With no delay the current stamp shrinks at once, then Open shows the pending texture.
		this.reopenHash.Add("delay" , 0);
		this.reopenHash.Add("time" , STAMP_OUT_TIME);
		this.reopenHash.Add("easetype" , this.closeEaseType);
		this.reopenHash.Add("oncomplete" , "Open");
	}

	/// <summary>
	/// Clears the previous target and resets neverInCamera, so a fresh off-screen target goes to a
	/// side slot until it is first seen. The name label is filled only in game.
	/// </summary>
	public void Init (StampObject.StampStyleName typeName , Player p = null)
	{
		this.targetPlayer = null;
		this.neverInCamera = true;

		if (p != null)
		{
			this.targetPlayer = p;

			if (Singleton<CoopManager>.I.IsInGame()) {
				this.SetUserName(p.GetUserName());
			}
		}
		this.ChangeStyle(typeName);

		int dep = Singleton<StampManager>.I.GetBaseDepth();
		this.SetDepth(dep);
	}

	public void SetParent (GameObject parent)
	{
		if (parent == null) {
			return;
		}

		Transform trans = this.gameObject.transform;

		trans.parent = parent.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;
		trans.localRotation = Quaternion.identity;

		// Takes the parent's layer so the camera drawing the parent also draws the stamp.
		trans.gameObject.layer = parent.layer;
	}

	/// <summary>
	/// A stamp already showing with a new texture stores it as pending and shrinks first;
	/// CloseToOpen's tween ends in Open, which applies it. Otherwise Idle stops everything, the
	/// texture and id are set directly and Open starts from zero scale.
	/// </summary>
	public void ShowStamp (Texture2D tex = null , int stampId = -1)
	{
		if (this.isEnable && tex != null) {
			this.nextTex = tex;

			if (stampId != -1) {
				this.nextId = stampId;
			}
			
			this.CloseToOpen();
		}
		else {
			this.Idle();
			if (tex != null) {
				this.stampTexture.mainTexture = tex;
			}

			if (stampId != -1) {
				this.imageId = stampId;
			}

			this.gameObject.transform.localScale = Vector3.zero;
			this.Open();
		}

		this.currentFrameSprite.alpha = 1;

		this.isEnable = true;

		if (this.style == StampObject.StampStyleName.InGame ||
			this.style == StampObject.StampStyleName.InGame_Left ||
			this.style == StampObject.StampStyleName.InGame_Right) {

			// Only in-game styles follow a player, so only they start tracking.
			this.StartCoroutine("TrackingCoroutine");
		}
	}

	private void Open ()
	{
		if (this.nextTex != null) {
			this.stampTexture.mainTexture = this.nextTex;
			this.nextTex = null;
		}

		if (this.nextId != -1) {
			this.imageId = this.nextId;
			this.nextId = -1;
		}

		// The stamp sound plays only for the local character's stamps or outside a game. It falls
		// back to the default sound when the stamp id has no sound name.
		if (Singleton<CharacterManager>.IsValid() && Singleton<CoopManager>.IsValid()) {
			if (Singleton<CharacterManager>.I.myChara == this.targetPlayer ||
				!Singleton<CoopManager>.I.IsInGame()) {

				string filename = Singleton<StampManager>.I.GetStampSeName(this.imageId);
				if (!string.IsNullOrEmpty(filename)) {
					Singleton<SoundManager>.I.PlaySplitSE(filename ,false ,0f ,false, false, -1);
				}
				else {
					Singleton<SoundManager>.I.Play(SoundManager.SE.stamp_push_default, false, 0f);
				}
			}
		}

		this.transform.localScale = new Vector3(0f,0f,0f);
		this.transform.localPosition = this.startPos;
        // Stops any running tween so a close still in progress cannot pull the new open back down.
        iTween.Stop(this.gameObject);

		iTween.ScaleTo(this.gameObject ,this.openHash);

		// Lobby stamps also slide from startPos (-100,0,0) to the origin, so the move table's
		// timing is rewritten for the open direction.
		if (this.style == StampObject.StampStyleName.Lobby) {
			this.moveHash.Remove("time");
			this.moveHash.Remove("delay");
			this.moveHash.Remove("position");
			this.moveHash.Remove("easetype");

			this.moveHash.Add("time" , STAMP_IN_TIME);
			this.moveHash.Add("delay" , 0.01f);
			this.moveHash.Add("position" , Vector3.zero);
			this.moveHash.Add("easetype" , this.openEaseType);

			iTween.MoveTo(this.gameObject , this.moveHash);
		}
	}

	public void Close ()
	{
        iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject ,this.closeHash);

		if (this.style == StampObject.StampStyleName.Lobby) {
			this.moveHash.Remove("time");
			this.moveHash.Remove("delay");
			this.moveHash.Remove("position");
			this.moveHash.Remove("easetype");

			// The move back waits the same 1.0 delay as closeHash so sliding and shrinking start
			// together.
			this.moveHash.Add("time" , STAMP_OUT_TIME);
			this.moveHash.Add("delay" , 1.0f);
			this.moveHash.Add("position" , this.startPos);
			this.moveHash.Add("easetype" , this.closeEaseType);

			iTween.MoveTo(this.gameObject , this.moveHash);
		}
	}

    public void CloseImmediate()
    {
        this.Idle();
    }

	public void CloseToOpen ()
	{
        iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject ,this.reopenHash);
	}

	/// <summary>
	/// Ends the cycle: stops tweens and tracking and hides the stamp by scaling it to zero.
	/// </summary>
	public void Idle ()
	{
        iTween.Stop(this.gameObject);
        this.StopCoroutine("TrackingCoroutine");

        this.isEnable = false;
		this.gameObject.transform.localScale = Vector3.zero;
	}

	private IEnumerator TrackingCoroutine ()
	{
        // Movement is measured against the previous frame's center position.
        this.lastPosition = this.targetPlayer.GetCenterPosition();

		while (true) {
			if (this.targetPlayer != null && Singleton<CameraManager>.IsValid() &&
			    Singleton<CameraManager>.I.root2D != null) {
				float viewDistance = 0.05f;
				// The offset above the head grows with HpBarScale once it reaches 1, e.g. 4 *
				// 0.005 + 0.04 = 0.06 instead of the default 0.05.
				if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.HpBarScale >= 1.0f) {
					viewDistance = Singleton<StageManager>.I.HpBarScale * this.headOffsetCoefficient + this.headOffsetBase;
				}

				Vector3 stampPosition = this.targetPlayer.GetCenterPosition();
                // Compared as a squared distance: 900 means a jump of more than 30 units in one
                // frame closes the stamp.
                if ((this.lastPosition - stampPosition).sqrMagnitude > SqrCloseDistance) {
                    this.CloseImmediate();
                }
                this.lastPosition = stampPosition;
				stampPosition.y = stampPosition.y + this.targetPlayer.Height;
				Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(stampPosition);
				pos.y = pos.y + viewDistance;
				
				// This branch applies only while the target has never been on screen since Init.
				// Afterwards an off-screen target is handled by the else branch.
				if (this.IsOutOfScreen(pos) && this.neverInCamera) {
					if (pos.z < 0) {
						// A negative z means the point is behind the camera, where viewport x is
						// mirrored; 0.3 becomes 0.7, so the stamp goes to the right side.
						pos.x = (1 - pos.x);
					}
					if (this.style != StampStyleName.InGame_Right &&
					    this.style != StampStyleName.InGame_Left) {

						if (0.5f <= pos.x) {
							this.ChangeStyle(StampStyleName.InGame_Right);
						}
						else {
							this.ChangeStyle(StampStyleName.InGame_Left);
						}
					}
					// sideOffset is in viewport units, e.g. (0.12, sideY) on the left.
					pos = this.sideOffset;
				}
				else {
					this.neverInCamera = false;
					
					// With a switch up above 0.28 and down below 0.25, a head between the two
					// keeps its current style instead of flickering.
					if (this.style != StampStyleName.InGame && 0.28f < pos.y) {
						this.ChangeStyle(StampStyleName.InGame);
					}
					if (pos.y < 0.25f) {
						if (this.style != StampStyleName.InGame_Right &&
						    this.style != StampStyleName.InGame_Left) {

							if (0.5f <= pos.x) {
								this.ChangeStyle(StampStyleName.InGame_Right);
							}
							else {
								this.ChangeStyle(StampStyleName.InGame_Left);
							}
						}
						pos = this.sideOffset;
					}
				}
				// Maps the viewport point onto the 2D UI camera; z is zeroed so the stamp stays on
				// the UI plane.
				pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
				pos.z = 0;
				
				this.transform.position = pos;
			}
			
			yield return null;
		}
	}
	
	private bool IsOutOfScreen (Vector3 pos)
	{
		// Edges count as outside: x or y equal to 0 or 1 is off screen.
		return (pos.x <= 0.0f || 1.0f <=  pos.x || pos.y <= 0.0f || 1.0f <=  pos.y);
	}
	
	private void ChangeStyle (StampStyleName name)
	{
		this.style = name;
		// style is set first so SetSideY counts this stamp among enabled ones of the same style.
		this.SetSideY(name);

		this.stampTexture.gameObject.SetActive(true);

		this.openHash.Remove("x");
		this.openHash.Remove("y");
		this.openHash.Remove("z");
		
		Vector3 pos;
		Vector3 scale;
		
		switch (name) {
		case StampStyleName.Lobby:
			this.LobbyFrame.gameObject.SetActive(true);
			this.OnHeadFrame.gameObject.SetActive(false);
			this.SideFrame.gameObject.SetActive(false);
			
			this.userNameLabel.gameObject.SetActive(false);

			this.currentFrameSprite = this.LobbyFrame;
			this.stampOffset = Vector3.zero;
			this.sideOffset = Vector3.zero;
			this.stampScale = this.outGameScale;
            this.startPos = new Vector3(-100, 0, 0);
            break;
			
		case StampStyleName.InGame:
			this.LobbyFrame.gameObject.SetActive(false);
			this.OnHeadFrame.gameObject.SetActive(true);
			this.SideFrame.gameObject.SetActive(false);

			this.userNameLabel.gameObject.SetActive(false);

			this.currentFrameSprite = this.OnHeadFrame;
			this.stampOffset = Vector3.up * 1.1f;
			this.sideOffset = Vector3.zero;
			this.stampScale = this.inGameScale;
            // Needs targetPlayer, so the InGame style can only be chosen with a player set.
            this.startPos = this.targetPlayer.myTransform.localPosition;
			break;
			
		case StampStyleName.InGame_Left:
			this.LobbyFrame.gameObject.SetActive(false);
			this.OnHeadFrame.gameObject.SetActive(false);
			this.SideFrame.gameObject.SetActive(true);
			
			this.userNameLabel.gameObject.SetActive(true);

			this.currentFrameSprite = this.SideFrame;
			this.stampOffset = Vector3.zero;
			this.sideOffset = new Vector3(0.12f, this.sideY, 0);
			this.stampScale = this.inGameScale;
            this.startPos = new Vector3(-0.15f, 0, 0);
			break;
			
		case StampStyleName.InGame_Right:
			this.LobbyFrame.gameObject.SetActive(false);
			this.OnHeadFrame.gameObject.SetActive(false);
			this.SideFrame.gameObject.SetActive(true);

			this.userNameLabel.gameObject.SetActive(true);
			
			this.currentFrameSprite = this.SideFrame;
			this.stampOffset = Vector3.zero;
			this.sideOffset = new Vector3(0.88f, this.sideY, 0);
            this.stampScale = this.inGameScale;
            this.startPos = new Vector3(1.15f, 0, 0);
			break;
		}

		this.openHash.Add("x" , this.stampScale);
		this.openHash.Add("y" , this.stampScale);
		this.openHash.Add("z" , this.stampScale);

		pos = this.SideFrame.transform.localPosition;
		scale = this.SideFrame.transform.localScale;
		
		// One side frame serves both sides: on the right it sits at positive x with a negative x
		// scale, mirroring the sprite; on the left both are reversed.
		if (name == StampStyleName.InGame_Right) {
			pos.x = Mathf.Abs(pos.x);
			
			scale.x = Mathf.Abs(scale.x) * -1.0f;
		}
		else if (name == StampStyleName.InGame_Left) {
			pos.x = Mathf.Abs(pos.x) * -1.0f;
			
			scale.x = Mathf.Abs(scale.x);
		}
		
		this.SideFrame.transform.localScale = scale;
		this.SideFrame.transform.localPosition = pos;
	}

	private void SetUserName (string name)
	{
		if (name == null) {
			this.userNameLabel.text = string.Empty;
		}
		else {
			string chopped = name;
			// Names of up to five characters stay whole; longer ones keep four characters plus an
			// ellipsis, e.g. "abcdef" becomes "abcd…".
			if (5 < name.Length) {
				chopped = name.Remove(4);
				chopped += "…";
			}
			this.userNameLabel.text = chopped;
		}
	}

	private void SetSideY (StampStyleName styleName)
	{
		int count = 0;

		for (int i = 0 ; i < Singleton<StampManager>.I.stampObjects.Count ; i++) {
			if (Singleton<StampManager>.I.stampObjects[i].isEnable &&
			    styleName == Singleton<StampManager>.I.stampObjects[i].style) {
				count++;
			}
		}

		// Stacks side stamps downward by 0.12 per enabled stamp of this style. With count 2 the
		// result is 0.36; with count 0 it is 0.60.
		this.sideY = 0.48f - (count - 1) * 0.12f;

		if (Singleton<InGameManager>.IsValid() &&
		    1 < Singleton<InGameManager>.I.InGameUI.ui_adventureButtons.Count) {
			// Each adventure button beyond the first lowers the slot by another 0.12; three
			// buttons subtract 0.24.
			this.sideY -= (Singleton<InGameManager>.I.InGameUI.ui_adventureButtons.Count - 1) * 0.12f;
		}
	}

	public void SetDepth (int dep)
	{
		this.baseDepth = dep;

		this.LobbyFrame.depth = dep;
		this.OnHeadFrame.depth = dep;
		this.SideFrame.depth = dep;

		// Higher depth draws on top, so the frame is drawn first, then the stamp, then the name.
		this.stampTexture.depth = dep + 1;
		this.userNameLabel.depth = dep + 2;
	}

	void OnDisable ()
	{
		// Ends any running cycle when the object is disabled, so tweens stop and isEnable is
		// cleared.
		this.CloseImmediate();
	}
}
