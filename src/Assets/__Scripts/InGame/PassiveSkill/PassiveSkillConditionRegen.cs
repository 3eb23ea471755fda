/*
 * Heals a character at a fixed interval while its HP is on the configured side of a threshold, and
 * shows an effect while active. Each Update after Setup, and only while InGameManager exists,
 * Activate recomputes the on/off state and starts or stops the effect only when that state
 * changes. Process then heals, but only when the state is on and the character is not a puppet. It
 * counts down the interval with DeltaTime3D and issues one heal for each elapsed
 * description.interval. Disabling the component removes the effect and clears the state, so the
 * next Update re-detects the state and replays the effect.
 */
using UnityEngine;

public class PassiveSkillConditionRegen : PassiveSKillComponent
{
    [System.Serializable]
    public class Description
    {
        /// <summary>
        /// NULL, or any value other than LESS and GREATER, leaves the state off, so there is no
        /// effect and no healing.
        /// </summary>
        public ConditionType conditionkType;
        public float conditionRate = 0;
        public Refer.ValueType valueType;
        public int value = 0;
        public EffectManager.Effect effect = EffectManager.Effect.None;
        /// <summary>
        /// Time between heals, in the same units as TimeManager.DeltaTime3D.
        /// </summary>
        public float interval = 2.0f;
    }

    public enum ConditionType
    {
        NULL = 0,
        LESS,
        GREATER
    }

    private Character character = null;

    [SerializeField]
    private Description description = null;

    [SerializeField]
    private float interval = 0;

    [SerializeField]
    private bool effectEnable = false;

    public EffectController effectController { get; private set; }

    public bool isEnabled
    {
        get { return this.effectEnable; }
        private set { this.effectEnable = value; }
    }

    public bool isEffectEnabled
    {
        get
        {
            return (effectController != null) && !effectController.IsDestroyed;
        }
    }

    public void Setup(Character character, Description description)
    {
        this.character = character;
        this.description = description;
    }

    protected override void Update()
    {
        if (character == null)
        {
            return;
        }

        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        this.Activate();

        this.Process();
    }

    protected override void OnEnable()
    {

    }

    protected override void OnDisable()
    {
        StopEffect();

        this.isEnabled = false;
    }

    private void Activate()
    {
        bool enabled = false;
        float conditionHp = 0.0f; // 発動HP
        switch (this.description.conditionkType)
        {
            case ConditionType.LESS:
                {
                    // Example: MaxHp 1000 and conditionRate 0.3 give a threshold of 300, so LESS
                    // turns on at Hp 300 or below.
                    conditionHp = character.MaxHp * this.description.conditionRate;
                    if (this.character.Hp <= conditionHp)
                    { // 発動HP以下
                        enabled = true;
                    }
                }
                break;
            case ConditionType.GREATER:
                {
                    // With the same numbers, GREATER turns on at Hp 300 or above; both include the
                    // threshold itself.
                    conditionHp = character.MaxHp * this.description.conditionRate;
                    if (this.character.Hp >= conditionHp)
                    { // 発動HP以上
                        enabled = true;
                    }
                }
                break;
        }

        // 予約不能状態はオフ
        if (this.character.IsPredactionUnableAct())
        {
            enabled = false;
        }

        // Effect playback and stopping happen only on transitions, not every frame.
        if (this.isEnabled != enabled)
        {//変更があった時
            if (enabled)
            {
                this.PlayEffect();
            }
            else
            {
                this.StopEffect();
            }

            this.isEnabled = enabled;//変更時のみエフェクト再生やめた時にも保存を行うため
        }
    }

    private void Process()
    {
        if (this.isEnabled == false)
        {
            return;
        }

        // A puppet still shows the effect, because Activate already ran, but does not heal
        // locally.
        if (this.character.IsPuppet == true)
        {
            return;
        }

        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        this.interval -= deltaTime;

        // A loop rather than an if, so a long frame can give several heals. Example: 0.5 left,
        // interval 2, delta 5 gives -4.5, so heals occur at -4.5, -2.5 and -0.5, leaving 1.5.
        while (this.interval <= 0f)
        {
            int value = this.GetHealValue();

            HealData healDataProperty = new HealData(value, true, null, Refer.AttackTarget.Myself, false, false, true);
            this.character.Heal(healDataProperty);

            this.interval += this.description.interval;
        }
    }

    private int GetHealValue()
    {
        float healValue = 0f;

        switch (this.description.valueType)
        {
            case Refer.ValueType.Value:
                healValue = this.description.value;
                break;

            case Refer.ValueType.Rate:
                // Rate treats value as a percent of MaxHp: MaxHp 1000 and value 5 give 50. Any
                // other ValueType yields 0.
                healValue = this.character.MaxHp * (this.description.value / 100f);
                break;
        }

        return Util.Ftoi(healValue);
    }

    private void PlayEffect()
    {
        // None or a non-positive effect value skips creation.
        if ((int)this.description.effect > 0)
        {
            // Creates a new effect only if none is alive, so repeated calls do not stack effects.
            if ((this.effectController == null) || this.effectController.IsDestroyed)
            {
                Transform parent = this.character.transform;
                this.effectController = Singleton<EffectManager>.I.Create(this.description.effect, parent);
                if (this.effectController != null)
                {
                    this.effectController.Parent = this.character.GetTargetCursorTransform();
                    this.effectController.LocalPosition = Vector3.zero;
                    this.effectController.LocalScale = Vector3.one * this.character.GetRadius();
                    this.effectController.isDependScale = false;
                    this.effectController.isDependRotation = false;
                }
                // Runs after every creation attempt, even if Create returned null.
                CharacterEffect.SyncRegenEffect(this.character);
            }
        }
    }

    private void StopEffect()
    {
        if (this.effectController != null)
        {
            // Destroys through the manager only when the effect is managed and the manager still
            // exists; the reference is cleared in every case.
            if (this.effectController.isManaged && Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(this.effectController, true);
            }

            this.effectController = null;
        }
    }

}
