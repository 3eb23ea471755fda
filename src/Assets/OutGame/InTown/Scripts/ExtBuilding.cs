/*
 * Loads the select-area, default, select and shadow shaders from Resources and caches the
 * transform before the base Awake runs; the default shader setup step is left empty.
 */
using UnityEngine;

public class ExtBuilding : Building
{
	protected override void Awake()
	{
		selectAreaShader = (Shader)Resources.Load("Building/Shaders/SelectArea");
		defaultBuildingShader = (Shader)Resources.Load("Building/Shaders/Building");
		selectBuildingShader = (Shader)Resources.Load("Building/Shaders/SelectBuilding");
		shadowBuildingShader = (Shader)Resources.Load("Building/Shaders/BuildingShadow");
		myTransform = base.transform;
		base.Awake();
	}

	public override void SetupDefaultShader()
	{
	}
}
