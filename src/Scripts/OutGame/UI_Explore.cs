/*
 * Runs the explore screen and the scoring used to recommend a party. Static helpers score a unit
 * against an explore's bonuses, rank available units by that score, and format a remaining time
 * with at most two units. Opening loads the background prefab that supplies the explore counter,
 * shows the menus, instantiates the explore menu and starts the explore music. After the menu
 * reports ready, it may run a two-page tutorial that ends by opening the help notice. Closing
 * destroys the counter and menu only once the favorite-card update request calls back.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Explore : UIController
{
    private UI_ExploreMenu m_ExploreMenu;

    private UI_ExploreCounter m_ExploreCounter;
    public UI_ExploreCounter ExploreCounter {
        get {
            return this.m_ExploreCounter;
        }
    }

    private UI_SimpleTalk m_SimpleTalk;

    /// <summary>
    /// Sums GetExplorePoint over the units; an empty list gives 0.
    /// </summary>
    public static Int32 GetExplorePointSum(List<UnitModel.Param> units, ExploreModel.Param explore)
    {
        var point = 0;
        foreach (UnitModel.Param unit in units)
        {
            point += UI_Explore.GetExplorePoint(unit, explore);
        }

        return point;
    }

    //  探索ポイントを取得
    public static int GetExplorePoint(UnitModel.Param unit, ExploreModel.Param explore)
    {
        // Works in float and truncates at the end. Level 10 with weightLv 1.5 and rarity 3 with
        // weightRarity 2 give 21; a weapon matching adWeId1 with value 5 makes 26. Each of the six
        // bonuses is checked on its own, so when both ids of a pair match the unit, both values
        // are added.
        float point = 0;

        float weightLv = Singleton<GlobalDataManager>.I.weightLv;
        float weightRarity = Singleton<GlobalDataManager>.I.weightRarity;

        //  基礎ポイント
        point += unit.Card.lv * weightLv + unit.Card.rarity * weightRarity;

        //  武器補正
        point += ((int)unit.Card.WeaponType == explore.adWeId1) ? explore.adWeValue1 : 0;
        point += ((int)unit.Card.WeaponType == explore.adWeId2) ? explore.adWeValue2 : 0;

        //  種族補正
        point += (unit.Card.TribeTypes.Contains(explore.adTrId1)) ? explore.adTrValue1 : 0;
        point += (unit.Card.TribeTypes.Contains(explore.adTrId2)) ? explore.adTrValue2 : 0;

        //  性格補正
        point += (unit.Card.personalityId == explore.adPeId1) ? explore.adPeValue1 : 0;
        point += (unit.Card.personalityId == explore.adPeId2) ? explore.adPeValue2 : 0;

        return (int)point;
    }

    /// <summary>
    /// おすすめパーティの編成
    /// </summary>
    public static List<UnitModel.Param> GetRecommendSortedCharas(List<UnitModel.Param> stockUnits, ExploreModel.Param exploreParam)
    {
        // Units already exploring, already in a deck, or with excludeFlag 1 are dropped first.
        var filterStockUnits = stockUnits.Where(elm => 
                                                elm.Card.IsInExplore == false &&
                                                elm.Card.IsInDeckMember == false &&
                                                elm.Card.excludeFlag != 1).ToList();
        //  推薦パーティ編成の際に所持カード数が5枚未満だったらスキップ
        if(5 > filterStockUnits.Count)
        {
            // With fewer than five candidates, or with no explore, the filtered list comes back in
            // its original order without scoring.
            return filterStockUnits;
        }

        if (exploreParam == null)
        {
            return filterStockUnits;
        }

        var units = new List<UnitModel.Param>();
        //  ポイント計算
        units = filterStockUnits.OrderByDescending(elm => GetExplorePoint(elm, exploreParam)).ToList();

        return units;
    }

    //  秒数表示
    //  1段　秒     ：30秒
    //  2段　分秒   ：1分30秒
    //  3段　時分   ：1時間30分
    //  4段　日時   ：2日1時間
    public static string GetRemainingTimeString(TimeSpan time)
    {
        // Counts the units written; once two are written, smaller units are skipped. The two units
        // need not be adjacent: 1 day, 0 hours and 5 minutes gives days then minutes, and 1 hour
        // 30 minutes gives hours then minutes with no seconds.
        int currentStep = 0;
        string timeStr = string.Empty;

        if (0 < time.Days)
        {
            timeStr += time.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
            currentStep++;
        }
        if (2 > currentStep)
        {
            if (0 < time.Hours)
            {
                timeStr += time.Hours.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR);
                currentStep++;
            }
        }
        if (2 > currentStep)
        {
            if (0 < time.Minutes)
            {
                timeStr += time.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE);
                currentStep++;
            }
        }
        if (2 > currentStep)
        {
            // Seconds are added whenever fewer than two units were written, so a zero span still
            // gives 0 seconds.
            timeStr += time.Seconds.ToString("f0") + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
        }

        return timeStr;
    }

    public override void Open(Action<bool> onComplete)
    {
        StartCoroutine(OpenImp(onComplete));
    }

    private IEnumerator OpenImp(Action<bool> onComplete)
    {
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;

        // 背景グローブ
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            "OutGame/Explore/ExploreBG.prefab",
            this,
            asset =>
            {
                // The counter comes from the loaded background object and stays null until this
                // callback runs.
                var obj = Instantiate(asset.asset) as GameObject;
                obj.transform.parent = Singleton<OutGameManager>.I.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.right * 50f;
                this.m_ExploreCounter = obj.GetComponent<UI_ExploreCounter>();
            }));

        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();

        // Explore UI
        var exploreObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreMenu"));
        this.m_ExploreMenu = exploreObj.GetComponent<UI_ExploreMenu>();
        this.m_ExploreMenu.transform.parent = this.transform;
        this.m_ExploreMenu.transform.localPosition = Vector3.zero;
        this.m_ExploreMenu.transform.localRotation = Quaternion.identity;
        this.m_ExploreMenu.transform.localScale = Vector3.one;
        // The tutorial is attempted only after the menu reports ready and only when onComplete was
        // supplied.
        m_ExploreMenu.Open(
            () =>
            {
                if (onComplete != null)
                {
                    onComplete(true);
                    this.OpenTutorial();
                }
            });
        this.m_ExploreMenu.Owner = this;

        //探索用BGM
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Explore, true);
    }

    private void OpenTutorial()
    {
        // The tutorial runs only while the ship tutorial flag is enabled; finishing it records the
        // step in save data and clears exploreTutorial.
        if(!Singleton<GlobalDataManager>.I.EnableExploreTutorialShip)
        {
            return;
        }

        var simpleTalk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
        var open = new UI_SimpleTalk.OpenInfo();
        open.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);
        var page1 = new UI_SimpleTalk.PageInfo();
        page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SIMPLE_TALK_1);
        page1.SetCharacter(CardModel.Param.NPCIndex.Raretta);
        open.m_PageInfos.Add(page1);
        var page2 = new UI_SimpleTalk.PageInfo();
        page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SIMPLE_TALK_2);
        page2.SetCharacter(CardModel.Param.NPCIndex.Raretta);
        open.m_PageInfos.Add(page2);
        simpleTalk.Open(open,
                        () => {
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(GlobalDataManager.EXPLORE_TUTORIAL_IN_SHIP);
                            Singleton<GlobalDataManager>.I.exploreTutorial = false;
                            this.DestroySimpleTalk();
                            this.OpenDescription();
                        });
    }

    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Any earlier talk is destroyed first, so m_SimpleTalk never loses track of a previous
        // instance.
        this.DestroySimpleTalk();

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        this.m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

        return this.m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if(this.m_SimpleTalk != null)
        {
            UnityEngine.Object.Destroy(this.m_SimpleTalk.gameObject);
            this.m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// 説明文を表示する
    /// </summary>
    private void OpenDescription()
    {
        //今の画面の説明文Urlを用いて、説明文を展開
        var notificationUrl = GlobalDataManager.NotificationUrl_ExploreHelp;
        Singleton<NotificationManager>.I.Open(notificationUrl);
    }

    public override void Close()
    {
        // Destruction waits for the favorite update request to call back; until then the counter
        // and menu stay alive.
        Action onComplete = () =>
        {
            if (this.m_ExploreCounter != null)
            {
                Destroy(this.m_ExploreCounter.gameObject);
                this.m_ExploreCounter = null;    
            }
            if (this.m_ExploreMenu != null)
            {
                Destroy(this.m_ExploreMenu.gameObject);
                m_ExploreMenu = null;
            }
        };

        Singleton<OutGameManager>.I.RequestCardUpdateFavorite(onComplete);
    }
}
