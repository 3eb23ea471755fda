/*
 * Draws enemies around a player onto that player. Init copies the settings. Setup collects living,
 * eligible enemies inside the search radius, applies the effect through Setup_Impl, and in a
 * synchronized co-op session broadcasts the same stage object ids from the original player. On the
 * original or standalone player, a coroutine waits repeatSec and then calls Setup again, repeating
 * while IsValid stays true. End stops the coroutine and clears IsValid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挑発のコンポーネント
/// </summary>
public class ForceTargetComponent : MonoBehaviour
{
	[SerializeField]
	private bool m_isValid;
	[SerializeField]
	private bool m_isValidForBoss = true;
	[SerializeField]
	private Player m_owner;
	[SerializeField]
	private float m_searchRadius;
	[SerializeField]
	private int m_effectId = -1;
	[SerializeField]
	private string m_voiceName = "";
	/// <summary>
	/// Enemies affected by the latest Setup_Impl; IsTarget answers from this list.
	/// </summary>
	[SerializeField]
	private List<Character> m_insideEnemies = new List<Character>();

	private float m_repeatSec;
	private float m_repeatTimer;

	private bool m_playVoice = true;

	private Coroutine WaitRepeatCoroutine;

	public bool IsValid
	{
		get{ return m_isValid; }
		private set{ m_isValid = value; }
	}

	public void Init(Player owner, PassiveSkill.ForceTargetComponentParam param)
	{
		m_owner = owner;
		m_isValidForBoss= param.isValidForBoss;
		m_effectId		= param.effectId;
		m_searchRadius	= param.radius;
		m_repeatSec		= param.repeatSec;
		m_playVoice		= param.playVoice;
		if( m_playVoice ){
			m_voiceName		= GetVoiceName( owner.unit.Card.cardId );
		}
	}

	public void Setup()
	{
		m_owner.SetupForceTargetComponent();

		List<Character> characterList = Singleton<CharacterManager>.I.GetEnemies();
		List<int> idList = new List<int>();
		for( int i = 0; i < characterList.Count; i++ )
		{
			Character target = characterList[i];
			if( this.IsTargetable(target) )
			{
				if( this.m_owner.IsInsideRadius( target, this.m_searchRadius, 360 ) )
				{
					idList.Add( Singleton<StageManager>.I.GetStageObjectId(target) );
				}
			}
		}

		Setup_Impl( idList );

		if ( CoopManager.IsSynchronize && m_owner.IsOriginal )
		{
			Coop_Model_ForceTargetComponent packet		= new Coop_Model_ForceTargetComponent();
			packet.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId(m_owner);
			packet.targetEnemyIds	= idList;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ForceTargetComponent>(packet);	
		}

		if (m_owner.IsOriginal || m_owner.IsStandalone) {
			if (m_repeatSec > 0) {
				// The repeat coroutine is started only on the original or standalone player.
				WaitRepeatCoroutine = StartCoroutine (WaitRepeat ());
			}
				
		}
	}

	private IEnumerator WaitRepeat()
	{
		m_repeatTimer = m_repeatSec;
		// One frame passes before the countdown starts.
		yield return null;

		while(IsValid && m_repeatTimer > 0f)
		{
			// DeltaTime3D is subtracted each frame, so with repeatSec 5 the re-run comes after
			// about 5 seconds of that time.
			m_repeatTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			yield return null;
		}

		// End sets IsValid to false, which also lets a pending wait finish without re-running
		// Setup.
		if (IsValid)
		{
			Setup();
		}
	}

	public void Setup_Impl( List<int> ids )
	{
		if( Singleton<SoundManager>.IsValid() && m_playVoice ){
			Singleton<SoundManager>.I.PlaySplitSE( m_voiceName, false, 0.0f, false, false, -1 );
		}

		// Effect ids of zero or below play nothing.
		if( 0 < m_effectId ){
			m_owner.PlayEffect( m_effectId, m_owner.name, Vector3.zero );			
		}

		// The list is rebuilt on each call, so enemies that left the radius or died drop out.
		m_insideEnemies.Clear();
		for( int i = 0; i < ids.Count; i++ )
		{
			Character target = Singleton<StageManager>.I.GetStageObject( ids[i] ) as Character;
			// Ids are resolved and checked again here, because an object may be gone, dead or not
			// a Character.
			if( !this.IsTargetable(target) )
			{
				continue;
			}

			// A hate entry is added only once per enemy; an existing entry keeps its values.
			if( target.ContainsHateMap( m_owner ) == false )
			{
				target.HateMap.Add( new Character.HateWrapper( m_owner, new Hate{
					Accumulation	= (1f),
					Volatilization	= (0f)
				}));
			}

			m_insideEnemies.Add( target );
		}

		IsValid = true;
	}

	public static string GetVoiceName(int cardId)
	{
		// Rounds the card id down to a multiple of ten: 12345 becomes 12340.
		int unitId = cardId - (cardId % 10);
		return SoundManager.GetSeName(unitId) + "_ps132";
	}

	private bool IsTargetable( Character target )
	{
		if( target == null || target.IsDead() )
		{
			return false;
		}

		// Bosses are skipped only when m_isValidForBoss is false.
		if( !this.m_isValidForBoss && target.IsBossMonster )
		{
			return false;
		}

		return true;
	}

	public bool IsTarget( Character target )
	{
		return m_insideEnemies.Contains( target );
	}

	public void End()
	{
		if( WaitRepeatCoroutine != null ){
			StopCoroutine( WaitRepeatCoroutine );
		}
		IsValid	= false;
	}
}
