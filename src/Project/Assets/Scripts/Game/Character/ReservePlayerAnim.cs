/*
 * Builds and drives a secondary player model parented under another player. It loads the prefab
 * for a reserve player's card, hides equipment parts by weapon type and puts a ModelRendererUnit
 * over the skinned meshes. CreatePlayerObject must run first, since the other members use the
 * object, animation and transform cache it sets. CreateWeapon then builds the weapon once, and the
 * animation, renderer and effect methods show, hide and decorate the model. RevengeAttack tracks a
 * timed counterattack window that plays an attack action on tap or when its timer runs out.
 */
using UnityEngine;

public class ReservePlayerAnim
{
	public ReservePlayerAnim()
	{
	}

	// 選民を作る
	public void CreatePlayerObject( Player parentPlayer , Player reservePlayer )
	{
		//-----------------
		// カードモデル
		//-----------------
		int cardId = -1;
		if( reservePlayer.unit != null )
		{
			// cardId stays -1 when the reserve player has no unit.
			cardId = reservePlayer.unit.Card.GetModelId();
		}
		m_parentPlayer = parentPlayer;

		if( reservePlayer.EquipWeapon != null )
		{
			// weaponType is set only here, and CreateWeapon relies on it.
			weaponType = reservePlayer.EquipWeapon.type;
		}

		// インゲーム用
		Object prefab = Singleton<CharacterManager>.I.LoadPlayerPrefab( cardId , CardModel.Param.JobStyleScene.InGame );
		// The clone sits at the parent's origin with no rotation until SetPosAndRotate moves it.
		playerObject = Object.Instantiate( prefab ) as GameObject;

		playerObject.transform.parent = parentPlayer.myTransform;
		playerObject.transform.localPosition = Vector3.zero;
		playerObject.transform.localRotation = Quaternion.identity;
		transformCache = new TransformCache( playerObject.transform );

		animation = playerObject.GetComponent<Animation>();

		// ランサー対応
		// 選民に合わせて装備を無効化する
		if( reservePlayer.EquipWeapon != null )
		{
			if( reservePlayer.EquipWeapon.type == Refer.WeaponType.RiderLance )
			{
				// Hides every child whose name contains "_d", inactive children included.
				SetActiveTransform( "_d" , false );
			}
			// 女神候補に無い物も一応いれておく
			else if( reservePlayer.EquipWeapon.type == Refer.WeaponType.Orb )
			{
				SetActiveTransform( "_m" , false );
			}
		}

		//--------------------------
		// 表示切替機能の作成
		//--------------------------
		SkinnedMeshRenderer[] renderers = playerObject.GetComponentsInChildren<SkinnedMeshRenderer>( true );

		// Runs before the rename below because Setup parses renderer names; with the suffix
		// appended, "head2_ignore_stealth" would fail the numeric parse and be skipped.
		modelRendererUnit.Setup( renderers );

		//----------------------
		// ステルス対応
		// モデルに名前をつけておく
		//----------------------
		for( int i = 0; i < Util.Size( renderers ); ++i )
		{
			renderers[i].gameObject.name = renderers[i].gameObject.name + "_ignore_stealth";
		}

		//----------------
		// シェーダー変更
		//----------------
		CharacterUtility.CheckShader( playerObject );

		// Kept for PlayVoice.
		this.cardId = cardId;
	}

	// 武器の作成
	public void CreateWeapon( WeaponModel.Param param )
	{
		//-----------------
		// 武器
		//-----------------
		if( weapon == null )
		{
			// 武器
			weapon = new Weapon();
			// The weapon is built only once; later calls are ignored whatever param they pass.
			weapon.type = weaponType;

			// パラメータがあれば使用する
			if( param != null && 0 < param.weaponId )
			{
				weapon.SetupParameter( param );
			}
			else
			{
				// Falls back to the default weapon for the type when param is null or its weaponId
				// isn't positive.
				weapon.SetupModel( WeaponModel.GetDefaultWeapon( weaponType ).weaponId , -1 );
			}

			weapon.SetupWeapon( transformCache , playerObject.layer );
		}
	}

