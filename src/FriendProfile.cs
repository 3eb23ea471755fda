/*
 * Fills a friend profile panel from a Friend.FriendInfo: text labels, the mutual-follow marker,
 * the cheer button's state and a six-axis radar chart. Setup runs everything. IconCreate maps six
 * percentage scores onto hexagon directions and tweens one icon per axis toward its point.
 * GraphCreate runs on each tween update of the first icon and rebuilds a fan-shaped mesh from the
 * icons' current local positions, so the filled shape grows with the animation. The read-only
 * properties expose the panel's button objects.
 */
using UnityEngine;

public class FriendProfile : MonoBehaviour
{	
	[SerializeField] private UILabel m_TextName;    //  名前
	[SerializeField] private UILabel m_TextLevel;	// Lv
	[SerializeField] private UILabel m_TextHP;      // HP
	[SerializeField] private UILabel m_TextAttak;   // アタック
	[SerializeField] private UILabel m_TextMessage; // メッセージ.
	[SerializeField] private UILabel m_TextSendMessage; // メッセージ送信.

	[SerializeField] private GameObject m_FollowMutual; //フォロー関係の処理.

	//声援　メッセージ画面閉じる　メッセージ　フォロー解除
	[SerializeField] private GameObject m_ProfileCheer;
	[SerializeField] private GameObject m_ProfileClose;
	[SerializeField] private GameObject m_ProfileMessage;
	[SerializeField] private GameObject m_ProfileRemoveFollow;

	// メッセージボックスの画面とボタン生成.
	[SerializeField] private GameObject m_ProfileMessageBox;
	[SerializeField] private GameObject m_ProfileBoxClose;
	[SerializeField] private GameObject m_ProfileBoxTransmission;

	// アイコンから要素作る.
	[SerializeField] private GameObject[] m_Icon;           // アイコン.
	/// <summary>
	/// These buffers hold the target X and Y of each of the six icons. They must have at least six
	/// entries and are overwritten on every Setup.
	/// </summary>
	[SerializeField] private float[] m_ScoreXmax;	// 最大距離X
	[SerializeField] private float[] m_ScoreYmax;	// 最大距離Y
	[SerializeField] private GameObject m_Graph;			// グラフ
	/// <summary>
	/// A score of 100 puts an icon this many local units from the centre.
	/// </summary>
	private float num = 1.3f;	// 中心から最大距離を定数で入れておく
	
	public GameObject ProfileCheer{ get { return m_ProfileCheer; } }
	public GameObject ProfileClose{ get { return m_ProfileClose; } }
	public GameObject ProfileMessage{ get { return m_ProfileMessage; } }
	public GameObject ProfileRemoveFollow{ get { return m_ProfileRemoveFollow; } }

	public GameObject ProfilerMessageBox{ get { return m_ProfileMessageBox; } }
	public GameObject ProfileBoxClose{ get { return m_ProfileBoxClose; } }
	public GameObject ProfileBoxTransmission{ get { return m_ProfileBoxTransmission; } }
	
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	public void Setup(Friend.FriendInfo info){

		TextCreate (info);

		ObjCreate (info);

		IconCreate (info);

		//白のままだと文字が見えないため黒にする
		m_TextSendMessage.color = new Color (0f, 0f, 0f);

	}

