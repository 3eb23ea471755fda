/*
 * Turns a placed paper object into a surface that players can draw on. setParam reads a
 * '|'-separated list of 'Key:Value' pairs, and Start then builds a square RenderTexture cleared to
 * white, puts it on the child 'paper' renderer's first material and may stamp a base texture over
 * it. Trigger callbacks collect characters standing on the paper into charas. Each LateUpdate,
 * every collected Player carrying a paint pen draws textured quads into the texture through GL in
 * pixel space. World positions become pixels measured from the paper's centre with the paper's Y
 * rotation undone, so painting only works after setupPaper has run.
 */
using UnityEngine;

using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ペイントペーパー
/// </summary>
public class PaintPaper : PlacementObject {

	/// <summary>
	/// Shared by GetPreLoadPaths and setupPaper, so the preloaded path and the loaded path are
	/// built the same way: this prefix + "paper_" + BaseTex value + ".png".
	/// </summary>
	private static string TEX_PATH_DIR = "TexturesDL/PlacementObject/PaintPaper/";
	/// <summary>
	/// Reference resolution for pen size: when the paper's resolution differs, setupPaper
	/// multiplies pen_scaler by resolution / this value, so 1024 doubles pen quads in pixels.
	/// </summary>
	private static int DEFAULT_RESOLUTION = 512;

	// バリエーション保存用変数
	protected string	paramPaperBaseTex		= null;
	/// <summary>
	/// Side length in pixels of the square paint texture; replaced by the Resolution parameter when
	/// it parses as an int.
	/// </summary>
	protected int		paramPaperResolution	= DEFAULT_RESOLUTION;

	/// <summary>
	/// Both scales are overwritten in setupPaper as resolution / localScale (X here, Z for the next
	/// one), so a paper 2 units wide at 512 px gives 256 px per world unit.
	/// </summary>
	protected float		paramPaperPosToPxScaleX = 0.001953125f;	// ワールド座標x -> ピクセル座標変換スケール
	protected float		paramPaperPosToPxScaleYZ = 0.001953125f;	// ワールド座標y -> ピクセル座標変換スケール

	// ペンのスケール補正値
	protected Vector3 pen_scaler = Vector3.one;

	private Transform		transPaper	= null;
	/// <summary>
	/// matPaper shows texPaper on the model; matPaint is a hidden runtime material used only as the
	/// GL pass for stamping, created once and destroyed in OnDestroy.
	/// </summary>
	private Material		matPaper	= null;
	private Material		matPaint	= null;

	/// <summary>
	/// Holds the drawing; created in setupPaper and released in OnDestroy.
	/// </summary>
	private RenderTexture	texPaper	= null;

	/// <summary>
	/// Characters inside the trigger, added and removed by the trigger callbacks and pruned in
	/// LateUpdate; the Contains check on add keeps entries unique.
	/// </summary>
	protected List<Character>	charas = new List<Character>();
	/// <summary>
	/// Colour passed to GL.Color for every quad; LateUpdate sets it from each player's pen just
	/// before that player's stamps.
	/// </summary>
	protected Color				currentColor = Color.black;

	// preload
	public static List<string> GetPreLoadPaths( InGameManager.PlacementObject pd ) {
		// Parses the same list as setParam but only collects texture paths, so the base texture
		// can be fetched before setupPaper loads it; a null placement or empty string gives an
		// empty list.
		List<string> list = new List<string>();

		if( pd == null )
			return list;

		string variable = pd.generateData.variable;

		if( string.IsNullOrEmpty( variable ) )
			return list;

		// preload
		string[] spl = variable.Split( '|' );

		foreach( var s in spl ) {
			if( string.IsNullOrEmpty(s) )
				continue;

			string[] tmp = s.Split( ':' );
			// Entries without exactly one ':' are skipped, e.g. "BaseTex" or "a:b:c".
			if( tmp.Count() != 2 )
				continue;

			// Only BaseTex yields a path; Resolution and unknown keys are ignored here.
			switch( tmp[0] ) {
			case "BaseTex":		list.Add( TEX_PATH_DIR + "paper_" + tmp[1] + ".png" );				break;
			default:
				break;
			}
		}

		return list;
	}


