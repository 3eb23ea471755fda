// A stand-in for the NGUI UI library (not NGUI itself): UIFont, a bitmap font asset labels print with.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] int mDefaultSize = 16;

	internal Material fontMaterial { get { return mMat; } }
	internal int defaultSize { get { return mDefaultSize; } }
}
