/*
 * Keeps one nullification flag per element and maps integer element values to those flags, for
 * reading through IsElementInValid and for setting through SetInvalid. SetInvalid only ever turns
 * a flag on. Reset clears all five flags, and Copy overwrites them from another instance.
 */
using System;

[Serializable]
public class ElementInvalid
{
    public bool IsFireInvalid;    // 火属性無効
    public bool IsWaterInvalid;   // 水属性無効
    public bool IsThunderInvalid; // 雷属性無効
    public bool IsDarkInvalid;    // 闇属性無効
    public bool IsLightInvalid;   // 光属性無効

    // return 引数で渡された属性が無効の場合はTrue
    public bool IsElementInValid( int element ) {
        // Any value that is not one of the five elements, such as 0, reports false rather than
        // failing.
        if ( element == (int)Refer.ElementType.Fire ) {
            return IsFireInvalid;
        }
        if ( element == (int)Refer.ElementType.Water ) {
            return IsWaterInvalid;
        }
        if ( element == (int)Refer.ElementType.Thunder ) {
            return IsThunderInvalid;
        }
        if ( element == (int)Refer.ElementType.Dark ) {
            return IsDarkInvalid;
        }
        if ( element == (int)Refer.ElementType.Light ) {
            return IsLightInvalid;
        }
        return false;
    }

    /// <summary>
    /// Copy
    /// </summary>
    /// <param name="_invalid"></param>
    public void Copy( ElementInvalid _invalid ) {
        // Copies every flag, so a flag set here but not in the source is cleared. A null source
        // throws NullReferenceException.
        IsFireInvalid    = _invalid.IsFireInvalid;   
        IsWaterInvalid   = _invalid.IsWaterInvalid;  
        IsThunderInvalid = _invalid.IsThunderInvalid;
        IsDarkInvalid    = _invalid.IsDarkInvalid;   
        IsLightInvalid   = _invalid.IsLightInvalid;  
    }

    /// <summary>
    /// 情報の初期化
    /// </summary>
    public void Reset() {
        this.IsFireInvalid    = false;
        this.IsWaterInvalid   = false;
        this.IsThunderInvalid = false;
        this.IsDarkInvalid    = false;
        this.IsLightInvalid   = false;
    }

    /// <summary>
    /// 引数でされた属性を無効化する
    /// </summary>
    /// <param name="element">対象属性.</param>
    public void SetInvalid( int element ){
        // Unknown element values are ignored, and a flag that is already set stays true.
        switch( element ){
        case (int)Refer.ElementType.Fire :
            IsFireInvalid = true;
            break;
        case (int)Refer.ElementType.Water :
            IsWaterInvalid = true;
            break;
        case (int)Refer.ElementType.Thunder :
            IsThunderInvalid = true;
            break;
        case (int)Refer.ElementType.Dark :
            IsDarkInvalid = true;
            break;
        case (int)Refer.ElementType.Light :
            IsLightInvalid = true;
            break;
        }
    }

}