	// 特殊武器の再生
	void PlayEffectWeapon()
	{
		if( weapon == null )
		{
			return;
		}

		// The parent player's charge-attack status chooses the effect; without an enabled status
		// the info is cleared and the plain weapon is left as it is.
		var info = m_parentPlayer.GetStatus( Refer.Status.ParamUpBuffChargeAttack ) as CharacterStatusLevelupParamUpChargeAttack;
		if( info != null && info.enabled == true )
		{
			CharacterStatusLevelupParamUpChargeAttack.EffectInfo effectInfo = info.GetEffectInfo();
			effectWeapon.info = effectInfo;
		}
		else
		{
			effectWeapon.info = null;
			return;
		}

		// 隠す場合はひたすら何もしない
		if( effectWeapon.info.isHide )
		{
			return;
		}

		// エフェクトが再生されているのかな？
		if( effectWeapon.effect != null )
		{
			// 再生している場合は処理を無視しよう
			if( effectWeapon.effect.gameObject.activeInHierarchy )
			{
				// An effect already showing keeps playing and only the plain weapon is hidden; an
				// inactive leftover is destroyed and then recreated below.
				SetActiveWeapon( false );
				return;
			}
			else
			{
				DestroyEffectWeapon();
			}
		}

		SetActiveWeapon( false );

		// 特殊武器再生
		Transform parent = weapon.model.transform.parent;
		// The effect is attached where the weapon model hangs, at zero offset, and the plain
		// weapon stays hidden while it plays.
		effectWeapon.effect = Singleton<EffectManager>.I.Create( effectWeapon.info.effectId, parent );
		effectWeapon.effect.Parent = parent;
		effectWeapon.effect.LocalScale = Vector3.one;
		effectWeapon.effect.LocalPosition = Vector3.zero;
		effectWeapon.effect.LocalRotation = Quaternion.identity;
		effectWeapon.effect.LocalScale = Vector3.one;


		// 振る舞いで強制的にループエフェクトを再生する武器対応
		Transform swordLoopEffect = effectWeapon.effect.gameObject.transform.FindChild( "sword_loop" );
		if( swordLoopEffect != null )
		{
			swordLoopEffect.gameObject.SetActive( true );
		}
	}

	// モデルの変更
	public void ChangeRenderer( int index )
	{
		modelRendererUnit.ChangeModel( index );
	}

	//--------------------
	// オブジェクト切替
	//--------------------
	public void SetActiveTransform( string key , bool isActive )
	{
		if( playerObject == null )
		{
			return;
		}

		Transform[] ts = playerObject.GetComponentsInChildren<Transform>( true );
		for( int i = 0; i < Util.Size( ts ); ++i )
		{
			Transform t = ts[i];
			// An empty or null key matches nothing, so the call then changes no object.
			if( !string.IsNullOrEmpty( key ) && t.gameObject.name.Contains( key ) )
			{
				t.gameObject.SetActive( isActive );
			}
		}
	}

	// レンダラーの切替
	public void SetActiveRenderer( bool isActive )
	{
		// Only the current model's renderers are toggled, along with the weapon; showing replays
		// the special weapon effect and hiding destroys it.
		SkinnedMeshRenderer[] renderers = modelRendererUnit.GetCurrentMeshRenderers();
		for( int i = 0; i < Util.Size( renderers ); ++i )
		{
			Renderer renderer = renderers[i];
			if( renderer != null )
			{
				renderer.enabled = isActive;
			}
		}

		SetActiveWeapon( isActive );

		if( isActive )
		{
			PlayEffectWeapon();
		}
		else
		{
			DestroyEffectWeapon();
		}
	}

	// 武器の切替
	private void SetActiveWeapon( bool isActive )
	{
		// 武器の有効無効
		if( weapon != null )
		{
			for( int i = 0; i < Util.Size( weapon.renderers ); ++i )
			{
				Renderer renderer = weapon.renderers[i];
				renderer.enabled = isActive;
			}
			for( int i = 0; i < Util.Size( weapon.renderers2 ); ++i )
			{
				Renderer renderer = weapon.renderers2[i];
				renderer.enabled = isActive;
			}
		}
	}

