/*
 * A jump pad that launches the entering player and living helpers in an arc to a single landing
 * point, the stage event whose ID follows its own. Start aims its yaw and pitch at that point.
 * OnPlayerEnter puts the occupants into a standby state and records them, and Jump moves them into
 * the jump state and releases the slots. The flight coroutine sets actionStatus back to Wait on
 * landing. An optional quest string configures the wait time exposed by JumpWaitTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ジャンプワープ.
/// </summary>
public class JumpWarp : MoveWarp
{
	const float JUMP_WAIT_TIME = 0.0f;

	public enum Status
	{
		Wait = 0,		//待機状態.
		Jump,			//ジャンプ中.
	}

	//外部から設定されるステータス.
	[SerializeField]
	Config m_config = new Config();

	public Status actionStatus;

	public StageEvent shootPoint;

	public Transform axisX;
	public Transform axisY;

	public float JumpWaitTime { get { return m_config.waitTime; } }

	/// <summary>
	/// 起動.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		axisY = SearchTransform("rot", false);
		axisX = SearchTransform("humanCannonRot", false);
	}

	protected override void Start()
	{
		base.Start();

		// A negative EventID leaves the pad unaimed and its landing point null.
		if (EventID < 0) { return; }

		shootPoint = Singleton<StageManager>.I.GetStageEvent(EventID + 1);
		if (shootPoint == null)
		{
			//失敗.
			return;
		}
		Vector3 endPosition = shootPoint.myTransform.position;
		axisY.rotation = LookRotation(endPosition - myTransform.position);
		// Pitch comes from CalcXRotation, which is steeper for closer landing points.
		axisX.localRotation = CalcXRotation(myTransform.position, endPosition);
		actionStatus = Status.Wait;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		// Without a variable string the serialized m_config is kept.
		if(data.generateData == null || string.IsNullOrEmpty(data.generateData.variable))
		{
			return;
		}

		m_config = Config.Parse(data.generateData.variable);
	}
	
	public void Jump()
	{
		// A pad already in Jump ignores further calls until a flight coroutine finishes.
		if (actionStatus != Status.Wait)
		{
			return;
		}

		actionStatus = Status.Jump;
		Singleton<SoundManager>.I.Play(SoundManager.SE.jump_warp, false, 0.0f);
		if (m_target != null)
		{
			CharacterStateJumpWarp newBoundState = new CharacterStateJumpWarp(m_target, this);
			m_target.StateContext.SetState(newBoundState);
		}

		foreach (Character chara in m_helpers)
		{
			if (chara != null && chara.IsAlive())
			{
				CharacterStateJumpWarp newBoundState = new CharacterStateJumpWarp(chara, this);
				chara.StateContext.SetState(newBoundState);
			}
		}

		m_target = null;
		ClearHelper();
	}

	protected override void OnPlayerEnter(Character player)
	{
		m_target = player;

		CharacterStateStandbyJumpWarp standbyState = new CharacterStateStandbyJumpWarp(m_target, this);
		m_target.StateContext.SetState(standbyState);

		int count = 0;
		foreach (Character chara in Singleton<CharacterManager>.I.helpers)
		{
			if (chara != null && chara.IsAlive())
			{
				CharacterStateStandbyJumpWarp s = new CharacterStateStandbyJumpWarp(chara, this);
				chara.StateContext.SetState(s);
				chara.OnStartMoveWarp();
				m_helpers[count] = chara;
				++count;
			}
		}
	}

	/// <summary>
	/// targetIndex is not used; every character flies to shootPoint.
	/// </summary>
	protected override IEnumerator ShootCharacter_Impl(Character chara, int targetIndex)
	{
		var startPosition = myTransform.position;
		var endPosition = shootPoint.myTransform.position;
		float distance = Vector3.Distance(startPosition, endPosition);
		float maxHeight = distance / 2.0f;

		float warpTimer = 0.0f;
		// Speed is 12 units per second and the arc peaks at half the distance, e.g. 12 units gives
		// T = 1 s and a 6 unit apex; y stays at least 0.3.
		float T = distance / 12.0f;
		chara.TargetRotate = LookRotation(endPosition - startPosition);
		while (warpTimer < T)
		{
			warpTimer += Singleton<TimeManager>.I.DeltaTime3D;

			Vector3 nextPosition = Vector3.Lerp(startPosition, endPosition, warpTimer / T);
			if (Singleton<CharacterManager>.I.IsHelper(chara))
			{
				//プレイヤーと重ならない様にちょっとずらしている.
				nextPosition += -0.5f * chara.myTransform.forward;
			}
			nextPosition.y = Mathf.Max(maxHeight * Mathf.Sin(warpTimer / T * Mathf.PI), 0.3f);
			chara.myTransform.position = nextPosition;

			if (warpTimer > T - 0.2f)
			{
				PrepareGround(chara);
			}
			yield return null;
		}

		OnGround(chara);

		// Reset per finished flight, so the first landing re-enables Jump.
		actionStatus = Status.Wait;
	}

	/// <summary>
	/// 設定用クラス.
	/// 
	/// "wait:2|"
	/// </summary>
	[Serializable]
	private class Config
	{
		public float				waitTime;

		/// <summary>
		/// For "wait:2|", splitting on '|' gives "wait:2" and an empty string. The empty part has
		/// one field and is skipped, while the first sets waitTime to 2. Unknown keys are ignored.
		/// </summary>
		public static Config Parse(string text)
		{
			Config ret = new Config();

			string[] texts = text.Split('|');
			foreach (string s in texts)
			{
				string[] content = s.Split(':');
				if (content.Length != 2)
				{
					continue;
				}

				switch (content[0])
				{
					case "wait": TryParse(content[1], ref ret.waitTime); break;
				}
			}

			return ret;
		}

		/// <summary>
		/// パース
		/// </summary>
		private static bool TryParse(string s, ref float val)
		{
			float i = 0;
			// On a parse failure val is left unchanged, so a bad wait value keeps the default 0.
			if (float.TryParse(s, out i))
			{
				val = i;
				return true;
			}

			return false;
		}
	}
}
