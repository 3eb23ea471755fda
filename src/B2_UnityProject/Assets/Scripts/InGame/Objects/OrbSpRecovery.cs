/*
 * Gives the SP recovery object orb visuals: an idle effect at the ef_pos child while idle, and on
 * recovery a sound, the Action animation and a recovered effect, followed by item drops after
 * ANIM_LENGTH_ACTION seconds.
 */
using UnityEngine;
using System.Collections;

public class OrbSpRecovery : FlowerSpRecovery
{
    private const int EFFECT_ID_IDLE = 1491;// 機能開放状態エフェクト
    private const int EFFECT_ID_RECOVERED = 1496;// SP回復時エフェクト
    private const string ANIM_PARAM_ACTION = "Action";// 花を開くアクションパラメータ
#region 花をわさわさするアニメーションの同期用待ち時間
    public float ANIM_LENGTH_ACTION = 0.567f;// 花を開くアクションを継続する秒数
#endregion
#region エフェクト関連変数
    private Transform ef_pos;// 出現位置のTransform
    private EffectController idleEffect;// 機能開放状態のエフェクト
#endregion

    protected override void Awake()
    {
        // エフェクト出現位置の取得
        base.Awake();
        ef_pos = myTransform.FindChild("ef_pos").transform;
    }

    protected override void Start()
    {
        base.Start();
    }

    // アイドルアニメを開始する
    protected override void PlayAnimIdle()
    {
        // Created once; later idle calls reuse it until recovery destroys it.
        if ( idleEffect == null )
        {
            idleEffect = Singleton<EffectManager>.I.Create( EFFECT_ID_IDLE, ef_pos );
        }
        // Started by name, so renaming PlayAnimIdleImple breaks this call at run time.
        StartCoroutine( "PlayAnimIdleImple" );
    }

    private IEnumerator PlayAnimIdleImple()
    {
        // わさわさするアニメーションを終了
        animator.SetBool( ANIM_PARAM_ACTION, false );
        
        yield return new WaitForEndOfFrame();
    }

    #region SP回復
    protected override void PlayAnimSpRecover( int maxSp )
    {
        StartCoroutine( PlayAnimSpRecoverImpl( maxSp ) );

    }

    /// SP回復アニメーション
    private IEnumerator PlayAnimSpRecoverImpl( int maxSp )
    {
        Singleton<SoundManager>.I.PlaySE(SoundManager.SE.charagacha_lowrare.ToString(), false, 0.0f);
        
        // 花を開くアニメーションを開始する
		animator.SetBool(ANIM_PARAM_ACTION, true);
        // SPを回復するエフェクトをつける
        Singleton<EffectManager>.I.Create( EFFECT_ID_RECOVERED, ef_pos );
        // SP回復エフェクトをつけるタイミングで機能解除エフェクトを消す
        if ( idleEffect != null )
        {
            // The idle effect ends when recovery starts, so the next PlayAnimIdle creates a new
            // one.
            Singleton<EffectManager>.I.Destroy( idleEffect );
            idleEffect = null;
        }
        // わさわさするアニメーションを終了
        yield return new WaitForSeconds( ANIM_LENGTH_ACTION );

		// Items drop only after the Action animation has run for its ANIM_LENGTH_ACTION seconds.
		animator.SetBool(ANIM_PARAM_ACTION, false);

        // アイテムドロップ
        DropSpItems( maxSp );
    }
    #endregion


    #region 機能解除エフェクトの破棄
    protected virtual void OnDestroy()
    {

		base.OnDestroy ();

        if ( idleEffect != null )
        {
            // The idle effect is released only while the EffectManager still manages it and still
            // exists; the reference is cleared either way.
            if ( idleEffect.isManaged )
            {
                // 機能解除エフェクトを破棄
                if ( Singleton<EffectManager>.IsValid() )
                {
                    Singleton<EffectManager>.I.Destroy( idleEffect );

                }
            }
            // 参照を切る
            idleEffect = null;
        }
    }
#endregion
}
