/*
 * Fills in one card of the co-op praise result and slides it on and off screen. The first Init
 * sets the title sprites and description for the genre. It then shows either the praised player's
 * unit icon, rank, name and follow button, or, for a negative slot number, a no-member layout. The
 * one-argument Init always builds that no-member layout. userId, set during the first Init, is
 * what SwitchFollowButton later matches against the party list when the parent panel refreshes
 * follow state. Fade drives the TweenPosition and yields for its duration, so the parent can run
 * cards one after another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultCoopPraiseNode : MonoBehaviour {

    //晒され方
    private UI_ResultCoopPraise.PraiseGenre praiseGenre;
    
    [Header ("褒めタイトル背景")]
    [SerializeField] private UISprite            praiseTitleBGSprite;  //褒めタイトルの背景スプライト
    [Header ("褒めタイトル文字")]
    [SerializeField] private UISprite            praiseTitleTextSprite;//褒めタイトルの文字スプライト
    [Header ("褒め内容ラベル")]
    [SerializeField] private UILabel             praiseDetailLabel;    //褒めの説明ラベル
    [Header ("実際の値ラベル")]
    [SerializeField] private UILabel             praiseValueLabel;     //褒め項目の数値ラベル
    [SerializeField] [Header ("キャラアイコン")]
    private UI_UnitListItem             unitListItem;         //キャラアイコン
    [SerializeField] [Header ("キャラいないアイコン")]
    private UISprite            noMemberIcon;         //キャラがいないアイコン
    [SerializeField] [Header ("「ランク」ラベル")]
    private UILabel             rankTitleLabel;       //「ランク」ラベル
    [SerializeField] [Header ("ランクの値")]
    private UILabel             rankValueLabel;       //ランクの値ラベル
    [Header ("ユーザー名")]
    [SerializeField] private UILabel             userNameLabel;        //褒められた人のユーザー名
    [SerializeField] [Header ("「該当者なし」ラベル")]
    private UILabel             nonUserLabel;         //該当者なしラベル

    /// <summary>
    /// Stays 0 on placeholder cards. SwitchFollowButton only acts when the follow button is active,
    /// and it never is on those cards.
    /// </summary>
    private int userId;

    [Header ("フォローボタン管理者")]
    [SerializeField] UI_FollowButtonCtrl   followCtrl;           //フォローのスクリプト

    [Header ("Fadeアニメーション")]
    [SerializeField] private TweenPosition tweenPos;             //Fadeのアニメーションを担当するスクリプト

    /// <summary>
    /// Shown in the value label instead of a number when no player qualified for the genre.
    /// </summary>
    private readonly string NonPraiseLineChara = "―――";
    
    //褒めタイトルの背景イメージテーブル
    private static readonly string[] PraiseTitleBGImgNames = new string[(int)UI_ResultCoopPraise.PraiseGenre.Num]
    {
        "praise_demon_base"         ,    //一番攻撃してくれたひと詰まり悪魔
        "praise_hiller_base"        ,    //一番回復してくれたひと詰まり回復師
        "praise_savior_base"        ,    //一番起こしてくれたひと詰まり主人公
        "praise_wise_base"          ,    //一番支援してくれたひと　詰まり賢者
        "praise_techniker_base"          //一番弱体させてくれたひと　技術者
    };

    //褒めのタイトルイメージ
    private static readonly string[] PraiseTitleTxtImgNames = new string[(int)UI_ResultCoopPraise.PraiseGenre.Num]
    {
        "text_praise_demon"       ,    //一番攻撃してくれたひと詰まり悪魔
        "text_praise_hiller"      ,    //一番回復してくれたひと詰まり回復師
        "text_praise_savior"      ,    //一番起こしてくれたひと詰まり主人公
        "text_praise_wise"        ,    //一番支援してくれたひと　詰まり賢者
        "text_praise_techniker"        //一番弱体させてくれたひと　技術者
    };
    
    //褒め方メッセージテーブル
    private static readonly Message.Common_msg[] PraiseDetailTxtCommonMsgs = new Message.Common_msg[(int)UI_ResultCoopPraise.PraiseGenre.Num]
    {
        Message.Common_msg.PRAISE_DAMAGE,     //PraiseGenre.BestAttacker,  //一番攻撃してくれたひと
        Message.Common_msg.PRAISE_HEAL,       //PraiseGenre.BestHealer,    //一番回復してくれたひと
        Message.Common_msg.PRAISE_REVIVE,     //PraiseGenre.BestReviver,   //一番起こしてくれたひと
        Message.Common_msg.PRAISE_BUFF,       //PraiseGenre.BestBuffer,    //一番支援してくれたひと
        Message.Common_msg.PRAISE_DEBUFF,     //PraiseGenre.BestDebuffer,  //一番弱体させてくれたひと

    };

    //公開処理 :褒めタイトルノードを褒め方別に生成するよ
    public void Init( UI_ResultCoopPraise.PraiseGenre genre , int playerSlotNum, string praiseValueTxt , List<QuestCompleteModel.PartyInfo> partyInfos , Action onFollow , Action onUnFollow)
    {
        // The genre's ordinal indexes the three lookup tables. Each table holds one entry per
        // PraiseGenre before Num, in enum order.
        int intgenre = (int)genre;

        //褒めタイトルのスプライトの名前を設定する
        praiseTitleBGSprite.spriteName     = PraiseTitleBGImgNames[intgenre];
        praiseTitleTextSprite.spriteName   = PraiseTitleTxtImgNames[intgenre];
        // Resizes the title text sprite to the pixel size of its newly assigned image, since each
        // genre uses a different title image.
        praiseTitleTextSprite.MakePixelPerfect();

        //詳細情報の面倒をみる
        praiseDetailLabel.text = Singleton<MessageManager>.I.GetMessage( PraiseDetailTxtCommonMsgs[intgenre] );

        //褒め効果をセットする
        praiseValueLabel.text = praiseValueTxt;

        // A negative slot number is the parent's signal that nobody qualified. The value text
        // passed in is then replaced by the dash line.
        if ( playerSlotNum < 0 )
        {   //該当者がいなかった場合
            unitListItem.gameObject.SetActive(false);
            noMemberIcon.gameObject.SetActive(true);
            rankTitleLabel.gameObject.SetActive(false);
            rankValueLabel.gameObject.SetActive(false);
            userNameLabel.gameObject.SetActive(false);

            followCtrl.gameObject.SetActive(false);

            //褒め項目は"――"
            praiseValueLabel.text = NonPraiseLineChara;

            nonUserLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRAISE_NO_MEMBER);
        }
        else
        {
            //褒められたユーザーの情報をもとに描画する
            Player player = Singleton<InGameManager>.I.players[playerSlotNum];

            //ユニットアイコンの描画
            unitListItem.Open( 
                player.unit                                     ,       //プレイヤーに入っているユニットの情報
                UI_UnitListItem.ParamShowType.None              ,       //詳細情報をだすかどうか
                false                                           ,       //アクセサリーがロック状態かどうか
                false                                           ,       //武器強化装置がロック状態かどうか
                false                                           ,       //販売モード状態かどうか
                false                                           ,       //武器強化装置がセット済みかどうか
                false                                           ,       //ロック状態を全て表示しない（当時のトレフェス専用）
                false                                           ,       //センターアイコンを表示するかどうか(PVPランク戦用)
                null                                            ,       //UnitLevelUpで消費する経験値(使っていないみたい)
                QuestModel.Param.TrialNpcIconType.NORMAL        ,       //アイコンタイプ
                false                                           );      //カード売却な場合true(当時のトレフェス専用)

            noMemberIcon.gameObject.SetActive(false);
            rankTitleLabel.gameObject.SetActive(true);

            //ランクの値を代入
            rankValueLabel.text  = Singleton<CoopManager>.I.SlotList[playerSlotNum].clientInfo.level.ToString();

            userNameLabel.text       = player.GetUserName();

            //褒めるの該当者がいるか
            nonUserLabel.gameObject.SetActive(false);

            //フォローのトグルを初期化する
            bool isFollow = false;

            ////フォローボタンが押されたユーザーのIDで更新だ
            userId = Singleton<CoopManager>.I.SlotList[playerSlotNum].clientInfo.userId;
            //partyInfosで検索して、IDが存在すれば、そのフォロー状態を反映する。
            int index = -1;
            // Looks up the praised user in the party list by id to set the button's initial follow
            // state. A user not found there starts as not followed.
            int count = partyInfos.Count;
            for( int i = 0; i < count; i++)
            {
                int id = partyInfos[i].userInfo.id;
                if( userId == id )
                {
                    isFollow = partyInfos[i].following;
                    index = i;
                    break;
                }
            }
            // The callbacks are set before Init so that the button reports changes to the parent
            // panel, which then refreshes every card.
            followCtrl.OnFollow   = onFollow;
            followCtrl.OnUnFollow = onUnFollow;
            followCtrl.Init(userId, isFollow);

            // The local player's own card hides the follow button, which also makes
            // SwitchFollowButton skip this card later.
            int myUserId = Singleton<GlobalDataManager>.I.m_Player.info.id;
            if (userId == myUserId)
            {
                //自分が褒められてる時は、ボタン出さなくていいよ
                followCtrl.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Placeholder version used when best-player data could not be read at all. It shows only the
    /// genre title and description with the no-member layout, and needs no slot, value or party
    /// data.
    /// </summary>
    public void Init( UI_ResultCoopPraise.PraiseGenre genre )
    {
        int intgenre = (int)genre;

        //褒めタイトルのスプライトの名前を設定する
        praiseTitleBGSprite.spriteName     = PraiseTitleBGImgNames[intgenre];
        praiseTitleTextSprite.spriteName   = PraiseTitleTxtImgNames[intgenre];
        praiseTitleTextSprite.MakePixelPerfect();

        //詳細情報の面倒をみる
        praiseDetailLabel.text = Singleton<MessageManager>.I.GetMessage( PraiseDetailTxtCommonMsgs[intgenre] );
        {   //該当者がいなかった場合
            unitListItem.gameObject.SetActive(false);
            noMemberIcon.gameObject.SetActive(true);
            rankTitleLabel.gameObject.SetActive(false);
            rankValueLabel.gameObject.SetActive(false);
            userNameLabel.gameObject.SetActive(false);

            followCtrl.gameObject.SetActive(false);

            //褒め項目は"――"
            praiseValueLabel.text = NonPraiseLineChara;

            //該当者がいないの表示する
            nonUserLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRAISE_NO_MEMBER);
        }

        followCtrl.gameObject.SetActive(false);
    }

    //フォロー状態が変わったので、ボタンも切り替える
    public void SwitchFollowButton( List<QuestCompleteModel.PartyInfo> partyInfos )
    {
        //フォローのトグルを初期化する
        bool isFollow = false;
        ////フォローボタンが押されたユーザーのIDで更新だ
        int count = partyInfos.Count;
        // Repeats Init's id lookup against the current party list, so every card showing the same
        // user ends up with matching buttons.
        for( int i = 0; i < count; i++)
        {
            int id = partyInfos[i].userInfo.id;
            if( userId == id )
            {
                isFollow = partyInfos[i].following;
                break;
            }
        }

        // Cards with a hidden button, meaning placeholder cards and the local player's card, are
        // skipped.
        if (followCtrl.gameObject.activeSelf)
        {
            followCtrl.SwitchFollowButton(isFollow);
        }
    }

    //ノードをフェードするときに使う
    public IEnumerator Fade(Vector3 targetPos, bool isFadeIn)
    {
        // The wait below uses the tween's configured duration rather than a completion event, so
        // the coroutine returns about when the slide ends. With a 0.5 s duration, five cards in
        // sequence take about 2.5 s.
        float fadeTime = tweenPos.duration;

        //フェードするよ
        if ( isFadeIn )
        {
            //フェードイン
            tweenPos.from = this.transform.localPosition;
            // Forward play moves from the current position, which the parent set off-screen, to
            // the target.
            tweenPos.to   = targetPos;
            tweenPos.PlayForward();
        }
        else
        {
            //フェードアウト
            tweenPos.from = targetPos;
            // from and to are swapped and the tween is played in reverse, so the card still moves
            // from its current position toward targetPos.
            tweenPos.to   = this.transform.localPosition;
            tweenPos.PlayReverse();
        }

        yield return new WaitForSeconds( fadeTime );
    }
}
