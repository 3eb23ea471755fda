/*
 * Shows a timed stage caption, and on normal stages a floor counter of current and total floor
 * built from digit widgets, then fades it out and calls the completion callback. Open stores the
 * text and callback and runs OpenImp as a coroutine on InGameManager. OpenImp picks one of three
 * cases. If the caption is suppressed, it closes at once. On a normal stage it builds two digit
 * objects each for the current and total floor. On infinite or event-tower stages it shows a
 * larger caption for two seconds with no floor row. Two iTween value tweens follow, a hold and a
 * 0.5 s fade, each awaited through a counter. updateFloor lays out the digits and separators and
 * centres the row, and Close destroys the digit objects and fires the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UI_InGameStageCaption : MonoBehaviour
{
	[SerializeField]
	GameObject rootObj;

	[SerializeField]
	UILabel labelCaption;

	[SerializeField]
	exSpriteBorder spriteFrameBorder;

	[SerializeField]
	public GameObject objFloorRoot;

	[SerializeField]
	public GameObject objFloorNums;

	[SerializeField]
	exSprite spriteFloorSlash;

	[SerializeField]
	exSprite spriteFloorUnit;

	[SerializeField]
	exSprite spriteValueHeader;

	[SerializeField]
	exSprite spriteTotalValueHeader;

	[HideInInspector]
	public Action onComplete;
	/// <summary>
	/// Two digit widgets per list, created by OpenImp on normal stages and destroyed by Close.
	/// </summary>
	List<UI_InGameTimeAttackRemainTimeNum> 	m_nowFloorNums	= new List<UI_InGameTimeAttackRemainTimeNum>();
	List<UI_InGameTimeAttackRemainTimeNum> 	m_totalFloorNums	= new List<UI_InGameTimeAttackRemainTimeNum>();
	string caption = string.Empty;
	/// <summary>
	/// Alpha that updateFloor gives every floor sprite and digit; the fade tween drives it from 1
	/// to 0.
	/// </summary>
	float floor_alpha = 1.0f;

	public void Close()
	{
		foreach (UI_InGameTimeAttackRemainTimeNum v in m_nowFloorNums)
		{
			GameObject.Destroy(v.gameObject);
		}
		// Clearing after destroying means a later updateFloor or Close finds no digits to touch.
		m_nowFloorNums.Clear();
		
		foreach (UI_InGameTimeAttackRemainTimeNum v in m_totalFloorNums)
		{
			GameObject.Destroy(v.gameObject);
		}
		m_totalFloorNums.Clear();

		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void Open(string in_caption, Action inOnComplete)
	{
		onComplete = inOnComplete;
		caption = in_caption;
		// The coroutine runs on InGameManager, so it depends on that object staying active rather
		// than this one.
		Singleton<InGameManager>.I.StartCoroutine(OpenImp());
	}

	private IEnumerator OpenImp()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		int iTweenWait = 0;
		float captionTime = 1.0f;
		// When suppressed, no yield is reached, so Close and onComplete run synchronously inside
		// the StartCoroutine call, before Open returns.
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop)
		{
			rootObj.gameObject.SetActive(false);
		}
		else if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			rootObj.gameObject.SetActive(false);
		}
		else
		{
			if (!Singleton<InGameManager>.I.IsInfinite
				&& !Singleton<InGameManager>.I.IsEventTower)
			{
				rootObj.gameObject.SetActive(true);
				Vector3 posRoot = rootObj.gameObject.transform.localPosition;
				rootObj.gameObject.transform.localPosition = new Vector3(posRoot.x, -0.5f * Singleton<InGameManager>.I.InGameUI.panelHeight, posRoot.z);

				float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;

				// The frame spans twice the panel width, truncated to a whole number.
				spriteFrameBorder.width = (float)((int)(panelWidth * 2));
				spriteFrameBorder.color = new Color(1, 1, 1, 0.65f);

				floor_alpha = 1.0f;
				m_nowFloorNums.Clear();
				{
					for (int iFor=0;iFor<2;++iFor)
					{
						// Each digit is instantiated under objFloorNums, opened with an empty
						// callback and hidden until updateFloor decides to show it.
						GameObject genObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
						genObj.transform.parent = objFloorNums.transform;
						genObj.transform.localPosition = Vector3.zero;
						genObj.transform.localScale = Vector3.one;
						UI_InGameTimeAttackRemainTimeNum newNumObj = genObj.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
						newNumObj.Open(delegate() { });
						newNumObj.gameObject.SetActive(false);
						m_nowFloorNums.Add(newNumObj);
					}
				}

				m_totalFloorNums.Clear();
				{
					for (int iFor=0;iFor<2;++iFor)
					{
						GameObject genObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
						genObj.transform.parent = objFloorNums.transform;
						genObj.transform.localPosition = Vector3.zero;
						genObj.transform.localScale = Vector3.one;
						UI_InGameTimeAttackRemainTimeNum newNumObj = genObj.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
						newNumObj.Open(delegate() { });
						newNumObj.gameObject.SetActive(false);
						m_totalFloorNums.Add(newNumObj);
					}
				}

				if(!string.IsNullOrEmpty(caption)){
					labelCaption.gameObject.SetActive(true);
					labelCaption.text = caption;
				}
				else{	
					// Without a caption, the label is hidden and the floor row moves to y 0 to
					// take its place.
					labelCaption.text = string.Empty;
					labelCaption.gameObject.SetActive(false);
					Vector3 tmpPos = objFloorRoot.transform.localPosition;
					objFloorRoot.transform.localPosition = new Vector3(tmpPos.x, 0.0f, tmpPos.z);
				}

				updateFloor();
			}
			else
			{
				rootObj.gameObject.SetActive(true);
				Vector3 posRoot = rootObj.gameObject.transform.localPosition;
				rootObj.gameObject.transform.localPosition = new Vector3(posRoot.x, -0.5f * Singleton<InGameManager>.I.InGameUI.panelHeight, posRoot.z);
				float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
				spriteFrameBorder.width = (float)((int)(panelWidth * 2));
				spriteFrameBorder.height = 180.0f;
				spriteFrameBorder.color=new Color(1,1,1,0.65f);
				floor_alpha=1.0f;
				// The floor row is hidden on these stages, though updateFloor still lays it out.
				objFloorRoot.SetActive(false);
				
				if(!string.IsNullOrEmpty(caption)){
					labelCaption.gameObject.SetActive(true);
					labelCaption.transform.localPosition = Vector3.zero;
					labelCaption.fontSize = 40;
					labelCaption.text = caption;
				}else{		
					labelCaption.text = string.Empty;
					labelCaption.gameObject.SetActive(false);
				}
				updateFloor();

				captionTime = 2.0f;
			}

			// 完全に表示するまで待つ
			iTweenWait = 1;
			// The tweened value is ignored, so this acts as a captionTime-second timer that
			// refreshes the floor numbers every update; oncomplete decrements iTweenWait, which
			// the loop below polls at the end of each frame.
			iTween.ValueTo(this.gameObject, iTween.Hash(
					"from", 1.0f,
					"to", 0.0f,
					"time", captionTime,
					"easetype", iTween.EaseType.easeInQuad,
					"onupdate", (iTween.OnUpdateDelegate)(value => {
				 		updateFloor();
					}),
					"oncomplete", (Action<Vector3>)(v =>
					{
						--iTweenWait;
					})
				));

			while (iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}

			// ゆっくりフェードアウトします
			iTweenWait = 1;
			// The value goes from 1 to 0 over 0.5 s; the border's alpha is scaled by 0.65, so it
			// starts at the 0.65 set earlier and ends at 0.
			iTween.ValueTo(this.gameObject, iTween.Hash(
					"from", 1.0f,
					"to", 0.0f,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeInQuad,
					"onupdate", (iTween.OnUpdateDelegate)(value => {
				 		Color col = spriteFrameBorder.color;
						col.a = value * 0.65f;
						spriteFrameBorder.color = col;

						col = labelCaption.color;
						col.a = value;
						labelCaption.color = col;
						
						col = labelCaption.effectColor;
						col.a = value;
						labelCaption.effectColor = col;

						floor_alpha = value;
						updateFloor();
					}),
					"oncomplete", (Action<Vector3>)(v =>
					{
						--iTweenWait;
					})
				));

			while (iTweenWait>0)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		// Reached after both tweens finish, or immediately when the caption was suppressed.
		Close();
	}

	void updateFloor()
	{
		Color col = new Color(1, 1, 1, floor_alpha);

		int floor_sd = 0;
		int floor_total_sd=0;

		Vector3 pos = new Vector3(0, 0, 0);

		int floorlv = Singleton<InGameManager>.I.TowerAttackFloorLevel;
		int bunb = 0;
		int cur = 1;
		int getketa;
		int i;
		// Counts the digits of the current floor, capped at the widget count: 12 gives 2, 345 is
		// capped at 2, and 0 breaks at once and is raised to 1 below so a single "0" is drawn.
		for (i = 0; i < m_nowFloorNums.Count; ++i)
		{
			getketa = floorlv;
			if (floor_sd > 0)
			{
				getketa /= cur;
			}
			if (getketa <= 0)
			{
				break;
			}
			cur *= 10;
			++floor_sd;
		}
		if (floor_sd < 1)
		{
			floor_sd = 1;
		}

		// Basement mode shows a prefix sprite before the digits and shifts the running x by 50.
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTowerAttackBasementMode)
		{
			spriteValueHeader.gameObject.SetActive(true);

			Vector3 spos = spriteValueHeader.transform.localPosition;
			spriteValueHeader.color = col;
			spriteValueHeader.transform.localPosition = new Vector3(pos.x, spos.y, spos.z);
			pos.x += 50;
		}
		else
		{
			spriteValueHeader.gameObject.SetActive(false);
		}

		UI_InGameTimeAttackRemainTimeNum num;
		// Current-floor digits are drawn larger (1.25) and higher (y 3) than the total digits
		// (0.7, y −7).
		float size = 1.25f;
		cur = 1;

		for (i = 0; i < m_nowFloorNums.Count; ++i)
		{
			num = m_nowFloorNums[i];
			if (floor_sd > bunb)
			{
				
				getketa = floorlv;
				if (bunb > 0)
				{
					getketa /= cur;
				}
				// Extracts the digit at position bunb as floorlv / 10^bunb % 10; for 12 that gives
				// 2 at bunb 0 and 1 at bunb 1.
				getketa %= 10;

				num.SetNum(getketa);
				num.gameObject.SetActive(true);
				num.SetColor(col);
				num.transform.localScale = new Vector3(size, size, 1);
				// The x offset shrinks as bunb grows, counted from the running position pos.x.
				num.transform.localPosition = new Vector3(pos.x + (30 * (floor_sd - bunb)), 3, 0);

				if (bunb == 0)
				{
					Vector3 npos = num.transform.localPosition;
					pos.x = npos.x + 25;
				}
			}
			else
			{
				num.gameObject.SetActive(false);
			}
			cur *= 10;
			++bunb;
		}

		Vector3 tpos;
		Vector3 apos;


		// The slash sits at the running x reached after the current-floor digits.
		tpos = spriteFloorSlash.transform.localPosition;
		spriteFloorSlash.color = col;
		spriteFloorSlash.transform.localPosition = new Vector3(pos.x, tpos.y, tpos.z);


		pos.x += 10;


		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTowerAttackBasementMode)
		{
			pos.x += 10;
			spriteTotalValueHeader.gameObject.SetActive(true);
			spriteTotalValueHeader.color = col;
			apos = spriteTotalValueHeader.transform.localPosition;
			spriteTotalValueHeader.transform.localPosition = new Vector3(pos.x, apos.y, apos.z);
			pos.x += 9;
		}
		else
		{
			spriteTotalValueHeader.gameObject.SetActive(false);
		}
		
		
		
		int floorTotallv = Singleton<InGameManager>.I.TowerAttackFloorLevelTotal;
		bunb = 0;
		cur = 1;


		// The same digit count as above, applied to the total floor level.
		for (i = 0; i < m_nowFloorNums.Count; ++i)
		{
			getketa = floorTotallv;
			if (floor_total_sd > 0)
			{
				getketa /= cur;
			}
			if (getketa <= 0)
			{
				break;
			}
			cur *= 10;
			++floor_total_sd;
		}
		if (floor_total_sd < 1)
		{
			floor_total_sd = 1;
		}
		size = 0.7f;
		cur = 1;
		
		foreach (UI_InGameTimeAttackRemainTimeNum tmpNum in m_totalFloorNums)
		{
			num = tmpNum;
			if (floor_total_sd > bunb)
			{				
				getketa = floorTotallv;
				if (bunb > 0)
				{
					getketa /= cur;
				}
				getketa %= 10;

				num.SetNum(getketa);
				num.gameObject.SetActive(true);
				num.SetColor(col);
				num.transform.localScale = new Vector3(size, size, 1);
				num.transform.localPosition = new Vector3(pos.x + (30 * (floor_total_sd - bunb)), -7, 0);

				if (bunb == 0)
				{
					pos.x = num.transform.localPosition.x + 15;
				}
			}
			else
			{
				num.gameObject.SetActive(false);
			}
			cur *= 10;
			++bunb;
		}		
		
		// The trailing unit sprite is placed only outside basement mode; in basement mode it is
		// hidden.
		if (!Singleton<InGameManager>.IsValid() || !Singleton<InGameManager>.I.IsTowerAttackBasementMode)
		{
			tpos = spriteFloorUnit.transform.localPosition;
			spriteFloorUnit.color = col;
			spriteFloorUnit.transform.localPosition = new Vector3(pos.x, tpos.y, tpos.z);
			pos.x += 10;
		}
		else
		{
			spriteFloorUnit.gameObject.SetActive(false);
		}

		Vector3 rPos = objFloorRoot.transform.localPosition;
		Vector3 rSize = objFloorRoot.transform.localScale;
		// Centres the row by shifting it left by half its final width times the root's x scale;
		// for example, pos.x 200 at scale 1 puts the root at x −100.
		objFloorRoot.transform.localPosition = new Vector3(-(pos.x * 0.5f * rSize.x), rPos.y, rPos.z);
	}
}