	//アイコン系の作成.
	private void IconCreate(Friend.FriendInfo info){

		// Scores are divided by 100, so 100 maps to the full radius num and 50 maps to half of it.
		float anime = info.anime/100f;
		float bunkei = info.bunkei/100f;
		float rikei = info.rikei/100f;
		float seikatsu = info.seikatsu/100f;
		float sports = info.sports/100f;
		float geinou = info.geinou/100f;

		//中心から最大距離まで
		//各座標にこれx軸とy軸に
		float tikaku = 0.5f * num * Mathf.Sqrt (3);  //内角30度なので根号を使う
		float beveru = 0.5f * num;
		m_ScoreXmax [0] = 0;
		m_ScoreYmax [0] = num * anime;
		// For example, a bunkei score of 80 gives the point (1.126*0.8, 0.65*0.8), about (0.90,
		// 0.52).
		m_ScoreXmax [1] = tikaku * bunkei;
		m_ScoreYmax [1] = beveru * bunkei;
		m_ScoreXmax [2] = tikaku * rikei;
		m_ScoreYmax [2] = - beveru * rikei;
		m_ScoreXmax [3] = 0;
		m_ScoreYmax [3] = - num * seikatsu;
		m_ScoreXmax [4] = - tikaku * sports;
		m_ScoreYmax [4] = - beveru * sports;
		m_ScoreXmax [5] = - tikaku * geinou;
		m_ScoreYmax [5] = beveru * geinou;

		//for anime
		for (int i = 0; i < 6; i++) {

			float posX = m_ScoreXmax [i];
			float posY = m_ScoreYmax [i];

			// Only icon 0's tween names GraphCreate as its update callback. All six tweens start
			// together with the same duration and ease, so one update hook is enough to redraw the
			// shape.
			iTween.MoveTo (m_Icon[i], iTween.Hash (
				"x", posX,
				"y", posY,
				"islocal", true,    //ローカルの値として受け渡しする
				"time", 1f,
				"onupdate", (i==0) ? "GraphCreate" : string.Empty,
				"onupdatetarget", gameObject,
				"easetype", iTween.EaseType.easeOutQuad
			));
		}

	}

	private void TextCreate(Friend.FriendInfo info){
		m_TextName.text = info.name;
		m_TextLevel.text = "Lv." + info.user_level.ToString();
		m_TextHP.text = "HP:" + info.lerder_chara_hp.ToString();
		m_TextAttak.text = "Atack:" + info.lerder_chara_attack.ToString();
		m_TextMessage.text = info.message;

	}

	private void ObjCreate(Friend.FriendInfo info){
		// Any value other than 1 hides the marker.
		if (info.follow_mutual == 1) {
			m_FollowMutual.SetActive (true);
		}else{
			m_FollowMutual.SetActive (false);
		}

		//声援可能でないとき
		if(info.cheerable_check == 0){
			//声援ボタンを機能しなくする
			ButtonSetup();
		}



	}

	// コライダー.
	private void ButtonSetup()
	{
		// ボックスコライダー.
		m_ProfileCheer.GetComponent<BoxCollider> ().enabled = false;

		// Both the collider and the UIButton are disabled so the button gets no input. The first
		// child UISprite is then tinted grey to show the button is inactive.
		m_ProfileCheer.GetComponent<UIButton> ().enabled = false;
		//声援ボタンをグレーにする
		m_ProfileCheer.GetComponentInChildren<UISprite> ().color = new Color (0.5f, 0.5f, 0.5f, 1);
	}

	// グラフを毎回描いていく.
	void GraphCreate()
	{
		// Unity's MeshFilter.mesh returns the filter's own instance. Clearing it first lets a new
		// vertex array be assigned without clashing with the old triangle indices.
		Mesh mesh = m_Graph.GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		// Vertex 0 is the chart centre and vertices 1 to 6 are the icons' current positions in
		// axis order. Axes 0 and 3 take x as 0 because those icons only move vertically.
		mesh.vertices = new Vector3[] {
			Vector3.zero,

			//m_Icon的要素からローカル座標で格納.
			new Vector3(0f, m_Icon[0].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[1].gameObject.transform.localPosition.x, m_Icon[1].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[2].gameObject.transform.localPosition.x, m_Icon[2].gameObject.transform.localPosition.y),
			new Vector3(0f, m_Icon[3].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[4].gameObject.transform.localPosition.x, m_Icon[4].gameObject.transform.localPosition.y),
			new Vector3(m_Icon[5].gameObject.transform.localPosition.x, m_Icon[5].gameObject.transform.localPosition.y)
		};

		mesh.colors = new Color[]
		{
			Color.white,Color.white,Color.white,Color.white,Color.white,Color.white,Color.white
		};

		mesh.uv = new Vector2[]
		{
			Vector2.zero,Vector2.one,Vector2.one,Vector2.one,Vector2.one,Vector2.one,Vector2.one
		};

		// Six triangles fan out from the centre, each joining two neighbouring axes in the
		// clockwise order. The last triangle closes the hexagon back to vertex 1.
		mesh.triangles = new int[]
		{
			0,1,2,
			0,2,3,
			0,3,4,
			0,4,5,
			0,5,6,
			0,6,1
		};

	}

	public enum place
	{
		FOLLOW,
		MESSAGE,
	}

}