	// 有効か
	public bool IsActive()
	{
		if( playerObject == null )
		{
			return false;
		}
		return playerObject.activeInHierarchy;
	}
	// アニメーション再生
	public void PlayAnimation( string motionName )
	{
		// The object is activated before the clip check so the crossfade runs on a live object.
		playerObject.SetActive( true );

		// アニメーションクリップの登録確認
		if( animation != null )
		{
			if( animation.GetClip( motionName ) == null )
			{
				string path = CharacterManager.GetPlayerAnimationPath( motionName );
				AnimationClip clip = Singleton<ResourceManager>.I.Load( path ) as AnimationClip;
				// A missing clip is loaded on demand and registered under the loaded clip's own
				// name.
				animation.AddClip( clip , clip.name );
			}

			// AlwaysAnimate keeps the motion running even when the model is off screen.
			animation.cullingType = AnimationCullingType.AlwaysAnimate;
			animation.playAutomatically = false;
			animation.Stop();
			Motion.CrossFade( animation , motionName , -1f );
		}
	}

	// アニメーション終了
	public void EndAnimation()
	{
		// Does nothing when the object is already inactive.
		if( !playerObject.activeInHierarchy )
		{
			return;
		}

		if( animation != null )
		{
			animation.Stop();
		}
		playerObject.SetActive( false );

		// エフェクト削除
		DestroyEffectWeapon();
	}

	// コール再生
	public void PlayVoice( SoundManager.VoiceType voiceType )
	{
		Singleton<SoundManager>.I.PlayVoice( cardId , voiceType );
	}

	// 位置と回転の反映
	public void SetPosAndRotate( Vector3 pos , float rotateY )
	{
		if( playerObject != null )
		{
			playerObject.transform.localPosition = pos;
			playerObject.transform.localRotation = Quaternion.AngleAxis( rotateY , Vector3.up );
		}
	}

	// エフェクトの再生
	public void PlayEffect( int effectId , string parentName )
	{
		if( !IsActive() )
		{
			return;
		}

		Transform parent = null;
		// Searches only active children, and the first name containing parentName wins. The
		// previous effect is destroyed only when a parent is found.
		Transform[] ts = playerObject.GetComponentsInChildren<Transform>();
		foreach( Transform t in ts )
		{
			if( !string.IsNullOrEmpty( parentName ) && t.gameObject.name.Contains( parentName ) )
			{
				parent = t;
				break;
			}
		}

		if( parent != null )
		{
			DestroyEffect();

			ef = Singleton<EffectManager>.I.Create( effectId, parent );
			if( ef != null )
			{
				ef.Parent = parent;
				ef.LocalPosition = Vector3.zero;
				ef.LocalRotation = Quaternion.identity;
				ef.LocalScale = Vector3.one;
			}
		}
	}

	// 再生中のエフェクトを削除する
	private void DestroyEffect()
	{
		if( ef != null && Singleton<EffectManager>.IsValid() )
		{
			Singleton<EffectManager>.I.Destroy( ef, true );
			ef = null;
		}
	}

	// 再生中の特殊武器エフェクトを削除する
	private void DestroyEffectWeapon()
	{
		if( effectWeapon.effect != null )
		{
			Singleton<EffectManager>.I.Destroy( effectWeapon.effect, true );
			effectWeapon.effect = null;
		}
	}

	// 特殊武器エフェクトの所持部分
	private class EffectWeapon
	{
		public CharacterStatusLevelupParamUpChargeAttack.EffectInfo info;
		public EffectController effect;
	}


	private Player m_parentPlayer;

	private GameObject playerObject;		// 選民生成時のオブジェクト
	private Animation animation;			// フリック用
	private EffectController ef;			// フリック時に再生するエフェクト
	private EffectWeapon effectWeapon = new EffectWeapon();		// 特殊武器エフェクト
	private Weapon weapon;					// 武器情報
	private Refer.WeaponType weaponType;	// 武器の種類
	private TransformCache transformCache;	// 頂点情報
	private ModelRendererUnit modelRendererUnit = new ModelRendererUnit();	// 表示切替用サポートクラス
	private int cardId = -1;
}
public class RevengeAttack
{
	public bool isActive;
	public bool isDamageable;

