/*
 * Defines a passive item list's option area, built from a root, toggle and label and notified of
 * open, close, selection and toggle events.
 */
using UnityEngine;

/// <summary>
/// パッシブアイテムリストのオプション欄 (オプション無し / BGM など)
/// </summary>
public interface IUIPassiveSkillItemOption
{
    void Setup(GameObject root, UI_Toggle toggle, UILabel label, string passiveItemName);

    void OnOpen();

    void OnSelectItem(UI_PassiveItemListItem item);

    void OnDeselectItem();

    void OnToggleOption();

    void OnClose();
}
