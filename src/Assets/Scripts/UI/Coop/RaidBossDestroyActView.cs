/*
 * Plays a one-shot raid boss defeat animation with its sound effect and a level number, then
 * removes itself. SetupAsset loads the animation prefab and the sound, attaches the instance
 * scaled by AssetScalingSize, fills in the level digits and then calls back. StartDestroyAct must
 * follow to play the animation. From SetupAsset onward, the filter sprite sits under the common
 * UI's frontal collider parent, and any touch-down ends the act early. FinishDestroyAct is the
 * exit for every path: it undoes the input restriction and the touch handler, calls the finish
 * callback and destroys the GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
    public class RaidBossDestroyActView : MonoBehaviour
    {
        public const string AssetPath = "UI/Prefabs/Coop/RaidBossDestroyActView";
        private const string DestroyActAssetPathPrefix = "Logo/Prefabs/Raid/";
        private const string SEAssetPathPrefix = "Sound/SE/";
        private const float AssetScalingSize = 8.5f;
        private const string DigitNamePrefix = "Digit";

        private UISprite m_levelSprite_digit01;
        private UISprite m_levelSprite_digit02;
        private UISprite m_levelSprite_digit03;

        private GameObject m_destroyActAsset;
        [SerializeField]
        private GameObject m_filterSprite;
        
        private string seAssetName;
        private IEnumerator destroyAnimCoroutine;
        private System.Action onFinishDestroyAnim;

        public void SetupAsset(CoopQuestModel.RaidBoss.DestroyAct destroyAct, System.Action onComplete)
        {
            // With no asset name, nothing is set up and onComplete is never called.
            if (string.IsNullOrEmpty(destroyAct.asset) == true) return;

            RestrictInput();
            // The touch handler is already live during loading; a touch then destroys the view,
            // the pending load reports null, and onComplete is not called.
            RegisterTouchSkipEvent();

            transform.localPosition = new Vector3(100000.0f, 0f, 0f);

            string destroyActAssetPath = DestroyActAssetPathPrefix + destroyAct.asset + ".prefab";
            seAssetName = destroyAct.se;
            string SEAssetPath = SEAssetPathPrefix + seAssetName + ".wav";
            List<string> assetList = new List<string>() { destroyActAssetPath, SEAssetPath };
            RequestAssetData(assetList, result =>
            {
                if (result == null) return;
                // The sound is loaded alongside but not used here; it is played later by name
                // through seAssetName.
                m_destroyActAsset = (GameObject)Instantiate(result.results[destroyActAssetPath].asset);

                // worldPositionStays false keeps the prefab's local layout relative to this view.
                m_destroyActAsset.transform.SetParent(transform, false);
                m_destroyActAsset.transform.localScale = Vector3.one * AssetScalingSize;
                SetupLevel(destroyAct.level);
                Util.SafeInvoke(onComplete);
            });
        }

        private void RequestAssetData(List<string> assetList, System.Action<AssetsModel> onLoadAssetComplete)
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(assetList, this, result =>
            {
                // Unity's overloaded equality makes this true once the component has been
                // destroyed; the caller then receives null instead of a result.
                if (this == null)
                {
                    Util.SafeInvoke(onLoadAssetComplete, null);
                    return;
                }

                if (result.Error == App.Network.Error.Success)
                {
                    onLoadAssetComplete(result);
                }
                else
                {
                    // Any load error issues the same request again, with no limit on the number of
                    // attempts.
                    RequestAssetData(assetList, onLoadAssetComplete);
                }
            });
        }

        public void StartDestroyAct(System.Action onComplete)
        {
            onFinishDestroyAnim = onComplete;

            // A missing asset or Animation component finishes at once, so onComplete still runs.
            if (m_destroyActAsset == null)
            {
                FinishDestroyAct();
                return;
            }

            Animation animation = m_destroyActAsset.GetComponent<Animation>();
            if (animation == null)
            {
                FinishDestroyAct();
                return;
            }
            // The animation is stopped and hidden here so that playback starts inside the
            // coroutine, together with the sound.
            animation.Stop();
            m_destroyActAsset.gameObject.SetActive(false);

            destroyAnimCoroutine = DestroyActCoroutine(animation);
            StartCoroutine(destroyAnimCoroutine);
        }

        private IEnumerator DestroyActCoroutine(Animation destroyAnim)
        {
            if (m_destroyActAsset == null || destroyAnim == null)
            {
                FinishDestroyAct();
                yield break;
            }

            m_destroyActAsset.gameObject.SetActive(true);
            destroyAnim.Play();
            Singleton<SoundManager>.I.PlaySplitSE(seAssetName, false, 0.0f, false, false, -1f);

            // Polls once per frame until the animation stops playing or its component is
            // destroyed.
            while (true)
            {
                if (destroyAnim == null || destroyAnim.isPlaying == false)
                    break;
                yield return null;
            }

            FinishDestroyAct();
        }

        public void FinishDestroyAct()
        {
            // Stopping the stored coroutine means a touch skip or an outside call during the
            // animation does not leave the polling loop running.
            if (destroyAnimCoroutine != null)
            {
                StopCoroutine(this.destroyAnimCoroutine);
                this.destroyAnimCoroutine = null;
            }

            RemoveTouchSkipEvent();
            ReleaseRestrictInput();

            if (onFinishDestroyAnim != null)
            {
                onFinishDestroyAnim();
            }

            Destroy(this.gameObject);
        }

        private void SetupLevel(int level)
        {
            List<Transform> digitList = new List<Transform>();
            // GetComponentsInChildren includes the asset root and only active transforms; every
            // name containing "Digit" counts as a digit slot.
            Transform[] destroyActTransList = m_destroyActAsset.GetComponentsInChildren<Transform>();
            foreach(Transform trans in destroyActTransList)
            {
                if (trans.name.Contains(DigitNamePrefix))
                {
                    digitList.Add(trans);
                }
            }
            for (int i = 0; i < digitList.Count; i++)
            {
                Transform digitTrans = digitList[i];

                // Example: three slots named Digit1 to Digit3 and level 12. Digit1 gives position
                // 3-1=2, which reads "-" and is hidden; Digit2 gives position 1, "1"; Digit3 gives
                // position 0, "2".
                var digitStr = digitTrans.name.Substring(DigitNamePrefix.Length);
                var digitNum = int.Parse(digitStr);
                SetLevelNum(digitTrans, RetDigitNumStr(level, digitList.Count - digitNum));
            }
        }

        private void SetLevelNum(Transform digitTrans, string numStr)
        {
            // The digit node itself is also returned and is skipped by name; every other child is
            // switched off, then the one named "n" plus the digit, such as "n7", is switched back
            // on.
            var transChildren = digitTrans.GetComponentsInChildren<Transform>();
            if (string.IsNullOrEmpty(numStr))
            {
                // A blank position hides the whole digit node.
                digitTrans.gameObject.SetActive(false);
            }

            for (int i = 0; i < transChildren.Length; i++)
            {
                var tran = transChildren[i];
                if (tran.name == digitTrans.name)
                {
                    continue;
                }
                tran.gameObject.SetActive(false);

                if (tran.name == ("n" + numStr))
                {
                    tran.gameObject.SetActive(true);
                }
            }
        }

        private string RetDigitNumStr(int num, int digit)
        {
            // Padding with three dashes makes positions beyond the number's length read as "-".
            // Example: num 12 gives "---12"; digit 0 reads index 4 "2", digit 1 reads index 3 "1",
            // digit 2 reads index 2 "-" and returns null.
            string target = "---" + num;
            var digitNum = target.Substring(target.Length - digit - 1, 1);
            if (digitNum == "-")
            {
                return null;
            }
            return digitNum;
        }

        private void RestrictInput()
        {
            m_filterSprite.transform.SetParent(Singleton<UIManager>.I.CommonUI.FrontalColliderParent);
        }

        private void ReleaseRestrictInput()
        {
            // The filter goes back under this view, so it is destroyed together with it.
            m_filterSprite.transform.SetParent(this.transform);
        }

        private void RegisterTouchSkipEvent()
        {
            // Gesture.onTouchDownE is static, so FinishDestroyAct removes this subscription before
            // the object is destroyed.
            Gesture.onTouchDownE += OnTouchInterface;
        }

        private void RemoveTouchSkipEvent()
        {
            Gesture.onTouchDownE -= OnTouchInterface;
        }

        private void OnTouchInterface(Vector2 screen_pos)
        {
            // A touch anywhere skips straight to the end of the act.
            FinishDestroyAct();
        }
    }
}
