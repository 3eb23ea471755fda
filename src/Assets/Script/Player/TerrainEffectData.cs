/// <summary>
/// Holds one terrain effect: the character that started it, its id, and a damage-up rate and a
/// damage-cut rate, each tied to one element. Setting or ending the effect also makes the
/// StageManager reapply the environment of the current map.
/// </summary>
public class TerrainEffectData
{
    public int PriorityId;

    public bool IsActive;

    public int TerrainEffectId { get { return terrainEffectId; } }
    
    private Character activateCharacter = null;

    private Refer.ElementType damageUpElement = Refer.ElementType.None;

    private float elementUpRate = 0f;

    private Refer.ElementType damageCutElement = Refer.ElementType.None;

    private float elementCutRate = 0f;

    private int terrainEffectId = -1;

    public void SetTerrainEffectData(Character owner, AttackTable.HitData hit)
    {
        // A different character taking over first ends the previous effect, so the earlier owner
        // can no longer end this one.
        if (activateCharacter != null && activateCharacter != owner)
        {
            EndTerrainEffect();
        }

        activateCharacter = owner;
        terrainEffectId = hit.num0;

        damageUpElement = (Refer.ElementType)hit.num1;
        // Percent values become fractions: 30 gives 0.3.
        elementUpRate = hit.Num2 / 100f;

        damageCutElement = (Refer.ElementType)hit.statVal1;
        elementCutRate = hit.statVal2 / 100f;
        IsActive = true;

        Singleton<StageManager>.I.SetEnvironmentEffect(StageManager.GetEnvironment(Singleton<StageManager>.I.CurrentStage.map));
    }

    public void EndStatus(Character chara)
    {
        // Only the character that started the effect can end it; calls for anyone else are
        // ignored.
        if (activateCharacter != chara)
        {
            return;
        }
        EndTerrainEffect();

    }

    private void EndTerrainEffect()
    {
        activateCharacter = null;
        terrainEffectId = -1;

        damageUpElement = Refer.ElementType.None;
        elementUpRate = 0f;

        damageCutElement = Refer.ElementType.None;
        elementCutRate = 0f;

        IsActive = false;


        Singleton<StageManager>.I.SetEnvironmentEffect(StageManager.GetEnvironment(Singleton<StageManager>.I.CurrentStage.map));
    }

    public float GetElementUpRate(Refer.ElementType type)
    {
        // None never matches, even though the stored element is reset to None when the effect
        // ends.
        if (type != Refer.ElementType.None && damageUpElement == type)
        {
            return elementUpRate;
        }
        return 0;
    }

    public float GetElementCutRate(Refer.ElementType type)
    {
        if (type != Refer.ElementType.None && damageCutElement == type)
        {
            return elementCutRate;
        }
        return 0;
    }



}
