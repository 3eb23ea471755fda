/*
 * Base for event-location windows: it keeps the location data, the area locations, and the event
 * and close callbacks handed to Open, for subclasses to use.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_EventLocationObject : MonoBehaviour {

    
    protected System.Action<int, List<SpecialLocationActionParam>> onEvent;

    
    protected System.Action onClose;

    protected LocationModel.Param item;

    protected List<UI_AreaLocation> areaLocations;

    
    public virtual void Open(LocationModel.Param item, List<UI_AreaLocation> areaLocations , System.Action<int, List<SpecialLocationActionParam>> onEvent, System.Action onClose)
    {
        // Subclasses call this first in their own Open, so these fields are set before they read
        // them.
        this.onEvent = onEvent;
        this.onClose = onClose;
        this.item = item;
        this.areaLocations = areaLocations;
    }
}
