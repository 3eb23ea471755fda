/*
 * Base class whose coroutines show reward popups one at a time. Each popup loads a dialog prefab,
 * parents it under this object at zero offset and unit scale, and moves it to the SystemGUI layer.
 * It then opens the dialog with a callback that sets a local flag, waits frame by frame until the
 * flag is set, and destroys the dialog. The accessory and ex-board versions look up each id in the
 * player's stock and skip ids that are not found. The stamp version shows one dialog per entry,
 * while the ornament version shows a single dialog for the whole list. Callers yield on these
 * coroutines so that each popup finishes before the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultGameTypeBase : MonoBehaviour
{
    protected IEnumerator ShowGetOrnament(List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> messageInfos)
    {
        var bClosed = false;

        var dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
        UI_ResultOpenBuildingDialog dialog = dialogObj.GetComponent<UI_ResultOpenBuildingDialog>();

        dialog.transform.parent = transform;
        dialog.transform.localPosition = Vector3.zero;
        dialog.transform.localScale = Vector3.one;
        // The lambda captures bClosed; the dialog's close callback sets it, which ends the wait
        // loop below.
        dialog.Open(messageInfos, () => bClosed = true);

        Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

        // Polls at the end of each frame; the dialog object is destroyed only after it reports
        // closing.
        while ( !bClosed )
            yield return new WaitForEndOfFrame();

        Destroy( dialogObj );
    }

    protected IEnumerator ShowGetAccessory(List<string> getAccessories)
    {
        foreach (string name in getAccessories)
        {
            AccessoryModel.Param accessory = null;
            // A linear search by uaId; the first match wins.
            foreach (AccessoryModel.Param temp in Singleton<GlobalDataManager>.I.m_Player.stockAccessories)
            {
                if (temp.uaId == name)
                {
                    accessory = temp;
                    break;
                }
            }

            // An id with no stock entry is skipped without showing a dialog.
            if ( accessory == null )
                continue;

            var bClosed = false;

            var dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAccessoryDialog")) as GameObject;
            UI_ResultAccessoryDialog dialog = dialogObj.GetComponent<UI_ResultAccessoryDialog>();

            dialog.transform.parent = transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;
            dialog.Open(accessory, () => bClosed = true);

            Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

            while ( !bClosed )
                yield return new WaitForEndOfFrame();

            Destroy( dialogObj );

            // Waits one more frame before the next accessory dialog is created.
            yield return 0;
        }
    }

    protected IEnumerator ShowGetExBoard(List<string> getFragments)
    {
        foreach (string name in getFragments)
        {
            ExBoardModel.Param exboard = null;
            // A linear search by ufId; the first match wins.
            foreach (ExBoardModel.Param temp in Singleton<GlobalDataManager>.I.m_Player.stockFragments)
            {
                if (temp.ufId == name)
                {
                    exboard = temp;
                    break;
                }
            }

            // A fragment id with no stock entry is skipped without showing a dialog.
            if ( exboard == null )
                continue;

            var bClosed = false;

            var dialogObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultExSoulBoardDialog")) as GameObject;
            UI_ResultExSoulBoardDialog dialog = dialogObj.GetComponent<UI_ResultExSoulBoardDialog>();

            dialog.transform.parent = transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;
            dialog.Open(exboard, () => bClosed = true);

            Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

            while ( !bClosed )
                yield return new WaitForEndOfFrame();

            Destroy( dialogObj );

            yield return 0;
        }
    }

    /// <summary>
    /// Stamps need no stock lookup. Setup runs before Open so the name is set and the image load
    /// has started before the dialog shows. The wait loop resumes every frame.
    /// </summary>
    protected IEnumerator ShowGetStamp(List<StampModel.StampReceiveParam> getStamps)
    {
        foreach (var getStamp in getStamps)
        {
            var bClosed = false;
            var dialogObj = Instantiate(Resources.Load("UI/Prefabs/Stamp/UI_ResultGetStamp")) as GameObject;
            var dialog = dialogObj.GetComponent<UI_ResultGetStamp>();

            dialog.transform.parent = transform;
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;
            dialog.Setup(getStamp);
            dialog.Open(() => bClosed = true);

            Util.SetLayerInChildren(dialogObj.transform, "SystemGUI");

            while (!bClosed)
                yield return 0;

            Destroy(dialogObj);

            yield return 0;
        }
    }
}
