/// <summary>
/// A countdown base class: Setup stores a duration in seconds and runs the OnSetup hook, and Update
/// subtracts elapsed time. IsFinished reports when the count reaches zero or below, and Reset
/// returns it to -1 and runs OnReset. Subclasses bind the hooks to a character or a player.
/// SkillCancelTimer switches the player's rolling skill cancel on and then reinitialises it.
/// StopCharacterTimer freezes other characters and input, and optionally the UI and damage, then
/// undoes it on reset. Callers drive Update themselves and must call Reset to undo what Setup did.
/// </summary>
public abstract class ActionTimer
{
    /// <summary>
    /// -1 makes a new or reset timer report finished straight away.
    /// </summary>
    protected float m_timer = -1;
    protected ActionTimer()
    {
    }

    public void Setup(float time)
    {
        m_timer = time;
        OnSetup();
    }

    protected virtual void OnSetup()
    {
    }

    public void Update(float deltaTime)
    {
        // There is no clamping: 0.5 seconds after frames of 0.3 and 0.3 becomes -0.1, which
        // IsFinished treats as done.
        m_timer -= deltaTime;
    }

    public bool IsFinished()
    {
        return m_timer <= 0;
    }

    public void Reset()
    {
        // OnReset runs even if Setup never did, so resetting an unused StopCharacterTimer still
        // re-enables control and UI.
        m_timer = -1;
        OnReset();
    }

    protected virtual void OnReset()
    {
    }
}

public class CharacterActionTimer : ActionTimer
{

    protected Character m_character;
    public CharacterActionTimer(Character character)
    {
        m_character = character;
    }
}


public class PlayerActionTimer : ActionTimer
{

    protected Player m_player;
    public PlayerActionTimer(Player player)
    {
        m_player = player;
    }
}

public class SkillCancelTimer : PlayerActionTimer {
    
    public SkillCancelTimer(Player player) : base(player) {
    }
    
    protected override void OnSetup() {
        m_player.actionSkillRollingCancel.isActive = true;
    }
    
    protected override void OnReset() {
        m_player.actionSkillRollingCancel.Init();
    }
}

public class StopCharacterTimer : CharacterActionTimer
{
    private bool m_IsHideUI = true;
    private bool m_IsNoDamage = true;
    /// <summary>
    /// Characters listed here are left untouched by both OnSetup and OnReset; the list only grows.
    /// </summary>
    private System.Collections.Generic.List<Character> m_notStopCharacters = new System.Collections.Generic.List<Character>();

    public StopCharacterTimer(Character character) : base(character)
    { }

    public StopCharacterTimer(Character character,bool isHideUI,bool isNoDamage)
        : base(character)
    {
        m_IsHideUI = isHideUI;
        m_IsNoDamage = isNoDamage;
    }
    
    public void AddNotStopCharacters(System.Collections.Generic.List<Character> _characters) {
        m_notStopCharacters.AddRange(_characters);
    }

    protected override void OnSetup()
    {
        // Every character except the owner is a candidate, and those in the exclusion list are
        // removed by reference match.
        var characters = Singleton<CharacterManager>.I.GetCharas(chara => chara != m_character);
        if (Util.Size(m_notStopCharacters) > 0)
        {
            characters = characters.FindAll(chara => m_notStopCharacters.FindIndex(o=>o == chara) == -1);            
        }

        if (m_IsHideUI)
        {
            Singleton<InGameManager>.I.CloseInGameUI();
        }
        // The virtual stick is disabled whether or not the UI is hidden.
        Singleton<InGameManager>.I.virtualStick.enabled = false;

        InGameUtility.SetCharacterAIEnable<ControllerBase>(characters, false);
        InGameUtility.SetUserControllEnable(false);

        if (m_IsNoDamage)
        {
            Singleton<InGameManager>.I.RequestAllNoDamage(true, m_character);
        }

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            Singleton<CoopManager>.I.IsEnableSelfKick = false;
        }
    }

    protected override void OnReset()
    {
        // The set is rebuilt here instead of reusing the one from OnSetup, so characters that
        // appeared since then are also re-enabled.
        var characters = Singleton<CharacterManager>.I.GetCharas(chara => chara != m_character);
        if (Util.Size(m_notStopCharacters) > 0)
        {
            characters = characters.FindAll(chara => m_notStopCharacters.FindIndex(o => o == chara) == -1);
        }

        if (m_IsHideUI)
        {
            Singleton<InGameManager>.I.ActiveInGameUI();
        }
        Singleton<InGameManager>.I.virtualStick.enabled = true;

        InGameUtility.SetCharacterAIEnable<ControllerBase>(characters, true);
        InGameUtility.SetUserControllEnable(true);

        if (m_IsNoDamage)
        {
            Singleton<InGameManager>.I.RequestAllNoDamage(false, m_character);
        }

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            Singleton<CoopManager>.I.IsEnableSelfKick = true;
        }
    }
}
