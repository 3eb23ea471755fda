/*
 * Loads the 3D field model for the current town region and derives from the town master which grid
 * cells are open, which are roads and the bounding rectangle they cover. It also switches between
 * edit, walking and bath modes, and spawns the citizens, carpenters, player and dummy characters
 * placed on that field. RoadPosList, RegionPosList, walkCharas, carpenterList, bathCharas,
 * waterMaterials and CharactorScale are shared across these methods. SetupFieldModel has to finish
 * before AddCitizen or IsValidMoveRoad are used, because they read the position lists it rebuilds.
 * Update runs every frame: it animates the collected water materials, removes idle carpenters and
 * counts down queued gold requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// タウンマネージャー.
/// </summary>
public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// 拠点モデルを取得するSetup.
    /// </summary>
    /// <returns>The field model.</returns>
    /// <param name="regionId">Region identifier.</param>
    public IEnumerator SetupFieldModel(int regionId)
    {
        // Without town data there is nothing to load, so the game goes to the Fatal out-game scene
        // and the coroutine stops before touching any state.
        if (Data == null)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        // regionId must index into regionModels. For example, with three models only 0 to 2 pass,
        // and regionId 3 ends in the Fatal scene.
        if (Data.regionModels.Count <= regionId)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        UnityEngine.Object fieldObject = null;
        // The prefab path is built from the model name stored for this region under Town/Prefabs.
        string path = "Town/Prefabs/" + Data.regionModels[regionId] + ".prefab";

        // The yield makes this coroutine wait until LoadAsync has finished. The callback copies
        // the loaded asset into fieldObject, which stays null if nothing was assigned.
        yield return StartCoroutine(ResourceManager.I.LoadAsync(path, this, asset =>
        {
            fieldObject = asset.asset;
        }));

        if (null == fieldObject)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        // Any earlier field instance is destroyed first, so repeated calls keep a single field
        // model under this manager.
        if (null != fieldMode)
        {
            Destroy(fieldMode);
            fieldMode = null;
        }

        fieldMode = Instantiate(fieldObject) as GameObject;

        // Only children whose name contains "charahit_" are moved to the StageCharaHit layer.
        // Every other child keeps its prefab layer.
        foreach (var t in fieldMode.GetComponentsInChildren<Transform>())
        {
            if (!t.gameObject.name.Contains("charahit_"))
                continue;

            t.gameObject.layer = LayerMask.NameToLayer("StageCharaHit");
        }

        fieldMode.AddComponent<MaterialDisposer>();
        fieldMode.transform.parent = transform;

        // -1 marks "not set yet". Cells start at index 1, so a min value below 1 means no cell has
        // been seen. If no cell qualifies, all four values stay -1.
        int minX = -1;
        int minZ = -1;
        int maxX = -1;
        int maxZ = -1;

        // Both lists are cleared so that a reload for a new region rebuilds them instead of
        // appending to the old cells.
        RoadPosList.Clear();
        RegionPosList.Clear();

        // The outermost row and column on each side are skipped. With fieldXMax 10, x runs from 1
        // to 8.
        for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++)
        {
            for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z++)
            {
                TownMasterModel.RegionPos data = Singleton<GlobalDataManager>.I.townMaster.GetCityPos(x, z, (TownModel.BasementType)Data.basement);

                if (data == null)
                {
                    continue;
                }

                // A cell is kept when its region is the current one or an earlier one. With
                // regionId 2, cells of regions 0, 1 and 2 are included and region 3 cells are not.
                if (data.regionId > regionId)
                {
                    continue;
                }

                RegionPosList.Add(data);

                // Cells with status 1 form the road list that citizens spawn on and move between.
                // Every kept cell, road or not, is in RegionPosList.
                if (data.status == 1)
                {
                    RoadPosList.Add(data);
                }

                // These four checks grow the bounding box of all kept cells, one cell at a time.
                if (minX < 1 || x < minX)
                    minX = x;
                if (x > maxX)
                    maxX = x;
                if (minZ < 1 || z < minZ)
                    minZ = z;
                if (z > maxZ)
                    maxZ = z;
            }
        }

        // For example, cells spanning x 2..5 and z 3..7 give a Rect at (2,3) with width 3 and
        // height 4, measured in grid cells.
        FieldValidRect = Rect.MinMaxRect(minX, minZ, maxX, maxZ);

        waterMaterials.Clear();
        matList.Clear();

        // theme
        // デフォで街
        Vector4 size_rect = new Vector4(-25.0f, -25.0f, 50.0f, 50.0f);
        // The basement-1 case only enlarges the water _StageRect. The global _FieldSizeInfo below
        // is set to the 500-unit rect whatever the basement is.
        if (Data.basement == 1)
        {
            size_rect = new Vector4(-250.0f, -250.0f, 500.0f, 500.0f);
        }

        Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-250.0f, -250.0f, 500.0f, 500.0f));

        {
            // The background multiply colour comes from the theme order, and the horizontal colour
            // is fixed to white.
            var bgMulColor = GetBgMulColor();

            Shader.SetGlobalColor("_BackGroundMulColor", bgMulColor);
            Shader.SetGlobalColor("_HorizontalColor", Color.white);
        }


        // Blockの海アニメーション用シェーダー
        foreach (var r in fieldMode.GetComponentsInChildren<UnityEngine.Renderer>())
        {
            // sharedMaterials are edited directly, so the changes reach every renderer using those
            // material assets. Materials whose name contains "_wat" get the water shader and go
            // into waterMaterials, which Update scrolls each frame. All others go into matList.
            foreach (var m in r.sharedMaterials)
            {
                if (m.name.Contains("_wat"))
                {
                    m.shader = Shader.Find("Custom/Stage/WaterSurface");
                    m.SetTextureScale("_MainTex", new Vector2(2.5f, 2.5f));
                    m.SetTexture("_NormalTex", waterNormal);
                    m.SetTexture("_ProjectionTex", waterProjector);
                    m.SetVector("_HighColor", Color.white);
                    m.SetVector("_LowColor", new Color(0.0f, 0.75f, 1.0f, 1.0f));
                    m.SetVector("_StageRect", size_rect);
                    waterMaterials.Add(m);
                }
                else
                {
                    matList.Add(m);
                }
            }
        }
    }

    /// <summary>
    /// 背景の掛け色を返す
    /// </summary>
    public Color GetBgMulColor()
    {
        Color color = Color.white;

        // Theme order 0 selects the town colour. Any other value selects the ship colour.
        if (Data.shipThemeOrder == 0)
        {
            // 街
            color = new Color(0.0f, 195.0f / 255.0f, 1.0f, 1.0f);
        }
        else
        {
            // 船
            color = new Color(0.0f, 64.0f / 255.0f, 222.0f / 255.0f, 1.0f);
        }

        return color;
    }

    /// <summary>
    /// In the player's own town, the decks are searched in order and the first unit whose card UcId
    /// matches is used. In a visited town, a fresh unit is built from the card info. If no deck
    /// matches in the own town, no citizen is spawned.
    /// </summary>
    private void SetupCitizen(TownModel.WalkCardInfo cardInfo)
    {
        UnitModel.Param unit = null;

        if (NowPlayingMode == PlayingMode.MyHome)
        {
            // 自分のタウンの場合はUCIDから自分の仲間からデッキを検索
            foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
            {
                unit = deck.units.Find(o => o.Card.UcId == cardInfo.UcId);
                if (unit != null)
                {
                    break;
                }
            }
        }
        else
        {
            // マルチタウンの場合は他人なのでクローン生成
            unit = new UnitModel.Param();
            unit.Card = cardInfo.card;
            unit.UcId = cardInfo.UcId;
        }

        if (unit == null)
            return;

        AddCitizen(cardInfo, unit);
    }

    /// <summary>
    /// カーソル帰る
    /// 散歩終了
    ///
    /// </summary>
    public void SetupEditMode()
    {
        // Edit outline distances, the edit character scale and normal walk speed are restored.
        // Unlike CleanupWalkingMode, this leaves the player character, camera obliqueness and
        // forced LODs as they are.
        MainMenu.ShowShopButton(true);
        isWalkingMode = false;

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
    }


    /// <summary>
    /// お散歩(お出かけ)モードで開始.
    /// </summary>
    public void SetupWalkingMode()
    {
        // Any building selection is cancelled first so that walking starts with nothing selected.
        // The menus then switch to their walk layout, and the slider menu is hidden only in the
        // player's own town.
        CancelSelectBuilding();

        MainMenu.ShowWalkButton(true, false);

        if (NowPlayingMode == PlayingMode.MyHome)
        {
            MainMenu.ShowSliderMenu(false);
        }

        odekakeMenu.ShowWalkButton(true, false);
        // カメラ切り替え
        TownCamera tc = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

        // カメラ立ち位置くり
        // 散歩モード時はキャラクター足元位置をレイキャストとして使用する
        var getLookPosition = tc.lookPositionEnd;
        // The start point defaults to where the camera is heading. With a city base it is the
        // base's front position. In MuseumPortal and Gallery basements it is the remembered
        // basement position, unless that was left at Vector3.zero.
        if (CityBases != null)
        {
            // 散歩ではいつもここから開始
            getLookPosition = CityBases.GetFrontPosition();

            switch (Singleton<GlobalDataManager>.I.m_CurrentBasementType)
            {
                case TownModel.BasementType.MuseumPortal:
                case TownModel.BasementType.Gallery:
                    if( Singleton<GlobalDataManager>.I.m_LastBasementPosition != Vector3.zero)
                    {
                        getLookPosition = Singleton<GlobalDataManager>.I.m_LastBasementPosition;
                    }
                    break;
            }
        }

        // The created character is registered as myChara before the camera and controller are
        // wired to it.
        Singleton<CharacterManager>.I.myChara = CreateUser(getLookPosition, 0.0f);

        tc.SetupWalkMode(Singleton<CharacterManager>.I.myChara);
        (Singleton<CharacterManager>.I.myChara as Player).MainCamera = tc;

        // The cast relies on CreateUser having added a TownUserController to this character.
        TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;

        // The joystick is parented under TownPanel with an identity local transform and starts
        // hidden. CleanupWalkingCharacter destroys it together with the player.
        var stickObject = Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick")) as GameObject;

        stickObject.transform.parent = TownPanel.transform;
        stickObject.transform.localScale = Vector3.one;
        stickObject.transform.localPosition = Vector3.zero;
        stickObject.transform.localRotation = Quaternion.identity;
        controller.virtualStick = stickObject.GetComponent<VirtualStick>();
        controller.virtualStick.SetVirtualStickDisp(false);
        controller.mainCamera = tc.camera;
        

        // The walking flag, walk outline distances, a downward camera tilt of -0.2, full-size
        // characters and half walk speed together make up walking mode.
        isWalkingMode = true;

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0f, -0.2f);
        SetCharactorScale(Vector3.one);
        SetCharactorWalkSpeed(0.5f);

        // ForceLOD(0) pins every building to its most detailed level while walking.
        // CleanupWalkingMode undoes this with ForceLOD(-1), which hands control back to automatic
        // LOD selection.
        foreach (Building building in buildings)
        {
            foreach (LODGroup lodGroup in building.GetComponentsInChildren<LODGroup>())
            {
                lodGroup.ForceLOD(0);
            }
        }
    }

    /// <summary>
    /// 普通のモードに戻る.
    /// </summary>
    public void CleanupWalkingMode()
    {
        // The menus are restored in the reverse of SetupWalkingMode, and the slider menu comes
        // back only in the player's own town.
        MainMenu.ShowWalkButton(false, true);
        if (NowPlayingMode == PlayingMode.MyHome)
        {
            MainMenu.ShowSliderMenu(true);
        }
        odekakeMenu.ShowWalkButton(true, true);

        // バルーンだけは消しておく.
        Singleton<TownManager>.I.DeleteTargetBalloon();

        TownCamera tc = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

        Vector3 lookPos = Vector3.zero;

        // The player's position is read before CleanupWalkingCharacter destroys the character, so
        // the edit camera can centre on where the walk ended. If there is no player, it centres on
        // the origin.
        if (Singleton<CharacterManager>.I.myChara != null)
        {
            lookPos = Singleton<CharacterManager>.I.myChara.transform.position;
        }

        CleanupWalkingCharacter();

        // 船
        // カメラを根本巻き戻しツール位置に設置.
        bool isSwitchCamera = Data.basement == (int)TownModel.BasementType.Gallery;

        tc.SetupEditMode(lookPos, isSwitchCamera);

        isWalkingMode = false;

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
        // Obliqueness goes back to zero, undoing the walk-mode tilt.
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0f, 0f);
        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);

        foreach (Building building in buildings)
        {
            foreach (LODGroup lodGroup in building.GetComponentsInChildren<LODGroup>())
            {
                lodGroup.ForceLOD(-1);
            }
        }
    }

    /// <summary>
    /// お散歩キャラを削除する(ジャマなので、、).
    /// </summary>
    public void CleanupWalkingCharacter()
    {
        // When there is no player character this does nothing, so calling it a second time has no
        // effect. Otherwise it destroys the joystick, restores the target's default shader and
        // drops the target before destroying the character and clearing myChara.
        if (Singleton<CharacterManager>.I.myChara != null)
        {
            TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
            Destroy(controller.virtualStick.gameObject);

            if (null != Singleton<CharacterManager>.I.myChara.TargetObject)
            {
                Singleton<CharacterManager>.I.myChara.TargetObject.SetupDefaultShader();
            }

            Singleton<CharacterManager>.I.myChara.LostTarget();
            Destroy(Singleton<CharacterManager>.I.myChara.gameObject);
            Singleton<CharacterManager>.I.myChara = null;
        }
    }

    /// <summary>
    /// 風呂モードの遷移.
    /// </summary>
    public void SetupBath(Building building)
    {
        // The characters are taken from the current deck's hand units and placed around a point
        // offset from the building model.
        List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
        int numPerson = units.Count;
        int num = 0;
        Vector3 blockPositon = building.ModelObject.transform.position + new Vector3(1.2f, 0.8f, -1.1f);

        // One unit stands at the centre point, and two units stand 0.8 to the right and left of
        // it. Any other count is spread on a 0.8-radius ring.
        if (numPerson == 1)
        {
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[0], blockPositon, Quaternion.identity));
        }
        else if (numPerson == 2)
        {
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[0], blockPositon + Vector3.right * 0.8f, Quaternion.identity));
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[1], blockPositon + Vector3.left * 0.8f, Quaternion.identity));
        }
        else
        {
            // Each step adds 360/n degrees, starting at -30. For three units the yaws are -30, 90
            // and 210. With zero units the loop body never runs, so nothing is added.
            float angle = 360f / numPerson;

            foreach (UnitModel.Param unit in units)
            {
                TownCharacter character = Singleton<CharacterManager>.I.PopTownCharacter(unit, blockPositon + Quaternion.Euler(0f, -30f + angle * num, 0f) * Vector3.forward * 0.8f, Quaternion.identity);
                bathCharas.Add(character);
                num++;
            }
        }

        // renderer.materials hands back per-renderer copies, so this teal outline colour reaches
        // only the bath characters.
        foreach (TownCharacter character in bathCharas)
        {
            foreach (Renderer renderer in character.GetComponentsInChildren<Renderer>())
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetColor("_OutlineColor", new Color(20f / 255f, 163f / 255f, 169f / 255f, 1.0f));
                }
            }
        }

        // The camera moves in close on the bath: 60° field of view, distance 5, and angles h 60
        // and v 50 around the bath point.
        MainCamera.endFovY = 60f;
        MainCamera.DragEndPos = blockPositon;
        MainCamera.endPolar.d = 5.0f;
        MainCamera.endPolar.h = 60f;
        MainCamera.endPolar.v = 50f;
        MainCamera.Apply();

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;

        SetCharactorScale(Vector3.one);
        SetCharactorWalkSpeed(0.5f);
    }

    /// <summary>
    /// 風呂モードの遷移解除.
    /// </summary>
    public void CleanupBath()
    {
        // The bath characters get the brown outline colour and are then destroyed. The list is
        // emptied so a later SetupBath starts from nothing.
        foreach (TownCharacter character in bathCharas)
        {
            foreach (Renderer renderer in character.GetComponentsInChildren<Renderer>())
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetColor("_OutlineColor", new Color(64f / 255f, 34f / 255f, 17f / 255f, 1.0f));
                }
            }
        }

        foreach (TownCharacter character in bathCharas)
        {
            Destroy(character.gameObject);
        }

        bathCharas.Clear();

        // The camera, outline distances, character scale and walk speed go back to their edit-mode
        // values.
        MainCamera.SetDefault();

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);
    }

    /// <summary>
    /// Every live character group and the player are resized. The stored CharactorScale is what
    /// AddCitizen and GetCarpenter apply to characters spawned later.
    /// </summary>
    private void SetCharactorScale(Vector3 scale)
    {
        foreach (Character carpenter in carpenterList)
        {
            carpenter.transform.localScale = scale;
        }

        foreach (TownCharacter bathChara in bathCharas)
        {
            bathChara.transform.localScale = scale;
        }

        foreach (TownCharacter walkChara in walkCharas)
        {
            walkChara.transform.localScale = scale;
        }

        if (null != Singleton<CharacterManager>.I.myChara)
        {
            Singleton<CharacterManager>.I.myChara.transform.localScale = scale;
        }

        CharactorScale = scale;
    }

    /// <summary>
    /// Only walking citizens get the speed coefficient. Carpenters and bath characters are not
    /// touched.
    /// </summary>
    private void SetCharactorWalkSpeed(float speed)
    {
        foreach (TownCharacter walkChara in walkCharas)
        {
            walkChara.MoveSpeedCoefficient = speed;
        }
    }

    private void Update()
    {
        // update state.
        if (state != null)
        {
            state.Update();
        }

        /*gold收集処理*/
        if (!bQueueGetGoldRequest)
        {
            if (0 < queueRequestGetGoldValue.Count)
            {
                queueRequestGetGoldRemainingTime -= Singleton<TimeManager>.I.DeltaTimeUI;

                if (0.0f >= queueRequestGetGoldRemainingTime)
                {
                    queueRequestGetGoldRemainingTime = 0.0f;
                    RequestQueueGetGoldValue();
                }
            }
        }

        // collect all carpenters to clear lists when close lasts.
        List<Character> removeTargetList = new List<Character>();

        foreach (Character carpenter in carpenterList)
        {
            TownCarpenterController controller = (TownCarpenterController)carpenter.controller;

            if (controller.Step == TownCarpenterController.StepID.Idle)
            {
                Destroy(carpenter.gameObject);
                removeTargetList.Add(carpenter);
            }
        }

        // remove collected carpenters.
        foreach (Character target in removeTargetList)
        {
            carpenterList.Remove(target);
        }

        if (Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null)
        {
                // A fixed direction is rotated by the camera root's rotation, so the light keeps
                // the same angle relative to the view. w is 0 because it is a direction, not a
                // point.
                Vector3 lightDir = new Vector3(-0.45f, 0.25f, -1.0f);
                lightDir = Singleton<CameraManager>.I.root3D.transform.rotation * lightDir;
                Singleton<GraphicsManager>.I.lightDirection = new Vector4(lightDir.x, lightDir.y, lightDir.z, 0.0f);
        }

        if (waterMaterials.Count > 0)
        {
            // The offset moves 0.1 units per second of 3D time and wraps by 5 to keep the value
            // bounded. For example, 5.03 becomes 0.03.
            waterOffset.x += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
            if (waterOffset.x > 5.0f)
            {
                waterOffset.x -= 5.0f;
            }

            foreach (Material mat in waterMaterials)
            {
                // Entries that Unity has already destroyed compare equal to null and are skipped.
                if (mat != null)
                {
                    mat.SetTextureOffset("_MainTex", waterOffset);
                    mat.SetTextureOffset("_NormalTex", waterOffset);
                }
            }
        }
    }

    /// <summary>
    /// デバッグ用です.
    /// </summary>
    private void OnDrawGizmos()
    {
        // This repeats the cell loop of SetupFieldModel but filters by Data.regionId. Open cells
        // are drawn as ground squares, blue for status 0 and red for any other status.
        if (!Singleton<GlobalDataManager>.IsValid())
        {
            return;
        }

        if (Data == null)
        {
            return;
        }

        for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++)
        {
            for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z++)
            {
                TownMasterModel.RegionPos data = Singleton<GlobalDataManager>.I.townMaster.GetCityPos(x, z, (TownModel.BasementType)Data.basement);

                if (data == null)
                {
                    continue;
                }

                if (data.regionId > Data.regionId)
                {
                    continue;
                }

                if (data.status == 0)
                {
                    Gizmos.color = Color.blue;
                }
                else
                {
                    Gizmos.color = Color.red;
                }

                Vector3 worldPos = Building.GetFieldPosition(x, z);
                // Each square has side 2 and starts at the cell's field position. The four lines
                // trace its outline at height 0.
                Rect r = new Rect(worldPos.x, worldPos.z, 2.0f, 2.0f);
                Gizmos.DrawLine(new Vector3(r.x, 0.0f, r.y), new Vector3(r.x, 0.0f, r.y + r.width));
                Gizmos.DrawLine(new Vector3(r.x, 0.0f, r.y + r.height), new Vector3(r.x + r.width, 0.0f, r.y + r.height));
                Gizmos.DrawLine(new Vector3(r.x + r.width, 0.0f, r.y + r.height), new Vector3(r.x + r.width, 0.0f, r.y));
                Gizmos.DrawLine(new Vector3(r.x + r.width, 0.0f, r.y), new Vector3(r.x, 0.0f, r.y));
            }
        }
    }

    /// <summary>
    /// 自分用プレイヤキャラクター生成.
    /// </summary>
    public Player CreateUser(Vector3 position, float rotation_y)
    {
        // The player is built from GetHeroUnit(1) with its height forced to 0 and a yaw-only
        // rotation. It then gets the Player layer, a TownUserController, the first emotion
        // animation and the shared status colour.
        TownCharacter townChara = Singleton<CharacterManager>.I.PopTownCharacter(Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(1), new Vector3(position.x, 0.0f, position.z), Quaternion.Euler(0.0f, rotation_y, 0.0f));

        townChara.gameObject.layer = LayerMask.NameToLayer("Player");

        townChara.gameObject.AddComponent<TownUserController>();

        Singleton<CharacterManager>.I.AttachPlayerEmotionAnime(townChara, 0);

        townChara.StatusColor = characterColor;

        return townChara;
    }

    // ==================== ここまでFieldManager ====================

    /// <summary>
    /// 散歩する市民を道の上に生成.
    /// </summary>
    public TownCharacter AddCitizen(TownModel.WalkCardInfo walker, UnitModel.Param unit, float rotation_y = 0.0f)
    {
        // Random.Range with ints excludes the maximum, so any road cell can be chosen. When there
        // are no roads, a cell from all open cells is picked instead. The chosen index is handed
        // to the citizen controller as TargetRoad.
        int roadIndex = 0;
        Vector3 position = Vector3.zero;

        if (0 < RoadPosList.Count)
        {
            roadIndex = UnityEngine.Random.Range(0, RoadPosList.Count);
            position = Building.GetFieldPosition(RoadPosList[roadIndex].posX, RoadPosList[roadIndex].posZ);
        }
        else
        {
            roadIndex = UnityEngine.Random.Range(0, RegionPosList.Count);
            position = Building.GetFieldPosition(RegionPosList[roadIndex].posX, RegionPosList[roadIndex].posZ);
        }

        TownCharacter chara = null;
        chara = Singleton<CharacterManager>.I.PopTownCharacter(unit, position, Quaternion.Euler(0.0f, rotation_y, 0.0f));

        // If no character could be popped, nothing is registered and null is returned.
        if (null == chara)
        {
            return null;
        }

        chara.Card = unit.Card;
        chara.GreetFlag = walker.greetFlag;
        chara.transform.localScale = CharactorScale;
        // Index is the list count before adding, so the third citizen added gets 2.
        chara.Index = walkCharas.Count;
        chara.StatusColor = characterColor;

        TownCitizenController citizen = chara.gameObject.AddComponent<TownCitizenController>();
        citizen.TargetRoad = roadIndex;

        // Unsubscribing first means SelectPlayer is attached only once, even if this character
        // already had it attached.
        chara.OnSelect -= SelectPlayer;
        chara.OnSelect += SelectPlayer;

        walkCharas.Add(chara);

        return chara;
    }

    /// <summary>
    /// ダミーキャラクター生成.
    /// </summary>
    public TownDummyCharacter CreateDummyCharacter(string name, CardModel.Param cardModel)
    {
        // The dummy object is parented with its local transform kept. It is not added to
        // walkCharas, so DestroyAllCitizen does not remove it.
        GameObject dummyObject = new GameObject(name);
        dummyObject.transform.SetParent(transform, false);

        TownDummyCharacter dummy = dummyObject.AddComponent<TownDummyCharacter>();
        dummyObject.AddComponent<TownDummyCitizenController>();
        dummy.Card = cardModel;

        return dummy;
    }

    /// <summary>
    /// 対象の市民ロードが無効かどうか
    /// </summary>
    /// <param name="posX"></param>
    /// <param name="posZ"></param>
    /// <returns></returns>
    public bool IsValidMoveRoad(int posX, int posZ)
    {
        // A cell counts as valid only if it is a road cell and no citizen's controller currently
        // targets that same cell. Citizens with no controller or no target are ignored.
        var regionPos = RoadPosList.Find(o => o.posX == posX && o.posZ == posZ);

        if (regionPos == null)
        {
            return false;
        }

        foreach (var chara in walkCharas)
        {
            TownCitizenController townCitizen = chara.gameObject.GetComponent<TownCitizenController>();
            if (null == townCitizen || townCitizen.TargetRoadPos == null)
            {
                continue;
            }

            if (townCitizen.TargetRoadPos.posX == posX && townCitizen.TargetRoadPos.posZ == posZ)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// map中のcitizen.
    /// </summary>
    public void DestroyAllCitizen()
    {
        // Citizens are de-popped only while CharacterManager still exists, but the list is cleared
        // either way.
        foreach (var chara in walkCharas)
        {
            if (Singleton<CharacterManager>.IsValid())
            {
                Singleton<CharacterManager>.I.DePopCharacter(chara as Character, true);
            }
        }

        walkCharas.Clear();
    }

    // ==================== ここからCarpenter(大工) ====================
    /// <summary>
    /// あまりに多すぎる場合にぶっ壊す判定
    /// </summary>
    public void DestroyAllCarpenter()
    {
        // Each carpenter is handed back to CharacterManager and the list is emptied. Unlike
        // DestroyAllCitizen, there is no validity check on CharacterManager here.
        foreach (var carpenter in carpenterList)
        {
            Singleton<CharacterManager>.I.DePopCharacter(carpenter as Character, true);
        }

        carpenterList.Clear();
        return;
    }

    /// <summary>
    /// 位置指定で大工生成(maxNum以上はないバージョン).
    /// </summary>
    public Character GetCarpenter(Building target_building, Vector3 marginPos, float time)
    {
        // No carpenter can be made without a city base model to start from, so null is returned in
        // that case.
        if (CityBases == null || CityBases.ModelObject == null)
        {
            return null;
        }

        Vector3 position = CityBases.ModelObject.transform.position;
        Quaternion rotation = CityBases.ModelObject.transform.rotation;

        // A carpenter that is heading back is reused by redirecting it to the new building. In
        // that case the time argument is not applied.
        foreach (Character carpenter in carpenterList)
        {
            TownCarpenterController controller = (TownCarpenterController)carpenter.controller;

            if (controller.Step == TownCarpenterController.StepID.ReturnToAjito || controller.Step == TownCarpenterController.StepID.ReturnToCenter)
            {
                controller.MarginPos = marginPos;
                controller.StartBuilding(target_building);

                return carpenter;
            }
        }

        Character chara = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(position.x, 0, position.z), rotation);
        // A new carpenter runs three times its move-speed coefficient.
        chara.RunSpeed = chara.MoveSpeedCoefficient * 3;

        // It is popped at height 0 and then moved to the exact base position, including height.
        chara.transform.position = CityBases.ModelObject.transform.position;
        chara.StatusColor = characterColor;

        TownCarpenterController con = chara.gameObject.AddComponent<TownCarpenterController>();
        con.SetTargetBuilding(target_building);
        con.MarginPos = marginPos;
        con.SetWaitTime(time);
        // New carpenters start in the Wait step, using the given wait time before they set off for
        // the target building.
        con.Step = TownCarpenterController.StepID.Wait;

        carpenterList.Add(chara);

        // Disabling this child, when it exists, stops the carpenter from using the hit object
        // meant for other characters.
        Transform child = chara.transform.FindChild("HitForOtherChara");
        if (null != child)
        {
            child.gameObject.SetActive(false);
        }

        chara.transform.localScale = CharactorScale;
        return chara;
    }

    /// <summary>
    /// 再開時は改めて全部初期化するので、とにかくセットアップしなおし.
    /// </summary>
    private void OnEnable()
    {
        // 再開に伴うイベント登録.
        Gesture.onTouchDownE += OnTouchDown;
        // These three handlers are added in OnEnable and removed in OnDisable, so each enable
        // leaves exactly one subscription.
        Gesture.onTouchUpE += OnTouchUp;
        Gesture.onShortTapE += OnShortTap;
    }

    /// <summary>
    /// バックグラウンドに落ちたりしたら入力を全部クリアする.
    /// </summary>
    private void OnDisable()
    {
        // Disabling drops the input handlers, ends multi-storage mode if it is on, leaves
        // screenshot and full-screen modes, removes the walking player and the balloon, and stops
        // the async setup.
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onTouchUpE -= OnTouchUp;
        Gesture.onShortTapE -= OnShortTap;

        if (isMultiStorageMode)
        {
            RequestMultipleEnd(0f);
        }
        isScreenShotMode = false;
        isFullScreenMode = false;
        CleanupWalkingCharacter();

        // メインカメラの入力を受けない
        MainCamera.IsWaitCamera = false;
        Singleton<TownManager>.I.DeleteTargetBalloon();

        StopSetupASync();
    }

    /// <summary>
    /// タップでBalloon表示したとき使う
    /// </summary>
    public void ClearTapTargetBuilding()
    {
        // Clearing the tap target means the next tap is not treated as a follow-up to the building
        // whose balloon was shown.
        tapTarget = null;
    }
}
