// A stand-in for ex2D's sprites (not ex2D's code): exPlane (a quad with an anchor and a size),
// exSprite (an atlas element on it) and exSpriteBorder (a nine-sliced one). There is no mesh to
// draw: each keeps the values that the game sets and reads back.
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public enum Anchor { TopLeft, TopCenter, TopRight, MidLeft, MidCenter, MidRight, BotLeft, BotCenter, BotRight }

	public Anchor anchor = Anchor.MidCenter;
	public Vector2 offset = Vector2.zero;
	public float width = 1f;
	public float height = 1f;
	public Camera renderCamera;
}

public class exSpriteBase : exPlane
{
	public Vector2 scale = Vector2.one;
	public Color color = Color.white;

	/// <summary>Rebuilds the drawn mesh from the changed values in ex2D; the stand-in draws no mesh,
	/// its values are in force at once, so there is nothing left to rebuild.</summary>
	public void Commit() { }
}

public class exSprite : exSpriteBase
{
	public exAtlas atlas;
	public int index = -1;

	/// <summary>Shows element <paramref name="index"/> of the atlas; with checkSize the sprite takes that element's size.</summary>
	public void SetSprite(exAtlas atlas, int index, bool checkSize = true)
	{
		this.atlas = atlas;
		this.index = index;
		if (checkSize && atlas != null && atlas.elements != null && index >= 0 && index < atlas.elements.Length && atlas.elements[index] != null)
		{
			width = atlas.elements[index].width;
			height = atlas.elements[index].height;
		}
	}
}

public class exSpriteBorder : exSpriteBase
{
	public exAtlas atlas;
	public int index = -1;
}
