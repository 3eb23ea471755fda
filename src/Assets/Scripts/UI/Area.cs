/*
 * Fills the area screen's deck-selection panel from GlobalDataManager's current quest, location
 * and decks. It shows quest text and crown icons, an optional 3D preview of the quest's monsters,
 * a solution-movie button and a deck background, and it builds a horizontal list of deck items.
 * When the centering helper settles on a deck item, OnCenterOfChild reads the deck index back out
 * of the item's name. It then refreshes the arrows and pager and calls SetQuestRestricted, which
 * decides whether the OK button can be used. Shared fields (m_MonsterModelList, m_DeckBG,
 * m_DeckTextureName, m_DeckListItems) carry state between the setup, hide and destroy calls, so
 * their order matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Area : UIController
{
    public partial class DeckInfo
    {
        /// <summary>
        /// Per-monster data for the preview. monsterInfo is filled first; weapon and card params
        /// are derived from it afterwards, because asset-path lookup and model creation both need
        /// all three.
        /// </summary>
        public class MonsterBookLoadInfo
        {
            public MonsterBook.MonsterInfo monsterInfo;
            public CardModel.Param cardParam;
            public WeaponModel.Param weaponParam;
        }

        /// <summary>
        /// Destroys the passive-skill select button if one exists, and nulls the field so the null
        /// check stays accurate on the next call.
        /// </summary>
        public void DestroyPassiveItemUI()
        {
            if(m_passiveSkillSelectButtonObject != null) 
            {
                Destroy(m_passiveSkillSelectButtonObject);
                m_passiveSkillSelectButtonObject = null;
            }
        }

        /// <summary> クエスト情報を元にUIを更新する </summary>
        public void SetQuestInfo(string questCode)
        {
            // Both the crown loops and the text fields read from the global current quest;
            // questCode is only used for the label.
            QuestModel.Param currentQuest = GlobalDataManager.I.m_CurrentQuest;
            var subMissions = currentQuest.SubMissions;

            // Any event-tower widgets from an earlier call are destroyed and nulled, so the ??
            // below always creates fresh ones.
            if (m_EventTowerQuestInfo != null)
            {
                Destroy(m_EventTowerQuestInfo.gameObject);
                m_EventTowerQuestInfo = null;

                Destroy(m_EventTowerName.gameObject);
                m_EventTowerName = null;
            }

            if(currentQuest.GetQuestGameType == Refer.QuestGameType.EventTowerAttack)
            {
                // Event-tower quests swap the normal info window for a tower list item placed at
                // the same local position, plus a name plate. The method returns before any crown
                // or label work runs.
                m_EventTowerQuestInfo = m_EventTowerQuestInfo ?? UI_Util.CreateUI<UI_EventTowerListItem>(m_QuestInfo.transform);
                m_EventTowerQuestInfo.OpenQuestInfo(currentQuest, questCode);
                m_EventTowerQuestInfo.transform.localPosition = m_QuestInfoWindow.transform.localPosition;
                m_QuestInfoWindow.SetActive(false);

                m_EventTowerName = m_EventTowerName ?? UI_Util.CreateUI<UI_EventTowerName>(m_QuestInfo.transform);
                m_EventTowerName.transform.localPosition = new Vector3(0.0f, 308.0f, 0.0f);
                m_EventTowerName.SetName(GlobalDataManager.I.m_CurrentLocation.name);

                return;
            }

            m_QuestInfoWindow.SetActive(true);

            if (currentQuest.IsHideQuestLabel)
            {
                // The code is left out of the label when the quest hides it, so the label reads
                // just "Quest".
                m_QuestLabel.text = "Quest";
            }
            else
            {
                m_QuestLabel.text = "Quest " + questCode;
            }
            m_QuestTitle.text = currentQuest.name;
            m_QuestClearCondition.text = currentQuest.clearRequirement;

            // The restriction line is shown only when restrict exists and has text, and the text
            // is formatted into a localized template. FromatQuestClearCondition below checks
            // whether this line is active, so this step must run before it.
            if (currentQuest.restrict != null && !string.IsNullOrEmpty(currentQuest.restrict.text))
            {
                m_QuestRestrict.gameObject.SetActive(true);
                m_QuestRestrict.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), currentQuest.restrict.text);
            }
            else // 制限無し
            {
                m_QuestRestrict.gameObject.SetActive(false);
            }

            FromatQuestClearCondition();

            //　クラウンアイコン
            foreach (var v in m_Crown.Select((v, i) => new { v, i }))
            {
                if (0 < subMissions[v.i].rewardNum)
                {
                    // An uncleared sub-mission shows the quest-specific icon and a cleared one
                    // shows the "on" bonus icon; the shine objects below are active only when
                    // cleared.
                    v.v.spriteName = subMissions[v.i].IsCleared == false ? currentQuest.SubMissionIconName : "icn_bonus_s_on";
                }
                else
                {
                    v.v.spriteName = null;
                }
            }
            // クラウンアイコンシャイン
            foreach (var v in m_CrownShine.Select((v, i) => new { v, i }))
            {
                if (0 < subMissions[v.i].rewardNum)
                {
                    v.v.gameObject.SetActive(subMissions[v.i].IsCleared);
                }
                else
                {
                    v.v.gameObject.SetActive(false);
                }
            }
            // クラウン詳細アイコン
            foreach (var v in m_CrownDetail.Select((v, i) => new { v, i }))
            {
                if (0 < subMissions[v.i].rewardNum)
                {
                    v.v.spriteName = subMissions[v.i].IsCleared == false ? currentQuest.SubMissionIconName : "icn_bonus_s_on";
                }
                else
                {
                    v.v.spriteName = null;
                }
            }
            // クラウン詳細アイコンシャイン
            foreach (var v in m_CrownDetailShaines.Select((v, i) => new { v, i }))
            {
                if (0 < subMissions[v.i].rewardNum)
                {
                    v.v.gameObject.SetActive(subMissions[v.i].IsCleared);
                }
                else
                {
                    v.v.gameObject.SetActive(false);
                }
            }
            // クラウンサブ名ラベル
            foreach (var v in m_LabelSubMissions.Select((v, i) => new { v, i }))
            {
                if (0 < subMissions[v.i].rewardNum)
                {
					// Newlines are stripped so each sub-mission name fits on one label line.
					v.v.text = subMissions[v.i].name.Replace("\n", string.Empty);
                }
                else
                {
                    v.v.text = string.Empty;
                }
            }

            // クラウン詳細タイプ毎のサブミッション
            for (int i = 0; i < m_SubMissionTypeDescription.Count; ++i)
            {
                // subMissionType is 1-based. Type 1 activates element 0, and type 0 (or any
                // out-of-range value) leaves every description inactive.
                m_SubMissionTypeDescription[i].SetActive((i == (currentQuest.subMissionType - 1)));
            }
            // サブミッションボタン表示切り替え
            {
                var deckSelectQuestInfo = m_QuestInfoWindow.gameObject.transform.FindChild("DeckSelect QuestInfo");
                if (deckSelectQuestInfo != null)
                {
                    var coll = deckSelectQuestInfo.GetComponent<Collider>();
                    if (coll != null)
                    {
                        // With no sub-missions, the collider on this child is turned off so the
                        // quest info area cannot be tapped.
                        coll.enabled = currentQuest.IsNoSubMission == false;
                    }
                }
            }
        }

        /// <summary>
        /// Reformats the clear-condition label only when its current text is longer than
        /// LENGTH_LIMIT; shorter text is left untouched. The length check runs before
        /// clearRequirement is applied, so the replacement text is used only if the existing label
        /// was already too long.
        /// </summary>
        private void FromatQuestClearCondition(bool forceResize = false, string clearRequirement = null)
        {
            if (m_QuestClearCondition.text.Length <= LENGTH_LIMIT)
            {
                return;
            }

            if (clearRequirement != null)
            {
                // Restores the raw requirement string, which drops any newline inserted by an
                // earlier call before the label is resized again.
                m_QuestClearCondition.text = clearRequirement;
            }

            // When the restriction line is visible, or when forced, the text is shrunk to fit a
            // fixed-width box anchored at the left. Otherwise the box may grow and a line break is
            // inserted. For example, if LENGTH_LIMIT were 20 and the text had 30 characters, a
            // newline would go after the 20th character.
            if (m_QuestRestrict.gameObject.activeSelf == true || forceResize == true)
            {
                m_QuestClearCondition.overflowMethod = UILabel.Overflow.ShrinkContent;
                m_QuestClearCondition.width = LINEFEED_TEXTBOX_WIDTH;
                m_QuestClearCondition.pivot = UIWidget.Pivot.Left;
            }
            else
            {
                m_QuestClearCondition.overflowMethod = UILabel.Overflow.ResizeFreely;
                m_QuestClearCondition.width = LINEFEED_TEXTBOX_WIDTH;
                m_QuestClearCondition.pivot = UIWidget.Pivot.TopLeft;
                m_QuestClearCondition.text = m_QuestClearCondition.text.Insert(LENGTH_LIMIT, "\n");
            }
        }

        /// <summary> クエスト制限がかかっているかどうか </summary>
        public void SetQuestRestricted(int deckNo)
        {
            // Despite the name, this method applies the current quest's restriction to the deck at
            // deckNo and updates the restriction label, the summon warning and the OK button.
            bool isHitRestrict = false;                // 制限にはっているかフラグ
			bool isValiudLockLink = false;
            bool isDisableSummon  = false; 			   // 召還禁止（行動を決めないと、召還が発動できない場合）
            bool isQuestRestrictedMsg = false;         // 制限時メッセージを表示するかどうか

            // Special-deck battles use the event deck list instead of the player's own decks, so
            // deckNo indexes whichever list is active.
            var currentDecks = GlobalDataManager.I.IsSpecialDeckBattle()
                             ? GlobalDataManager.I.EventSpecialDecks
                             : GlobalDataManager.I.m_Player.decks;

            QuestModel.Param quest = GlobalDataManager.I.m_CurrentQuest;
            isQuestRestrictedMsg = quest.restrict != null &&! string.IsNullOrEmpty(quest.restrict.text);

            // When deckNo is out of range, the hit, lock-link and summon flags all stay false, so
            // the OK button stays enabled and only the message flag can be true.
            if (deckNo < currentDecks.Count)
            {
                var deck = currentDecks[deckNo];
                if (quest.restrict != null && quest.restrict.IsDeckRestricted(deck))
                {
                    isHitRestrict     = true;
					isValiudLockLink = quest.restrict.IsValidLockLink();
                }
                // Summoning is blocked when the quest disallows it and the deck has a hand unit
                // whose card has a charisma skill.
                isDisableSummon = ! quest.EnableSummon && deck.ExistsHandUnit((u) => u.Card.HasCharismaSkill);
            }

            m_RestrictToggle.gameObject.SetActive(false);
            m_QuestRestrict.enabled = true;
            m_QuestRestrict.color = isHitRestrict ? m_RestrictedLabelColor : m_DefaultLabelColor;
            m_QuestRestrict.GetComponent<UIWidgetAnimationHelper>().ResetValue();
            // The restriction label animates when the deck breaks the restriction, or when
            // summoning is blocked and a restriction message also exists.
            m_QuestRestrict.GetComponent<Animation>().enabled = isHitRestrict || (isDisableSummon && isQuestRestrictedMsg);

            m_DisableSummon.gameObject.SetActive(isDisableSummon);
            if (isDisableSummon)
            {
                m_DisableSummon.enabled = true;
                // The warning starts fully transparent and its animation helper is reset, so its
                // animation can fade it in from zero.
                m_DisableSummon.alpha = 0;
                m_DisableSummon.GetComponent<UIWidgetAnimationHelper>().ResetValue();

                // The summon warning takes up room, so the clear condition is forced into the
                // shrink layout, starting from the quest's unmodified requirement text.
                FromatQuestClearCondition(forceResize: true, clearRequirement: quest.clearRequirement);
            }

            // The toggle is hidden while its enabled state is set and then shown again, which
            // keeps the toggle active only when both the summon warning and a restriction message
            // are present.
            m_RestrictToggle.enabled = isDisableSummon && isQuestRestrictedMsg;
            m_RestrictToggle.gameObject.SetActive(true);

            // The OK button is disabled only when the deck breaks the restriction and the
            // lock-link rule is not valid. For example, hit=true with lockLink=false gives a gray,
            // inactive button, while hit=true with lockLink=true keeps it usable.
            bool enabledInput = !(isHitRestrict && (!isValiudLockLink));
            m_ButtonOK.enabled = enabledInput;
            m_SpriteButtonOK.color = enabledInput ? Color.white : Color.gray;
            m_SpriteButtonOKText.color = enabledInput ? Color.white : Color.gray;
            m_SpriteButtonOKSweep.gameObject.SetActive(enabledInput);
        }

        /// <summary> クエストに紐付いているモンスターの3Dモデルを作成 </summary>
        public void SetupMonster3DModel()
        {
            // Rebuilds the load list from the quest's viewMonsterData on every call, even when the
            // view below already exists.
            m_MonsterModelList.Clear();

            // QuestModelに紐付いているモンスターの作成情報リスト
            var monsterInfos = GlobalDataManager.I.m_CurrentQuest.viewMonsterData;
            if (monsterInfos != null)
            {
                for (int i = 0; i < monsterInfos.Count; ++i)
                {
                    var loadInfo = new MonsterBookLoadInfo();
                    loadInfo.monsterInfo = monsterInfos[i];

                    m_MonsterModelList.Add(loadInfo);
                }
            }

            for (int i = 0; i < m_MonsterModelList.Count; ++i)
            {
                var loadInfo = m_MonsterModelList[i];

                // 使用する武器のモデル作成
                loadInfo.weaponParam = MonsterBookHelper.Monster.CreateWeaponModel(loadInfo.monsterInfo);

                // 使用するカードのモデル作成
                loadInfo.cardParam = MonsterBookHelper.Monster.CreateCardModel(loadInfo.monsterInfo);
            }

            // With no monsters, the location name is shown unless the location is an event tower,
            // and no view is built. SetActiveLocationName can still hide it if the location does
            // not show names.
            if (m_MonsterModelList.Count == 0)
            {
                // モンスターが1体もいない場合
                // クエスト情報面とは別でクエスト名を表示するため隠さない

                SetActiveLocationName(GlobalDataManager.I.m_CurrentLocation.IsEventTower == false);

                return;
            }
            else
            {
                if (GraphicsManager.IsValid())
                {
                    // The light direction is changed only when there are monsters to show;
                    // HideMonsterModel resets it under the same count condition.
                    GraphicsManager.I.SetLightDirection(new Vector4(-0.4f, 0.0f, 1.0f, 0.0f));
                }
            }

            SetActiveLocationName(false);

            // The view, render texture, anchor and async load are created only while no view
            // exists. To show a different quest's monsters, HideMonsterModel must run first to
            // clear m_MonsterModelView.
            if (m_MonsterModelView == null)
            {
                // ライブラリのカード詳細に張り付ける3dViewテクスチャを張る
                GameObject monster3dModelView = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Area/UI_AreaMonsterModelView")) as GameObject;
                m_MonsterModelView = monster3dModelView.GetComponent<UITexture>();

                // The render texture matches the UITexture's size with a 24-bit depth buffer, and
                // the anchor's camera renders into it, so the monsters appear inside the location
                // image.
                RenderTexture tex = new RenderTexture(m_MonsterModelView.width, m_MonsterModelView.height, 24);
                tex.name = "(MonsterRenderTexture)";
                tex.filterMode = FilterMode.Bilinear;
                tex.Create();

                m_MonsterModelView.mainTexture = tex;

                monster3dModelView.transform.parent = m_Owner.m_LocationInfo.m_TextureImage.transform;
                monster3dModelView.transform.localPosition = Vector3.zero;
                monster3dModelView.transform.localScale = Vector3.one;

                // カード詳細用の3Dモデルアンカー生成
                GameObject characterAnchor = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Area/UI_AreaShowMonsterModelAnchor")) as GameObject;
                m_MonsterModelAnchor = characterAnchor.GetComponent<UI_AreaShowMonsterModelAnchor>();
                m_MonsterModelAnchor.transform.parent = m_Owner.gameObject.transform;
                m_MonsterModelAnchor.MonsterCamera.targetTexture = tex;

                // モンスターのアセットパスを取得
                List<string> assetPathList = new List<string>();
                // The asset paths of every monster are merged into one request, so the callback
                // runs once after all of them have loaded.
                for (int i = 0; i < m_MonsterModelList.Count; ++i)
                {
                    var loadInfo = m_MonsterModelList[i];

                    var monsterAssetPathList = MonsterBookHelper.Monster.GetMonsterAssetsPath(
                        loadInfo.monsterInfo,
                        loadInfo.cardParam,
                        loadInfo.weaponParam
                    );

                    assetPathList.AddRange(monsterAssetPathList);
                }

                // モンスターモデルの非同期読み込み
                ResourceManager.I.LoadAsyncRequest(assetPathList, m_Owner, (AssetsModel assets) =>
                {
                    for (int i = 0; i < m_MonsterModelList.Count; ++i)
                    {
                        var loadInfo = m_MonsterModelList[i];

                        // The root a monster is placed under depends on both the total monster
                        // count and this monster's index.
                        var modelRoot = m_MonsterModelAnchor.GetMonsterRoot(m_MonsterModelList.Count, i);

                        // 反映
                        var monster = MonsterBookHelper.Monster.CreateMonster(
                            loadInfo.monsterInfo,
                            loadInfo.cardParam,
                            loadInfo.weaponParam
                        );
                        monster.transform.SetParent(modelRoot.transform, false);

                        var renderers = monster.GetComponentsInChildren<Renderer>(true);
                        if (renderers != null)
                        {
                            foreach (var r in renderers)
                            {
                                // Only materials that have an outline property are changed. Going
                                // through r.material gives each renderer its own material
                                // instance, so the shared material stays unchanged.
                                if (r.sharedMaterial.HasProperty(MonsterBookModelController.ShaderProperties._Outline))
                                {
                                    r.material.SetFloat(MonsterBookModelController.ShaderProperties._Outline, 0.0015f);
                                }
                            }
                        }

                        // とりあえずエフェクトは殺しておく
                        var particles = monster.GetComponentsInChildren<ParticleSystem>(true);
                        if (particles != null)
                        {
                            foreach (var p in particles)
                            {
                                // Emission and particle rendering are both switched off, so
                                // effects on the model do not show in the preview.
                                p.enableEmission = false;                      // パーティクル放出を無効化
                                p.renderer.enabled = false;                    // パーティクルの表示非表示
                            }
                        }
                    }
                });
            }
        }

        /// <summary> クエストに紐付いているモンスターの3Dモデルを非表示 </summary>
        public void HideMonsterModel()
        {
            if (m_MonsterModelView != null)
            {
                // The render texture is released and destroyed before its UITexture, so its GPU
                // memory is freed along with the view.
                RenderTexture tex = m_MonsterModelView.mainTexture as RenderTexture;
                if (tex != null)
                {
                    tex.Release();
                    Destroy(tex);
                }
                DestroyImmediate(m_MonsterModelView.gameObject);
                m_MonsterModelView = null;
            }
            if (m_MonsterModelAnchor != null)
            {
                DestroyImmediate(m_MonsterModelAnchor.gameObject);
                m_MonsterModelAnchor = null;
            }

            // The light is reset only when monsters were listed, which mirrors the condition under
            // which SetupMonster3DModel changed it.
            if (0 < m_MonsterModelList.Count)
            {
                if (GraphicsManager.IsValid())
                {
                    GraphicsManager.I.ResetLightDirection();
                }

                m_MonsterModelList.Clear();
            }

            // Shows the location name again, subject to the location's own show-name setting.
            SetActiveLocationName(true);
        }

        private void SetActiveLocationName(bool active)
        {
            var objLocationPanel = m_LocationNameLabel.transform.parent;
            if (GlobalDataManager.IsValid() && GlobalDataManager.I.m_CurrentLocation != null)
            {
                // A location that does not show its name keeps the panel hidden whatever value is
                // passed in.
                if (GlobalDataManager.I.m_CurrentLocation.IsShowName() == false)
                {
                    objLocationPanel.gameObject.SetActive(false);
                    return;
                }
            }

            objLocationPanel.gameObject.SetActive(active);
        }

        /// <summary>
        /// Creates the solution-movie button once and reuses it after that. It is hidden when the
        /// quest has no solution URL.
        /// </summary>
        public void SetupSolutionButton()
        {
            if (m_QuestSolutionButton == null)
            {
                GameObject solutionButtonObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Area/UI_AreaQuestSolutionMovieButton")) as GameObject;
                m_QuestSolutionButton = solutionButtonObject.GetComponent<UI_AreaQuestSolutionMovieButton>();
                solutionButtonObject.transform.parent = m_Owner.m_PlaceDeck.transform;
                solutionButtonObject.transform.localScale = Vector3.one;
            }

            if (m_QuestSolutionButton != null)
            {
                if (string.IsNullOrEmpty(GlobalDataManager.I.m_CurrentQuest.solutionUrl))
                {
                    m_QuestSolutionButton.gameObject.SetActive(false);
                }
                else
                {
                    // The button sits lower (y 180) when monster models are listed and higher (y
                    // 246) otherwise, so this must run after SetupMonster3DModel has filled
                    // m_MonsterModelList.
                    if (0 < m_MonsterModelList.Count)
                    {
                        m_QuestSolutionButton.gameObject.transform.localPosition = new Vector3(-280.0f, 180.0f, 0.0f);
                    }
                    else
                    {
                        m_QuestSolutionButton.gameObject.transform.localPosition = new Vector3(-280.0f, 246.0f, 0.0f);
                    }

                    m_QuestSolutionButton.SolutionURL = GlobalDataManager.I.m_CurrentQuest.solutionUrl;
                    m_QuestSolutionButton.gameObject.SetActive(true);
                }
            }
        }

        public void SetupDeckBG()
        {
            // The background is hidden first, so it stays hidden when the quest has no bgImg or
            // until a new texture finishes loading.
            if (m_DeckBG != null)
            {
                m_DeckBG.gameObject.SetActive(false);
            }

            if (m_DeckBG == null)
            {
                // Created once, matched to the location image's size, and parented under that
                // image.
                GameObject deckBgObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Area/UI_AreaDeckBG")) as GameObject;
                deckBgObject.transform.parent = m_Owner.m_LocationInfo.m_TextureImage.transform;
                deckBgObject.transform.localPosition = Vector3.zero;
                deckBgObject.transform.localScale = Vector3.one;
                m_DeckBG = deckBgObject.GetComponent<UITexture>();
                m_DeckBG.height = m_Owner.m_LocationInfo.m_TextureImage.height;
                m_DeckBG.width = m_Owner.m_LocationInfo.m_TextureImage.width;
                m_DeckBG.gameObject.SetActive(false);
            }

            string deckTextureName = GlobalDataManager.I.m_CurrentQuest.bgImg;
            if (!string.IsNullOrEmpty(deckTextureName))
            {
                // The texture is loaded only when the name differs from the last one requested;
                // the same name just shows the existing texture again. Because m_DeckTextureName
                // is updated before the load ends, a failed or non-Texture load leaves the
                // background hidden until DestroyDeckBG clears the name.
                if (m_DeckTextureName != deckTextureName)
                {
                    m_DeckTextureName = deckTextureName;
                    string assetName = GlobalDataManager.I.m_CurrentQuest.GetImageAssetPath();
                    ResourceManager.I.LoadAsyncRequest(assetName, m_Owner, (AssetModel asset) =>
                    {
                        var tex = asset.asset as Texture;
                        if (tex != null)
                        {
                            m_DeckBG.mainTexture = tex;
                            m_DeckBG.gameObject.SetActive(true);
                        }
                    });
                }
                else
                {
                    m_DeckBG.gameObject.SetActive(true);
                }
            }
        }

        public void HideDeckBG()
        {
            if (m_DeckBG != null)
            {
                m_DeckBG.gameObject.SetActive(false);
            }
        }

        /// <summary> デッキのアイテムを作成する </summary>
        public void CreateItems(IList<DeckModel.Param> decks, GameObject prefab, Action<UI_DeckListItem, DeckModel.Param> initializer)
        {
            // Items are reused by index and new ones are created only past the current count. Each
            // new item is named UI_DeckListItem plus its index, which OnCenterOfChild parses back
            // into a deck number.
            for (int i = 0, iMax = decks.Count; i < iMax; ++i)
            {
                var deck = decks[i];

                UI_DeckListItem item = null;
                if (i >= m_DeckListItems.Count)
                {
                    var itemObject = (GameObject)Instantiate(prefab);
                    itemObject.name = "UI_DeckListItem" + i;

                    itemObject.transform.parent = m_DeckList.transform;
                    itemObject.transform.localScale = Vector3.one;

                    item = itemObject.GetComponent<UI_DeckListItem>();
                    m_DeckListItems.Add(item);
                }
                else
                {
                    item = m_DeckListItems[i];
                }

                initializer(item, deck);
            }

            // 余った分は削除しておく
            for (int i = m_DeckListItems.Count - 1, iMax = decks.Count; i >= iMax; --i)
            {
                DestroyImmediate(m_DeckListItems[i].gameObject);
                m_DeckListItems.RemoveAt(i);
            }
        }

        public void ClearItems()
        {
            if (m_DeckListItems == null) return;

            // DestroyImmediate removes each object right away, so the list can be cleared
            // afterwards without leaving stale references.
            for (int i = 0, iMax = m_DeckListItems.Count; i < iMax; ++i)
            {
                DestroyImmediate(m_DeckListItems[i].gameObject);
            }

            m_DeckListItems.Clear();
        }

        private void RepositionItems(int centerIndex)
        {
            for (int i = 0, iMax = m_DeckListItems.Count; i < iMax; ++i)
            {
                // Places items in a row with x = itemSize × (i − centerIndex). For example, with
                // itemSize 600 and centerIndex 2, item 0 sits at −1200, item 2 at 0 and item 3 at
                // 600.
                m_DeckListItems[i].transform.localPosition = Vector3.right * (float)m_UIWrapContent.itemSize * (i - centerIndex);
            }
        }

        /// <summary> 指定アイテムを中央に持ってきた状態で開く </summary>
        public void Open(int centerIndex)
        {
            RepositionItems(centerIndex);
            // The spring is turned off before wrapping and snapping, so the list jumps straight to
            // the centered item instead of animating from where it was.
            m_UIScrollView.DisableSpring();
            m_UIWrapContent.SortBasedOnScrollMovement();

            // A single item, or none, cannot be scrolled.
            m_UIScrollView.enabled = m_DeckListItems.Count > 1;

            if (centerIndex < m_DeckListItems.Count)
            {
                // Centering is skipped when centerIndex is past the last item.
                m_UICenterOfChild.CenterOnImmediate(m_DeckListItems[centerIndex].transform, true);
            }
        }

        public void RegisterCenteringCallback()
        {
            // Each Register needs a matching Unregister; subscribing twice would run
            // OnCenterOfChild twice on each centering.
            m_UICenterOfChild.onStart += OnCenterOfChild;
        }

        public void UnregisterCenteringCallback()
        {
            m_UICenterOfChild.onStart -= OnCenterOfChild;
        }

        private void OnCenterOfChild(GameObject centeredObject)
        {
            // Only objects named by CreateItems count. For example, "UI_DeckListItem3" becomes "3"
            // and then deckNo 3, and names whose remainder is not an integer are ignored.
            if (centeredObject.name.Contains("UI_DeckListItem") == false) return;

            string name = centeredObject.name.Replace("UI_DeckListItem", string.Empty);
            int deckNo = 0;
            if (int.TryParse(name, out deckNo) == false) return;

            m_CurrentDeckNo = deckNo;

            // More than five deck items uses two pager objects set at ±100 on x; otherwise a
            // single pager is centered.
            if (5 < m_DeckListItems.Count)
            {
                // ページャー2つバージョン
                m_ObjPageIcon1.gameObject.SetActive(true);
                m_ObjPageIcon2.gameObject.SetActive(true);
                m_ObjPageIcon1.transform.localPosition = new Vector3(-100.0f, 0.0f, 0.0f);
                m_ObjPageIcon2.transform.localPosition = new Vector3(100.0f, 0.0f, 0.0f);
            }
            else
            {
                // ページャー1つバージョン
                m_ObjPageIcon1.gameObject.SetActive(true);
                m_ObjPageIcon2.gameObject.SetActive(false);
                m_ObjPageIcon1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            }

            if (m_DeckListItems.Count <= 1)
            {
                m_SpriteArrowR.gameObject.SetActive(false);
                m_SpriteArrowL.gameObject.SetActive(false);

                // With one deck or none, the arrows are hidden and every page icon is blanked.
                for (int i = 0; i < m_SpritePageIcons.Count; ++i)
                {
                    var sprite = m_SpritePageIcons[i];
                    sprite.spriteName = null;
                }
            }
            else
            {
                m_SpriteArrowR.gameObject.SetActive(true);
                m_SpriteArrowL.gameObject.SetActive(true);

                // 矢印アニメ
                iTween.MoveTo(m_SpriteArrowL.gameObject, iTween.Hash(
                    "name", "ArrowLAnimation",
                    "path", unitArrowPosL,
                    "islocal", true,
                    "time", 2.0f,
                    "easetype", iTween.EaseType.linear,
                    "looptype", iTween.LoopType.loop));
                iTween.MoveTo(m_SpriteArrowR.gameObject, iTween.Hash(
                    "name", "ArrowRAnimation",
                    "path", unitArrowPosR,
                    "islocal", true,
                    "time", 2.0f,
                    "easetype", iTween.EaseType.linear,
                    "looptype", iTween.LoopType.loop));

                // ページャー
                for (int i = 0; i < m_SpritePageIcons.Count; ++i)
                {
                    var sprite = m_SpritePageIcons[i];
                    // Only the icon whose index equals the centered deck number is lit.
                    sprite.spriteName = (i != deckNo) ? "quest_deck_off" : "quest_deck_on";
                }
            }

            // 制限
            SetQuestRestricted(deckNo);
        }

        /// <summary> デッキに表示する背景 </summary>
        public void DestroyDeckBG()
        {
            // Clearing m_DeckTextureName as well makes the next SetupDeckBG create a new object
            // and reload the texture, even when the name has not changed.
            if (m_DeckBG == null) return;
            GameObject.Destroy(m_DeckBG.gameObject);
            m_DeckBG = null;
            m_DeckTextureName = string.Empty;
        }
    }
}
