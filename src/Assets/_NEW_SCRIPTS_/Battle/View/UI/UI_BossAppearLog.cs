/*
 * Slides a line of log text in from the left or right edge of its parent panel to the horizontal
 * centre. Its state follows the tween's start and end through iTween's named callbacks.
 */
using UnityEngine;

public class UI_BossAppearLog : MonoBehaviour {

	public enum State{
		AppearWait,	//登場待ち
		Appear,	//登場
		Idle	//待機
	}

	public const float hight = 32.0f;

	[SerializeField]
	private UISprite bg;

	[SerializeField]
	private UILabel label;

	private Vector3 endPos;

	public UIPanel parentPanel;

	public State state;

	// Use this for initialization
	void Start () {
	
	}


	public void Appear(string text, float delay, float y, bool isRight){
		label.text = text;
		bg.width = (int)label.width;

		// The start x lies just outside the panel: a panel width of 640 and a label width of 200
		// give ±(320 + 100) = ±420.
		transform.localPosition = new Vector3((isRight ? 1.0f : -1.0f) * ((float)parentPanel.width / 2.0f + label.width / 2), (float)y, 0.0f);
		endPos = new Vector3( 0.0f, (float)y, 0.0f);

		iTween.MoveTo(gameObject, iTween.Hash("position", endPos, "islocal", true, "time", 0.5f, "delay", delay, "onstart", "OnStartAppear", "oncomplete", "OnCompleteMove")); 
	}

	private void OnStartAppear(){
		state = State.Appear;
	}

	private void OnCompleteMove(){
		state = State.Idle;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
