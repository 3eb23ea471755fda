/*
 * Shows a quick time event prompt. StartIcon loads the prompt prefab under m_logoParent and plays
 * the start sound. SetTapRate lights lamps inside the prefab's "in" child in 20% steps of the tap
 * gauge. ResultStart hides that gauge, shows the "success" or "failure" child, plays the matching
 * sound and, after a delay, calls the completion callback. Destroying the component destroys the
 * prefab and stops the result coroutine.
 */
using UnityEngine;
using System;
using System.Collections;

    /// <summary>
    /// クイックタイムイベント用クラス
    /// </summary>
    public class UI_InGameQuickTimeEvent : MonoBehaviour
    {
        /// <summary>
        /// タップシークエンス
        /// </summary>
        private enum TapSequence
        {
            /// <summary>
            /// シークエンス ゼロ
            /// </summary>
            SequenceZero = 0, //0%ランプ全消灯しているシークエンス

            /// <summary>
            /// シークエンス ワン
            /// </summary>
            SequenceOne,      //20%1ランプ点灯しているシークエンス

            /// <summary>
            /// シークエンス ツー
            /// </summary>
            SequenceTwo,      //40%2ランプ点灯しているシークエンス

            /// <summary>
            /// シークエンス スリー
            /// </summary>
            SequenceThree,    //60%3ランプ点灯しているシークエンス

            /// <summary>
            /// シークエンス フォー
            /// </summary>
            SequenceFour,     //80%4ランプ点灯しているシークエンス

            /// <summary>
            /// シークエンス ファイナル
            /// </summary>
            SequenceFinal,    //100%テキストも表示されたシークエンス
        }

        /// <summary>
        /// ロゴ親
        /// </summary>
        [SerializeField]
        protected GameObject m_logoParent;

        /// <summary>
        /// 成功か
        /// </summary>
        private bool m_IsSuccess = false;

        /// <summary>
        /// 通常タッチアイコン
        /// </summary>
        private GameObject m_ObjIcon;

        /// <summary>
        /// 終了通知
        /// </summary>
        Action m_onComplete = default(Action);


        /// <summary>
        /// 現在タップシーケンス
        /// </summary>
        private TapSequence m_currentTapSequence = TapSequence.SequenceZero;


        /// <summary>
        /// タップバーのタップ部分親
        /// </summary>
        private GameObject m_InObj;

        /// <summary>
        /// QTE最初の待機時間
        /// </summary>
        private float m_waitTime;


        /// <summary>
        /// デストロイ
        /// </summary>
        void OnDestroy()
        {
            // The coroutine was started by name, so it is stopped by the same name string.
            m_InObj = null;

            DestroyIcon();

            StopCoroutine("ResultStartImpl");
        }

        /// <summary>
        /// QTEアイコンの取得
        /// </summary>
        public GameObject GetIconObject
        {
            get
            {
                return m_ObjIcon;
            }
        }

        /// <summary>
        /// アイコン通常開始
        /// </summary>
        public void StartIcon(QuestGenerateModel.CommandEventResourceInfo info, float waitTime=0)
        {
            // A null info leaves any existing prompt in place.
            if (info == null) return;

            // The previous prompt is destroyed first, which leaves m_ObjIcon null so a fresh
            // prefab is always instantiated.
            DestroyIcon();

            if (null == m_ObjIcon)
            {
				m_ObjIcon = Instantiate( Singleton<ResourceManager>.I.Load(info.GetAssetPath()) ) as GameObject;
				if( m_ObjIcon != null ) {
					m_ObjIcon.transform.parent = m_logoParent.transform;
					m_ObjIcon.transform.localPosition = Vector3.zero;
                    m_ObjIcon.transform.localScale = Vector3.one;
					// The "in" child holds the lamp gauge that SetTapRate drives and that the
					// result step hides.
					m_InObj = m_ObjIcon.transform.FindChild("in").gameObject;
					if (null != m_InObj)
					{
						m_InObj.gameObject.SetActive(true);
					}
                    //ここでシグナル音を一回だす
                    Singleton<SoundManager>.I.PlaySplitSE(QuestGenerateModel.QuickTimeEventInfo.START_SE);
				}
            }
        }

        /// <summary>
        /// 結果開始
        /// </summary>
        public void ResultStart(bool isSuccess, Action onComplete, float wait=0.3f)
        {
            // Kept in fields because the coroutine is started by name and takes no arguments.
            m_IsSuccess = isSuccess;
            m_onComplete = onComplete;
            m_waitTime = wait;
            
            StartCoroutine("ResultStartImpl");
        }


        /// <summary>
        /// 結果開始実行
        /// </summary>
        /// <returns>The start impl.</returns>
        IEnumerator ResultStartImpl()
        {
            if (null != m_InObj)
            {
                m_InObj.gameObject.SetActive(false);
            }
            // The chosen child name selects which result graphic is shown.
            string logoStr = (false == m_IsSuccess) ? "failure" : "success";
            if (null != m_ObjIcon)
            {
                m_ObjIcon.transform.FindChild(logoStr).gameObject.SetActive(true);
            }
            //結果用の音声をこのタイミングで流しとく
            string seStr = (false == m_IsSuccess) ? QuestGenerateModel.QuickTimeEventInfo.FAIL_SE : QuestGenerateModel.QuickTimeEventInfo.SUCCESS_SE;
            Singleton<SoundManager>.I.PlaySplitSE(seStr);

            // WaitForSeconds uses scaled time, so a stopped time scale delays the callback.
            yield return new WaitForSeconds(m_waitTime);
            if (null != m_onComplete)
            {
                m_onComplete();
            }
        }


        /// <summary>
        /// アイコンの破棄
        /// </summary>
        void DestroyIcon()
        {
            if (null != m_ObjIcon)
            {
                Destroy(m_ObjIcon.gameObject);
                m_ObjIcon = null;
            }
        }

        /// <summary>
        /// タップのゲージ率セット
        /// </summary>
        public void SetTapRate(float rate)
        {
            //ゲージに応じて表示を切り替える
            TapSequence newSequence = this.GetSequence(rate);

            // Work happens only when the step changes, so the tap sound plays once per step and
            // not on every call. Nothing happens before a prompt with an "in" child exists.
            if (m_currentTapSequence != newSequence && m_InObj != null)
            {
                m_currentTapSequence = newSequence;

                //この処理に入った時点で変更があるのでこのタイミングでタップ音再生しとく
                Singleton<SoundManager>.I.PlaySplitSE(QuestGenerateModel.QuickTimeEventInfo.TAP_ACTIVE_SE);

                // Lamps 1 to n switch from off to on, where n is the step value. For example, rate
                // 0.65 gives SequenceThree, which lights lp_icon01 to lp_icon03.
                for (int i = 1; i <= (int)newSequence; i++)
                {
                    string offString = "lp_icon0" + i.ToString() + "_off";
                    string onString = "lp_icon0" + i.ToString() + "_on";

                    GameObject offObject = m_InObj.transform.FindChild(offString).gameObject;

                    if (offObject != null)
                    {
                        offObject.gameObject.SetActive(false);
                    }
                    GameObject onObject = m_InObj.transform.FindChild(onString).gameObject;

                    if (onObject != null)
                    {
                        onObject.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// return tap sequence with inputted rate.
        /// </summary>
        /// <param name="rate">Rate.</param>
        private TapSequence GetSequence(float rate){
            TapSequence sequence;

            // Steps are 0.2 wide with lower bounds inclusive. Any negative rate gives
            // SequenceZero, and 1 or more gives SequenceFinal.
            if (rate < 0.2f)
            {
                sequence = TapSequence.SequenceZero;
            }
            else if(rate < 0.4f)
            {
                sequence = TapSequence.SequenceOne;
            }
            else if(rate < 0.6f)
            {
                sequence = TapSequence.SequenceTwo;
            }
            else if(rate < 0.8f)
            {
                sequence = TapSequence.SequenceThree;
            }
            else if(rate < 1f)
            {
                sequence = TapSequence.SequenceFour;
            }
            else
            {
                sequence = TapSequence.SequenceFinal;
            }

            return sequence;
        }
    }
