/*
 * Plays the party's departure cut scene for an explore. Setup must run first. It picks the ship
 * prefab path and preloads the cut scene, NPCs, area-specific resources and each deck member's
 * model and departure motion, then calls onCompleteSetUp. Play is valid only after that callback.
 * It instantiates the cut scene and spawns one character per deck member inside it. It then waits
 * until the cut scene's animation ends or a background tap skips it, and runs onClose. m_Assets is
 * the state shared between the loading step and the playing step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExploreCutSceneDeparture : MonoBehaviour
{
    /// <summary>
    /// Used as a key into m_Assets.results: the same path is loaded in LoadAssetsCorutine and
    /// looked up in PlayCutScene, so both uses must stay identical.
    /// </summary>
    private static string m_CutScenePath = "OutGame/Explore/Explore_Departure_v2.prefab";

    private AssetsModel m_Assets;
    private System.Action m_OnClose;
    /// <summary>
    /// Counts background taps after skipping is enabled; any value above zero ends the wait loop in
    /// PlayCutScene.
    /// </summary>
    private int m_CutSkipCount;
    private bool m_EnableSkip;

    private UserExploreModel.Param m_userExplore = new UserExploreModel.Param();
    private string m_ShipPath = string.Empty;

    private GameObject m_Cut_Obj;
    private List<GameObject> m_CutPlayerList = new List<GameObject>();

    public void Setup(UserExploreModel.Param userExplore, string shipModelId, System.Action onCompleteSetUp, System.Action onClose)
    {
        this.m_OnClose = onClose;
        this.m_userExplore = userExplore;

        // A null or empty ship id falls back to a fixed model id, so a ship path is always built.
        var shipModelIdFix = !string.IsNullOrEmpty(shipModelId) ? shipModelId : "bld_00000060";
        this.m_ShipPath = "OutGame/Explore/DepartureShip/" + shipModelIdFix + ".prefab";

        Util.GCCollect();
        this.LoadAssets(() =>
        {
            if (onCompleteSetUp != null)
            {
                onCompleteSetUp();
            }
        });
    }

    public void Play()
    {
        StartCoroutine(this.PlayCutScene());
    }

    //パーティジョブの数だけ少女生成
    private void SetUpPlayers(UnitModel.Param unit,int index)
    {
        var cardId = unit.Card.GetModelId();
        var playerPrefab = CharacterManager.I.LoadPlayerPrefab(cardId, CardModel.Param.JobStyleScene.None) as UnityEngine.GameObject;
        var playerGO = UnityEngine.Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        var optionNode = playerGO.transform.FindChild("OptionNode");
        if(optionNode != null)
        {
            optionNode.gameObject.SetActive(true);
            Util.PlayTargetObjectAnimation(optionNode,1);   
        }

        this.m_CutPlayerList.Add(playerGO);

        // Every character starts at the local origin of the cut scene root with unit scale.
        playerGO.transform.parent = this.m_Cut_Obj.transform;
        playerGO.transform.localPosition = Vector3.zero;
        playerGO.transform.localScale = Vector3.one;

        // The clip is chosen by the member's slot index, the same index whose departure motion
        // path was preloaded in LoadAssetsCorutine.
        var motionName = GetMotionName(unit,index);
        
        var anim = playerGO.GetComponent<Animation>();
        anim.Stop();        
        anim.AddClip(CharacterManager.I.LoadCharacterAnimation(motionName), motionName);
        // AlwaysAnimate keeps the motion running even when the character is outside the camera
        // view.
        anim.cullingType = AnimationCullingType.AlwaysAnimate;
        anim.Play(motionName);

        CharacterUtility.CheckShader(playerGO);
    }

    private IEnumerator PlayCutScene()
    {
        // Requires LoadAssetsCorutine to have finished, because m_Assets is null until then.
        this.m_Cut_Obj = Instantiate(this.m_Assets.results[m_CutScenePath].asset) as GameObject;
        this.m_Cut_Obj.transform.parent = transform;

        //パーティに合わせて段階的に遅延掛けて生成
        foreach(var member in this.m_userExplore.deck.SetUnitsWithIndex())
        {
            var unit = member.Item1;
            var index = member.Item2;

            this.SetUpPlayers(unit,index);

            // Two empty frames between members spread the spawning over several frames instead of
            // creating the whole party in one.
            for (var j = 0; j < 2; ++j)
            {
                yield return null;
            }
        }

        // Taps are ignored until every member has been spawned.
        this.m_EnableSkip = true;

        // 再生し終わるかスキップされたら閉じる
        var anim = this.m_Cut_Obj.GetComponent<Animation>();
        // A missing Animation component on the cut scene, the clip ending, or a single counted tap
        // each end the wait.
        while (anim != null && anim.isPlaying && this.m_CutSkipCount == 0)
        {
            yield return null;
        }
        this.Close();
    }

    // パーティメンバーのモーション番号を所得
    private string GetMotionName(UnitModel.Param unit, Int32 slotIndex)
    {
        return unit.Card.GetPathExploreDepatureMotion(slotIndex, 0, CardModel.Param.JobStyleScene.None);
    }

    // 3Dアセットのロード
    private void LoadAssets(System.Action onComplete)
    {
        StartCoroutine(LoadAssetsCorutine(onComplete));
    }

    private IEnumerator LoadAssetsCorutine(System.Action onComplete)
    {
        var cacheAssets = new AssetsModel.Builder()
            .Add(CharacterUtility.CreateNpcPath(CardModel.Param.NPCIndex.Hunter))
            .Add(CharacterUtility.CreateNpcPath(CardModel.Param.NPCIndex.Admin))
            .Add(CharacterUtility.CreateNpcPath(CardModel.Param.NPCIndex.Raretta))
            .Add(m_CutScenePath)
            .Add(m_ShipPath)
            
            // 号砲リソースを追加ロードします(この地域限定)
            .Add(PartyCutChange.GetLoadHugeCutNameLow(this.m_userExplore.locInfo.areaId))
            .Add(PartyCutChange.GetLoadHugeCutNameHigh(this.m_userExplore.locInfo.areaId));

        // For each member, adds the prefab base, the model and animation for the job style chosen
        // by whether limit break is enabled, and the departure motion for that member's slot.
        foreach(var member in this.m_userExplore.deck.SetUnitsWithIndex())
        {
            var unit = member.Item1;
            var jobStyleScene = unit.Card.GetJobStyleScene(isJobStyleChange: ProductValues.GetLimitBreakEnabled());
            var parameters = new[] {
                unit.Card.GetAssetCharaPrefabBaseName(),
                unit.Card.GetModelPath(jobStyleScene),
                unit.Card.GetAssetCharaAnimationName(jobStyleScene),
                unit.Card.GetMotionPathExploreDepature(member.Item2),
            };
            cacheAssets.Add(parameters);
        }

        var modelAssets = cacheAssets.Build();

        var retAssets = new AssetsModel();
        // m_Assets is assigned only after the whole batch has loaded, so onComplete sees the
        // complete set.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAllAsync(modelAssets, Singleton<CharacterManager>.I, retAssets));

        this.m_Assets = retAssets;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    // ボタンのコールバックです(EventTrigger)
    public void OnButton(GameObject buttonObj)
    {
        // Only the background button counts as a skip; other buttons routed through this callback
        // do nothing.
        switch (buttonObj.name)
        {
            case "Button (BG)":
                if (this.m_EnableSkip)
                {
                    this.m_CutSkipCount++;
                }
                break;
        }
    }

    private void Close()
    {
        if (this.m_OnClose != null)
        {
            this.m_OnClose();
        }
    }
}
