/*
 * A wall door that adds visuals to WallDoorBase. It steps the "obj_line" material's texture offset
 * through a fixed frame table every Update, plays "open" and "close" animations on that child, and
 * hides the particle child while open.
 */
using UnityEngine;
using System.Xml.Schema;

//--------------------------------------------
/*
壁のオブジェクトのアニメーション込みスクリプト
 */
//--------------------------------------------

public class WallDoor:WallDoorBase {

    //UV変更用
	private Material mat;

	//アニメーション
	private Animation anim;

	//パーティクル
	private GameObject particleObj;

	/// <summary>
	/// Eight frames along v. With the texture scale of 0.125 set in Start, each frame shows one
	/// eighth of the texture.
	/// </summary>
	Vector2[] texs = {new Vector2(0.0f,0.000f),
					  new Vector2(0.0f,0.125f),
					  new Vector2(0.0f,0.250f),
					  new Vector2(0.0f,0.3725f),
					  new Vector2(0.0f,0.500f),
					  new Vector2(0.0f,0.625f),
					  new Vector2(0.0f,0.750f),
					  new Vector2(0.0f,0.875f)	};

	int offsetId;

	float timer;

	//-------------------
	//初期化
	//-------------------
	override protected void Awake() {
		base.Awake ();

		//ライン部分のオブジェクト
		var lineObj = myTransform.FindChild ("obj_line");

		// UV変更に使うもの
		mat = lineObj.GetComponent<Renderer> ().material;

		//アニメーション
		anim = lineObj.animation;
		//パーティクル
		particleObj = myTransform.FindChild ("Particle System").gameObject;

		//オブジェクトを有効にする
		SetupCollider ();
	}

	override protected void Start() {
		base.Start ();
		//横位置によって、UV位置を変える
		float x = myTransform.localScale.x;
		// The horizontal tile count follows the x scale, so a wider wall repeats the texture
		// rather than stretching it.
		mat.SetTextureScale ("_MainTex", new Vector2(x, 0.125f) );
	}

	//-------------------
	//更新
	//-------------------
	override protected void Update () {
		//基底
		base.Update ();

		// UVスクロール
		mat.SetTextureOffset("_MainTex", texs[offsetId]);
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// One frame advances per 0.05 s of 3D time. Subtracting keeps the remainder, but at most
		// one frame advances per Update.
		if(timer > 0.05f) {
			//進める
			offsetId++;
			timer -= 0.05f;
		}
		//コマの数を越えたら戻す
		if(offsetId >= texs.Length) {
			offsetId = 0;
		}
		
	}

	//とびらを空く
	public override void Open (bool withMessage) {

		// The particle effect is hidden while open and is restored, together with the collider, on
		// Close.
		particleObj.SetActive (false);

		//アニメーション再生
		if(anim != null) {
			anim.Play ("open");
		}
		//基底
		OpenImpl();

		if(withMessage)
			//SE再生
			Singleton<SoundManager>.I.Play(SoundManager.SE.wall_open, false, 0.0f);
	}
	//とびらを閉める
	public override void Close(bool withMessage) {

		particleObj.SetActive (true);

		//アニメーション再生
		if(anim != null) {
			anim.Play ("close");
		}

		//オブジェクトを有効にする
		SetupCollider ();

		CloseImpl();

		if(withMessage)
			//SE再生
			Singleton<SoundManager>.I.Play(SoundManager.SE.wall_open, false, 0.0f);

	}
}
