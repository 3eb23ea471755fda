/*
 * Converts colors between RGB and HSV. All three HSV components stay in the range 0 to 1, and hue
 * is a fraction of the full circle rather than degrees.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

#region HSV カラーシステム

/// <summary>
/// 色相・彩度・明度構造体
/// </summary>
class ColorHSV
{
    public float H;
    public float S;
    public float V;

    // デフォルトコンストラクタ.
    public ColorHSV()
    {
        this.H = 0;
        this.S = 0;
        this.V = 0;
    }

    // コンストラクタ.
    public ColorHSV( float h, float s, float v )
    {
        // Inputs are clamped, so a hue of 1.2 is stored as 1, not wrapped.
        this.H = System.Math.Max( 0, System.Math.Min( 1, h ) );
        this.S = System.Math.Max( 0, System.Math.Min( 1, s ) );
        this.V = System.Math.Max( 0, System.Math.Min( 1, v ) );
    }
}

/// <summary>
/// RGB <-> HSV 変換クラス
/// 変換式 ( int形式でなくfloat形式) に基づくカラー変換クラス.
/// </summary>
class ColorConverter
{
    /// <summary>
    /// RGB -> HSV
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static ColorHSV RGB2HSV( Color color ){
        // Alpha is ignored; only r, g and b feed the conversion.
        float r = (float)color.r;
        float g = (float)color.g;
        float b = (float)color.b;

        float max = System.Math.Max( System.Math.Max( r, g ), b );
        float min = System.Math.Min( System.Math.Min( r, g ), b );

        float h = max - min;
        // For a gray input max equals min, so hue stays 0 and saturation comes out 0.
        if ( h > 0 )
        {
            if ( max == r ){
                h = (g - b) / h;
                if(h < 0){
                    h = h + 6;
                }
            }else if( max == g ){
                h = 2 + (b - r) / h;
            }else{
                h = 4 + (r - g) / h;
            }
        }

        // Dividing the 0..6 sector value by 6 normalizes hue, so pure blue (0, 0, 1) gives 4 / 6,
        // about 0.667.
        h /= 6;
        float s = max - min;
        if ( max != 0 ){
            s /= max;
        }
        float v = max;

        return new ColorHSV( h, s, v );
    }

    /// <summary>
    /// HSV -> RGB
    /// </summary>
    /// <param name="hsv"></param>
    /// <returns></returns>
    public static Color HSV2RGB(ColorHSV hsv)
    {
        Color color = new Color( 0, 0, 0, 1 );

        // A null input yields opaque black.
        if (null == hsv){
            return color;
        }
        float h = hsv.H;
        float s = hsv.S;
        float v = hsv.V;

        float r = v, g = v, b = v;
        if (s > 0){
            h *= 6;
            // i picks the sextant and f the position within it. An h of 1 gives i 6, which falls
            // to the default branch and matches hue 0. For h 0.5, s 1 and v 1, i is 3 and f is 0,
            // which gives cyan (0, 1, 1).
            int i = (int)h;
            float f = h - i;
            switch ((int)i){
                case 1: r *= 1 - s * f; b *= 1 - s; break;
                case 2: r *= 1 - s; b *= 1 - s * (1 - f); break;
                case 3: r *= 1 - s; g *= 1 - s * f; break;
                case 4: r *= 1 - s * (1 - f); g *= 1 - s; break;
                case 5: g *= 1 - s; b *= 1 - s * f; break;
                case 0:
                default: g *= 1 - s * (1 - f); b *= 1 - s; break;
            }
        }

        // The three-argument Color constructor sets alpha to 1.
        color = new Color(r, g, b);
        return color;
    }
};
#endregion HSV
