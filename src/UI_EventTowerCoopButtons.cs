/*
 * Button bar for tower co-op play. Open creates it under a parent and stores the area, and each
 * button forwards to UI_Area to join a random room, create a room or enter a search number.
 */
using UnityEngine;

public class UI_EventTowerCoopButtons : MonoBehaviour
{
    UI_Area m_area;

    public static UI_EventTowerCoopButtons Open(UI_Area _area, Transform _paretn)
    {
        var _ui = UI_Util.CreateUI<UI_EventTowerCoopButtons>(_paretn);
        _ui.m_area = _area;
        return _ui;
    }

    void Close()
    {
        Destroy(gameObject);
    }

    void OnButtonRandomMatch()
    {
        m_area.JoinRoomRandomQuest();
    }

    void OnButtonCreateRoom()
    {
        m_area.CreateCoopRoomWithDeckUpdate();
    }

    void OnButtonNumpad()
    {
        m_area.ChangePlaceSearchNum();
    }
}
