/*
 * After the base dialog sets up the body, stretches the body BoxCollider to the height of its
 * label, using the encoded-body label and collider when isEncoding is true.
 */
using UnityEngine;

public class UI_ScrollDialog : UI_Dialog
{
	[SerializeField] private BoxCollider bodyCollider    = null;
	[SerializeField] private BoxCollider bodyEncCollider = null;
	
	protected override void PostSetupBodySize(bool isEncoding)
	{
		if(isEncoding)
		{
			// Only y changes; x and z keep the collider's existing size.
			Vector3 bodyEncSize = bodyEncCollider.size;
			bodyEncSize.y       = m_LabelBodyEnc.height;
			bodyEncCollider.size= bodyEncSize;
		}
		else
		{
			Vector3 bodySize = bodyCollider.size;
			bodySize.y = m_LabelBody.height;
			bodyCollider.size = bodySize;
		}
	}
}
