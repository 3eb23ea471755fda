/*
 * Runs per-frame target selection for the Character on the same GameObject and feeds damage into
 * its hate. Thinking stops early while thinking is disabled. Otherwise it resizes the sensor,
 * refreshes hate, lets ChoiceTarget pick a candidate according to the current TargetMode, and
 * passes it to UpdateTarget, which switches or drops the owner's target. The strategies are hate
 * ranking through a checker delegate or a composed HateFilter, nearest or frontmost search, a
 * front-plus-distance score with a stage raycast, and element and weapon scoring for Player
 * owners. Awake links owner first, and every later step dereferences it. Most virtual hooks are
 * empty here for subclasses to override.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControllerBase : MonoBehaviour
{
    /// <summary>
    /// One candidate entry for GetObjectFrontAndDistance, holding the object with its planar
    /// distance and selection score.
    /// </summary>
    public class TargetDistance
    {
        public StageObject obj;
        public float distance;
        public float score;

        public TargetDistance()
        {
        }

        /// <summary>
        /// Resets both values to negative infinity, which GetObjectFrontAndDistance and
        /// IsBlockedObject read as "not computed yet" and then fill in lazily.
        /// </summary>
        public void Init(StageObject obj)
        {
            this.obj = obj;
            distance = float.NegativeInfinity;
            score = float.NegativeInfinity;
        }
    }

    public enum Identity
    {
        User,
        AI,
        Network,
        Max,
        None = -1
    }

    /// <summary>
    /// ChoiceTarget maps each mode to a selection strategy; a mode with no case there, such as
    /// ActingActionSkill, falls to its default and yields no target.
    /// </summary>
    public enum TargetMode
    {
        Ignore,
        MaxHate,
        InsideHate,
        FrontEnemy,
        FrontFriend,
        FrontAndDistance,
        NearFriend,
        NearEnemy,
        NearEnemyCheckCatch,
        OwnerHandling,
        ActingActionSkill,
        AdvantageousEnemy,
        PlayerPriority,
        EnemyPriority
    }

    public Character owner;

    /// <summary>
    /// Set directly by the inspector, which bypasses the targetMode setter and so does not build
    /// the hate filter; ChoiceTarget builds it lazily for that reason.
    /// </summary>
    [SerializeField]
    private TargetMode m_targetMode = TargetMode.MaxHate;

    protected List<Character> friends = new List<Character>();

    [HideInInspector]
    public List<Character> insideCharacters = new List<Character>();

    [HideInInspector]
    public List<PlacementObject> insideObjects = new List<PlacementObject>();

    /// <summary>
    /// Scratch list for GetObjectFrontAndDistance, cleared at the start of each call and
    /// preallocated for 50 entries.
    /// </summary>
    private List<TargetDistance> temporaryTargets = new List<TargetDistance>(50);

    /// <summary>
    /// Filled by OnNotReachAttack before the owner starts moving toward the target.
    /// </summary>
    protected int nextSkillId;
    public bool isStopThinking;
    public bool isStopTargeting;
    /// <summary>
    /// Set by GetAdvantageousEnemy when every candidate absorbs the player's element, so it
    /// returned null even though enemies were present.
    /// </summary>
    protected bool isSelectAbsorptEnemy;
    /// <summary>
    /// Reset to -1 by UpdateTarget whenever the target is stopped or lost.
    /// </summary>
    protected int gambitRequestSkillId;
    
    // 優勢対象検出用
    private class AdvantageScore
    {
        public int score;	// 優先スコア
        public StageObject stgObj;			// Monster
    };

    /// <summary>
    /// Sentinel score meaning "this monster absorbs the attack element"; it is returned unchanged
    /// so that no further addition overflows it, and it also sorts last.
    /// </summary>
    private static readonly int ABSORPT_ELEMENT_SCORE = int.MaxValue;

    /// <summary>
    /// Created only by SetupFilter for PlayerPriority and EnemyPriority and reused after that
    /// through Clear.
    /// </summary>
    private HateFilter m_hateFilter;

    /// <summary>
    /// Three groups of predicates over a hate entry, combined by Evaluate; SetupFilter fills them
    /// for the priority modes.
    /// </summary>
    private class HateFilter
    {
        private List<System.Func<Character.HateWrapper, bool>> m_mustFilters = new List<System.Func<Character.HateWrapper, bool>>();
        private List<System.Func<Character.HateWrapper, bool>> m_andFilters = new List<System.Func<Character.HateWrapper, bool>>();
        private List<System.Func<Character.HateWrapper, bool>> m_orFilters = new List<System.Func<Character.HateWrapper, bool>>();
        public HateFilter()
        {
        }

        public void Clear()
        {
            m_mustFilters.Clear();
            m_andFilters.Clear();
            m_orFilters.Clear();
        }

        public void AddMustFilter(System.Func<Character.HateWrapper, bool> filter)
        {
            m_mustFilters.Add(filter);
        }

        public void AddAndFilter(System.Func<Character.HateWrapper, bool> filter)
        {
            m_andFilters.Add(filter);
        }

        public void AddOrFilter(System.Func<Character.HateWrapper, bool> filter)
        {
            m_orFilters.Add(filter);
        }

        /// <summary>
        /// Every must filter has to pass. Then any single or filter passing accepts the entry
        /// immediately and skips the and filters. Otherwise every and filter has to pass. With no
        /// or and no and filters, an entry that passes the must filters is accepted.
        /// </summary>
        public bool Evaluate(Character.HateWrapper pair)
        {
            for(int i = 0, max = Util.Size(m_mustFilters); i < max; ++i)
            {
                if(m_mustFilters[i].Invoke(pair) == false)
                {
                    return false;
                }
            }
            for(int i = 0, max = Util.Size(m_orFilters); i < max; ++i)
            {
                if(m_orFilters[i].Invoke(pair))
                {
                    return true;
                }
            }
            for(int i = 0, max = Util.Size(m_andFilters); i < max; ++i)
            {
                if (m_andFilters[i].Invoke(pair) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
    
    /// <summary>
    /// The setter rebuilds the filter before storing the mode, and assigning the same mode again
    /// does nothing; for modes other than the two priority modes SetupFilter changes nothing.
    /// </summary>
    public TargetMode targetMode
    {
        get
        {
            return m_targetMode;
        }
        set
        {
            if(m_targetMode == value)
            {
                return;
            }
            SetupFilter(value);
            m_targetMode = value;
        }
    }

    /// <summary>
    /// 操作権が不正になった場合に備えて、キャラクターの操作制御者がプレイヤーであるか判定する。
    /// ※CPU操作／LAN操作時もプレイヤーインスタンスが必要であるため、確認用
    /// </summary>
    public virtual Identity GetIdentity()
    {
        return Identity.None;
    }

    /// <summary>
    /// The base GetIdentity returns None, so this is false unless a subclass reports User.
    /// </summary>
    public bool IsUser()
    {
        return GetIdentity() == Identity.User;
    }

    public List<Character> Friends
    {
        get
        {
            return friends;
        }
    }

    protected virtual void Awake()
    {
        AttachOwner();
    }

    /// <summary>
    /// Needs a Character component on the same GameObject and sets its controller back to this
    /// instance, so owner and controller reference each other.
    /// </summary>
    public void AttachOwner()
    {
        owner = this.GetComponent<Character>();
        owner.controller = this;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
    }
    
    protected virtual void OnDisable()
    {
    }

    // AIをここで毎フレームチェックし、必要に応じて状態遷移したりActionCallしたりする．
    // 基本的に秒1回よりも高い更新頻度で想定している．
    // 高負荷なteamの計算は複数フレームかけてやること．
    public virtual bool Thinking()
    {
        if(IsDisableThinking())
        {
            return true;
        }
        // The sensor radius and the hate values are refreshed before ChoiceTarget so that sensor
        // and hate based selection see this frame's values. Returning false signals that a full
        // think pass ran, and true that it was skipped.
        UpdateSensorInside();
        UpdateHate();
        StageObject newTarget = ChoiceTarget();
        UpdateTarget(newTarget);
        return false;
    }

    // 動作不能検査
    public bool IsDisableThinking()
    {
        if(isStopThinking)
        {
            return true;
        }
        // The stage check runs only while a StageManager singleton exists; then thinking is
        // disabled unless the current state is the playing state and that state allows thinking.
        if(Singleton<StageManager>.IsValid())
        {
            StageManagerStatePlaying state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
            if(state == null)
            {
                return true;
            }
            if(state.IsThinkingValid() == false)
            {
                return true;
            }
        }
        if(owner.IsDisableThinking())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the sensor collider radius in sync with the owner's current sensor radius; it is
    /// skipped when the owner has no sensor area.
    /// </summary>
    protected virtual void UpdateSensorInside()
    {
        if(null != owner.SensorArea)
        {
            owner.SensorArea.radius = owner.GetSensorRadius();
        }
    }

    protected virtual void UpdateHate()
    {
        owner.UpdateHate();
    }

    /// <summary>
    /// Orders pairs by descending hate value; it never returns 0, so equal values compare as -1.
    /// </summary>
    private static int CompareKeyValuePair(KeyValuePair<StageObject, Hate> x, KeyValuePair<StageObject, Hate> y)
    {
        return x.Value.GetValue() < y.Value.GetValue() ? 1 : -1;
    }

    /// <summary>
    /// PLのステータスにより優劣をつけたスコアを計算
    /// </summary>
    public static int CalcAdvantageScore(Player pl, StageObject so)
    {
        // Lower scores are preferred by GetAdvantageousEnemy. A non-monster returns int.MinValue
        // and so sorts ahead of every monster.
        Monster mo = so as Monster;
        if (mo == null)
        {
            return int.MinValue;
        }
        // 属性判定
        int score = GetAdvantageElementScore(pl, mo);
        // A sentinel from the element check is returned before the weapon score is added, which
        // keeps it equal to int.MaxValue.
        if (score == ABSORPT_ELEMENT_SCORE)
        {
            return score;
        }
        // 対応ウェポン
        score += GetAdvantageWeaponScore(pl, mo);
        // ボスの種類により減算
        if (mo.IsBossMonster)
        {
            // The one-point decrease lets a boss win a tie against a non-boss with the same
            // element and weapon totals.
            score--;
        }
        return score;
    }

    /// <summary>
    /// Scores the player's base element first; the equipped card element can only turn the result
    /// into the absorb sentinel, while any other card result is discarded in favour of the base
    /// score.
    /// </summary>
    private static int GetAdvantageElementScore(Player pl, Monster mo)
    {
        MonsterTable.Data md = mo.GetMonsterData();
        if (md == null)
        {
            return 0;
        }
        Refer.ElementType element = pl.GetElement(null, false);
        bool isMajinMonster = (mo as Monster_MajinBase) != null;
        int score = GetAdvantageElementScoreAAA(element, md, isMajinMonster);
        if (score == ABSORPT_ELEMENT_SCORE)
        {
            return ABSORPT_ELEMENT_SCORE;
        }
        // 装備属性がある場合は、基本属性から変化する場合があるのでチェック
        if (pl.unit != null && pl.unit.Card != null)
        {
            Refer.ElementType eqElement = (Refer.ElementType)pl.unit.Card.elementType;
            if (eqElement != element)
            {
                int eqScore = GetAdvantageElementScoreAAA(eqElement, md, isMajinMonster);
                if (eqScore == ABSORPT_ELEMENT_SCORE)
                {
                    return ABSORPT_ELEMENT_SCORE;
                }
            }
        }
        return score;
    }

    /// <summary>
    /// Returns the sentinel when the monster data marks the element as absorbed, and otherwise the
    /// monster's block value for that element. Elements other than the five listed score 0.
    /// </summary>
    private static int GetAdvantageElementScoreAAA(Refer.ElementType checkElement, MonsterTable.Data md, bool isMajinMonster)
    {
        switch (checkElement)
        {
        case Refer.ElementType.Fire:
            // 吸収
            if (md.fireAbsorpt > 0)
            {
                return ABSORPT_ELEMENT_SCORE;
            }
            // For monsters deriving from Monster_MajinBase, one specific script number per element
            // is also treated as absorbing; Light has no such check.
            if (isMajinMonster)
            {
                int scriptNo = Monster.GetScriptNo(md.monsterId);
                if (scriptNo == 1014)
                {
                    return ABSORPT_ELEMENT_SCORE;
                }
            }
            return md.fireBlock;
        case Refer.ElementType.Water:
            // 吸収
            if (md.waterAbsorpt > 0)
            {
                return ABSORPT_ELEMENT_SCORE;
            }
            if (isMajinMonster)
            {
                int scriptNo = Monster.GetScriptNo(md.monsterId);
                if (scriptNo == 1030)
                {
                    return ABSORPT_ELEMENT_SCORE;
                }
            }
            return md.waterBlock;
        case Refer.ElementType.Thunder:
            // 吸収
            if (md.thunderAbsorpt > 0)
            {
                return ABSORPT_ELEMENT_SCORE;
            }
            if (isMajinMonster)
            {
                int scriptNo = Monster.GetScriptNo(md.monsterId);
                if (scriptNo == 1031)
                {
                    return ABSORPT_ELEMENT_SCORE;
                }
            }
            return md.thunderBlock;
        case Refer.ElementType.Dark:
            // 吸収
            if (md.blackAbsorpt > 0)
            {
                return ABSORPT_ELEMENT_SCORE;
            }
            if (isMajinMonster)
            {
                int scriptNo = Monster.GetScriptNo(md.monsterId);
                if (scriptNo == 1046)
                {
                    return ABSORPT_ELEMENT_SCORE;
                }
            }
            return md.darkBlock;
        case Refer.ElementType.Light:
            // 吸収
            if (md.whiteAbsorpt > 0)
            {
                return ABSORPT_ELEMENT_SCORE;
            }
            return md.lightBlock;
        default:
            return 0;
        }
    }

    /// <summary>
    /// Returns 0 when the player has no weapon or the monster has no data; otherwise returns the
    /// monster's guard value against the weapon's attribute.
    /// </summary>
    private static int GetAdvantageWeaponScore(Player pl, Monster mo)
    {
        Weapon wp = pl.EquipWeapon;
        if (wp == null)
        {
            return 0;
        }
        MonsterTable.Data md = mo.GetMonsterData();
        if (md == null)
        {
            return 0;
        }
        return mo.GetGuardValue(wp.WeaponAttribute);
    }

    /// <summary>
    /// Copies the valid-character list before filtering it by the sensor area and returns a new
    /// list of the characters inside.
    /// </summary>
    public List<Character> GetCharactersInsideSensor()
    {
        List<Character> result = new List<Character>(Singleton<CharacterManager>.I.GetValidCharas());
        List<Character> charactersInsideSensor = new List<Character>();
        foreach(Character current in result)
        {
            if(owner.SensorArea.IsInside(current))
            {
                charactersInsideSensor.Add(current);
            }
        }
        return charactersInsideSensor;
    }

    public virtual bool IsEnableLookTarget()
    {
        return true;
    }

    /// <summary>
    /// A Darkness status on the owner blocks selection, so ChoiceTarget returns null and
    /// UpdateTarget then drops any current target.
    /// </summary>
    protected virtual bool IsValidChoiceTarget()
    {
        if(null != owner.GetStatus(Refer.Status.Darkness))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns null without a sensor area, when the owner is dead, or when selection is blocked,
    /// and otherwise dispatches on m_targetMode.
    /// </summary>
    protected virtual StageObject ChoiceTarget()
    {
        if (owner.SensorArea == null)
        {
            return null;
        }
        if (owner.IsDead())
        {
            return null;
        }
        if(!IsValidChoiceTarget())
        {
            return null;
        }
        switch (m_targetMode)
        {
        case TargetMode.Ignore:
            return null;
        case TargetMode.MaxHate:
            return GetCharacterWithHighestHate(IsHaterCheck);
        case TargetMode.InsideHate:
            return GetCharacterWithHighestHate(IsHaterInsideCheck);
        case TargetMode.FrontEnemy:
            return GetObjectFront(true);
        case TargetMode.FrontFriend:
            return GetObjectFront(false);
        case TargetMode.FrontAndDistance:
            return GetObjectFrontAndDistance();
        case TargetMode.NearFriend:
            return GetObjectNear(false, false);
        case TargetMode.NearEnemy:
            return GetObjectNear(true, false);
        case TargetMode.NearEnemyCheckCatch:
            return GetObjectNear(true, false, true);
        case TargetMode.OwnerHandling:
            return owner.GetHandlingTargetObject();
        case TargetMode.AdvantageousEnemy:
            return GetAdvantageousEnemy();
        case TargetMode.PlayerPriority:
        case TargetMode.EnemyPriority:
            // Builds the filter on first use when the mode came from the inspector. If the filter
            // accepts nobody, the plain hate check is tried as a fallback.
            if(m_hateFilter == null)
            {
                SetupFilter(m_targetMode);
            }
            StageObject priorityTarget = GetCharacterWithHighestHate(m_hateFilter.Evaluate);
            if(priorityTarget == null)
            {
                priorityTarget = GetCharacterWithHighestHate(IsHaterCheck);
            }
            return priorityTarget;
        default:
            return null;
        }
    }

    /// <summary>
    /// Accepts a hate entry only if it is not a friend, not null, alive, active in the hierarchy,
    /// has positive hate, is neither stealthed nor mimicking toward the owner, and, for characters,
    /// is targetable.
    /// </summary>
    protected bool IsHaterCheck(Character.HateWrapper pair)
    {
        if(owner.IsMatchedRerationShip(pair.Key, Relationship.Type.Friend))
        {
            return false;
        }
        if (null == pair.Key)
        {
            return false;
        }
        if (pair.Key.IsDead())
        {
            return false;
        }
        if (!pair.Key.gameObject.activeInHierarchy)
        {
            return false;
        }
        if (pair.Value.GetValue() <= 0f)
        {
            return false;
        }
        if (pair.Key.IsStealth())
        {
            return false;
        }
        if (pair.Key.IsMimicry(owner))
        {
            return false;
        }
        Character character = pair.Key as Character;
        if (character != null && !character.IsTargetable)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same tests as IsHaterCheck without the friend and targetable checks, with the added rule
    /// that the object must be inside the owner's sensor area.
    /// </summary>
    private bool IsHaterInsideCheck(Character.HateWrapper pair)
    {
        if (null == pair.Key)
        {
            return false;
        }
        if (pair.Key.IsDead())
        {
            return false;
        }
        if (!pair.Key.gameObject.activeInHierarchy)
        {
            return false;
        }
        if (pair.Value.GetValue() <= 0f)
        {
            return false;
        }
        if (pair.Key.IsStealth())
        {
            return false;
        }
        if (pair.Key.IsMimicry(owner))
        {
            return false;
        }
        if(!owner.SensorArea.IsInside(pair.Key))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks the owner's hate map and keeps the best entry accepted by checker, then redirects the
    /// result to its scapegoat if it has one.
    /// </summary>
    protected StageObject GetCharacterWithHighestHate(System.Func<Character.HateWrapper, bool> checker)
    {
        float maxHate = float.NegativeInfinity;
        StageObject targetObject = null;
        float maxPublicDebuffTimer = 0f;

        foreach (Character.HateWrapper current in owner.HateMap)
        {
            if (!checker(current))
            {
                continue;
            }
            // Once a high-hate target is held, only other high-hate targets can replace it. A
            // chocolate-covered one wins if its status timer is at least the longest seen so far;
            // any other wins only if the held target is not chocolate-covered and its hate is
            // higher.
            if (targetObject != null && targetObject.IsHighHateTarget(owner))
            {
                if (current.Key.IsHighHateTarget(owner) == false)
                {
                    continue;
                }
                Character chr = current.Key as Character;
                if (chr != null && chr.IsChocolateCovered())
                {
                    CharacterStatus status = chr.GetStatus(Refer.Status.ChocolateCovered);
                    if (maxPublicDebuffTimer <= status.timer)
                    {
                        maxPublicDebuffTimer = status.timer;
                        maxHate = current.Value.GetValue();
                        targetObject = current.Key;
                        continue;
                    }
                }
                if (!targetObject.IsChocolateCovered() && current.Value.GetValue() > maxHate)
                {
                    maxHate = current.Value.GetValue();
                    targetObject = current.Key;
                }
                continue;
            }
            else
            {
                // The first high-hate target found replaces an ordinary one whatever the hate
                // values are, and its chocolate-covered timer, if any, becomes the bar for later
                // ones.
                if (current.Key.IsHighHateTarget(owner))
                {
                    Character chr = current.Key as Character;
                    if (chr != null && chr.IsChocolateCovered())
                    {
                        CharacterStatus status = chr.GetStatus(Refer.Status.ChocolateCovered);
                        maxPublicDebuffTimer = status.timer;
                    }
                    maxHate = current.Value.GetValue();
                    targetObject = current.Key;
                    continue;
                }
            }
            // On a tie the owner's current target is kept or taken, and otherwise the horizontally
            // nearer one wins. Example: A and B both at hate 10, neither the current target, with
            // B closer, so B is chosen.
            if (Mathf.Approximately(current.Value.GetValue(), maxHate))
            {
                if (targetObject == owner.TargetObject)
                {
                    continue;
                }
                if (current.Key == owner.TargetObject)
                {
                    targetObject = current.Key;
                }
                else
                {
                    Vector3 distSoA = targetObject.myTransform.position - owner.myTransform.position;
                    Vector3 distSoB = current.Key.myTransform.position - owner.myTransform.position;
                    if (distSoA.sqrMagnitude > distSoB.sqrMagnitude)
                    {
                        targetObject = current.Key;
                    }
                }
                continue;
            }
            if (current.Value.GetValue() > maxHate)
            {
                maxHate = current.Value.GetValue();
                targetObject = current.Key;
            }
        }
        // The scapegoat redirect is applied once, after the winner is chosen.
        if (targetObject != null && targetObject.ScapegoatObject != null)
        {
            targetObject = targetObject.ScapegoatObject;
        }
        return targetObject;
    }


    /// <summary>
    /// Notifies the owner first, then gathers candidates and returns the one nearest on the
    /// horizontal plane; ChoiceTarget always passes isTargetObject as false, so there only
    /// characters are considered.
    /// </summary>
    protected StageObject GetObjectNear(bool isEnemy, bool isTargetObject, bool isPredation = false)
    {
        owner.OnStartGetObjectNear();
        List<StageObject> targetableObjectsInside;
        if(isTargetObject)
        {
            targetableObjectsInside = owner.SensorArea.GetTargetableObjectsInside();
        }
        else
        {
            targetableObjectsInside = new List<StageObject>();
        }
        List<Character> charactersInsideSensorArea = owner.GetCharactersInsideSensorArea();
        foreach(Character current in charactersInsideSensorArea)
        {
            if(current.IsStealth() ||
               current.IsMimicry(owner))
            {
                continue;
            }
            if(isPredation && current.IsPredation())
            {
                continue;
            }
            // With isEnemy true this keeps characters from other teams, and with false it keeps
            // characters from the owner's own team.
            if(isEnemy == (current.TeamID != owner.TeamID))
            {
                targetableObjectsInside.Add(current);
            }
        }
        if(targetableObjectsInside.Count == 0)
        {
            return null;
        }
        if(targetableObjectsInside.Count == 1)
        {
            return targetableObjectsInside[0];
        }
        // The comparator ignores height and never returns 0, so the order between equally distant
        // candidates is not fixed.
        targetableObjectsInside.Sort((lhs, rhs) =>
            {
                Vector3 lhsDist = lhs.myTransform.position - owner.myTransform.position;
                lhsDist.y = 0f;
                Vector3 rhsDist = rhs.myTransform.position - owner.myTransform.position;
                rhsDist.y = 0f;
                return (lhsDist.sqrMagnitude < rhsDist.sqrMagnitude) ? -1 : 1;
            });
        return targetableObjectsInside[0];
    }


    /// <summary>
    /// Returns the candidate whose horizontal direction best matches the owner's forward vector,
    /// ignoring distance. Sensor targetable objects are always included, and characters are
    /// filtered by team as in GetObjectNear.
    /// </summary>
    protected StageObject GetObjectFront(bool isEnemy)
    {
        List<StageObject> targetableObjectsInside = owner.SensorArea.GetTargetableObjectsInside();
        List<Character> charactersInsideSensorArea = owner.GetCharactersInsideSensorArea();
        foreach(Character current in charactersInsideSensorArea)
        {
            if(current.IsStealth() || 
               current.IsMimicry(owner))
            {
                continue;
            }
            if(isEnemy == (current.TeamID != owner.TeamID))
            {
                targetableObjectsInside.Add(current);
            }
        }
        if(targetableObjectsInside.Count == 0)
        {
            return null;
        }
        if(targetableObjectsInside.Count == 1)
        {
            return targetableObjectsInside[0];
        }
        // Sorts by descending dot product: 1 means straight ahead and -1 directly behind.
        targetableObjectsInside.Sort((a2, b2) =>
        {
            Vector3 posA2 = a2.myTransform.position - owner.myTransform.position;
            posA2.y = 0f;
            Vector3 posB2 = b2.myTransform.position - owner.myTransform.position;
            posB2.y = 0f;
            float a3 = Vector3.Dot(owner.myTransform.forward, posA2.normalized);
            float b3 = Vector3.Dot(owner.myTransform.forward, posB2.normalized);
            if (a3 > b3)
            {
                return -1;
            }
            if (a3 < b3)
            {
                return 1;
            }
            return 0;
        });
        return targetableObjectsInside[0];
    }

    /// <summary>
    /// Candidates are the sensor's targetable objects plus targetable, visible characters on other
    /// teams. The lowest score that is not blocked by stage geometry wins, and a lone candidate
    /// skips scoring.
    /// </summary>
    public StageObject GetObjectFrontAndDistance()
    {
        temporaryTargets.Clear();
        List<StageObject> targetableObjectsInside = owner.SensorArea.GetTargetableObjectsInside();
        int i = 0;
        while(i < targetableObjectsInside.Count)
        {
            if(i >= temporaryTargets.Count)
            {
                temporaryTargets.Add(new TargetDistance());
            }
            temporaryTargets[i].Init(targetableObjectsInside[i]);
            i++;
        }
        List<Character> charactersInsideSensorArea = owner.GetCharactersInsideSensorArea();
        foreach(Character current in charactersInsideSensorArea)
        {
            if(!current.IsTargetable)
            {
                continue;
            }
            if(current.TeamID == owner.TeamID)
            {
                continue;
            }
            if(current.IsStealth() || 
               current.IsMimicry(owner))
            {
                continue;
            }
            if(i >= temporaryTargets.Count)
            {
                temporaryTargets.Add(new TargetDistance());
            }
            temporaryTargets[i].Init(current);
            i++;
        }
        // Count here equals the number of candidates gathered above, because the list was cleared
        // at the start.
        if(temporaryTargets.Count == 0)
        {
            return null;
        }
        if(temporaryTargets.Count == 1)
        {
            bool flag = IsBlockedObject(temporaryTargets[0]);
            return (!flag) ? temporaryTargets[0].obj : null;
        }
        float radius = owner.GetRadius();
        float sensorRadius = owner.GetSensorRadius();
        for(int j = 0; j < temporaryTargets.Count; j++)
        {
            TargetDistance targetDistance = temporaryTargets[j];
            if(float.IsNegativeInfinity(targetDistance.score))
            {
                Vector3 a2 = targetDistance.obj.myTransform.position - owner.myTransform.position;
                a2.y = 0f;
                // The angle term is 0 straight ahead, 0.5 to the side and 1 behind.
                float d = (Vector3.Dot(owner.myTransform.forward, a2.normalized) + 1f) * 0.5f;
                targetDistance.score = 1f - d;
                if(float.IsNegativeInfinity(targetDistance.distance))
                {
                    targetDistance.distance = a2.magnitude;
                }
                // The distance term is the gap between surfaces normalized by the usable sensor
                // range. Example: a target straight ahead at 5 m with both radii 0.5 and sensor
                // radius 10.5 scores 0 + 4/10 = 0.4, while one at the side at 2 m scores 0.5 + 0.1
                // = 0.6, so the front one wins before priority is added.
                targetDistance.score += (targetDistance.distance - targetDistance.obj.GetRadius() - radius) / (sensorRadius - radius);
                targetDistance.score += targetDistance.obj.GetPriorityScore();
                if(owner.TargetObject == targetDistance.obj)
                {
                    // Lowering the current target's score by 0.25 keeps it unless another
                    // candidate is clearly better, which avoids flipping between close scores.
                    targetDistance.score -= 0.25f;
                }
            }
        }
        // Ascending order by score; the comparator never returns 0.
        temporaryTargets.Sort((a, b) =>
        {
            float num = a.score - b.score;
            if(num < 0f)
            {
                return -1;
            }
            return 1;
        });
        // Tries candidates from best to worst and returns null only if every one is blocked.
        for(int k = 0; k < temporaryTargets.Count; k++)
        {
            if(!IsBlockedObject(temporaryTargets[k]))
            {
                return temporaryTargets[k].obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Fills in the planar distance if it has not been computed yet; that value is also the ray
    /// length.
    /// </summary>
    protected bool IsBlockedObject(TargetDistance target)
    {
        Vector3 vector = target.obj.transform.position - owner.transform.position;
        vector.y = 0f;
        if (float.IsNegativeInfinity(target.distance))
        {
            target.distance = vector.magnitude;
        }
        // Casts only against the Stage layer, from the owner's center along the horizontal
        // direction, so other characters never count as blockers.
        return Physics.Raycast(owner.GetCenterPosition(), vector, target.distance, 1 << LayerMask.NameToLayer("Stage"));
    }

    /// <summary>
    /// With isStopTargeting set, any current target is dropped and newTarget is ignored.
    /// </summary>
    protected virtual void UpdateTarget(StageObject newTarget)
    {
        StageObject currentTarget = owner.TargetObject;
        if(isStopTargeting)
        {
            if(null != currentTarget)
            {
                owner.LostTarget();
                gambitRequestSkillId = -1;
            }
            return;
        }
        // An owner that is in the MoveToTarget state is re-driven toward the new target, or set
        // idle when the new target is null, so it does not keep chasing the old one.
        if(currentTarget != newTarget)
        {
            owner.SetTargetObject(newTarget);
            if(owner.StateContext != null)
            {
                CharacterStateMoveToTarget characterStateMoveToTarget = owner.StateContext.CurrentState as CharacterStateMoveToTarget;
                if(characterStateMoveToTarget != null)
                {
                    if(newTarget != null)
                    {
                        owner.MoveToTargetForced(characterStateMoveToTarget);
                    }
                    else
                    {
                        owner.Idle(false);
                    }
                }
            }
        }
        // Clearing the target also cancels any pending gambit skill request.
        if(newTarget == null && currentTarget != null)
        {
            owner.LostTarget();
            gambitRequestSkillId = -1;
        }
    }

    /// <summary>
    /// Returns false when the owner is already moving to its target. Otherwise it picks the next
    /// skill, starts the move and faces the target, then returns true.
    /// </summary>
    public virtual bool OnNotReachAttack()
    {
        Character.StateID stateId = (Character.StateID)owner.StateContext.CurrentState.GetID();
        if(stateId == Character.StateID.MoveToTarget)
        {
            return false;
        }
        nextSkillId = GetNextSkillId();
        owner.MoveToTarget();
        owner.TargetRotate = owner.GetTargetObjectLookQuaternion();
        return true;
    }

    public virtual int GetNextSkillId()
    {

        return 0;
    }

    private bool Action(int skillId)
    {
        return !(null == owner.Skill(skillId));
    }

    /// <summary>
    /// The parameter shadows the nextSkillId field. Without a target the answer is false.
    /// </summary>
    public virtual bool IsEnableAction(bool is_attack, int nextSkillId)
    {
        if(null == owner.TargetObject)
        {
            return false;
        }

        // Reach is the target's weak point radius plus, for attacks, the skill range. Example:
        // weak point 1 and range 2 give radius 3, so the action is enabled while the planar
        // distance is under 3, which means distSqr under 9.
        float radius = 0f;
        radius += owner.TargetObject.GetWeakPointRadius();
        if(is_attack)
        {
            radius += GetActionableRadius(nextSkillId);
        }
        float distSqr = GetTargetDistanceSqr();

        return distSqr < radius * radius;
    }
    /// <summary>
    /// Height is zeroed, so only the horizontal distance counts.
    /// </summary>
    protected float GetTargetDistanceSqr()
    {
        Vector3 targetDistVec = owner.myTransform.position - owner.GetTargetPosition();
        targetDistVec.y = 0f;
        float distSqr = targetDistVec.sqrMagnitude;
        return distSqr;
    }

    public virtual void Dead()
    {
    }

    /// <summary>
    /// Adds to the existing list without clearing it, and skips the owner itself.
    /// </summary>
    public void SetFriends(List<Character> friends_)
    {
        foreach(Character current in friends_)
        {
            if(owner == current)
            {
                continue;
            }
            friends.Add(current);
        }
    }

    public virtual void SetLeaderCharacter(Character chara)
    {
    }

    public virtual Character GetLeaderCharacter()
    {
        return null;
    }

    /// <summary>
    /// Returns the skill's table range scaled by the owner's baseScale, and falls back to 1 when
    /// the id is not in the table or its entry is null.
    /// </summary>
    public virtual float GetActionableRadius(int next)
    {

        if (ActionSkillTable.Datas.ContainsKey(next))
        {
            ActionSkillTable.Data skill = ActionSkillTable.Datas[next];
            if (skill != null)
            {
                return ((float)skill.range) * owner.baseScale;

            }
        }
        return 1f;
    }

    /// <summary>
    /// PLを基準に有利とされる属性のモンスターを検出して返す
    /// </summary>
    protected StageObject GetAdvantageousEnemy() {
        Monster_2013.SubMonster sub_monster = null;
        // The flag is reset on every call, so it only describes the latest selection.
        isSelectAbsorptEnemy = false;
        List<StageObject> targetableObjectsInside = new List<StageObject>();
        List<Character> characterInsideSensorArea = owner.GetCharactersInsideSensorArea();
        // Skips stealthed, mimicking and non-hit-mode characters, and sub monsters that are not in
        // their default mode; only characters on other teams remain.
        foreach (Character character in characterInsideSensorArea) {
            if( character.IsStealth() ||
                character.IsMimicry(owner) ||
                !character.IsHitMode()) {
                continue;
            }
            sub_monster = character as Monster_2013.SubMonster;
            if( sub_monster != null &&
                sub_monster.ModeType != Monster_2013.SubMonster.eModeType.DEFAULT ) {
                continue;
            }
            if (character.TeamID != owner.TeamID) {
                targetableObjectsInside.Add(character);
            }
        }
        if (targetableObjectsInside.Count == 0) {
            return null;
        }
        // Scoring needs player stats, so a non-Player owner gets no target even when enemies are
        // present.
        Player pl = this.owner as Player;
        if(pl == null) {
            return null;
        }
        List<AdvantageScore> aryScore = new List<AdvantageScore>();
        for( int i=0; i< targetableObjectsInside.Count; ++i) {
            AdvantageScore score = new AdvantageScore();
            // Each score is computed from the candidate itself, so the distance sort below does
            // not change which entry the score sort puts first.
            score.score = CalcAdvantageScore(pl, targetableObjectsInside[i]);
            score.stgObj = targetableObjectsInside[i];
            aryScore.Add(score);
        }
        if( targetableObjectsInside.Count >= 2 ) {
            // 距離順ソート
            targetableObjectsInside.Sort((lhs, rhs) => {
                Vector3 lhsDist = lhs.myTransform.position - owner.myTransform.position;
                lhsDist.y = 0f;
                Vector3 rhsDist = rhs.myTransform.position - owner.myTransform.position;
                rhsDist.y = 0f;
                return (lhsDist.sqrMagnitude < rhsDist.sqrMagnitude) ? -1 : 1;
            });
            // スコア順ソート
            aryScore.Sort((a, b) => {
                // Ascending order, so the lowest score, that is the weakest block or guard, comes
                // first.
                if (a.score < b.score) {
                    return -1;
                }
                if (a.score > b.score) {
                    return 1;
                }
                return 0;
            });
        }
        // The sentinel sorts last, so finding it first means every candidate absorbs the player's
        // element.
        if( aryScore[0].score == ABSORPT_ELEMENT_SCORE ) {
            // このままリターンするとTARGET_MODEがIGNOREになるので、
            // それでは他を攻撃する機会を失うため
            isSelectAbsorptEnemy = true;
            return null;
        }
        return aryScore[0].stgObj;
    }

    /// <summary>
    /// Hate is added only when the attacker is a Character and the owner accepts hate from damage.
    /// </summary>
    public virtual void OnDamage(DamageData damage)
    {
        if(null == damage.Attacker)
        {
            return;
        }
        Character attacker = damage.Attacker as Character;
        if(null == attacker)
        {
            return;
        }
        if(!owner.IsAddHateOnDamage())
        {
            return;
        }
        // A hit that does no total damage still adds AddHatePlus + 1, so it is never ignored.
        if(damage.DamageValue + damage.ElementDamageValue <= 0)
        {
            float add = attacker.AddHatePlus + 1f;
            owner.AddHate(attacker, 0f, add);
        }
        else
        {
            // Example: 100 normal + 20 element damage, AddHateRatio 0.5 and AddHatePlus 3 give 3 +
            // 120 × 0.5 = 63 hate.
            float add = attacker.AddHatePlus + (((float)damage.DamageValue + (float)damage.ElementDamageValue) * attacker.AddHateRatio);
            owner.AddHate(attacker, 0f, add);
        }
    }

    public virtual void OnForceCharacterToIdle()
    {

    }

    public virtual void OnSetOnGround()
    {

    }

    public virtual void OnSetIntoGround()
    {

    }

    public virtual void OnIdle()
    {

    }

    public virtual void OnMessageTrriger(string message)
    {
    }

    public virtual void Death()
    {

    }

    public virtual void OnActionStart(ActionSkillTable.Data skill)
    {

    }

    public virtual void OnActionEnd(ActionSkillTable.Data endskill)
    {
    }


    public int GetAttackSkillID()
    {
        return owner.GetNormalAttackSkillId(0);
    }


    protected virtual void OnDestroy()
    {

    }

    /// <summary>
    /// The base version only reports to the owner that the skill action has finished.
    /// </summary>
    public virtual void OverStateActionArray(int skillId, float actionTimer)
    {

        owner.OnFinishAction(skillId);
    }


    public virtual bool UpdateRolling()
    {

        return false;
    }

    public virtual void MyLateUpdate()
    {

    }

    public virtual void OnStageIn(bool isFirstStage)
    {
    }

    /// <summary>
    /// Only the two priority modes build a filter; the list is cleared and refilled so that
    /// switching between them does not stack predicates.
    /// </summary>
    private void SetupFilter(TargetMode targetMode)
    {
        switch(targetMode)
        {
        case TargetMode.PlayerPriority:
        case TargetMode.EnemyPriority:
            if (m_hateFilter == null)
            {
                m_hateFilter = new HateFilter();
            }
            else
            {
                m_hateFilter.Clear();
            }
            // Every entry must first pass the same base test that the plain MaxHate mode uses.
            m_hateFilter.AddMustFilter(IsHaterCheck);
            m_hateFilter.AddOrFilter((pair) =>
            {
                return pair.Key.IsHighHateTarget(owner);
            });
            // High-hate targets and non-character objects that are not friends are accepted by the
            // or filters and skip the team test below.
            m_hateFilter.AddOrFilter((pair) =>
            {
                if (pair.Key is Character)
                {
                    return false;
                }
                if (owner.IsMatchedRerationShip(pair.Key, Relationship.Type.Friend))
                {
                    return false;
                }
                return true;
            });
            // Characters are then restricted to the user team for PlayerPriority and to non-user
            // teams for EnemyPriority.
            if (targetMode == TargetMode.PlayerPriority)
            {
                m_hateFilter.AddAndFilter((pair) =>
                {
                    return InGameDefines.IsUserTeam(pair.Key.TeamID);
                });
            }
            else
            {
                m_hateFilter.AddAndFilter((pair) =>
                {
                    return !InGameDefines.IsUserTeam(pair.Key.TeamID);
                });
            }
            break;
        }
    }
}
