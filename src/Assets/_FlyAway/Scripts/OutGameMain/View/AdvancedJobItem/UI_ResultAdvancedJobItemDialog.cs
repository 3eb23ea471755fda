/*
 * Shows reward items being added on a result screen. Play loads the dialog prefab under the system
 * GUI camera, runs the sequence, then calls the caller's callback and destroys the dialog. The
 * sequence slides in a new item panel at the current count, lets it animate up to the new count,
 * pops a logo, and slides both out; if items exceeded the limit it then shows a message dialog and
 * waits until OnClickOK closes it. PlayParam turns a quest result into those counts and text.
 */
using UnityEngine;
using System.Collections;

public class UI_ResultAdvancedJobItemDialog : MonoBehaviour
{
    const string AssetPath = "UI/Prefabs/AdvancedJobItem/UI_ResultAdvancedJobItemDialog";

    public class PlayParam
    {
        public int currentCount;
        public int nextCount;
        public int remainderCount;
        public string dialogText;

        /// <summary>
        /// nextCount is current plus gained; remainderCount stays 0 unless HasExceed, which skips
        /// the remainder dialog. E.g. current 20, gained 5, exceeded 2 animates 20 to 25, then
        /// reports 2 left over.
        /// </summary>
        public static PlayParam Convert(QuestCompleteModel.ResultAdvancedJobItem rewards)
        {
            var ret = new PlayParam()
            {
                currentCount = rewards.Current.num,
                nextCount = (rewards.Current.num + rewards.GetItems.num),
                dialogText = rewards.dialogText,
            };

            if (rewards.HasExceed)
                ret.remainderCount = rewards.ExceedItems.num;

            return ret;
        }
    }


    public static void Play(PlayParam param, System.Action onComplete)
    {
        UI_ResultAdvancedJobItemDialog instance = Create();
        // The caller's callback runs before the dialog object is destroyed.
        instance.Open(param.currentCount, param.nextCount,param.remainderCount, param.dialogText,() =>
        {
            Util.SafeInvoke(onComplete);
            Destroy(instance.gameObject);
        });
    }

    private static UI_ResultAdvancedJobItemDialog Create()
    {
        var parent = Singleton<UIManager>.I.SystemGUICamera.transform;

        var tmp = (GameObject)Instantiate(Resources.Load(AssetPath));
        // Setting parent directly keeps the world transform, so scale and position are reset
        // afterwards to sit exactly at the parent.
        tmp.transform.parent = parent;
        tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;

        return tmp.GetComponent<UI_ResultAdvancedJobItemDialog>();
    }

    //------------
    [SerializeField] private Transform m_ItemPanelRoot;
    [SerializeField] private GameObject m_Dialog;
    [SerializeField] private UILabel m_RemainderCountLabel;
    [SerializeField] private UILabel m_DialogLabel;
    [SerializeField] private GameObject m_LogoRoot;

    [SerializeField] private UIPanel m_Panel;

    AdvancedJobItemPanel m_ItemPanel;

    private bool m_IsDialogClose = false;

    private string m_DialogText;

    private void Start()
    {
        m_Dialog.SetActive(false);
        m_LogoRoot.SetActive(false);
    }

    private void Open(int currentCount, int nextCount, int remainderCount, string dialogText,System.Action onComplete)
    {
        m_DialogText = dialogText;
        this.StartCoroutine(_Open(currentCount,nextCount, remainderCount,onComplete));
    }

    private IEnumerator _Open(int currentCount,int nextCount, int remainderCount, System.Action onComplete)
    {
        // With no items gained no panel appears, but the remainder dialog can still show.
        bool isChanged = currentCount != nextCount;

        //アイテム上昇アニメ
        if (isChanged)
        {
            // Yielding a started coroutine waits until the nested sequence has finished.
            yield return StartCoroutine(_ItemPanelRewards(currentCount, nextCount));
        }

        if (remainderCount > 0)
        {
            yield return new WaitForSeconds(0.3f);
            yield return StartCoroutine(_OpenRemainderDialog(remainderCount));
        }
        
        Util.SafeInvoke(onComplete);
    }

