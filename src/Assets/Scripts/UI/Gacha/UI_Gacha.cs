/*
 * Plays the multi-pull weapon gacha presentation, then opens the multi-pull result page. The
 * effect coroutine first destroys what a previous run left behind and fades out. It then loads the
 * effect prefab, the rarity logo, three lion textures and every weapon model, and builds one
 * hidden logo and one hidden model per result weapon, plus a sub-model or a null slot for dual
 * swords. Animation events on the effect call UpdateRarity, UpdateRarityLogo and
 * UpdateWeaponModel, and each advances its own index, so all three step through the result weapons
 * in the same order. Either the fade-out event or the end of the Animation leads to
 * OpenGachaWeaponResultMultiPage, and m_bInPlayGachaWeaponMultiEffect lets only the first of these
 * through. The result page can start another draw, which re-enters the effect, or can return to
 * the gacha top page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Gacha : UIController
{
    /// <summary>
    /// ガチャエフェクトを再生する
    /// </summary>
    private void OpenGachaWeaponMultiEffectPage()
    {
        // Started by its string name because the result teardown stops it with StopCoroutine using
        // the same string, and Unity only matches string-started coroutines that way.
        StartCoroutine("OpenGachaWeaponMultiEffectPage_Impl");
    }

    /// <summary>
    /// ガチャエフェクトを再生する、実装
    /// </summary>
    /// <returns></returns>
    private IEnumerator OpenGachaWeaponMultiEffectPage_Impl()
    {
        m_state = State.WeaponGacha;

        // 初期化。
        System.Action<GameObject> SafeDestroy = (GameObject obj) =>
        {
            if (obj != null)
            {
                Object.Destroy(obj);
                obj = null;
            }
        };

        // Removes effect objects still alive from an earlier run, for example when a redraw starts
        // straight from the result page.
        SafeDestroy(m_ObjGachaWeaponEffect);
        SafeDestroy(m_ObjGachaWeaponEffectRarity);
        SafeDestroy(m_ObjGachaEffectRarity);

        // 演出にかかわるリソースのキャッシュをチェック。
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Object.Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }
        else
        {
            // The result teardown sets this list to null, so a run that follows it starts here
            // with a fresh, empty list that the logo loop fills in result order.
            m_ObjGachaWeaponEffectRarities = new List<GameObject>();
        }

        // エフェクトで使用するオブジェクトのロードがすんだので削除する。
        if (m_PathEffect != null)
        {
            // Paths recorded by the previous run are unloaded before this run's load. The list is
            // then emptied so that only this run's paths are added after LoadAsync.
            if (m_PathEffect.Count > 0)
            {
                Singleton<ResourceManager>.I.Unload(m_PathEffect, this);
                Util.GCCollect();
            }
            m_PathEffect.Clear();
        }
        else
        {
            m_PathEffect = new List<string>();
        }

        // 前後の画面は非表示
        float time = 0.3f;
        // Fades out for 0.3 s and waits the same time, so the menus and pages below are swapped
        // while the screen is covered.
        Singleton<TransitionManager>.I.FadeOut(0, time);
        yield return new WaitForSeconds(time);

        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        m_PageTop.SetActive(false);
        m_PageActing.SetActive(true);

        m_ObjGachaBG.SetActive(false);
        m_ObjGachaWeaponBG.SetActive(false);

        // ここからしばらくFade要素が無い状態に入るのでblock
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // 新規かどうか
        Dictionary<int, bool> isNewHash = new Dictionary<int, bool>();
        // Built before any new weapon is stocked. A wId counts as new when no entry in the
        // player's stock has it. Every duplicate copy of that wId in the result then shows the
        // same new badge.
        foreach (var w in m_GachaWeaponResult.weapons)
        {
            var key = w.wId;

            // Skips repeated wIds, because Dictionary.Add throws on a duplicate key.
            if (isNewHash.ContainsKey(key)) continue;

            bool q(WeaponModel.Param o)
            {
                return o.wId == w.wId;
            }

            var isNew = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FindIndex(q) < 0 ? true : false;
            isNewHash.Add(key, isNew);
        }

        // アセットのロード
        string pathBGTextureNormal;
        string pathBGTextureSilver;
        string pathBGTextureGold;
        string pathGachaWeaponEffect;

        pathBGTextureNormal = "OutGame/WeaponGacha/Textures/bukigachakamado.png";
        pathBGTextureSilver = "OutGame/WeaponGacha/Textures/bukigachakamado_silver.png";
        pathBGTextureGold = "OutGame/WeaponGacha/Textures/bukigachakamado_gold.png";
        pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGacha_v4.prefab";

        // Picks the effect by draw size: 5 gives the Five prefab and 10 gives the Ten prefab. Any
        // other count, such as 1 or 3, keeps the v4 default.
        int count = m_GachaWeaponResult.weapons.Count();
        if (count == 5)
        {
            pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaFive_v3.prefab";
        }
        else if (count == 10)
        {
            pathGachaWeaponEffect = "OutGame/WeaponGacha/Prefabs/WeaponGachaTen_v3.prefab";
        }

        string pathGachaEffectRarity = "OutGame/CharacterGacha/Prefabs/logo_rarity_fast.prefab";

        List<string> pathWeaponModels = new List<string>();

        // Collects each distinct model path once. A dual sword also adds its sub-model path. For
        // example, ten results covering three distinct weapons, one of them a dual sword, give
        // four model paths.
        foreach (var w in m_GachaWeaponResult.weapons)
        {
            var p = w.GetModelPath(false);
            if (!pathWeaponModels.Contains(p))
            {
                pathWeaponModels.Add(p);
            }

            // もし素材武器が二刀流であれば
            if (w.WeaponType == Refer.WeaponType.DoubleSword)
            {
                // もう一つモデルをロードする必要がある。
                var s = w.GetModelPath(true);
                if (!pathWeaponModels.Contains(s))
                {
                    pathWeaponModels.Add(s);
                }
            }
        }

        List<string> paths = new List<string>();
        paths.Add(pathGachaWeaponEffect);
        paths.Add(pathGachaEffectRarity);
        paths.Add(pathBGTextureNormal);
        paths.Add(pathBGTextureSilver);
        paths.Add(pathBGTextureGold);
        paths.AddRange(pathWeaponModels);

        AssetsModel assets = null;
        // The coroutine waits here until the load finishes. After that, every path in the list can
        // be looked up in assets.results by its string.
        yield return StartCoroutine(Singleton < ResourceManager >.I.LoadAsync(paths, this, (item) =>
        {
            assets = item;
        }));

        // NOTE : ここまでは、ダウンロード時点で、できるだけ早く処理するべきだが、ビルド時間がかかるので該当箇所はこのままにしておく。
        m_PathEffect.AddRange(paths);

        // エフェクト生成
        m_ObjGachaWeaponEffect = Object.Instantiate(assets.results[pathGachaWeaponEffect].asset) as GameObject;
        // This component on the effect instance is handed to every callback below and provides the
        // lion renderers, the logo locator and the weapon attach points.
        WeaponGachaMultiple weaponGacha = m_ObjGachaWeaponEffect.GetComponent<WeaponGachaMultiple>();

        // The normal texture is the starting background. The silver and gold textures go to the
        // event items instead.
        var normalTex = assets.results[pathBGTextureNormal].asset as Texture;
        weaponGacha.SetLionTexture(normalTex);

        // 演出で必要なのをすべてロードしキャッシュしておく
        foreach (var weapon in m_GachaWeaponResult.weapons)
        {
            // Runs once per result weapon in list order. Index i of the logo list, m_Weapons and
            // m_SubWeapons therefore all refer to weapons[i], since the result teardown leaves all
            // three empty.
            GameObject logo = Object.Instantiate(assets.results[pathGachaEffectRarity].asset) as GameObject;
            logo.SetActive(false);

            // FindChild returns null for a missing child, so each of these names must exist in the
            // logo prefab or .gameObject throws.
            GameObject objRearityStar1 = logo.transform.FindChild("star_01").gameObject;
            GameObject objRearityStar2 = logo.transform.FindChild("star_02").gameObject;
            GameObject objRearityStar3 = logo.transform.FindChild("star_03").gameObject;
            GameObject objRearityStar4 = logo.transform.FindChild("star_04").gameObject;
            GameObject objRearityStar5 = logo.transform.FindChild("star_05").gameObject;
            GameObject objRearityRainbow1 = logo.transform.FindChild("rainbow_lune").gameObject;
            GameObject objRearityRainbow2 = logo.transform.FindChild("rainbow_highlune").gameObject;
            GameObject objRearityRainbow3 = logo.transform.FindChild("raobow_starlune").gameObject;
            GameObject objRearityNew = logo.transform.FindChild("new").gameObject;

            logo.SetActive(false);
            objRearityRainbow1.SetActive(false);
            objRearityRainbow2.SetActive(false);
            objRearityRainbow3.SetActive(false);
            objRearityStar1.SetActive(false);
            objRearityStar2.SetActive(false);
            objRearityStar3.SetActive(false);
            objRearityStar4.SetActive(false);
            objRearityStar5.SetActive(false);

            // Ranks 1–4 light the star of the same number. Every other value, including 0 or
            // anything above 5, lights star_05. The rainbow children are left hidden.
            switch (weapon.rar)
            {
                case 1:
                    objRearityStar1.SetActive(true);
                    break;
                case 2:
                    objRearityStar2.SetActive(true);
                    break;
                case 3:
                    objRearityStar3.SetActive(true);
                    break;
                case 4:
                    objRearityStar4.SetActive(true);
                    break;
                default:
                    objRearityStar5.SetActive(true);
                    break;
            }

            // Every wId in the results has an entry, because the hash was built from the same
            // list. The false fallback only guards the lookup.
            bool isNew = isNewHash.ContainsKey(weapon.wId) ? isNewHash[weapon.wId] : false;
            objRearityNew.SetActive(isNew);

            m_ObjGachaWeaponEffectRarities.Add(logo);

            // Reading r.materials gives each renderer its own material copies, so the shader swap
            // below does not change the loaded asset's shared materials.
            GameObject objWeapon = Object.Instantiate(assets.results[weapon.GetModelPath(false)].asset) as GameObject;

            // シェーダー修正
            {
                Shader shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");

                List<Renderer> renderers = new List<Renderer>();
                renderers.AddRange(objWeapon.GetComponentsInChildren<MeshRenderer>());
                renderers.AddRange(objWeapon.GetComponentsInChildren<SkinnedMeshRenderer>());

                foreach (var r in renderers)
                {
                    foreach (var m in r.materials)
                    {
                        m.shader = shader;
                    }
                }
            }

            objWeapon.SetActive(false);
            // Kept hidden until UpdateWeaponModel shows it during the animation.
            m_Weapons.Add(objWeapon);

            // もし二刀流であれば
            if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
            {
                var s = weapon.GetModelPath(true);
                GameObject objWeaponSub = Object.Instantiate(assets.results[s].asset) as GameObject;

                // シェーダー修正
                {
                    Shader shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");

                    List<Renderer> renderers = new List<Renderer>();
                    renderers.AddRange(objWeaponSub.GetComponentsInChildren<MeshRenderer>());
                    renderers.AddRange(objWeaponSub.GetComponentsInChildren<SkinnedMeshRenderer>());

                    foreach (var r in renderers)
                    {
                        foreach (var m in r.materials)
                        {
                            m.shader = shader;
                        }
                    }
                }

                objWeaponSub.SetActive(false);
                m_SubWeapons.Add(objWeaponSub);
            }
            else
            {
                // The null placeholder keeps m_SubWeapons the same length as m_Weapons, so both
                // can use the same index.
                m_SubWeapons.Add(null);
            }
        }

        // アニメイベント設定
        foreach (GachaWeaponEvent eventItem in m_ObjGachaWeaponEffect.GetComponentsInChildren<GachaWeaponEvent>())
        {
            // Starts from the first weapon's rarity and lion renderer 0. UpdateRarity then
            // replaces both for each weapon as the events fire.
            eventItem.Rarity = m_GachaWeaponResult.weapons[0].rar;
            eventItem.SilverTexture = assets.results[pathBGTextureSilver].asset as Texture;
            eventItem.GoldTexture = assets.results[pathBGTextureGold].asset as Texture;
            eventItem.RarityMaterial = weaponGacha.m_MeshRendererLionList[0].sharedMaterial;
            eventItem.ObjBackLight = null;
            eventItem.ObjLogo = null;
            // The callbacks capture weaponGacha. Each one advances its own index field, so the
            // order in which the events fire sets which weapon is shown.
            eventItem.OnChangeModelAction = (item) => UpdateWeaponModel(weaponGacha);
            eventItem.OnChangeTexturePreAction = (item) => UpdateRarity(weaponGacha, item);
            eventItem.OnFadeOutAction = (item) =>
            {
                weaponGacha.Stop();
                // 結果画面へ遷移
                OpenGachaWeaponResultMultiPage();
            };
            eventItem.OnRareryLogoPreAction = (item) => UpdateRarityLogo(weaponGacha, item);
        }

        // Resets the per-weapon cursors that the event callbacks advance one step per call.
        m_IndexRarityList = 0;
        m_IndexLogoList = 0;
        m_IndexWeaponModel = 0;

        // BGM/SE
        switch (m_GachaWeaponResult.weapons.Count)
        {
            // The BGM and SE choice follows the same 5 / 10 / other split as the prefab choice.
            case 5:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Five, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_five, false);
                break;
            case 10:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W_Ten, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha_ten, false);
                break;
            default:
                Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha_W, false);
                Singleton<SoundManager>.I.Play(SoundManager.SE.weapongacha, false);
                break;
        }

        // エフェクトを表示し再生開始
        m_ObjGachaWeaponEffect.SetActive(true);
        weaponGacha.Play();

        // Set only once playback has started, so OpenGachaWeaponResultMultiPage does nothing if it
        // is called earlier.
        m_bInPlayGachaWeaponMultiEffect = true;

        Singleton<TransitionManager>.I.FadeIn(0, time);

        // Waits 0.225 s (0.3 × 0.75) into the fade-in before polling the animation.
        yield return new WaitForSeconds(time * 0.75f);

        // Fadeアウトをブロックして
        // 演出のアニメーションが終わったら
        // スキップ等で遷移しないようにする。
        Animation anim = m_ObjGachaWeaponEffect.GetComponentInChildren<Animation>();

        // Polls once per frame until the first Animation found stops playing. If the effect has no
        // Animation, it goes straight on to the result page.
        while (null != anim && anim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        weaponGacha.Stop();
        // If the fade-out event already opened the results, the flag is false by now and this call
        // does nothing.
        OpenGachaWeaponResultMultiPage();
    }

    /// <summary>
    /// ガチャレアリティの設定
    /// </summary>
    private void UpdateRarity(WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem)
    {
        if (m_GachaWeaponResult.weapons == null) return;
        // Stops advancing once every weapon's rarity has been applied, so extra events do nothing.
        if (m_GachaWeaponResult.weapons.Count <= m_IndexRarityList) return;

        // レアリティ変更
        var rar = m_GachaWeaponResult.weapons[m_IndexRarityList].rar;

        eventItem.Rarity = rar;
        // Alternates lion renderers by index parity: weapon 0 uses 0, weapon 1 uses 1, weapon 2
        // uses 0 again. This needs at least two renderers once a second weapon is reached.
        eventItem.RarityMaterial = weaponGacha.m_MeshRendererLionList[m_IndexRarityList % 2].sharedMaterial;

        m_IndexRarityList++;
    }

    /// <summary>
    /// レアリティのロゴ設定
    /// </summary>
    private void UpdateRarityLogo(WeaponGachaMultiple weaponGacha, GachaWeaponEvent eventItem)
    {
        if (m_ObjGachaWeaponEffectRarities == null) return;
        // Once every logo has been shown, further events leave the last logo where it is.
        if (m_ObjGachaWeaponEffectRarities.Count <= m_IndexLogoList) return;

        // 前に出していたレアリティを消す
        if (m_IndexLogoList > 0)
        {
            // Hides the previous weapon's logo before showing the next, so only one is visible at
            // a time.
            GameObject oldRarity = m_ObjGachaWeaponEffectRarities[m_IndexLogoList - 1];
            oldRarity.SetActive(false);
        }

        // レアリティ出す
        GameObject newRarity = m_ObjGachaWeaponEffectRarities[m_IndexLogoList];
        eventItem.ObjLogo = newRarity;
        // Parented under the locator with an identity local transform, so the logo sits exactly on
        // the locator.
        newRarity.transform.parent = weaponGacha.m_LocatorLogoRarity.transform;
        newRarity.transform.localPosition = Vector3.zero;

        newRarity.transform.localScale = Vector3.one;
        newRarity.transform.localRotation = Quaternion.identity;

        // カメラ調整
        newRarity.layer = LayerMask.NameToLayer("WCAT_UI");

        // Moves the cursor to the next weapon's logo for the following event.
        m_IndexLogoList++;
    }

    /// <summary>
    /// 武器モデルの設定
    /// </summary>
    private void UpdateWeaponModel(WeaponGacha weaponGacha)
    {
        if (m_GachaWeaponResult.weapons == null) return;
        // Both the result list and m_Weapons are bounds-checked against the same cursor, because
        // the cursor indexes both.
        if (m_GachaWeaponResult.weapons.Count <= m_IndexWeaponModel) return;

        var type = m_GachaWeaponResult.weapons[m_IndexWeaponModel].WeaponType;

        if (m_Weapons == null) return;
        if (m_Weapons.Count <= m_IndexWeaponModel) return;

        // 前に出していた武器を消す
        m_Weapons.ForEach(x =>
        {
            // Hides every main model and sub-model, not only the previous one, so exactly one
            // weapon (or one pair) is visible afterwards.
            x.SetActive(false);
        });
        m_SubWeapons.ForEach(x =>
        {
            if (x != null)
            {
                x.SetActive(false);
            }
        });

        // 武器出す
        GameObject weapon1 = m_Weapons[m_IndexWeaponModel];
        weapon1.SetActive(true);
        if (weaponGacha != null)
        {
            // The local transform reset below runs after AttachWeapon, so the model ends at
            // identity relative to whatever parent it has at that point.
            weaponGacha.AttachWeapon(weapon1, type);
        }
        weapon1.transform.localPosition = Vector3.zero;
        weapon1.transform.localScale = Vector3.one;
        weapon1.transform.localRotation = Quaternion.identity;

        // もし二刀流だったら
        if (type == Refer.WeaponType.DoubleSword)
        {
            // もう一つ素材武器を出す
            GameObject weapon2 = m_SubWeapons[m_IndexWeaponModel];

            // The slot is null when no sub-model was built for this index. In that case only the
            // main model is shown.
            if (weapon2 != null)
            {
                weapon2.SetActive(true);
                if (weaponGacha != null)
                {
                    // 2本目の素材武器はサブに格納されると決めうったので、
                    // サブをtrueにする
                    weaponGacha.AttachWeapon(weapon2, type, true);
                }
                weapon2.transform.localPosition = Vector3.zero;
                weapon2.transform.localScale = Vector3.one;
                weapon2.transform.localRotation = Quaternion.identity;
            }
        }

        // Advances to the next weapon for the next model-change event.
        m_IndexWeaponModel++;
    }

    /// <summary>
    /// 武器ガチャ演出を抜けて結果画面へ
    /// </summary>
    private void OpenGachaWeaponResultMultiPage()
    {
        if (m_bInPlayGachaWeaponMultiEffect)
        {
            // The flag means the effect is playing. Once it is cleared, later calls from the event
            // and from the wait loop are ignored.
            StartCoroutine(OpenWeaponResultMultiPage_Imp());
        }
    }

    /// <summary>
    /// 武器ガチャ演出を抜けて結果画面へ（実装）
    /// </summary>
    /// <returns></returns>
    IEnumerator OpenWeaponResultMultiPage_Imp()
    {
        // ブロックを開ける
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // Cleared before the first yield, so a second call during the 0.1 s fade does not start a
        // second teardown.
        m_bInPlayGachaWeaponMultiEffect = false;

        m_PageActing.SetActive(false);

        float time = 0.1f;
        Singleton<TransitionManager>.I.FadeOut(0, time);
        // After the fade, the effect coroutine is stopped by name, so its own wait loop cannot
        // reach the result page again.
        yield return new WaitForSeconds(time);

        // 演出を止める
        StopCoroutine("OpenGachaWeaponMultiEffectPage_Impl");

        // 次の演出に行く前にやれる後処理をする
        // 特に２度おしされたとき、あとCoroutineとか、そういう予期しない遷移の場合。
        // 一部の要素が削除されない
        if (m_ObjGachaEffectCut01 != null)
        {
            // Each effect object is destroyed and its field set to null, so the next run's null
            // checks see it as gone.
            Object.Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }

        if (m_ObjGachaEffectCut02 != null)
        {
            Object.Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }

        if (m_ObjGachaEffectCut03 != null)
        {
            Object.Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }

        if (m_ObjGachaEffectRarity != null)
        {
            Object.Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }

        if (m_ObjGachaWeaponEffect != null)
        {
            Object.Destroy(m_ObjGachaWeaponEffect);
            m_ObjGachaWeaponEffect = null;
        }

        if (m_ObjGachaWeaponEffectRarity != null)
        {
            Object.Destroy(m_ObjGachaWeaponEffectRarity);
            m_ObjGachaWeaponEffectRarity = null;
        }

        if (m_ObjGachaWeaponEffectRarities != null)
        {
            // Destroys the per-weapon logos. The list is then set to null, which makes the next
            // effect run create a fresh one.
            foreach (var effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null)
                {
                    Object.Destroy(effect);
                }
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }

        foreach (var player in m_Players)
        {
            Object.Destroy(player.gameObject);
        }
        m_Players.Clear();

        // Emptying the weapon lists here keeps the next run's indices starting at 0 and aligned
        // with its result list.
        foreach (var weapon in m_Weapons)
        {
            Object.Destroy(weapon.gameObject);
        }
        m_Weapons.Clear();

        foreach (var weapon in m_SubWeapons)
        {
            if (weapon != null)
            {
                // Null placeholders for non-dual weapons are skipped.
                Object.Destroy(weapon);
            }
        }
        m_SubWeapons.Clear();

        // Shows the weapon gacha background behind the result page again.
        m_ObjGachaWeaponBG.SetActive(true);

        // メニューを消す
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // 結果画面へ
        string prefabName = "UI/Prefabs/Gacha/UI_GachaWeaponResultMulti";
        // The result page is loaded from Resources and parented to this controller with an
        // identity local transform.
        GameObject resultObj = Instantiate(Resources.Load(prefabName)) as GameObject;
        resultObj.transform.parent = transform;
        resultObj.transform.localPosition = Vector3.zero;
        resultObj.transform.localScale = Vector3.one;
        resultObj.transform.localRotation = Quaternion.identity;

        UI_GachaWeaponResultMulti weaponResultMulti = resultObj.GetComponent<UI_GachaWeaponResultMulti>();
        // Gives the result page a reference back to this controller.
        weaponResultMulti.Owner = this;

        //	もう一度ヒキ直し
        System.Action BackToTop = () =>
        {
            //	GachaMasterを再取得してから処理する
            RequestWeaponGachaInfo(m_mainGachaType, selectGachaId, () =>
            {
                // 結果画面を閉じる
                if (resultObj != null) { Object.Destroy(resultObj); }

                // Runs only after the gacha info has been fetched again. It closes the result page
                // and reopens the weapon gacha top for the same main type and gacha id.
                OpenGachaWeaponTopPage(m_mainGachaType, selectGachaId);
            }
            );
        };

        // The callback's flag chooses between drawing again (true) and returning to the top page
        // (false).
        weaponResultMulti.Open(m_GachaWeaponResult, (isDecide) =>
        {
            if (isDecide)
            {
                // After a purchase, the campaign info on the result page is refreshed if the gacha
                // master updates. If the update fails, it falls back to the top page. Nothing
                // happens if there was no purchase or no cached gacha info.
                m_PurchasedCallback = (purchased) =>
                {
                    //	購入していない or 更新情報が無い場合は何もしない
                    if (purchased == false || lastWeaponGachaInfo == null) { return; }

                    //	表示用ガチャ情報を更新する
                    UpdateSelectedWeaponGachaMaster((bool success) =>
                    {
                        if (success)
                        {
                            weaponResultMulti.UpdateCampaignInfo(lastWeaponGachaInfo.campaignGachaInfo);
                        }
                        else
                        {
                            BackToTop();
                        }
                    });
                };
                // On success, the result page is destroyed and the effect coroutine starts again
                // for the new result. If a reload is needed, it returns to the top page instead.
                // Otherwise the crystal count on the result page is refreshed.
                RequestWeaponGacha(lastWeaponGachaInfo, (b, shouldReload) =>
                {
                    // サーバ側処理に成功
                    if (b)
                    {
                        // 結果画面を閉じる
                        if (resultObj != null) { Object.Destroy(resultObj); }
                        // ガチャ演出に飛ぶ
                        OpenGachaWeaponMultiEffectPage();
                    }
                    else if (shouldReload)
                    {
                        //	もう一度ヒキ直し
                        BackToTop();
                        // Skips the crystal refresh, because the result page is being replaced by
                        // the top page.
                        return;
                    }

                    // ここで引くに失敗した場合は演出に飛ばず、ガチャ画面に戻る
                    weaponResultMulti.RefreshCrystalNum(lastWeaponGachaInfo);
                });

                // 直ガチャを可能にする
                weaponResultMulti.RefreshCrystalNum(lastWeaponGachaInfo);
            }
            else
            {
                // ガチャTOPへ戻る
                BackToTop();
            }
        });
    }

    /// <summary>
    /// Started by method reference rather than by name, so a string StopCoroutine cannot stop this
    /// coroutine.
    /// </summary>
    private void OpenGachaWeaponResultPage()
    {
        StartCoroutine(OpenGachaWeaponResultPage_Imp());
    }
}