	private Character m_character;
	private UserController m_userController;

	private int m_knockBackIndex;
	private int m_attackIndex;
	private float m_finishActionTimer;
	private int m_prevSkipIndex;
	private bool m_isAttackOnTouchDown = true;	// タップで攻撃

	public RevengeAttack()
	{
	}

	//=========================================================================
	/// <summary>
	/// 開始
	/// </summary>
	public void Start( Character character , object[] args )
	{
		this.isActive = true;

		m_character = character;
		// Expected args: an int knockback action index, an int attack index, a float timer in
		// seconds and an optional bool for tap-to-attack. Unboxing a different type throws
		// InvalidCastException.
		m_knockBackIndex = ( int )args[0];
		m_attackIndex = ( int )args[1];
		m_finishActionTimer = ( float )args[2];

		m_isAttackOnTouchDown = true;
		if( args.Length > 3 )
		{
			m_isAttackOnTouchDown = ( bool )args[3];
		}

		m_userController = m_character.controller as UserController;
		if( m_userController != null && m_isAttackOnTouchDown )
		{
			// Subscribes only when taps attack; EndOnTouchDown unsubscribes under the same
			// condition.
			m_userController.OnTouchDownDelegate += OnTouchDown;
		}

		isDamageable = true;

		// -1 matches no action, so the first SkipAction always plays.
		m_prevSkipIndex = -1;
	}

	//=========================================================================
	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		if( !isActive )
		{
			return;
		}

		// 一定時間たったら突然攻撃モーション入る
		if( m_finishActionTimer > 0f )
		{
			// A starting timer of 0 or less never triggers the timed attack.
			m_finishActionTimer -= Singleton<TimeManager>.I.DeltaTime3D;

			if( m_finishActionTimer <= 0f )
			{
				PlayFinishAttack();
			}
		}
	}

	//=========================================================================
	/// <summary>
	/// 終了
	/// </summary>
	public void End()
	{
		this.isActive = false;
		isDamageable = false;

		EndOnTouchDown();
	}

	//==========================================================================
	// 入力時
	//==========================================================================
	private void OnTouchDown( Vector2 pos )
	{
		// 攻撃する
		PlayFinishAttack();

		// 協力プレイ
		if( CoopManager.IsSynchronize && m_character.IsOriginal )
		{
			// Only the original character broadcasts the attack, when play is synchronized.
			var packet = new Coop_Model_SkipAction();
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( m_character );
			packet.skipIndex = m_attackIndex;
			packet.type = 0;

			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( packet , true , null );
		}
	}

	/// <summary>
	/// ノックバック再生
	/// </summary>
	public void PlayKnockBack()
	{
		SkipAction( m_knockBackIndex );
	}

	/// <summary>
	/// 攻撃再生
	/// </summary>
	public void PlayFinishAttack()
	{
		if( !isDamageable )
		{
			return;
		}

		// Cleared before the skip, so a tap and an expiring timer in the same window play the
		// attack once.
		isDamageable = false;

		SkipAction( m_attackIndex );

		EndOnTouchDown();
	}

	/// <summary>
	/// スキップ
	/// </summary>
	public void SkipAction( int actionIndex )
	{
		// すでに再生済みなら無視
		if( m_prevSkipIndex == actionIndex )
		{
			return;
		}

		// 攻撃済みの場合ノックバックスキップが飛んでくる場合があり特殊なアニメーションが再生されるのでその対応
		if( m_prevSkipIndex == m_attackIndex )
		{
			// Once the attack has played, every later skip is ignored, including a knockback.
			// Example: attack index 5 played, then knockback 3 arrives and is dropped.
			return;
		}

		m_prevSkipIndex = actionIndex;
		m_character.SkipCurrentActionAnimationReset( actionIndex );
	}

	private void EndOnTouchDown()
	{
		// Removes the tap handler added in Start; PlayFinishAttack and End both call this.
		if( m_userController != null && m_isAttackOnTouchDown )
		{
			m_userController.OnTouchDownDelegate -= OnTouchDown;
		}
	}
}
