/*
 * Plays the eleven-draw character gacha presentation, builds the multi-result screen that follows
 * it, and holds the request helpers for the weapon gacha top page. Two cut scenes first tint up to
 * eleven court models silver or gold by rarity. The appearance coroutine then walks
 * m_GachaResult.order and rebuilds a fresh cut, rarity logo, backlight and player for each result,
 * and the m_bSkipChara flag shortens or ends each stage. OpenGachaResultMultiPage_Impl fades out,
 * destroys every effect, player and weapon object left behind, and opens the result prefab, whose
 * callback either returns to the gacha top or draws again. The weapon side requests gacha info,
 * retries or exits on errors, and after a purchase reopens the top page and shows the ticket list
 * if any ticket grew.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ [View]
/// </summary>
public partial class UI_Gacha : UIController
{
    /// <summary>
    /// 11連演出 (キャラ出現前)
    /// </summary>
    IEnumerator OpenGachaMultiEffectPage_CutScene01()
    {
        m_ObjGachaEffectCut01.gameObject.SetActive(true);
        // Court models named ply_courtmodel_1 to ply_courtmodel_11 are matched by position to the
        // results, and the loop stops at the first index past the result count, so a 5-item result
        // tints only models 1 to 5 and leaves 6 to 11 untouched.
        for (int plyIdx = 0; plyIdx < 11; plyIdx++)
        {
            if (null == m_GachaResult.order) break;
            if (m_GachaResult.order.Count <= plyIdx) break;
            var objTmp = m_ObjGachaEffectCut01.transform.FindChild("ply_courtmodel_" + (plyIdx + 1).ToString());
            if (null == objTmp) continue;
            var objCourtModel01 = objTmp.gameObject;
            var rarityMaterial = objCourtModel01.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
            if (null == rarityMaterial) continue;
            var order = m_GachaResult.order[plyIdx];
            var rarity = order.card.rarity;
            // Rarity 1 or 2 gets the silver texture and 3 or higher gets gold, so rarity 3 is
            // gold. Reading material gives this renderer its own material instance, so other
            // models that share the material are not retinted.
            rarityMaterial.mainTexture = (rarity < 3) ? m_TextureGachaRaritySilver : m_TextureGachaRarityGold;
        }
        var anim01 = m_ObjGachaEffectCut01.transform.FindChild("CharaGacha_10ren_cut1_cam").GetComponent<Animation>();
        if (anim01 != null)
        {
            anim01.Play();
            // The loop is polled each fixed update so that a skip flag set elsewhere ends the wait
            // at once instead of after the whole clip.
            while (anim01.isPlaying && !m_bSkipChara)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        // On a skip the screen fades out over 0.3 s and the coroutine waits it out, then starts
        // the fade-in. The deactivation below runs in the same frame, so the cut disappears while
        // the screen is dark.
        if (m_bSkipChara)
        {
            float time = 0.3f;
            Singleton<TransitionManager>.I.FadeOut( 0.0f, time );
            yield return new WaitForSeconds(time);
            Singleton<TransitionManager>.I.FadeIn( 0.0f, time );
        }

        m_ObjGachaEffectCut01.gameObject.SetActive(false);
    }

    /// <summary>
    /// 11連演出 (キャラ出現後)
    /// </summary>
    IEnumerator OpenGachaMultiEffectPage_CutScene02()
    {
        m_ObjGachaEffectCut02.gameObject.SetActive(true);
        // The same silver/gold rule as the first cut is applied here to this cut's own set of
        // court models.
        for (int plyIdx = 0; plyIdx < 11; plyIdx++)
        {
            if (null == m_GachaResult.order) break;
            if (m_GachaResult.order.Count <= plyIdx) break;
            var objTmp = m_ObjGachaEffectCut02.transform.FindChild("ply_courtmodel_" + (plyIdx + 1).ToString());
            if (null == objTmp) continue;
            var objCourtModel02 = objTmp.gameObject;
            var rarityMaterial = objCourtModel02.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material;
            if (null == rarityMaterial) continue;
            var order = m_GachaResult.order[plyIdx];
            var rarity = order.card.rarity;
            rarityMaterial.mainTexture = (rarity < 3) ? m_TextureGachaRaritySilver : m_TextureGachaRarityGold;
        }
        var anim02 = m_ObjGachaEffectCut02.transform.FindChild("CharaGacha_10ren_cut2_cam").GetComponent<Animation>();
        if (anim02 != null)
        {
            anim02.Play();
            while (anim02.isPlaying && !m_bSkipChara)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        if (m_bSkipChara)
        {
            float time = 0.3f;
            Singleton<TransitionManager>.I.FadeOut(0.0f, time);
            yield return new WaitForSeconds(time);
            Singleton<TransitionManager>.I.FadeIn(0.0f, time);
        }

        m_ObjGachaEffectCut02.gameObject.SetActive(false);
    }

    /// <summary>
    /// 11連演出 (キャラ出現)
    /// </summary>
    IEnumerator OpenGachaMultiEffectPage_CutScene_Desent()
    {
        // The skip flag is cleared here, so a skip pressed during the two earlier cuts does not
        // also cancel the appearance sequence.
        m_bSkipChara = false;

        foreach (var order in m_GachaResult.order)
        {
            // A result counts as a new character only when no present item shares its iId. A
            // matching result is shown instead as a rainbow rune held by the character (see
            // SetupPlayer).
            var item = m_GachaResult.presentItems.Find(o => o.iId == order.iId);
            bool isNewChara = (null == item);

            // The previous iteration's cut, rarity logo, rune and treasure effect are destroyed
            // before new ones are built, so only one result's objects exist at a time. The last
            // result's objects outlive the loop and are removed by OpenGachaResultMultiPage_Impl.
            Util.SafeDestroy(m_ObjGachaEffectCut03);

            Util.SafeDestroy(m_ObjGachaEffectRarity);

            Util.SafeDestroy(m_ObjRainbowRune);

            if (Singleton<EffectManager>.IsValid() && m_gachaEffect != null)
            {
                Singleton<EffectManager>.I.Destroy(m_gachaEffect);
                m_gachaEffect = null;
            }

            // レアリティ演出
            SetupEffectRarity(order.card.rarity, isNewChara);                

            // アニメーション取得
            string animation3SName = string.Empty;
            string animation3LName = string.Empty;
            string animation3CName = string.Empty;
            // Legend results use two fixed clip names and leave the camera clip empty, so the
            // camera animation below is skipped for them. New characters use the appear motions
            // for their weapon subtype, and other results use the rune motions with subtype 0.
            if (order.IsLegend)
            {
                animation3SName = "anm_00000038";
                animation3LName = "anm_00000039";
            }
            else if (isNewChara)
            {
                animation3SName = order.card.GetGachaApperStartMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
                animation3LName = order.card.GetGachaApperLoopMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);

                animation3CName = order.card.GetGachaApperCameraMotion(order.card.WeaponSubType, CardModel.Param.JobStyleScene.Gacha);
            }
            else
            {
                animation3SName = order.card.GetMultiGachaRuneApperStartMotion(0, CardModel.Param.JobStyleScene.Gacha);
                animation3LName = order.card.GetMultiGachaRuneApperLoopMotion(0, CardModel.Param.JobStyleScene.Gacha);

                animation3CName = order.card.GetMultiGachaRuneApperCameraMotion(0, CardModel.Param.JobStyleScene.Gacha);
            }

            // 出現演出ロード
            var cutpath = order.IsLegend ? "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03_Redcarpet.prefab" : "OutGame/CharacterGacha/Prefabs/CharacterGacha_eleven_Cut03.prefab";
            // The cut must exist before SetupPlayer runs, because SetupPlayer reads the cut's
            // layer and searches it for backlights. SetupEffectRarity has already run, so its
            // fresh logo can be handed to the player's event component.
            m_ObjGachaEffectCut03 = Instantiate(m_assets.results[cutpath].asset) as GameObject;
            m_ObjGachaEffectCut03.gameObject.SetActive(true);

            if (order.IsLegend)
            {
                // Only the red-carpet cut used for legend results has its shaders checked.
                CharacterUtility.CheckShader(m_ObjGachaEffectCut03);
            }
            // プレイヤー生成
            var playerCut03 = SetupPlayer(order, isNewChara, m_ObjGachaEffectCut03.layer);
				
            playerCut03.transform.parent = m_ObjGachaEffectCut03.transform;
            playerCut03.transform.localPosition = Vector3.zero;
            playerCut03.transform.localScale = Vector3.one;
            playerCut03.transform.localRotation = Quaternion.identity;
            // Both clips are registered under their own names before Play and CrossFadeQueued
            // below, which look them up by those names.
            playerCut03.animation.AddClip( Singleton<CharacterManager>.I.LoadCharacterAnimation( animation3SName ), animation3SName );
            playerCut03.animation.AddClip( Singleton<CharacterManager>.I.LoadCharacterAnimation( animation3LName ), animation3LName );
            // SetupPlayer leaves the player inactive, and it is switched on only after its parent
            // and clips are set.
            playerCut03.gameObject.SetActive(true);
            if (playerCut03.HumanTransform != null)
            {
                playerCut03.HumanTransform.gameObject.SetActive(true);
            }

            if (isNewChara)
            {
                playerCut03.SetVisibleMetamorphose(true);
            }
            //演出アニメ
            playerCut03.animation.Stop();
            playerCut03.animation.Play( animation3SName );
            // The start clip plays once, and the loop clip is queued to cross-fade in when the
            // start clip ends.
            playerCut03.animation.CrossFadeQueued( animation3LName );

            // カメラアニメ
            var camAnimaiton03 = m_ObjGachaEffectCut03.transform.FindChild("gacha_cut03_camera").GetComponent<Animation>();
            // The camera clip plays only when a name was chosen, which is never the case for
            // legend results.
            if (camAnimaiton03 != null && !string.IsNullOrEmpty(animation3CName))
            {
                camAnimaiton03.Stop();
                camAnimaiton03.Play(animation3CName);
            }

            // カットシーン
            var anim03 = m_ObjGachaEffectCut03.GetComponentInChildren<Animation>();
            if (anim03 != null)
            {
                anim03.Play();
                while (anim03.isPlaying && !m_bSkipChara)
                {
                    yield return new WaitForFixedUpdate();
                }

                // If the clip is still playing here, the wait ended because of a skip. The clip
                // gets one more second before it is stopped.
                if (anim03.isPlaying)
                {
                    yield return new WaitForSeconds(1.0f);
                    anim03.Stop();
                }
            }

            // A skip ends the whole sequence, not just this result. For example, skipping during
            // the 4th of 11 results leaves results 5 to 11 unplayed.
            if (m_bSkipChara)
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Builds the gacha character for one result and leaves it inactive for the caller to parent,
    /// animate and activate. It also fills m_ObjRainbowRune for non-new results and m_gachaEffect
    /// for new orb characters.
    /// </summary>
    private Player SetupPlayer(GachaExeModel.OrderItem order, bool isNewChara, int layer)
    {
        // The character gets the card's default weapon for its weapon type. It is popped at the
        // origin on the caller's layer, and its state is set to null so no state drives it during
        // the cut.
        var param = new UnitModel.Param{Card = order.card};
        param.Weapon = WeaponModel.GetDefaultWeapon(param.Card.WeaponType);
        var playerCut03 = Singleton<CharacterManager>.I.PopGachaCharacter( param, Vector3.zero, Quaternion.identity, layer );
        playerCut03.StateContext.SetState( null );

        if (isNewChara == false)
        {
            var rainbowPath = ItemModel.GetModelPath(order.iId);
            m_ObjRainbowRune = Instantiate(Singleton<ResourceManager>.I.Load(rainbowPath)) as GameObject;
            if (m_ObjRainbowRune != null)
            {
                var meshs = m_ObjRainbowRune.GetComponentsInChildren<MeshRenderer>(true);
                foreach (var rainbowMaterial in meshs.SelectMany((mr) => mr.materials))
                {
                    // Every material on every mesh of the rune, inactive children included, is
                    // switched to the rainbow rune shader.
                    rainbowMaterial.shader = Shader.Find("Custom/DropItems/RainbowRune");
                }

                // Attaching the rune to the right hand, at zero offset with unit scale, is
                // deferred to the player's OnStart callback.
                playerCut03.OnStart = () =>
                {
                    m_ObjRainbowRune.transform.parent = playerCut03.AttachHandR;
                    m_ObjRainbowRune.transform.localPosition = Vector3.zero;
                    m_ObjRainbowRune.transform.localScale = Vector3.one;
                    m_ObjRainbowRune.transform.localRotation = Quaternion.identity;
                };
            }
            // The rune is shown in the hand in place of a weapon, so the weapon is removed. New
            // legend characters also appear without a weapon.
            playerCut03.CleanupWeapon();
        }
        else if (order.IsLegend)
        {
            playerCut03.CleanupWeapon();
        }

        // The event component receives the rarity logo that SetupEffectRarity must already have
        // created, the card id and the chosen backlight.
        var gachaCharacterEvent = playerCut03.gameObject.AddComponent<GachaCharacterEvent>();
            gachaCharacterEvent.ObjLogo = m_ObjGachaEffectRarity;
            gachaCharacterEvent.CId = param.Card.cId;
            // The player is deactivated here, and the caller reactivates it after adding its
            // clips.
            playerCut03.gameObject.SetActive( false );

        gachaCharacterEvent.ObjBackLight = SetupBackLight( param.Card.rarity );

        // オーブならトレジャーエフェクトを生成する
        if( isNewChara && param.Card.WeaponType == Refer.WeaponType.Orb && Singleton<EffectManager>.IsValid() )
        {
            m_gachaEffect = Singleton<EffectManager>.I.Create( 5308 );
            if( m_gachaEffect != null )
            {
                m_gachaEffect.PlayDefault();	
                m_gachaEffect.gameObject.SetActive( false );

                m_gachaEffect.Parent = playerCut03.SearchTransform("Root", false );
                m_gachaEffect.LocalPosition	= Vector3.zero;
                m_gachaEffect.LocalRotation	= Quaternion.identity;
                m_gachaEffect.LocalScale	= Vector3.one;

                gachaCharacterEvent.ObjGachaEffect = m_gachaEffect.gameObject;
            }
        }

        return playerCut03;
    }

    /// <summary>
    /// Hides all three backlights in the current cut and returns the one for the given rarity.
    /// Rarity 1 and 2 share star02, 3 uses star03, and 4, 5 or any other value (for example 0) uses
    /// star04. Returns null, with nothing hidden, if any of the three is missing.
    /// </summary>
    private GameObject SetupBackLight(int rarity)
    {
        var backLight02 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star02");
        var backLight03 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star03");
        var backLight04 = m_ObjGachaEffectCut03.transform.FindChild("light_back_star04");
        if (!backLight02 || !backLight03 || !backLight04) return null;

        backLight02.gameObject.SetActive(false);
        backLight03.gameObject.SetActive(false);
        backLight04.gameObject.SetActive(false);
        switch (rarity)
        {
        case 1: return backLight02.gameObject;
        case 2: return backLight02.gameObject;
        case 3: return backLight03.gameObject;
        case 4: return backLight04.gameObject;
        case 5:
        default: return backLight04.gameObject;
        }
    }

    /// <summary>
    /// Creates a new rarity logo in m_ObjGachaEffectRarity, scaled by the UI height ratio and left
    /// inactive, and hides every star and rune mark before one is chosen. New characters show the
    /// star for their rarity plus the new and get logos. Other results show rainbow_lune for rarity
    /// 1 or 2, rainbow_highlune for 3 and the star rune for 4 and above, with both logos hidden.
    /// </summary>
    private void SetupEffectRarity( int rarity, bool isNewChara )
    {
        //copy effect
        m_ObjGachaEffectRarity = Instantiate( m_assets.results[pathGachaEffectRarity].asset ) as GameObject;
        m_ObjGachaEffectRarity.transform.localScale *= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        m_ObjGachaEffectRarity.gameObject.SetActive( false );

        var star01 = m_ObjGachaEffectRarity.transform.FindChild( "star_01" ).gameObject;
        var star02 = m_ObjGachaEffectRarity.transform.FindChild( "star_02" ).gameObject;
        var star03 = m_ObjGachaEffectRarity.transform.FindChild( "star_03" ).gameObject;
        var star04 = m_ObjGachaEffectRarity.transform.FindChild( "star_04" ).gameObject;
        var star05 = m_ObjGachaEffectRarity.transform.FindChild( "star_05" ).gameObject;
        var rainbowLune = m_ObjGachaEffectRarity.transform.FindChild( "rainbow_lune" ).gameObject;
        var rainbowHighlune = m_ObjGachaEffectRarity.transform.FindChild( "rainbow_highlune" ).gameObject;
        var rainbowStarlune = m_ObjGachaEffectRarity.transform.FindChild( "raobow_starlune" ).gameObject;
        // The new and get logos are not reset with the marks below, and each case sets both of
        // them itself.
        var logoNew = m_ObjGachaEffectRarity.transform.FindChild( "new" ).gameObject;
        var logoGet = m_ObjGachaEffectRarity.transform.FindChild( "get" ).gameObject;
        star01.SetActive( false );
        star02.SetActive( false );
        star03.SetActive( false );
        star04.SetActive( false );
        star05.SetActive( false );
        rainbowLune.SetActive( false );
        rainbowHighlune.SetActive( false );
        rainbowStarlune.SetActive( false );

        // Any rarity other than 1 to 4, including 5 or 0, takes the default branch.
        switch (rarity)
        {
        // 星★軌跡1
        case 1:
            if (isNewChara == true)
            {
                star01.SetActive( true );
                logoNew.SetActive( true );
                logoGet.SetActive( true );
            }
            else
            {
                rainbowLune.SetActive( true );
                logoNew.SetActive( false );
                logoGet.SetActive( false );
            }
            break;
        // 星★軌跡2
        case 2:
            if (isNewChara == true)
            {
                star02.SetActive( true );
                logoNew.SetActive( true );
                logoGet.SetActive( true );
            }
            else
            {
                rainbowLune.SetActive( true );
                logoNew.SetActive( false );
                logoGet.SetActive( false );
            }
            break;
        // 星★軌跡3
        case 3:
            if (isNewChara == true)
            {
                star03.SetActive( true );
                logoNew.SetActive( true );
                logoGet.SetActive( true );
            }
            else
            {
                rainbowHighlune.SetActive( true );
                logoNew.SetActive( false );
                logoGet.SetActive( false );
            }
            break;
        // 星★軌跡4
        case 4:
            if (isNewChara == true)
            {
                star04.SetActive( true );
                logoNew.SetActive( true );
                logoGet.SetActive( true );
            }
            else
            {
                rainbowStarlune.SetActive( true );
                logoNew.SetActive( false );
                logoGet.SetActive( false );
            }
            break;
        // 星★軌跡5
        default:
            if (isNewChara == true)
            {
                star05.SetActive( true );
                logoNew.SetActive( true );
                logoGet.SetActive( true );
            }
            else
            {
                rainbowStarlune.SetActive( true );
                logoNew.SetActive( false );
                logoGet.SetActive( false );
            }
            break;
        }
    }

    /// <summary>
    /// キャラガチャガチャ結果「多連」画面を開く
    /// </summary>
    private void OpenGachaResultMultiPage()
    {
        // The work runs as a coroutine so it can wait for the fade-out before tearing anything
        // down.
        StartCoroutine(OpenGachaResultMultiPage_Impl());
    }

	private System.Collections.IEnumerator OpenGachaResultMultiPage_Impl()
    {
        // Input stays blocked through the teardown, and it is released only by the result screen's
        // callback paths.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        m_PageActing.SetActive(false);

        var time = 0.3f;
        // Everything below is destroyed only after the 0.3 s fade-out ends, so the teardown
        // happens behind the fade.
        Singleton<TransitionManager>.I.FadeOut(0.0f, time);
        yield return new WaitForSeconds(time);

        //gacha effect destroy
        StopCoroutine("OpenGachaMultiEffectPage_Impl");
        // The effect coroutines are stopped before their objects are destroyed, so they do not
        // resume and touch destroyed objects.
        StopCoroutine("OpenGachaMultiEffectPage_CutScene_Desent");
        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }
        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }
        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }
        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }
        //player destroy
        m_Players.ForEach(x => Singleton<CharacterManager>.I.DePopCharacter(x, true));
        m_Players.Clear();

        foreach (var weapon in m_Weapons)
        {
            Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        foreach (var weapon in m_SubWeapons)
        {
            if (null != weapon) Destroy(weapon);
        }
        m_SubWeapons.Clear();

        // (ガチャ最後の)トレジャー演出削除
        if( Singleton<EffectManager>.IsValid() && m_gachaEffect != null )
        {
            Singleton<EffectManager>.I.Destroy( m_gachaEffect );
            m_gachaEffect = null;
        }

        //Destroy gacha Character
        if (m_PathCharaEffect != null)
        {
            // Effect resources are unloaded only when some were recorded, and the list is cleared
            // in both cases.
            if (m_PathCharaEffect.Count > 0) Singleton<ResourceManager>.I.Unload(m_PathCharaEffect, this );
            m_PathCharaEffect.Clear();
        }

        //Help cleanup
        Util.GCCollect();

        m_ObjGachaBG.SetActive(true);
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        m_AnimGachaBG.Play("loop");

        var CharaGachaMultiResultPrefabPath = "UI/Prefabs/Gacha/UI_GachaCharaResultMulti";
        // When prismchk is false, the alternative result prefab path is used instead of the
        // default one.
        if ( !prismchk ) {
            CharaGachaMultiResultPrefabPath = CatoraCharaGachaMultiResultPrefabPath;
        }
        var resultObject = Instantiate( Resources.Load( CharaGachaMultiResultPrefabPath ) ) as GameObject;
        resultObject.transform.parent = transform;
        resultObject.transform.localPosition = Vector3.zero;
        resultObject.transform.localScale = Vector3.one;
        resultObject.transform.localRotation = Quaternion.identity;

        var charaResult = resultObject.GetComponent<UI_GachaCharaResultMulti>();
        charaResult.Owner = this;

        // BackToTop requests the gacha info again first. Only after that completes does it destroy
        // the result screen, release input and reopen the character gacha page.
        Action BackToTop = delegate
        {
            RequestGachaInfo(m_mainGachaType, selectGachaId, delegate
            {
                Destroy(resultObject);
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                OpenCharaGachaPage( m_mainGachaType, selectGachaId );
            });
        };

        // A false flag in the callback returns to the top, and a true flag draws again.
        charaResult.Open(m_GachaResult, delegate (bool ret)
        {
            // A press that arrives while input is already blocked is ignored, and setting the flag
            // here blocks any further presses until the request answers.
            if(Singleton<UIManager>.I.CommonUI.FrontalCollider == true)
                return;

            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            if(ret == false)
            {
                //TOP(ガチャ選択画面)へ戻る
                BackToTop();
                return;
            }

            var hasPurchased = false;
            // Records whether a purchase happened while the draw request runs, so the failure
            // branch knows to refresh the selected gacha master.
            m_PurchasedCallback = delegate(bool purchased) {
                hasPurchased = purchased;
                if (!purchased || selectGachaMaster == null) return;
            };
            // The repeat draw uses the next price and next gacha id carried in the previous
            // result.
            RequestCharaGacha(selectGachaMaster, delegate(bool b, bool shouldReload)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                // If the draw fails and a reload is requested, the screen returns to the top.
                // Otherwise, if a purchase was made, the master is refreshed and the campaign info
                // updated, falling back to the top if the refresh fails. A successful draw
                // destroys this result screen.
                if (!b)
                {
                    if (shouldReload)
                    {
                        BackToTop();
                        return;
                    }
                    else if (hasPurchased)
                    {
                        UpdateSelectedCharaGachaMaster(delegate(bool success) {
                            if (success)
                            {
                                charaResult.UpdateCampaignInfo(selectGachaMaster.campaignGachaInfo);
                            }
                            else
                            {
                                BackToTop();
                            }
                        });
                    }
                }
                else
                {
                    Destroy(resultObject);
                }

                // 購入クリスタ数を更新する
                charaResult.RefreshCrystalNum(selectGachaMaster);
            }, m_GachaResult.nextPrice, m_GachaResult.nextGachaId);
        });
    }

    /// <summary>
    /// Exposes lastWeaponGachaInfo as read-only.
    /// </summary>
    public GachaWeaponInfoModel.Param.Info LastWeaponGachaInfo { get { return lastWeaponGachaInfo; } }

    /// <summary>
    /// ロード
    /// </summary>
    private void LoadAndOpenWeaponGachaTop( MainGachaType type, int gachaId, Action onComplete = null )
    {
        // The top page opens, and onComplete runs, only after the info request succeeds and its
        // resources have loaded.
        RequestWeaponGachaInfo( type, gachaId, delegate()
        {
            OpenGachaWeaponTopPage( type, gachaId );
            Util.SafeInvoke( onComplete );
        } );
    }

    /// <summary>
    /// Reloads with the current gacha type and the selected gacha id.
    /// </summary>
    void ReloadAndOpenWeaponGachaTop(Action onComplete = null)
    {
        LoadAndOpenWeaponGachaTop(m_mainGachaType, selectGachaId, onComplete);
    }

    /// <summary>
    /// ガチャ情報をリクエスト
    /// </summary>
    private void RequestWeaponGachaInfo( MainGachaType type, int gachaId, Action onComplete )
	{
        // Input stays blocked until showTopPage runs or the error dialog's No choice releases it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
 		// An execGachaId of 0 is sent for a plain info request.
 		RequestWeaponGachaInfoImpl( type, gachaId, 0, delegate( GachaWeaponInfoModel ret )
		{
            Action showTopPage = () =>
            {
                onComplete();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                Util.GCCollect();
            };

			switch( ret.Error )
			{
			// On success the info is stored. Footer data and stock items are replaced only when
			// the server sent them, and the ticket rejection time is updated only when a server
			// date is present. The page opens once LoadResourceAndShowNews calls showTopPage.
			case App.Network.Error.None: {
					m_GachaWeaponInfo = ret.result;
                    // フッターメニュー情報更新
                    if( null != ret.result.footerData ){
                        Singleton<GlobalDataManager>.I.m_FooterData = ret.result.footerData;
                    }

                    if( ret.result.items != null )
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;

                    if (!string.IsNullOrEmpty(ret.serverDate))
                    {
                        UpdateTicketRejectionTime(Util.DateAtomToDateTime(ret.serverDate));
                    }

                    StartCoroutine(LoadResourceAndShowNews(ret.result, showTopPage));
				}break;
			default:
				// Any error opens a Yes/No dialog. Yes retries with the same arguments, which
				// blocks input again, and No releases input and switches to the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, delegate( Dialog.Result sel )
				{
					if( sel == Dialog.Result.Yes ){
						RequestWeaponGachaInfo( type, gachaId, onComplete );
					}
					else{
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );break;
			}
		} );
	}

	/// <summary>
	/// Only the ticket type uses the ticket URL, and every other type falls through to the default
	/// URL.
	/// </summary>
	private static void RequestWeaponGachaInfoImpl( MainGachaType type, int gachaId, int execGachaId, Action<GachaWeaponInfoModel> onComplete ){
        GachaInfoSendParam sendParam = new GachaInfoSendParam()
        {
            id = gachaId,
            execGachaId = execGachaId,
        };
        switch( type )
		{
		default:
            Singleton<NetworkManager>.I.Request( GachaWeaponInfoModel.URL, sendParam, onComplete ); break;
        case MainGachaType.Ticket:
            Singleton<NetworkManager>.I.Request<GachaInfoSendParam, GachaWeaponInfoModel>( GachaWeaponInfoModel.URL_TICKET, sendParam, onComplete ); break;
        }
    }

    /// <summary>
    /// Ticket draws send the visible tickets that match the cost item ids, while every other type
    /// sends a parameter built from the master alone.
    /// </summary>
    private static void RequestWeaponGachaExeImpl( MainGachaType type, GachaWeaponInfoModel.Param.Info gachaMaster, Action<GachaWeaponExeModel> onComplete ){
        switch( type )
		{
        default:
            Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam, GachaWeaponExeModel>( GachaWeaponExeModel.URL, GachaWeaponExeSendParam.Create( gachaMaster ), onComplete ); break;
        case MainGachaType.Ticket:
            {
                var tickets = GetVisibleTickets( gachaMaster.costItem.iIds );
                var param = TicketGachaExeSendParam.Create( gachaMaster, tickets );
                Singleton<NetworkManager>.I.Request<TicketGachaExeSendParam, GachaWeaponExeModel>( GachaWeaponExeModel.URL_TICKET, param, onComplete );
                break;
            }
        }
    }

    /// <summary>
    /// Acts only on a completed purchase while the top page is active. The stock list is captured
    /// before reloading, because a reload that returns items replaces m_Player.stockItems with a
    /// new list.
    /// </summary>
    private void OnPurchaseInWeaponGacha(bool purchased)
    {
        if (!purchased)
            return;

        if (!m_PageTop.activeInHierarchy)
            return;

        var oldItems = Singleton<GlobalDataManager>.I.m_Player.stockItems;

        ReloadAndOpenWeaponGachaTop(delegate() {
            // Without a ticket gacha there is no ticket list to show.
            if (!m_GachaWeaponInfo.HasTicketGacha) return;

            var items = Singleton<GlobalDataManager>.I.m_Player.stockItems;
            var oldTickets = GetVisibleTickets(oldItems.Where(i => i.ItemType_ == ItemModel.Param.ItemType.GACHA_TICKET)).ToList();
            var updatedTickets = GetVisibleTickets(items.Where(i => i.ItemType_ == ItemModel.Param.ItemType.GACHA_TICKET)).ToList();

            // チケットの中から、新しいものor個数が増加したものを抽出する。
            updatedTickets.RemoveAll(newTicket =>
            {
                // A ticket is dropped when an old one with the same iId had at least as many. For
                // example, old 2 and new 3 is kept, old 3 and new 3 is dropped, and an iId missing
                // from the old list is kept.
                return oldTickets.Exists(oldTicket => {
                    return oldTicket.iId == newTicket.iId && oldTicket.num >= newTicket.num;
                });
            });

            // The ticket list opens only when at least one ticket is new or has increased.
            if (updatedTickets.Count > 0)
            {
                ShowTicketList();
            }
        });
    }
}
