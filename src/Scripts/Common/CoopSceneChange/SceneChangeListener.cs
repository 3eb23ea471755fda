/*
 * Holds back a scene change until registered requests have finished. Setup hooks OnChangeScene
 * into OutGameManager. Once that hook fires, Update starts at most one pending request per frame
 * and waits for its completion callback before starting the next. When none remain, it calls the
 * callback handed over by OutGameManager once. After the change has begun, Add and Remove are
 * ignored, and destroying the component detaches the hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace CoopPortal
{
    /// <summary>
    /// シーン遷移監視クラス
    /// </summary>
    public class SceneChangeListener : MonoBehaviour
    {
        public delegate void OnComplete();    //コールバック
        public delegate void Request(OnComplete complete);   //リクエスト

        private Action m_OnCompleteForOutGameManager;
        /// <summary>
        /// A set, so the same delegate registered twice runs once. Despite the name, the order is
        /// whatever the set enumerates first, not last-in-first-out.
        /// </summary>
        private HashSet<Request> m_RequestStack = new HashSet<Request>();

        private bool m_IsBusy;
        private bool m_IsChange;

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public static SceneChangeListener Create(Transform parent)
        {
            GameObject gameObject = new GameObject(typeof(SceneChangeListener).ToString());
            gameObject.transform.SetParent(parent, false);
            SceneChangeListener listener = gameObject.AddComponent<SceneChangeListener>();
            listener.Setup();
            return listener;
        }

        public void Setup()
        {
            Singleton<OutGameManager>.I.m_OnChangeScene = OnChangeScene;
        }

        /// <summary>
        /// リクエストを追加
        /// </summary>
        public void Add(Request request)
        {
            // Once the change has started, the pending set is frozen and late registrations never
            // run.
            if (m_IsChange)
            {
                return;
            }
            m_RequestStack.Add(request);
        }

        /// <summary>
        /// リクエストの削除
        /// </summary>
        public void Remove(Request request)
        {
            if (m_IsChange)
            {
                return;
            }
            if (m_RequestStack.Contains(request))
            {
                m_RequestStack.Remove(request);
            }
        }

        /// <summary>
        /// シーン遷移し始め
        /// </summary>
        private void OnChangeScene(Action onComplete)
        {
            m_OnCompleteForOutGameManager = onComplete;
            m_IsChange = true;
        }

        /// <summary>
        /// 毎フレーム
        /// </summary>
        void Update()
        {
            if (!m_IsChange)
            {
                return;
            }
            if (m_IsBusy)
            {
                return;
            }
            if (m_RequestStack.Count <= 0)
            {
                CallbackToOutGameManager();
                return;
            }

            // Busy is set before invoking, so a request that finishes later holds off the next one
            // until OnCompleteRequest clears the flag.
            m_IsBusy = true;

            Request request = m_RequestStack.First();
            request.Invoke(OnCompleteRequest);
            // Removal comes after Invoke, so even a request that completes immediately is gone
            // before the next frame.
            m_RequestStack.Remove(request);

        }

        /// <summary>
        /// リクエスト処理が終わったとき
        /// </summary>
        private void OnCompleteRequest()
        {
            m_IsBusy = false;
        }

        private void CallbackToOutGameManager()
        {
            if (m_OnCompleteForOutGameManager != null)
            {
                Util.SafeInvoke(m_OnCompleteForOutGameManager);
                // Cleared after the call, so later frames with an empty set do not call
                // OutGameManager again.
                m_OnCompleteForOutGameManager = null;
            }
        }

        void OnDestroy()
        {
            // The hook is cleared only while the manager still exists.
            if (Singleton<OutGameManager>.IsValid())
            {
                Singleton<OutGameManager>.I.m_OnChangeScene = null;
            }
        }
    }
}
