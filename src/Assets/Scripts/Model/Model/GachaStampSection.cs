/*
 * Represents one stamp slot, blank when img is empty and complete when isComp is positive.
 */
using UnityEngine;

public class GachaStampSection
{
	public int id;
	public int isComp;
	public int isNew;
	public string img;
	public string descKey;

	public bool IsBlank
	{
		get
		{
            return (string.IsNullOrEmpty( img ) );
		}
	}

	public bool IsComplete
	{
		get
		{
			return ( isComp > 0 );
		}
	}
}
