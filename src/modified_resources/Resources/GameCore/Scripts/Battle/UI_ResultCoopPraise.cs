/*
 * Builds and animates the co-op result panel that praises the top player in five categories:
 * attack, heal, revive, buff and debuff. Init stores the quest result and builds one
 * UI_ResultCoopPraiseNode per category under a grid. If the best-player data cannot be read, it
 * builds placeholder nodes instead and shows an error dialog. Open slides the nodes in one by one,
 * then waits until OnClose has run CloseImpl, which slides them out and sets closeFlag. Follow and
 * unfollow callbacks from any node refresh every node's follow button from the shared party list.
 * Init must run before Open, OnClose or any follow callback, because those all walk praiseNodes.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public class UI_ResultCoopPraise : MonoBehaviour {
    
    //褒め方一覧
    public enum PraiseGenre
    {
        /// <summary>
        /// The ordinal values double as array indexes. CreateNoMemerPraiseNodes casts
        /// 0..NodeCount-1 to a genre, and the node's sprite and message tables are indexed by
        /// genre, so the order here must match those tables.
        /// </summary>
        BestAttacker,  //一番攻撃してくれたひと
        BestHealer,    //一番回復してくれたひと
        BestReviver,   //一番起こしてくれたひと
        BestBuffer,    //一番支援してくれたひと
        BestDebuffer,  //一番弱体させてくれたひと
        /// <summary>
        /// Num is not a genre. It equals the number of genres (5) and sizes the node's lookup
        /// tables.
        /// </summary>
        Num,           //カウンタ
    }

    //褒める為のノードの定義
    [Header ("褒めリザルトの1ノード分のベースオブジェクト")]
    [SerializeField]
        private GameObject                 praiseNodeBase;       //ベースになるプレハブゲームオブジェクト
    /// <summary>
    /// Every created node is parented to this grid, and Reposition lays them out. The fade code
    /// keeps each node's y and z and only changes x.
    /// </summary>
    [Header ("褒めリザルトのリザルトノードを並べるための親Grid")]
    [SerializeField]
        private UIGrid                     praiseNodeParentGrid; //オブジェクトを並べるためのGrid
    [Header ("褒めリザルトのルートパネル")]
    [SerializeField]
        private UIPanel                    resultCoopPraisePanel; //リザルトの褒めを表示するパネル
    [Header ("褒めリザルトのデータが取ってこれなかったときのダイアログ")]
    [SerializeField]
        private UIPanel                    dialog;
    [Header ("ダイアログの文言")]
    [SerializeField]
        private UILabel                    dialogLabel;

    //リザルト結果データを覚えておく場所
    private QuestCompleteModel.Param       result;

    //褒めリザルトの生成結果を格納するよ
    private UI_ResultCoopPraiseNode[]      praiseNodes;
    /// <summary>
    /// Set only at the end of CloseImpl. WaitClosePanel polls it, so Open does not finish until the
    /// close fade-out has completed.
    /// </summary>
    private bool                           closeFlag;       //パネルが閉じきったよ
    /// <summary>
    /// Must equal the number of PraiseGenre entries before Num (5), because the placeholder loop
    /// casts each index to a genre.
    /// </summary>
    private readonly int                   NodeCount   = 5; //Nodeの数ですよ
    /// <summary>
    /// Local x the nodes start at before sliding to x = 0. FadeOutPos is where they end when
    /// sliding out the opposite way.
    /// </summary>
    private readonly float                 FadeInPos   = 1200f;
    private readonly float                 FadeOutPos  = -1200f;

    //
    //公開処理 :褒めリザルトのセットアップ
    public void Init( QuestCompleteModel.Param result )
    {
        //データをセット
        this.result = result;

        // Cleared on every Init so that Open on a reused panel waits again, instead of returning
        // at once because of an earlier close.
        closeFlag = false;

        //褒めリザルトリストを構築する
        CreatePraiseNodes();
    }

    //リザルト結果を開く
    public IEnumerator Open()
    {
        //結果表示をフェードインさせるよ
        yield return StartCoroutine(FadeInNodes());

        // Suspends until closeFlag is set, so a caller yielding on Open waits through the whole
        // show-and-close cycle.
        yield return StartCoroutine(WaitClosePanel());
    }

    //
    //内部処理 :リザルト結果を閉じるのを待つ
    private IEnumerator WaitClosePanel()
    {
        // One WaitForEndOfFrame instance is reused for every iteration instead of allocating a new
        // one each frame.
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        //閉じたよフラグが立つまで待つよ
        while ( !closeFlag )
        {
            yield return waitFrame;
        }
    }

    //
    //公開処理 :リザルト結果を閉じる
    public void OnClose()
    {
        // Runs as its own coroutine so the caller returns immediately. Open's WaitClosePanel sees
        // the close once the fade-out finishes.
        StartCoroutine(CloseImpl());
    }

    //
    //コルーチン :内部処理
    public IEnumerator CloseImpl()
    {
        //ダイアログがでてたら消しておくよ
        dialog.gameObject.SetActive(false);

        //フェードアウト
        yield return StartCoroutine(FadeOutNodes());

        //閉じたよフラグをたてるよ
        closeFlag = true;
    }

    //褒めリザルトの1ノードを作る
    private UI_ResultCoopPraiseNode CreatePraiseNode()
    {
        // The prefab copy is created unparented. SetParent with worldPositionStays false below
        // keeps the prefab's local transform values relative to the grid.
        GameObject base_obj = Instantiate(praiseNodeBase) as GameObject;
        if ( base_obj == null )
        {
            //作れなかった
            return null;
        }

        //親元はリザルトルート
        base_obj.transform.SetParent( praiseNodeParentGrid.transform, false );

        //Active有効化
        base_obj.SetActive( true );

        //リザルト褒めノードコンポーネントをゲットする
        UI_ResultCoopPraiseNode rcp = base_obj.GetComponent <UI_ResultCoopPraiseNode> ();

        if ( rcp == null)
        {
            //リザルトコンポーネントが取れなかったよ
            return null;
        }

        return rcp;
    }
    
    //リザルトの褒めノードを作る
    //データ取れなかったら答えないの出して，ダイアログ表示するよ
    private void CreatePraiseNodes()
    {
        //ベストデータをローカルコピーするよ
        QuestPlayingDataController.BestPraiseResultData best_data;
        // Reading BestData.Value can throw when no best data is stored. Any exception switches to
        // the placeholder nodes and the failure dialog, then returns early, so none of the
        // category nodes below are built.
        try
        {
            //理由は分からないが入っていないことがあるのでこれはやんないと死ぬ
            best_data = Singleton<InGameManager>.I.QuestPlayingDataCtrl.BestData.Value;
        }
        catch (Exception)
        {
            //実際は例外は出さない(というか出さない想定)が例外処理いれておこう
            CreateNoMemerPraiseNodes();
            ShowDialog();
            return;
        }

        //ノードを扱うコンテナを確保
        praiseNodes = new UI_ResultCoopPraiseNode[NodeCount];

        //最も攻撃してくれたひとを褒める
        UI_ResultCoopPraiseNode rcp_bestattacker = CreatePraiseNode();
        // Each category node gets the best player's slot number (a negative number means nobody
        // qualified, which the node handles itself), its formatted value, the party list for
        // follow state, and the two follow callbacks. Attack and heal totals go through the
        // abbreviated digit formatter.
        rcp_bestattacker.Init(
                                PraiseGenre.BestAttacker,                   //褒めるタイプ：BestAttacker
                                best_data.bestAttackPlayerSlotNo,           //データのスロット番号
                                MakeDamageDigitAggregationText(best_data.bestTotalTakeDamageValue),//褒める数値
                                result.partyInfoList,
                                OnFollow,
                                OnUnFollow
                             );

        //管理コンテナに突っ込んでおく
        praiseNodes[0] = rcp_bestattacker;

        //最も回復してくれたひとを褒める
        UI_ResultCoopPraiseNode rcp_besthealer = CreatePraiseNode();
        rcp_besthealer.Init(
                                PraiseGenre.BestHealer,                     //褒めるタイプ：BestHealer
                                best_data.bestHealerPlayerSlotNo,           //データのスロット番号
                                MakeDamageDigitAggregationText(best_data.bestTotalTakeHealValue),//褒める数値
                                result.partyInfoList,
                                OnFollow,
                                OnUnFollow
                           );

        //管理コンテナに突っ込んでおく
        praiseNodes[1] = rcp_besthealer;

        //最も復活してくれたひとを褒める
        UI_ResultCoopPraiseNode rcp_bestreviver = CreatePraiseNode();
        // Revive and debuff counts are inserted into the CMN_TIMES message, which serves as a
        // format string with a {0} slot for the count.
        rcp_bestreviver.Init(
                                PraiseGenre.BestReviver,                    //褒めるタイプ：BestReviver
                                best_data.bestReviverPlayerSlotNo,          //データのスロット番号
                                string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_TIMES), best_data.bestTotalTakeReviveCount ), //褒める数値
                                result.partyInfoList,
                                OnFollow,
                                OnUnFollow
                            );

        //管理コンテナに突っ込んでおく
        praiseNodes[2] = rcp_bestreviver;

        //最も強化してくれたひとを褒める
        UI_ResultCoopPraiseNode rcp_bestbuffer = CreatePraiseNode();
        // Buff time is truncated to whole seconds before the TIME_SECOND text is appended, so 12.9
        // becomes "12" followed by that text.
        rcp_bestbuffer.Init(
                                PraiseGenre.BestBuffer,                         //褒めるタイプ：BestBuffer
                                best_data.bestBufferPlayerSlotNo,               //データのスロット番号
                                string.Format( "{0}" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND), (int)best_data.bestTotalTakeBuffTime ),//褒める数値
                                result.partyInfoList,
                                OnFollow,
                                OnUnFollow
                           );

        //管理コンテナに突っ込んでおく
        praiseNodes[3] = rcp_bestbuffer;

        //最も弱体してきたひとを褒める
        UI_ResultCoopPraiseNode rcp_bestdebuffer = CreatePraiseNode();
        // Slots 0 to 4 are filled in PraiseGenre order, the same order the placeholder path
        // produces.
        rcp_bestdebuffer.Init(
                                PraiseGenre.BestDebuffer,                       //褒めるタイプ：BestDebuffer
                                best_data.bestDebufferPlayerSlotNo,             //データのスロット番号
                                string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_TIMES), best_data.bestTotalTakeDebuffCount),    //褒める数値
                                result.partyInfoList,
                                OnFollow,
                                OnUnFollow
                           );

        //管理コンテナに突っ込んでおく
        praiseNodes[4] = rcp_bestdebuffer;

        //再配列オブジェクトで再配置する
        praiseNodeParentGrid.Reposition();
    }

    //リザルトの褒めを褒められるひとがいないときのパターンを作る
    private void CreateNoMemerPraiseNodes()
    {
        //ノードを扱うコンテナを確保
        praiseNodes = new UI_ResultCoopPraiseNode[NodeCount];

        // Builds one placeholder per genre. The Init(genre) overload shows the title and
        // description but no player, value or follow button.
        for ( int i = 0 ; i < NodeCount ; ++i )
        {
            //リザルトノードを作る
            UI_ResultCoopPraiseNode rcp = CreatePraiseNode();

            // Relies on NodeCount matching the genre count: index 0 becomes BestAttacker and index
            // 4 becomes BestDebuffer.
            PraiseGenre genre = (PraiseGenre)i;

            rcp.Init(genre);

            praiseNodes[i] = rcp;
        }

    }

    //データが取れなかったときにダイアログを表示する
    private void ShowDialog()
    {
        //テキストを書き換えて
        dialogLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRAISE_COUNT_FAILD);

        //表示する
        dialog.gameObject.SetActive(true);
    }

    //フォローが切り替わったらボタンをすべて切り替えるで
    private void OnFollow()
    {
        // Both callbacks do the same refresh, because one player can be best in several categories
        // and each of those nodes has its own follow button.
        ChangeAllNodeFollowButton();
    }

    //アンフォローが切り替わったらボタンをすべて切り替えるで
    private void OnUnFollow()
    {
        ChangeAllNodeFollowButton();
    }

    private void ChangeAllNodeFollowButton()
    {
        // Each node re-reads its own user's following flag from result.partyInfoList. Nodes whose
        // follow button is hidden ignore the call.
        for ( int i = 0 ; i < praiseNodes.Length ; ++i )
        {
            praiseNodes[i].SwitchFollowButton( result.partyInfoList );
        }
    }

    //リザルトノードをフェードインさせる
    private IEnumerator FadeInNodes()
    {
        // Yields one frame before touching positions. The first loop then moves every node
        // off-screen at once, so no node is visible early while earlier ones slide in.
        yield return new WaitForEndOfFrame();
        //リザルトノードをフェードイン開始位置まで移動する
        for ( int i = 0 ; i < praiseNodes.Length ; ++i )
        {
            //フェードイン開始位置まで画面外に移動
            praiseNodes[i].transform.localPosition = new Vector3(FadeInPos,
                                                                 praiseNodes[i].transform.localPosition.y, 
                                                                 praiseNodes[i].transform.localPosition.z);
        }
        // Nodes slide in one at a time. Each plays the slide sound, and the next starts only after
        // the previous node's Fade coroutine has returned.
        for ( int i = 0 ; i < praiseNodes.Length ; ++i )
        {
            //フェードインが終わる時の座標
            Vector3 targetPos = new Vector3(0.0f, praiseNodes[i].transform.localPosition.y, praiseNodes[i].transform.localPosition.z);
            Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false);
            //フェードインのターンが終わるまで待つ
            yield return StartCoroutine(praiseNodes[i].Fade(targetPos, true));
        }
    }

    //リザルトノードをフェードアウトさせる
    private IEnumerator FadeOutNodes()
    {
        //リザルトノードをフェードアウトして消える
        for ( int i = 0 ; i < praiseNodes.Length ; ++i )
        {
            //フェードアウトが終わる時の座標
            Vector3 targetPos = new Vector3(FadeOutPos, praiseNodes[i].transform.localPosition.y, praiseNodes[i].transform.localPosition.z);
            // Uses the same one-at-a-time order as the fade-in, sliding each node from its current
            // x to FadeOutPos.
            Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false);
            //フェードアウトのターンが終わるまで待つ
            yield return StartCoroutine(praiseNodes[i].Fade(targetPos, false));
        }
    }
    
    //数字を判定して答えをかえすメソッド
    private string MakeDamageDigitAggregationText(long damageValue)
    {
        //最大値を決める
        Mathf.Min( damageValue , QuestPlayingDataController.MAX_TOTAL_DAMAGE_RANGE );
        // Formats a total in groups of four digits: units of ten thousand, hundred million,
        // trillion and ten quadrillion. It prints the largest non-zero group, then one decimal
        // digit taken from the next group, then that unit's message text.
        long digitValue = damageValue;

        // The divisions split the value into base-10000 groups. For 123456789, digit_100m is 1,
        // digit_1m is 2345 and digit_none is 6789.
        int digit_10q = (int)(digitValue / 10000000000000000L);
        digitValue = digitValue - (long)digit_10q * 10000000000000000L;
        int digit_T  = (int)(digitValue / 1000000000000L);
        digitValue = digitValue - (long)digit_T  * 1000000000000L;
        int digit_100m = (int)(digitValue / 100000000L);
        digitValue = digitValue - (long)digit_100m * 100000000L;
        int digit_1m = (int)(digitValue / 10000L);
        digitValue = digitValue - (long)digit_1m  * 10000L;
        int digit_none = (int)(digitValue);

        // 7 is only the starting capacity; StringBuilder grows if the text is longer.
        StringBuilder str = new StringBuilder( 7 ); //最大7体系が描けれたらOK

        //10q
        if ( digit_10q > 0 )
        {
            str.Append( digit_10q.ToString() );
            // The next group runs from 0 to 9999, so dividing it by 1000 yields its leading digit
            // as a single decimal place.
            int digit10qFloatNum = digit_T / 1000;
            if( digit10qFloatNum > 0 )
            {
                str.Append( '.' );
                str.Append( digit10qFloatNum );
            }
            str.Append( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DIGIT_TEN_QUADRILLION ) );
            return str.ToString();
        }

        string digit_Tstr;
        // Example: 1234567890123 gives digit_T 1 and digit_100m 2345, so the text is "1.2"
        // followed by the trillion unit text.
        if ( digit_T > 0 )
        {
            digit_Tstr = digit_T.ToString();
            str.Append( digit_Tstr );
            int digitTFloatNum = digit_100m / 1000;
            // A zero decimal digit is left out, so 1000000000000 gives just "1" and the unit, with
            // no ".0".
            if( digitTFloatNum > 0 )
            {
                str.Append( '.' );
                str.Append( digitTFloatNum );
            }
            str.Append( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DIGIT_ONE_TRILLION ) );
            return str.ToString();
        }

        string digit_100mstr;
        // Example: 123456789 gives "1.2" followed by the hundred-million unit text.
        if ( digit_100m > 0 )
        {
            digit_100mstr = digit_100m.ToString();
            str.Append( digit_100mstr );
            int digit_100mFloatNum = digit_1m / 1000;
            if( digit_100mFloatNum > 0 )
            {
                str.Append( '.' );
                str.Append( digit_100mFloatNum );
            }
            str.Append( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DIGIT_HUNDRED_MILLION ) );
            return str.ToString();
        }

        string digit_1mstr;
        // Example: 56789 gives digit_1m 5 and digit_none 6789, so the text is "5.6" followed by
        // the ten-thousand unit text.
        if ( digit_1m > 0 )
        {
            digit_1mstr = digit_1m.ToString();
            str.Append( digit_1mstr );
            int digit_1mFloatNum = digit_none / 1000;
            if( digit_1mFloatNum > 0 )
            {
                str.Append( '.' );
                str.Append( digit_1mFloatNum );
            }
            str.Append( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.DIGIT_TEN_THOUSAND ) );
            return str.ToString();
        }

        // Values below 10000 reach this point and are printed in full with no unit, so 9876
        // becomes "9876".
        string digit_nonestr = digit_none.ToString();
        str.Append( digit_nonestr );

        //トータルのダメージを計算する
        return str.ToString();
    }
}
