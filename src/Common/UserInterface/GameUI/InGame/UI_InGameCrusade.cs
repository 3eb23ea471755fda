/*
 * Keeps the crusade point total and its label in step. Setting Score writes the value to
 * InGameManager.CrusadePoint and shows it with thousands separators. Reading Score parses the
 * label back, so "12,345" gives 12345.
 */
using System.Globalization;
using UnityEngine;

public class UI_InGameCrusade : MonoBehaviour
{
    [SerializeField]
    private UILabel scoreLabel;

    public int Score
    {
        get
        {
            return int.Parse(scoreLabel.text, NumberStyles.Integer | NumberStyles.AllowThousands);
        }
        set
        {
            Singleton<InGameManager>.I.CrusadePoint = value;
            scoreLabel.text = string.Format("{0:#,0}", Singleton<InGameManager>.I.CrusadePoint);
        }
    }

    public GameObject scoreObj
    {
        get
        {
            return scoreLabel.gameObject;
        }
    }

    public void Init(int defaultScore = 0)
    {
        Score = defaultScore;
    }

    public void AddScore(int score)
    {
        Score = score;
    }
}
