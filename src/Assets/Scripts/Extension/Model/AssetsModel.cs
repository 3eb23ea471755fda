/*
 * Collects AssetModel entries under string keys in a dictionary that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;
public partial class AssetsModel : BaseModel{
	public Dictionary<string, AssetModel> results = new Dictionary<string, AssetModel>();
}
