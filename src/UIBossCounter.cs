/*
 * Counts the living enemies whose stage data marks them as stage-AI bosses, recounting every
 * frame, and writes the result to currentCount and the label.
 */
using UnityEngine;

/// <summary>
/// バトル中のBOSSカウンタ
/// </summary>
public class BossCounter : TargetCounterBase
{
    [SerializeField]
    private UILabel label;

    public override UI_InGame.CounterType GetTargetType()
    {
        return UI_InGame.CounterType.Boss;
    }


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        int count = 0;
        var targets = Singleton<CharacterManager>.I.GetEnemies(false);
        // With no enemy list the previous count and label text stay as they were.
        if(targets == null)
        {
            return;
        }

        foreach(var character in targets)
        {
            // Enemies without stage data cannot be bosses and are skipped.
            if (character.stageEnemyData == null)
            {
                continue;
            }

            if(!character.stageEnemyData.data.IsStageAIBoss())
            {
                continue;
            }

            if(character.IsDead())
            {
                continue;
            }

            count++;
        }

        this.currentCount = count;
        this.label.text = count.ToString();
	}
}
