/*
 * Keeps the registry of battle characters for a scene and builds them: player and ghost creation,
 * monster component and motion setup, removal, and teardown of the friend and enemy root objects.
 * Every query works over the characters list, and most filter it with a predicate through
 * GetCharas. Three lists, valid characters, enemies and user players, are cleared and rebuilt once
 * per frame in Update, so callers within the same frame share those list instances. Enemy counting
 * works differently: it reads cacheCharacters, which is filled elsewhere, and adds the stage enemy
 * records held by InGameManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public partial class CharacterManager : Singleton<CharacterManager> {
    public const float MonsterBaseScale = 1.25f;
    const int JUDGE_CUTIN_PREFAB_TYPE = 100;
    #region メンバーフィールド

    /// <summary>
    /// Every character that the queries below can find; ghosts are kept apart in their own list, so
    /// no query here returns them.
    /// </summary>
    public List<Character> characters = new List<Character>();
    public List<Character> ghosts = new List<Character>();

    //使用されているヘルパーキャラを取得出来る配列
    public Character[] helpers = new Character[5];

    /// <summary>
    /// Holds no duplicates, because AddHasKillBuffCharacter checks membership first;
    /// CleanupAllCharacter empties it.
    /// </summary>
    private List<Character> m_hasKillBuffCharacters = new List<Character>();

    public Shader outlineShader;
    public Shader outlineShaderZTest;
    public Shader stealthShader;
    public Shader metalicShader;
    public Shader ghostShader;

    //ステージオブジェクト輪切り用シェーダー
    public Shader stageObjectCutShader;

    //自分が操作しているキャラを取得出来る
    private Character m_myChara = null;

    /// <summary>
    /// Per-frame cache filled by GetValidCharas; Update clears it each frame so the first call
    /// after that rebuilds it.
    /// </summary>
    private List<Character> validCharas = new List<Character>(30);
    /// <summary>
    /// Per-frame cache for GetEnemies; it is replaced by the list GetCharas returns, so the initial
    /// capacity only matters until the first rebuild.
    /// </summary>
    private List<Character> enemies = new List<Character>(30);

    public List<Character> actingActionSkillPlayers = new List<Character>(8);
    public List<Character> cacheCharacters;

    private Dictionary<int, Queue<GameObject>> cachedEnemies = new Dictionary<int, Queue<GameObject>>();
    private Dictionary<int, Queue<GameObject>> cachedHumanEnemies = new Dictionary<int, Queue<GameObject>>();

    #endregion

    #region プロパティ
    public event System.Action<Character, Character> OnMyCharaChanged = (prev,next) => { };

    /// <summary>
    /// The setter raises OnMyCharaChanged with the old and new values, and only when the reference
    /// actually changes, so assigning the same character twice notifies nothing.
    /// </summary>
    public Character myChara {
        get {
            return m_myChara;
        }
        set {
            var prev = m_myChara;

            m_myChara = value;

            //キャラが変わったことを通知
            if(prev != m_myChara){
                OnMyCharaChanged(prev, m_myChara);
            }
        }
    }

    public Character helper
    {
        get
        {
            return helpers[0];
        }
    }

    public Character SummonPlayer
    {
        get
        {
            return helpers[4];
        }
        set
        {
            helpers[4] = value;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by callers affect this manager's state.
    /// </summary>
    public List<Character> HasKillBuffCharacters
    {
        get
        {
            return m_hasKillBuffCharacters;
        }
    }

    public GameObject FriendRoot{get;private set;}
    public Transform FriendRootTransform{get;private set;}
    
    public GameObject EnemyRoot{get;private set;}
    public Transform EnemyRootTransform{get;private set;}

    /// <summary>
    /// Reflects the last cached user-player list, which Update rebuilds each frame; it does no
    /// fresh query of its own.
    /// </summary>
    public int UserPlayersCount{
        get{
            return userPlayers.Count;
        }
    }

    #endregion

    /// <summary>
    /// Registration order: adds to characters, registers the character as a speaker when a quest
    /// data controller exists, then raises the addCharacter hook. A null argument is ignored before
    /// any of these steps.
    /// </summary>
    public void AddCharacter(Character chara){
        if(chara == null){
            return;
        }

        characters.Add(chara);

        if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestPlayingDataCtrl != null){
            Singleton<InGameManager>.I.QuestPlayingDataCtrl.AddSpeaker(chara);
        }
        addCharacter(chara);
    }

    public void AddHasKillBuffCharacter(Character chara)
    {
        if (chara == null)
        {
            return;
        }

        if (!m_hasKillBuffCharacters.Contains(chara))
        {
            m_hasKillBuffCharacters.Add(chara);
        }
    }

    /// <summary>
    /// Builds through CreatePlayerImpl, registers through AddCharacter, and wires depop to
    /// DePopCharacter so the player removes itself from characters later.
    /// </summary>
    public Player CreatePlayer(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene)
    {
        var player = CreatePlayerImpl<Player>(modelId, popPosition, popRotation, scene);
        AddCharacter(player);
        player.DepopCharacter = DePopCharacter;
        return player;
    }

    /// <summary>
    /// Ghosts go into the ghosts list only, never into characters, and depop through DePopGhost, so
    /// character queries never see them.
    /// </summary>
    public Player CreateGhost<T>(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene) where T : Player
    {
        var ghost = CreatePlayerImpl<T>(modelId, popPosition, popRotation, scene);
        ghosts.Add(ghost);
        ghost.DepopCharacter = DePopGhost;
        return ghost;
    }

    /// <summary>
    /// Loads the prefab for the model and job style scene and returns null when none is found.
    /// Otherwise it instantiates the prefab, fits the collider, adds component T with fresh base
    /// and quest data, applies shaders, and tries to combine skinned meshes.
    /// </summary>
    public Player CreatePlayerImpl<T>(int modelId, Vector3 popPosition, Quaternion popRotation, CardModel.Param.JobStyleScene scene) where T : Player
    {
        var prefab = LoadPlayerPrefab(modelId, scene);
        if (prefab == null)
        {
            return null;
        }

        var obj = Instantiate(prefab, popPosition, popRotation) as GameObject;
        SetupPlayerCharacterController(obj);

        var player = obj.AddComponent<T>() as Player;
        player.baseData = new InGameManager.Data();
        player.baseData.questData = new StageObject.QuestData();
        player.jobStyleScene = scene;
        //そのジョブ、ジョブスタイルのシェーダー定義
        SetupShaderToChara(player);

        player.TargetRotate = popRotation;

        //メッシュのコンバインを試みて、成功したならレイヤを再設定する
        var combiner = obj.AddComponent<SkinnedMeshCombiner>();
        // On success each combined renderer moves to the "Player" layer and gets fixed local
        // bounds: 1 x 0.5 x 1 centred on the object origin. On failure the combiner component is
        // removed so no unused combiner stays on the object.
        if (combiner.Combine()){
            var layer = LayerMask.NameToLayer("Player");
            for (int i = 0; i < combiner.CombinedRenderers.Length; i++){
                if(combiner.CombinedRenderers[i] != null){
                    combiner.CombinedRenderers[i].gameObject.layer = layer;
                    combiner.CombinedRenderers[i].localBounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(1f, 0.5f, 1f));
                }
            }
        }
        else{
            Destroy(combiner);
        }

        return player;
    }

    /// <summary>
    /// collider設定、ポーンレベルでも衝突判定取れるように
    /// </summary>
    public void SetupPlayerCharacterController(GameObject obj){
        // An existing CharacterController is reused rather than duplicated; either way the same
        // values are written over it.
        var cc = obj.GetComponent<CharacterController>();
        if(cc == null){
            cc = obj.AddComponent<CharacterController>();
        }
        cc.slopeLimit = 45f;
        cc.stepOffset = 0.1f;
        cc.radius = 0.32f;
        cc.height = 3f;
        // Centre sits half the height up plus a tiny offset: with height 3 it is 1.5001, so the
        // capsule bottom rests just above the object origin.
        cc.center = Vector3.up * (cc.height * 0.5f + 0.0001f);
    }

    /// <summary>
    /// そのキャラのレンダラにシェーダーを渡して設定しておく
    /// </summary>
    void SetupShaderToChara(Character target_chara){
        // Starts from the character's own default shader; monsters with id 13 or 14 get the
        // metallic shader instead.
        Shader targetShader = target_chara.GetDefaultShader();

        Monster targetMonster = target_chara as Monster;
        if(targetMonster != null){
            if(targetMonster.MonsterId == 13 || targetMonster.MonsterId == 14){
                targetShader = metalicShader;
            }
        }

        foreach(var r in target_chara.ToonRenderers){
            //Particleについてはスルー
            if(r.GetType() == typeof(ParticleSystemRenderer)){
                continue;
            }

            // Changes the shared materials, so every renderer that uses the same material asset
            // sees the new shader and colour. Materials named "Shadow" or "AreaCircle" keep their
            // shaders.
            foreach (var mat in r.sharedMaterials) {
                if(mat.name == "Shadow"){
                    continue;
                }
                if(mat.name == "AreaCircle"){
                    continue;
                }
                
                mat.shader = targetShader;
                // Outline colour is the RGB triple 64, 34, 17 scaled to the 0 to 1 range, fully
                // opaque.
                mat.SetColor("_OutlineColor", new Color(64f / 255f, 34f / 255f, 17f / 255f, 1f));
            }
        }
    }

    /// <summary>
    /// Adds the HelperMonster script by name, with the size type taken from the id's digits above
    /// the ten-millionth place, the same way AddMonsterComponent does.
    /// </summary>
    public Monster AddHelperMonsterComponent(GameObject obj, int monsterId) {
        Monster monster = obj.AddComponent("HelperMonster") as Monster;
        monster.sizeType = (Monster.SizeType)(monsterId / 10000000);
        return monster;
    }

    /// <summary>
    /// Chooses a per-monster script by name and falls back to a generic script for the size class
    /// when no such script is added. Returns the attached Monster.
    /// </summary>
    public Monster AddMonsterComponent(GameObject obj, int monsterId)
    {
        Monster.SizeType sizeType = (Monster.SizeType)(monsterId / 10000000);

        // Example: monsterId 20001230 gives size type 2, and (20001230 / 10) % 1000 = 123, so
        // scriptNum is 2123 and the name is "Monster_2123".
        int scriptNum = (int)sizeType * 1000 + (monsterId / 10) % 1000;
        string scriptName = string.Format("Monster_{0:D4}", scriptNum);

        Monster monster = obj.AddComponent(scriptName) as Monster;
        if (null == monster) {
            // Large falls back to BossMonster, Middle to MiddleMonster, and every other size to
            // LowMonster.
            switch (sizeType) {
                case Monster.SizeType.Large: {
                        monster = obj.AddComponent("BossMonster") as Monster;
                    } break;
                case Monster.SizeType.Middle: {
                        monster = obj.AddComponent("MiddleMonster") as Monster;
                    } break;
                default: {
                        if (null == monster) {
                            monster = obj.AddComponent("LowMonster") as Monster;
                        }
                    } break;
            }
        }
        return monster;
    }

    //モンスターのモーションを読み込み
    public void SetupMonsterMotion(GameObject obj, int monsterId, int modelId, bool isUsing = false)
    {
        // Summoned monsters read their motion names from a separate table. Ids missing from the
        // chosen table add no clips.
        Dictionary<int, List<string>> m = Singleton<GlobalDataManager>.I.monsterMotions;
        if (isUsing)
        {
            m = Singleton<GlobalDataManager>.I.summonMonsterMotions;
        }
        if(m.ContainsKey(monsterId))
        {
            foreach (var motionName in m[monsterId])
            {
                // Each motion name gets the "anm_" prefix and is resolved to an asset path for the
                // model id, not the monster id; the clip is registered on the legacy Animation
                // component under its own name.
                var motionPath = AssetModel.Monster.GetMotionAssetPath(modelId, "anm_" + motionName);
                var clip = Singleton<ResourceManager>.I.Load(motionPath) as UnityEngine.AnimationClip;
                obj.animation.AddClip(clip, clip.name);
            }
        }
    }

    /// <summary>
    /// 無条件に削除指示を出されるので、命令する方は判定してください
    /// </summary>
    public void DePopCharacter(Character character, bool isDestroyObject = true)
    {
        // Removes the character from the list first, then destroys its object when asked, then
        // removes every ghost whose FriendshipOwner is this character.
        characters.Remove(character);
        if (isDestroyObject)
        {
            Destroy(character.gameObject);
        }

        // The matching ghosts are copied to a separate list because DePopGhost removes entries
        // from ghosts, which would break iterating ghosts directly.
        var friendShipGhosts = ghosts.Where(g => g.FriendshipOwner == character).ToList();
        foreach (var target in friendShipGhosts)
        {
            DePopGhost(target, isDestroyObject);
        }
    }

    public void DePopGhost(Character character, bool isDestroyObject = true)
    {
        ghosts.Remove(character);
        if (isDestroyObject)
        {
            Destroy(character.gameObject);
        }
    }

    /// <summary>
    /// Reads the per-frame enemy cache and ignores enemies without stage enemy data. Returns true
    /// as soon as one living enemy of the group is found.
    /// </summary>
    public bool IsAliveEnemyGroup(int groupId){
        var cs = GetEnemies();

        foreach(var c in cs){
            if(c.stageEnemyData == null){
                continue;
            }
            if(c.stageEnemyData.data.group == groupId && c.IsAlive()){
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes any existing enemy root first, then creates the "Friends" and "Enemys" roots under
    /// this manager where they are missing. Running it again therefore keeps the friend root and
    /// gives the enemy root a fresh object.
    /// </summary>
    public void Init()
    {
        CleanupEnemy();

        if (FriendRoot == null)
        {
            FriendRoot = new GameObject("Friends");
            FriendRootTransform = FriendRoot.transform;
            FriendRootTransform.parent = transform;
        }

        if (EnemyRoot == null)
        {
            EnemyRoot = new GameObject("Enemys");
            EnemyRootTransform = EnemyRoot.transform;
            EnemyRootTransform.parent = transform;
        }
    }

    public void CleanupAllCharacter()
    {
        // Removes the bullets of each character before the list is emptied; null entries are
        // skipped.
        foreach(var chara in characters){
            if(null == chara){
                continue;
            }

            chara.RemoveAllBullets(false);
        }
        characters.Clear();
        m_hasKillBuffCharacters.Clear();

        if (FriendRoot != null)
        {
            // Destroy is not allowed outside play mode in the editor, so DestroyImmediate is used
            // there.
            if (!Application.isPlaying)
            {
                DestroyImmediate(FriendRoot);
            }
            else
            {
                Destroy(FriendRoot);
            }

            FriendRoot = null;
            FriendRootTransform = null;
        }

        if (EnemyRoot != null)
        {
            if (!Application.isPlaying)
            {
                DestroyImmediate(EnemyRoot);
            }
            else
            {
                Destroy(EnemyRoot);
            }

            EnemyRoot = null;
            EnemyRootTransform = null;
        }
    }

    /// <summary>
    /// Only the enemy root object and its reference are dropped here; the characters list is left
    /// as it is.
    /// </summary>
    public void CleanupEnemy()
    {
        if (EnemyRoot != null)
        {
            if (!Application.isPlaying)
            {
                DestroyImmediate(EnemyRoot);
            }
            else
            {
                Destroy(EnemyRoot);
            }

            EnemyRoot = null;
        }
    }

    /// <summary>
    /// すべての敵を削除する
    /// </summary>
    public void DestroyAllEnemy()
    {
        if (EnemyRoot != null)
        {
            Character[] enemies = EnemyRoot.GetComponentsInChildren<Character>();
            foreach(var enemy in enemies)
            {
                Destroy(enemy.gameObject);
            }
        }
    }

    public delegate void AddCharacterHandler(Character chara);
    /// <summary>
    /// Defaults to an empty handler so AddCharacter can raise it with no null check.
    /// </summary>
    public AddCharacterHandler addCharacter = (Character a) => { };

    /// <summary>
    /// Returns the cached list when it has entries; otherwise it rebuilds from the characters on an
    /// enemy team ID. When no enemies match, the cache stays empty and each call scans again.
    /// Callers get the shared list, not a copy.
    /// </summary>
    public List<Character> GetEnemies(bool isForceClear = false) {
        if (isForceClear) {
            enemies.Clear();
        }

        if (enemies.Count != 0) {
            return enemies;
        }

        // Without a valid InGameManager the cached, possibly empty, list is returned unchanged.
        if(!Singleton<InGameManager>.IsValid()) {
            return enemies;
        }

        var trumpCharacters = GetCharas(chara => chara == null ? false : InGameDefines.IsEnemyTeam(chara.TeamID));
        enemies = trumpCharacters;

        return enemies;
    }

    /// <summary>
    /// Needs both an InGameManager and myChara, since the enemy relationship is judged from
    /// myChara's side. Characters without stage enemy data never count as bosses.
    /// </summary>
    public List<Character> GetBossEnemies() {
        var bListCharacters = new List<Character>();
        if (!Singleton<InGameManager>.IsValid()) {
            return bListCharacters;
        }

        if (myChara == null) {
            return bListCharacters;
        }

        var trumpCharacters = GetCharas(chara 
            => chara == null ? false : (myChara.IsMatchedRerationShip(chara,  Relationship.Type.Enemy) && (chara.stageEnemyData != null ? chara.stageEnemyData.data.IsBoss() : false)));
        return trumpCharacters;
    }
   
    /// <summary>
    /// Get Enemy List from the group
    /// </summary>
    /// <param name="groupId">group ID, -1 is ignored</param>
    public List<Character> GetEnemiesFromGroup(int groupId = -1){
        // With groupId -1 any enemy-team character that is not fully dead passes, even one without
        // stage enemy data; with a group given, stage enemy data must exist and match.
        var result = GetCharas(chara=> {
            if(chara == null){
                return false;
            }
            if(InGameDefines.IsEnemyTeam(chara.TeamID) == false){
                return false;
            }

            if(groupId != -1){
                if(chara.stageEnemyData == null){
                    return false;
                }
                if(chara.stageEnemyData.data.group != groupId){
                    return false;
                }
            }

            if(chara.IsDeadComplete())
            {
                return false;
            }

            return true;
        });

        return result;
    }

    /// <summary>
    /// Clears the set, then adds the stage enemy record of each active, not fully dead enemy-team
    /// character in cacheCharacters. Records with excludeType 1 or no stage enemy data are left
    /// out; being a set, it cannot hold the same record twice.
    /// </summary>
    public void GetEnemiesFromGroupForCheckEnemyNum(ref HashSet<InGameManager.Enemy> enemies, int groupId = -1)
    {
        enemies.Clear();

        for (int i = 0; i < cacheCharacters.Count; ++i)
        {
            Character pCharacter = cacheCharacters[i];
            if (pCharacter == null || !pCharacter.gameObject.activeSelf)
            {
                continue;
            }

            if (!InGameDefines.IsEnemyTeam(pCharacter.TeamID))
            {
                continue;
            }


            if (groupId != -1)
            {
                if (pCharacter.stageEnemyData == null)
                {
                    continue;
                }

                if (pCharacter.stageEnemyData.data.group != groupId)
                {
                    continue;
                }
            }

            if (pCharacter.IsDeadComplete())
            {
                continue;
            }

            if (pCharacter.stageEnemyData == null || pCharacter.stageEnemyData.data.excludeType == 1)
            {
                continue;
            }

            enemies.Add(pCharacter.stageEnemyData);
        }
    }

    // Use this when checking remaining enemy
    public int GetAliveEnemyNum(int groupId = -1)
    {
        int aliveCharaCount = 0;

        for (int i = 0; i < cacheCharacters.Count; ++i)
        {
            Character pCharacter = cacheCharacters[i];
            if (pCharacter == null || !pCharacter.gameObject.activeSelf)
            {
                continue;
            }

            if (!InGameDefines.IsEnemyTeam(pCharacter.TeamID))
            {
                continue;
            }


            if (groupId != -1)
            {
                if (pCharacter.stageEnemyData == null)
                {
                    continue;
                }

                if (pCharacter.stageEnemyData.data.group != groupId)
                {
                    continue;
                }
            }

            if (pCharacter.IsDeadComplete())
            {
                continue;
            }

            if (pCharacter.Hp <= 0)
            {
                continue;
            }

            // Characters without stage enemy data still count here, unlike in
            // GetEnemiesFromGroupForCheckEnemyNum.
            if (pCharacter.stageEnemyData != null && pCharacter.stageEnemyData.data.excludeType == 1)
            {
                continue;
            }

            ++aliveCharaCount;
        }
   
        // 違うステージの敵も参照しにいかないとだめ
        if (Singleton<InGameManager>.IsValid())
        {
            InGameManager.Stage pCurrentStage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
            for (int i = 0; i < pCurrentStage.enemies.Count; ++i)
            {
                InGameManager.Enemy pEnemy = pCurrentStage.enemies[i];
                if (!pEnemy.IsAlive)
                {
                    continue;
                }

                // Stage records whose appear value is 6, 7 or 8 are left out of the count.
                if (pEnemy.data.appear == 6 || pEnemy.data.appear == 7 || pEnemy.data.appear == 8)
                {
                    continue;
                }

                if (pEnemy.data.excludeType == 1)
                {
                    continue;
                }

                if (groupId != -1)
                {
                    if (groupId != pEnemy.data.group)
                    {
                        continue;
                    }
                }

                ++aliveCharaCount;
            }
        }

        return aliveCharaCount;
    }

    /// <summary>
    /// Returns the live characters list itself, not a copy.
    /// </summary>
    public List<Character> GetCharas(){
        return characters;
    }

    /// <summary>
    /// Builds a new list of the characters the predicate accepts, in list order; the predicate also
    /// receives null entries.
    /// </summary>
    public List<Character> GetCharas(System.Func<Character, bool> validater)
    {
        var result = new List<Character>();
        for (int i = 0; i < characters.Count; ++i)
        {
            Character character = characters[i];
            if (validater(character))
            {
                result.Add(character);
            }
        }

        return result;
    }

    /// <summary>
    /// This is optimized version, so result is added to list
    /// </summary>
    public void GetCharas(System.Func<Character, bool> validater, ref List<Character> list){
        for (int i = 0; i < characters.Count; ++i)
        {
            Character character = characters[i];
            if (validater(character))
            {
                list.Add(character);
            }
        }
    }

    /// <summary>
    /// Returns the first match in list order, or null when none match.
    /// </summary>
    public Character GetOneValidChara(System.Func<Character, bool> validater)
    {
        for (int i = 0; i < characters.Count; ++i)
        {
            Character character = characters[i];
            if (validater(character))
            {
                return character;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the three per-frame caches and rebuilds them at once, so queries later in the frame
    /// read this frame's data.
    /// </summary>
    void Update(){
        validCharas.Clear();
        enemies.Clear();
        userPlayers.Clear();

        GetValidCharas();
        GetEnemies();
        GetUserPlayers();
    }
    
    public List<Character> GetValidCharas()
    {
        if(validCharas.Count == 0)
        {
            // A character is valid when it is not null, not dead, its game object exists and is
            // active in the hierarchy, and it is not a ghost.
            GetCharas(chara => chara == null ? false : chara.IsDead() ? false : chara.gameObject == null ? false : chara.gameObject.activeInHierarchy ? chara.IsGhost ? false : true : false, ref validCharas);
        }
        return validCharas;
    }
    
    public List<Character> GetPlayers()
    {
        var characters = new List<Character>();

        if (!Singleton<InGameManager>.IsValid())
        {
            return characters;
        }

        var trumpCharacters = GetCharas(chara => chara == null ? false : chara is Player);
        return trumpCharacters;
    }
    
    public List<Character> GetDeadPlayers()
    {
        var characters = new List<Character>();

        if (!Singleton<InGameManager>.IsValid())
        {
            return characters;
        }

        // Selects Player characters that are active in the hierarchy, not alive and not enemies.
        var trumpCharacters = GetCharas(chara => chara == null ? false : chara.gameObject == null ? false : chara.gameObject.activeInHierarchy ? chara.IsAlive() ? false : !chara.IsEnemy() ? chara is Player : false : false);
        return trumpCharacters;
    }

    /// <summary>
    /// Per-frame cache of characters friendly to the user team; Update clears and rebuilds it.
    /// </summary>
    List<Character> userPlayers = new List<Character>();
    public List<Character> GetUserPlayers()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return userPlayers;
        }

        // Rebuilt only when empty; the relationship check is against the user team ID, not against
        // myChara.
        if(userPlayers.Count == 0){
            userPlayers = GetCharas(chara => chara == null ? false : StageObject.IsMatchedRerationShip(chara, Relationship.Type.Friend, InGameManager.GetUserTeamId(), false));
        }
        return userPlayers;
    }
    
    /// <summary>
    /// Keeps non-NPC user players that are alive and not in the predation-unable state. Outside
    /// co-op, slot 4 and the slots InGameManager reports as plural helpers are skipped.
    /// </summary>
    public List<Character> SearchAliveUserPlayers()
    {
        List<Character> list = new List<Character>();

        foreach (Character current in GetUserPlayers())
        {
            if (!current.IsNPC)
            {
                if (!Singleton<CoopManager>.I.IsCoop)
                {
                    Player player = current as Player;
                    if (player != null)
                    {
                        if (player.PlayerSlotNo == 4)
                        {
                            continue;
                        }
                        if (Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))
                        {
                            continue;
                        }
                    }
                }
                if (current.IsAlive())
                {
                    if (!current.IsPredactionUnableAct())
                    {
                        list.Add(current);
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Returns false as soon as one counted player can still act. When no player is counted, for
    /// example an empty list, it returns true. Outside co-op, slot 4 and plural helper slots are
    /// ignored; in co-op, standalone players are ignored, and so are other users' characters in
    /// single-player co-op.
    /// </summary>
    public bool IsAllPlayerPredationUnableAct()
    {
        foreach (Character current in GetUserPlayers())
        {
            if (current.IsNPC)
            {
                continue;
            }

            Player player = current as Player;
            if (!Singleton<CoopManager>.I.IsCoop)
            {
                if (player != null && (player.PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo)))
                {
                    continue;
                }
            }
            else
            {
                if (player != null && player.IsStandalone)
                {
                    continue;
                }
                if (Singleton<CoopManager>.I.IsSinglePlayer() && !Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo))
                {
                    continue;
                }
            }

            if (!current.IsPredactionUnableAct())
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Picks, among dead non-NPC players that are not in the predation-unable state, the one with
    /// the lowest slot number: dead players in slots 2 and 1 give slot 1. In co-op only this user's
    /// characters qualify; outside it, slot 4 and plural helpers are skipped. Returns null when
    /// none qualify.
    /// </summary>
    public Player GetReviveAblePlayer()
    {
        Player result = null;
        foreach (Character current in GetUserPlayers())
        {
            if (current.IsNPC)
            {
                continue;
            }

            Player player = current as Player;
            if (player == null)
            {
                continue;
            }
            if (!Singleton<CoopManager>.I.IsCoop && (player.PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo)))
            {
                continue;
            }
            if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo))
            {
                continue;
            }
            if (player.IsAlive())
            {
                continue;
            }
            if (player.IsPredactionUnableAct())
            {
                continue;
            }
            if (result == null || result.PlayerSlotNo > player.PlayerSlotNo)
            {
                result = player;
            }
        }
        return result;
    }

    /// <summary>
    /// Unlike the searches above, it keeps NPCs and checks only HP above zero rather than IsAlive;
    /// the slot 4 and plural helper exclusions again apply only outside co-op.
    /// </summary>
    public List<Character> SearchHpNotZeroPlayers()
    {
        List<Character> list = new List<Character>();

        foreach (Character current in GetUserPlayers())
        {
            if (!Singleton<CoopManager>.I.IsCoop)
            {
                Player player = current as Player;
                if (player != null)
                {
                    if (player.PlayerSlotNo == 4)
                    {
                        continue;
                    }
                    if (Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))
                    {
                        continue;
                    }
                }
            }
            if (current.Hp > 0)
            {
                list.Add(current);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns characters flagged IsUsing whose SummonsOwner is the given owner, excluding the
    /// owner itself. The owner defaults to myChara, and the result is empty when both are missing
    /// or InGameManager is invalid.
    /// </summary>
    public List<Character> GetUsingCharas(StageObject so = null)
    {
        var characList = new List<Character>();
        if (!Singleton<InGameManager>.IsValid())
        {
            return characList;
        }

        var usingOwnerChara = so as Character;
        if (usingOwnerChara == null)
        {
            usingOwnerChara = myChara;
        }

        if (usingOwnerChara == null)
        {
            return characList;
        }

        var retTrumpCharacters = GetCharas(chara => chara == null ? false : chara == usingOwnerChara ? false : chara.IsUsing ? chara.SummonsOwner != usingOwnerChara ? false : true : false);
        return retTrumpCharacters;
    }

    /// <summary>
    /// Get used characters whose gameObject is active in hierarchy.
    /// </summary>
    public List<Character> GetActiveUsingCharas(StageObject so = null)
    {
        var characList = new List<Character>();
        var usingCharas = GetUsingCharas(so);
        foreach (var item in usingCharas)
        {
            if (item.gameObject.activeInHierarchy)
            {
                characList.Add(item);
            }
        }
        return characList;
    }

    /// <summary>
    /// The friendship relation is judged from the given character, or from myChara when none is
    /// given; without either the result is empty.
    /// </summary>
    public List<Character> GetFriends(StageObject so = null)
    {
        var friends = new List<Character>();
        Character check = so as Character;
        if (check == null)
        {
            check = myChara;
        }

        if (!Singleton<InGameManager>.IsValid())
        {
            return friends;
        }

        if (check == null)
        {
            return friends;
        }

        friends = GetCharas(chara => chara == null ? false : check.IsMatchedRerationShip(chara, Relationship.Type.Friend));
        return friends;
    }

    /// <summary>
    /// Get friends whose gameObject is active in hierarchy.
    /// </summary>
    public List<Character> GetActiveFriends()
    {
        var friendList = new List<Character>();
        var friends = GetFriends();
        foreach(var item in friends)
        {
            if (item.gameObject.activeInHierarchy)
            {
                friendList.Add(item);
            }
        }
        return friendList;
    }
    
    /// <summary>
    /// Keeps living Player friends of myChara that are not in the predation-unable state. Outside
    /// co-op it skips slot 4 and plural helper slots.
    /// </summary>
    public List<Player> SearchAliveFriends()
    {
        List<Player> list = new List<Player>();

        foreach (var current in GetFriends())
        {
            var player = current as Player;
            if (player == null)
            {
                continue;
            }
            if (!player.IsAlive())
            {
                continue;
            }
            if (player.IsPredactionUnableAct())
            {
                continue;
            }
            if (!Singleton<CoopManager>.I.IsCoop && (player.PlayerSlotNo == 4 || Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo)))
            {
                continue;
            }
            list.Add(player);
        }
        return list;
    }
}