    private IEnumerator _ItemPanelRewards(int currentCount, int nextCount)
    {
        m_ItemPanel = CreatePanel(currentCount);

        // The panel enters from 1000 units right of its laid-out position and later leaves to 1000
        // units left of it.
        Vector3 offset = new Vector3(1000, 0, 0);

        var endPosition = m_ItemPanel.transform.localPosition;
        var startPosition = endPosition + offset;

        Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card);
        yield return StartCoroutine(_MoveAnim(m_ItemPanel.gameObject, startPosition, endPosition, 0.2f));

        yield return new WaitForSeconds(0.2f);

        // The panel animates in its own coroutine, so its callback sets this flag and it is polled
        // each frame.
        bool isFinished = false;

        //アイテムが１つづつ追加される演出開始
        m_ItemPanel.SetCountWithAnimate(currentCount, nextCount, () =>
        {
            isFinished = true;
        });

        while ( !isFinished )
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        m_LogoRoot.SetActive(true);
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget);
        yield return StartCoroutine(_ScaleAnim(m_LogoRoot, Vector3.zero, Vector3.one, 0.3f));

        yield return new WaitForSeconds(1.1f);

        // Exit path: from the laid-out position to that position minus the offset.
        startPosition = endPosition;
        endPosition -= offset;


        Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card);
        // The logo's move is not awaited, so it slides out alongside the panel over the same 0.2
        // s.
        StartCoroutine(_MoveAnim(m_LogoRoot, m_LogoRoot.transform.localPosition, m_LogoRoot.transform.localPosition - offset, 0.2f));
        yield return StartCoroutine(_MoveAnim(m_ItemPanel.gameObject, startPosition, endPosition, 0.2f));
    }

    private IEnumerator _MoveAnim(GameObject target,Vector3 startPosition, Vector3 endPosition,float time)
    {
        target.transform.localPosition = startPosition;

        float timer = 0f;
        // Same timed loop as the slot pop-in but with ease-out; the final assignment after the
        // loop makes sure it lands exactly on endPosition.
        while (timer <= time)
        {
            float t = timer / time;
            t = iTween.easeOutCubic(0, 1, t);
            target.transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);

            timer += Time.deltaTime;
            yield return null;
        }

        target.transform.localPosition = endPosition;
    }

    private IEnumerator _ScaleAnim(GameObject target,Vector3 start, Vector3 end, float time)
    {
        target.transform.localScale = start;

        float timer = 0f;
        while (timer <= time)
        {
            float t = timer / time;
            t = iTween.easeOutCubic(0, 1, t);
            target.transform.localScale = Vector3.Lerp(start, end, t);

            timer += Time.deltaTime;
            yield return null;
        }

        target.transform.localScale = end;
    }

    private IEnumerator _OpenRemainderDialog(int remainderCount)
    {
        // Cleared first so the wait below holds until a click made while this dialog is showing.
        m_IsDialogClose = false;
        //アイテムの余りポップアップ
        string format = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ADVANCED_JOB_ITEM_RESULT_REMAIN_FORMAT);
        m_RemainderCountLabel.text = string.Format( format, remainderCount);
        // The dialog text marks line breaks with <BR>, converted to platform newlines here.
        m_DialogLabel.text = m_DialogText.Replace("<BR>",System.Environment.NewLine);
        m_Dialog.SetActive(true);

        while (!m_IsDialogClose)
        {
            yield return null;
        }

        m_Dialog.SetActive(false);
    }

    private AdvancedJobItemPanel CreatePanel(int currentCount)
    {
        var tmp = (GameObject) Instantiate(Resources.Load(AdvancedJobItemPanel.AssetPath));
        tmp.transform.SetParent(m_ItemPanelRoot, false);

        var panel = tmp.GetComponent<AdvancedJobItemPanel>();
        // A flash count of 0 puts every slot directly under the item root, so no flash ever lights
        // here.
        panel.Initialize(currentCount, LayerMask.NameToLayer("SystemGUI"), 0);
        // One above this dialog's panel so the grid draws over it.
        panel.SetPanelDepth(m_Panel.depth + 1);

        return panel;
    }

    /// <summary>
    /// Only sets the flag; the waiting coroutine hides the dialog on its next frame.
    /// </summary>
    void OnClickOK(GameObject button)
    {
        m_IsDialogClose = true;
    }
}
