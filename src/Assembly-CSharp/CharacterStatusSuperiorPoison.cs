/*
 * Superior poison variant of poison with its own effect id, status id and purple status color; it
 * reports that damage cuts are ignored.
 */
using UnityEngine;

public class CharacterStatusSuperiorPoison : CharacterStatusPoison
{
    public const int EFFECT_ID = 17630;
    public CharacterStatusSuperiorPoison() {}

    protected override int GetEffectId
    {
        get { return EFFECT_ID; }
    }

    protected override int GetStatusId
    {
        get { return (int)Refer.Status.SuperiorPoison; }
    }

    protected override Color GetStatusColor
    {
        get { return new Color(0.44705882f, 0.0f, 0.44705882f); }
    }

    protected override bool IsIgnoreDamageCut
    {
        get { return true; }
    }
}
