/*
 * Fills the three labels of one score bonus row from the text, value and point strings the caller
 * passes in.
 */
using UnityEngine;

public class UI_ResultAreaScoreBonusNode : MonoBehaviour 
{
	[SerializeField] private UILabel textLabel;
	[SerializeField] private UILabel valueLabel;
	[SerializeField] private UILabel pointLabel;

	public void Init( string text, string value, string point )
	{
		textLabel.text  = text; 
		valueLabel.text = value; 
		pointLabel.text = point; 
	}
}
