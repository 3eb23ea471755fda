/*
 * Defines the area interface: point tests for a stage object or a weak point, plus queries for
 * characters or stage objects inside, filtered by an optional owner/candidate predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AreaBase : MonoBehaviour
{
	public abstract bool IsInside(StageObject stageObject);

	public abstract bool IsInside(Character.ExtWeakPointInfo weakPoint);

	public abstract List<Character> GetCharactersInside(Func<StageObject, StageObject, bool> filter = null);

	public abstract void GetCharactersInside(ref List<Character> ret, Func<StageObject, StageObject, bool> filter);

	public abstract List<StageObject> GetStageObjectsInside(Func<StageObject, StageObject, bool> filter = null);
}
