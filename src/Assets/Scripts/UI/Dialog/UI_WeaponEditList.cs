/*
 * Declares the edit list's modes and ease states, plus two nested helpers. GameObjectEase slides a
 * target out with iTween, parks it at hidePos when done, and tracks completion in isFinishTween:
 * EaseOut and ResetPosition clear the flag, and the completion callback sets it. CombineGauge
 * shows a value as an x-scaled front bar with a shadow bar behind it that grows by tween, and it
 * carries a delay across calls.
 */
using System;
using System.Linq;
using UnityEngine;
using App;

public partial class UI_WeaponEditList : MonoBehaviour
{
    public enum MODE
    {
        EQUIPMENT = 0,
        SHOP,
        ENHANCE,
        SELL,
        EVOL,
        TRADE_PRIZE,
        TRADE_MATERIAL,
        TRADE_TICKET,
        CUSTOM_SELECT,
        CUSTOM_MATERIAL,
        COMBINE_BASE,
        COMBINE_DETAIL,
        STORAGE,

        QUEST_ENHANCE,
    }

    protected enum State
    {
        INIT,
        EASEIN,
        WAIT,
        EASEOUT,
    }

    public partial class GameObjectEase
    {
		/// <summary>
		/// The move ends at epos, but the completion callback then snaps the target to hidePos, so
		/// the element always rests at the hidden position; onComplete runs after that and must be
		/// non-null.
		/// </summary>
		public void EaseOut( Action onComplete, Vector3 epos )
		{
			if( target == null ) { return; }

			iTween.Stop( target.gameObject );

			isFinishTween = false; // [MOD]

            Action action = () =>
			{
				isFinishTween = true; // [MOD]

				// イージングインはやらないので、常に画面外（easeOutPosに定義された位置）に待機させる
				// そうすれば、親要素が不可視に設定されても、画面端のUIが画面に出てくるバグは発生しない。
				target.transform.localPosition = hidePos;

				onComplete();
			};

			iTween.MoveTo(target.gameObject,
					iTween.Hash(
							"name",		easeOutName,
							"position",	epos,
							"islocal",	true,
							"delay" ,	easeOutDelay,
							"time",		easeOutTime,
							"easetype",	easeOutType,
							"oncomplete",	action));
		}

		public void ReadyToEaseIn()
		{
			if( target == null ) { return; }

			target.transform.localPosition = hidePos;
		}

		/// <summary>
		/// The flag is cleared even with no target. Destroying the iTween component stops any
		/// running move from pulling the target away from the origin afterwards.
		/// </summary>
		public void ResetPosition()
		{
			isFinishTween = false; // [MOD]

			if( target == null ) { return; }

			iTween existITween = target.GetComponent<iTween>();
			if( existITween != null ) { UnityEngine.Object.Destroy(existITween); }

			target.transform.localPosition = Vector3.zero;
		}

		public void Skip()
		{
			// [NOTE]
			// この関数は、フリックでドラッグしてる途中で離したときに現在動作中のイージングを停止させたい場合に使用する。
			// イージングが完了したと判断させて、OnComplete()を呼び出して欲しいので、あえて iTweet.Stop() ではなく、
			// iTween.StopAndCompleteByName() を使用している。
			if( target == null ) { return; }

			iTween.StopAndCompleteByName( target.gameObject, easeInName );
			iTween.StopAndCompleteByName( target.gameObject, easeOutName );
		}
    }
    [Serializable]
    public class CombineGauge
    {
        [SerializeField] UISprite m_spriteGauge;//ゲージの前面
        [SerializeField] UISprite m_spriteGaugeShadow;//ゲージの0.5秒前までの値 これが背後添えられていて、ゲージ突入前にこっちの値になる
        /// <summary>
        /// Hiding also collapses the shadow to zero width, so it grows from empty when shown again.
        /// </summary>
        public void SetActive(bool flag)
        {
            m_spriteGauge.gameObject.TrySetActive(flag);
            m_spriteGaugeShadow.gameObject.TrySetActive(flag);
            if(!flag)
            {
                m_spriteGaugeShadow.transform.localScale = new Vector3(0, 1, 1);
            }
        }
        public void Init()
        {
            // The tween is removed first so a pending ScaleTo cannot overwrite the zero scale set
            // next.
            Util.RemoveiTween(m_spriteGaugeShadow.gameObject, false);
            m_spriteGaugeShadow.transform.localScale = new Vector3(0, 1, 1);
        }
        public void UpdateFade(float alpha)
        {
            m_spriteGaugeShadow.alpha = alpha;
        }
        public void SetGaugeValueBefore(float value)
        {
            m_spriteGauge.transform.localScale = new Vector3(value, 1, 1);
        }
        /// <summary>
        /// The shadow is clamped to the sprite's minimum width ratio, e.g. minWidth 10 of width 200
        /// gives 0.05, so a value of 0.02 shows as 0.05. The tween lasts value*0.5 seconds; if
        /// value exceeds the current shadow scale, delay grows by that time, e.g. 0.6 over 0.2 adds
        /// 0.3, so the next call's tween starts after this one.
        /// </summary>
        public void SetGaugeValueAfter(float value,bool immediate,ref float delay)
        {
            float leastValue = (float)m_spriteGaugeShadow.minWidth / m_spriteGaugeShadow.width;
            Vector3 targetSize = new Vector3(Mathf.Max(leastValue,value), 1, 1);
            Util.RemoveiTween(m_spriteGaugeShadow.gameObject, false);
            if (immediate)
            {
                m_spriteGaugeShadow.transform.localScale = targetSize;
            }
            else
            {
                iTween.ScaleTo(m_spriteGaugeShadow.gameObject, iTween.Hash("scale", targetSize, "islocal", true, "time", value * 0.5f, "delay", delay));
                float preValue = value - m_spriteGaugeShadow.transform.localScale.x;
                delay += preValue > 0 ? value * 0.5f : 0;
            }
        }
    }
}