	// Process

	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData( data );
		// setParam reads this.baseData rather than the data argument, so it runs after the base
		// call.
		setParam();
	}

	/// <summary>
	/// Fills paramPaperBaseTex and paramPaperResolution from a string such as
	/// "BaseTex:01|Resolution:1024"; missing data keeps the defaults, a non-numeric Resolution is
	/// ignored, and a repeated key keeps its last value.
	/// </summary>
	private void setParam() {
		InGameManager.PlacementObject pd = this.baseData as InGameManager.PlacementObject;
		if( pd == null )
			return;

		if( pd.generateData == null )
			return;

		string variable = pd.generateData.variable;

		if( string.IsNullOrEmpty( variable ) )
			return;

		string[] spl = variable.Split( '|' );

		foreach( var s in spl ) {
			if( string.IsNullOrEmpty(s) )
				continue;

			string[] tmp = s.Split( ':' );
			if( tmp.Count() != 2 )
				continue;

			int result = 0;
			switch( tmp[0] ) {
			case "BaseTex":		paramPaperBaseTex = tmp[1];												break;
			case "Resolution":	if( int.TryParse( tmp[1], out result ) ) paramPaperResolution = result;	break;
			default:
				break;
			}
		}
	}

	protected override void Start () {
		base.Start();

		setupPaper();
	}

	private void setupPaper() {
		paramPaperPosToPxScaleX = (float)paramPaperResolution / transform.localScale.x;
		// Z rather than Y sets the vertical pixel density because painting maps world Z onto
		// texture rows.
		paramPaperPosToPxScaleYZ = (float)paramPaperResolution / transform.localScale.z;

		// Pen quads are divided by the paper's scale: with localScale.x 2, a pen of size 12 spans
		// 6 px across X. Together with the resolution factor below, a pen covers the same world
		// size, size / 512, on any paper.
		pen_scaler = new UnityEngine.Vector3( 1.0f/this.transform.localScale.x, 1.0f/this.transform.localScale.z, 1.0f );

		if( paramPaperResolution != DEFAULT_RESOLUTION ) {
			pen_scaler *= (float)paramPaperResolution / (float)DEFAULT_RESOLUTION;
		}

		// If the renderer has no materials, setup ends here before any texture is made, and every
		// paint method then returns early.
		transPaper = SearchTransform( "paper", false );

		if( null != transPaper ) {
			var renderer = transPaper.GetComponent<UnityEngine.Renderer>();
			if( null != renderer && renderer.materials.Count() > 0 )
				matPaper = renderer.materials[0];
			else
				return;
		}

		// テクスチャ準備
		texPaper = new RenderTexture(paramPaperResolution, paramPaperResolution, 0);
		// GL.Clear acts on the active render target, so the new texture is made active, cleared to
		// white, then released.
		RenderTexture.active = texPaper;
		GL.Clear (true, true, Color.white);
		RenderTexture.active = null;

		matPaper.mainTexture = (Texture)texPaper;

		// If the shader is not found, matPaint stays null and every paint method returns early,
		// leaving a blank white sheet.
		var shader = Shader.Find(@"Unlit/Transparent Colored");

		if( (null != shader) && (null == matPaint) ) {
			matPaint = new Material(shader);

			if( null != matPaint ) {
				// HideAndDontSave keeps the runtime material out of the hierarchy and out of
				// saving, so it has to be destroyed by hand, as OnDestroy does.
				matPaint.hideFlags = HideFlags.HideAndDontSave;
				matPaint.shader.hideFlags = HideFlags.HideAndDontSave;

				matPaint.mainTexture = null;
				matPaint.color = this.currentColor;
			}
		}

		// The base texture is stamped over the whole sheet with currentColor, which is black
		// unless it was already changed.
		if( !string.IsNullOrEmpty(paramPaperBaseTex) ) {
			var texture = (Texture2D)ResourceManager.I.Load( TEX_PATH_DIR + "paper_" + paramPaperBaseTex + ".png" );
			paintTexture( texture );
		}
	}

	/// <summary>
	/// Both objects were made at runtime and belong to this object; clearing the references makes
	/// the paint methods' null checks stop any later drawing.
	/// </summary>
	protected override void OnDestroy () {
		base.OnDestroy();

		if( null != texPaper ) {
			Destroy( this.texPaper );
			this.texPaper = null;
		}

		if( null != matPaint ) {
			Destroy( this.matPaint );
			this.matPaint = null;
		}
	}

	protected override void LateUpdate () {
		base.LateUpdate();

		// キャラ取
		var deleteCharas = new List<Character>();
		// Removals are gathered and applied after the loop so charas is not changed while it is
		// being indexed.
		for( var i=0; i<charas.Count(); i++ ) {
			var c = charas[i];
			if( null == c )
				continue;

			// 消えてたら削除
			if( !c.gameObject.activeInHierarchy || c.IsDead() ) {
				deleteCharas.Add( c );
				continue;
			}

			// プレイヤーだけ
			var p = c as Player;
			if( null == p )
				continue;

			// アピールリアクション中とか除く
			if( p.IsAppearing || p.IsReturning ) {
				deleteCharas.Add( c );
				continue;
			}

			// Only a player carrying an object has this status; its ObjectId is looked up and must
			// belong to a paint pen.
			var status = p.GetStatus( Refer.Status.CarryingStyleChange ) as CharacterStatusCarryingStyleChange;
			if( null == status )
				continue;

			var carryable = Singleton<StageManager>.I.GetCarryableObject( status.ObjectId );
			var pen = carryable as PushableCarryableObjectPaintPen;
			if( null == pen )
				continue;

			// The skill-waiting flag from the move or idle state marks a press; in any other state
			// no new stroke starts.
			bool isUseSkillStart = false;

			var stateMove = p.StateContext.CurrentState as PlayerStateMove;
			if( null != stateMove ) {
				isUseSkillStart = stateMove.IsSkillWaiting;
			} else {
				var stateIdle = p.StateContext.CurrentState as CharacterStateIdle;
				if( null != stateIdle ) {
					isUseSkillStart = stateIdle.IsSkillWaiting;
				}
			}

			// Quad回転制御
			var playerRotY = c.myTransform.eulerAngles.y;
			// Set before this player's stamps, so each player paints in the colour of their own
			// pen.
			this.currentColor = pen.currentColor;

			// タッチした瞬間塗る
			if( isUseSkillStart && !p.IsWalking() && !pen.IsPainting ) {
				// A press while standing stamps the pen-on texture turned to the player's facing;
				// the IsPainting check limits this to the press that starts painting.
				paintTexturePoint( pen.GetTexPenOn, c.myTransform.position, playerRotY, pen.PenSize );
			}

			// While painting and walking, the move texture is stamped unrotated at the player's
			// position every frame.
			if( pen.IsPainting && p.IsWalking() ) {
				paintTexturePoint( pen.GetTexPenMove, c.myTransform.position, 0.0f, pen.PenSize );
			}

			// 前フレームに塗ったペンとの補間
			if( pen.IsSweep ) {
				// フリックアクションは、ドラッグアクションから単発アクションに変わったので、その場合は塗りを連続で行わないようにする。
				if( pen.IsSweepImpact ) {
					paintTexturePoint( pen.GetTexPenMove, pen.SweepPos, 0.0f, pen.PenSize );
				}
				else {
					// Joins the previous and current sweep positions with one stretched quad; the
					// two volumes choose where along the texture's V the stroke starts and ends.
					paintTextureLine( pen.GetTexPenSweep, pen.SweepPosPre, pen.SweepVolPre, pen.SweepPos, pen.SweepVol, pen.PenSize );
				}
			}

			// フラグを立てる
			if( isUseSkillStart ) {
				// Set after the stamps, so the pen-on stamp above is drawn on the press frame
				// itself.
				pen.IsPainting = true;
			}
		}

		// 不要になったのを消す
		for( var i=0; i<deleteCharas.Count(); i++ ) {
			var c = deleteCharas[i];

			if( !charas.Contains(c) )
				continue;

			charas.Remove( c );
		}
	}

	// ワールド座標を塗る
	// posPen は左上の点
	private void paintTexturePoint( Texture2D in_texture, Vector3 posPen, float rot, float size ) {
		// Offsets the pen from the paper centre, scales X, negates and scales world Z into rows,
		// then undoes the paper's Y turn. Example: resolution 512, local scale 2, pen 1 unit along
		// +X on an unrotated paper gives 256 + 256 = 512, the right edge.
		if( null == texPaper )
			return;

		if( null == matPaint )
			return;
		
		// 現在位置からのベクトル、スケールで変換
		Vector3 direction = posPen - myTransform.position;
		direction.x = direction.x * paramPaperPosToPxScaleX;		// x : 座標 -> ピクセル
		direction.y = -direction.z * paramPaperPosToPxScaleYZ;		// y : 座標 -> ピクセル、反転
		direction.z = 0.0f;

		// 紙の回転角を引く
		float paperRotY = this.transform.eulerAngles.y;
		direction = Quaternion.Euler( 0, 0, -paperRotY ) * direction;

		Vector3 posCenter = new Vector3( paramPaperResolution * 0.5f + direction.x, paramPaperResolution * 0.5f + direction.y, 0.0f );

		// Quad angle is the pen's world angle minus the paper's, so a stamp faces the same world
		// direction however the paper is turned.
		var quat = Quaternion.Euler( 0, 0, rot - paperRotY );

		// サイズ12にするとちょうど１ピクセルと等倍
		Vector3[] pos = new Vector3[4];
		pos[0] = new Vector3( -0.5f, -0.5f, 0.0f );
		pos[1] = new Vector3( -0.5f,  0.5f, 0.0f );
		pos[2] = new Vector3(  0.5f,  0.5f, 0.0f );
		pos[3] = new Vector3(  0.5f, -0.5f, 0.0f );

		for( var i=0; i<4; i++ ) {
			// Each unit corner is scaled by size, rotated, scaled by pen_scaler and moved to the
			// centre; with pen_scaler (1,1,1) the quad is size pixels on a side.
			pos[i] = posCenter + Vector3.Scale( quat*(size*pos[i]), pen_scaler );
		}

		// Drawing lands in texPaper only while it is active; active is set back to null afterwards
		// so later rendering is not redirected into it.
		RenderTexture.active = texPaper;

		matPaint.mainTexture = in_texture;
		// SetPass comes after mainTexture is set so the pass uses this stamp's texture.
		matPaint.SetPass(0);
		GL.PushMatrix();

		// Bottom = resolution and top = 0 put y = 0 at the top edge, which is why world +Z is
		// negated so that it moves up the sheet.
		GL.LoadPixelMatrix(0.0f, paramPaperResolution, paramPaperResolution, 0.0f);

		GL.Begin(GL.QUADS);
		GL.Color(this.currentColor);

		// V is 1 at the smaller-y corners, which are at the top under this matrix, so stamps
		// appear upright.
		GL.TexCoord2(0.0f, 1.0f);				GL.Vertex3( pos[0].x, pos[0].y, 0 );
		GL.TexCoord2(0.0f, 0.0f);				GL.Vertex3( pos[1].x, pos[1].y, 0 );
		GL.TexCoord2(1.0f, 0.0f);				GL.Vertex3( pos[2].x, pos[2].y, 0 );
		GL.TexCoord2(1.0f, 1.0f);				GL.Vertex3( pos[3].x, pos[3].y, 0 );
		GL.End();
		GL.PopMatrix();

		RenderTexture.active = null;
	}

	// posStart, posEndはワールド座標
	// 0 = 左上
	private void paintTextureLine( Texture2D in_texture, Vector3 posStart, float sVol, Vector3 posEnd, float eVol, float size ) {
		// Converts both ends to pixels as paintTexturePoint does, then draws one quad wPen wide
		// and length pixels long whose local +Y runs from start to end, with its base edge centred
		// on the start point.
		if( null == texPaper )
			return;

		if( null == matPaint )
			return;

		// 現在位置からのベクトル、スケールで変換
		Vector3 s = posStart - myTransform.position;
		s.x = s.x * paramPaperPosToPxScaleX;		// x : 座標 -> ピクセル
		s.y = -s.z * paramPaperPosToPxScaleYZ;		// y : 座標 -> ピクセル、反転
		s.z = 0.0f;

		Vector3 e = posEnd - myTransform.position;
		e.x = e.x * paramPaperPosToPxScaleX;		// x : 座標 -> ピクセル
		e.y = -e.z * paramPaperPosToPxScaleYZ;		// y : 座標 -> ピクセル、反転
		e.z = 0.0f;

		// 紙の回転を引く
		float rotY = this.transform.eulerAngles.y;
		s = Quaternion.Euler(0, 0, -rotY) * s;
		e = Quaternion.Euler(0, 0, -rotY) * e;

		// 並び変わったのでe-s
		Vector3 v = e-s;
		v.z = 0.0f;

		float length = v.magnitude;

		float angle = Vector3.Angle( Vector3.up, v.normalized );
		var cross = Vector3.Cross( Vector3.up, v.normalized );
		// Vector3.Angle has no sign, so the cross product's Z picks the direction: v along +X
		// gives angle 90 and cross.z -1, so rot is -90, which turns local +Y onto +X.
		float rot = angle * (cross.z > 0.0f ? 1.0f : -1.0f);
		var quat = Quaternion.Euler(0, 0, rot);

		// Width is the rotated pen width scaled by pen_scaler, so on a non-square paper stroke
		// width changes with direction.
		float wPen = Vector3.Scale ( quat * new Vector3( size, 0, 0 ), pen_scaler ).magnitude;

		Vector3 posCenter = new Vector3( paramPaperResolution * 0.5f + s.x, paramPaperResolution * 0.5f + s.y, 0.0f );

		// サイズ12にするとちょうど１ピクセルと等倍
		Vector3[] pos = new Vector3[4];
		pos[0] = new Vector3( wPen * -0.5f, 0, 0.0f );
		pos[1] = new Vector3( wPen * -0.5f, length, 0.0f );
		pos[2] = new Vector3( wPen *  0.5f, length, 0.0f );
		pos[3] = new Vector3( wPen *  0.5f, 0, 0.0f );

		for( var i=0; i<4; i++ ) {
			pos[i] = posCenter + quat*pos[i];
		}

		RenderTexture.active = texPaper;

		matPaint.mainTexture = in_texture;
		matPaint.SetPass(0);
		GL.PushMatrix();

		GL.LoadPixelMatrix(0.0f, paramPaperResolution, paramPaperResolution, 0.0f);

		GL.Begin(GL.QUADS);
		GL.Color(this.currentColor);

		// V runs from 1 - sVol on the start edge to 1 - eVol on the end edge, so the volumes
		// choose which band of the sweep texture is stretched along the stroke.
		GL.TexCoord2(0.0f, 1.0f - sVol);		GL.Vertex3( pos[0].x, pos[0].y, 0 );
		GL.TexCoord2(0.0f, 1.0f - eVol);		GL.Vertex3( pos[1].x, pos[1].y, 0 );
		GL.TexCoord2(1.0f, 1.0f - eVol);		GL.Vertex3( pos[2].x, pos[2].y, 0 );
		GL.TexCoord2(1.0f, 1.0f - sVol);		GL.Vertex3( pos[3].x, pos[3].y, 0 );
		GL.End();
		GL.PopMatrix();

		RenderTexture.active = null;
	}

	/// <summary>
	/// Stamps a texture over the whole sheet, from pixel 0 to resolution on both axes; setupPaper
	/// calls it for the base texture.
	/// </summary>
	private void paintTexture( Texture2D in_texture ) {
		if( null == texPaper )
			return;

		if( null == matPaint )
			return;

		Vector3[] pos = new Vector3[4];

		pos[0] = new Vector3( 0.0f, 0.0f, 0.0f );
		pos[1] = new Vector3( 0.0f, 1.0f, 0.0f );
		pos[2] = new Vector3( 1.0f, 1.0f, 0.0f );
		pos[3] = new Vector3( 1.0f, 0.0f, 0.0f );

		for( var i=0; i<4; i++ )
			pos[i] *= paramPaperResolution;

		RenderTexture.active = texPaper;

		matPaint.mainTexture = in_texture;
		matPaint.SetPass(0);
		GL.PushMatrix();

		GL.LoadPixelMatrix(0.0f, paramPaperResolution, paramPaperResolution, 0.0f);

		GL.Begin(GL.QUADS);
		GL.Color(this.currentColor);

		GL.TexCoord2(0.0f, 1.0f);				GL.Vertex3( pos[0].x, pos[0].y, 0 );
		GL.TexCoord2(0.0f, 0.0f);				GL.Vertex3( pos[1].x, pos[1].y, 0 );
		GL.TexCoord2(1.0f, 0.0f);				GL.Vertex3( pos[2].x, pos[2].y, 0 );
		GL.TexCoord2(1.0f, 1.0f);				GL.Vertex3( pos[3].x, pos[3].y, 0 );
		GL.End();
		GL.PopMatrix();

		RenderTexture.active = null;
	}

	//
	// collision
	//
	protected override void OnTriggerEnter( Collider collider ) {

		AddCharaFromCollider( collider );
	}

	protected void OnTriggerStay( Collider collider ) {

		// Stay also adds, so a player turned away while appearing or returning is picked up on a
		// later Stay frame once that ends.
		AddCharaFromCollider( collider );
	}

	protected void OnTriggerExit( Collider collider ) {

		// Removal here also runs for characters LateUpdate has already dropped; entries that are
		// missing are ignored.
		RemoveCharaFromCollider( collider );
	}

	/// <summary>
	/// Only colliders on the CharacterPusher layer count, and the character is taken from their
	/// CharacterPushListener.
	/// </summary>
	private void AddCharaFromCollider( Collider collider ) {

		var go = collider.gameObject;

		int layer = go.layer;

		if( layer == LayerMask.NameToLayer( "CharacterPusher" ) ) {

			var listener = go.GetComponent<CharacterPushListener>();

			var chara = listener.parentChara;

			// Rejects duplicates, dead characters and those with stageEnemyData.
			if( null == chara || charas.Contains(chara) || null != chara.stageEnemyData || chara.IsDead() )
				return;

			var player = chara as Player;

			if(player != null) {
				// アピールリアクション中とか除く
				if( player.IsAppearing || player.IsReturning ) {
					return;
				}
			}

			charas.Add( chara );
		}
	}

	private void RemoveCharaFromCollider( Collider collider ) {

		var go = collider.gameObject;

		int layer = go.layer;

		if( layer == LayerMask.NameToLayer( "CharacterPusher" ) ) {

			var listener = go.GetComponent<CharacterPushListener>();

			var chara = listener.parentChara;

			if( null == chara )
				return;

			if( !charas.Contains(chara) )
				return;

			charas.Remove( chara );
		}
	}

	public override bool IsDispInMiniMap() {

		return false;
	}

	public override bool IsDisableFlying() {
		return true;
	}

}
