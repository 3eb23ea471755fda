/*
 * Plain data record pairing an action id with a button name and a slider-menu button type.
 */
using System;

public class PhotoStudioAction
{
    public Int32 actionId;

    public String buttonName;

    public UI_ChangeCostumeSliderMenuButton.Type buttonType;
}
