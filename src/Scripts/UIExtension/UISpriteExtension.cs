/*
 * Sets a UISprite's sprite by name only when its atlas holds that name, and can also resize the
 * sprite to the atlas entry's size.
 */
using UnityEngine;

public static class UISpriteExtension {
    // Spriteにセットする
    public static void SetSprite( this UISprite sprite, string spriteName, bool isResize=false )
    {
        UISpriteData data = sprite.atlas.GetSprite( spriteName );
        // An unknown name leaves the sprite unchanged.
        if( data == null ) {
            return;
        }
        sprite.spriteName = spriteName;
        if( isResize ) {
            sprite.width  = data.width;
            sprite.height = data.height;
        }
    }
}
