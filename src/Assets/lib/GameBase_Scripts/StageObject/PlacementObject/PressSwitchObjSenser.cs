/*
 * Press switch variant that turns on only when a placement object whose objectId is listed in the
 * quest's variable string enters or stays in its trigger. setParam fills the target list after the
 * base quest setup. Enter and stay share onEnterObj, while exit and Invalidate are emptied, so the
 * base class cannot turn it off again through Invalidate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

// プレス式スイッチ オブジェクト感知モード
public class PressSwitchObjSenser : PressSwitch
{

    // 感知対象PlacementObj
    protected List<int> target_object_list = new List<int>();

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        setParam();
    }

    // QuestVariableからパラメータ取得
    private void setParam()
    {
        // Clearing first keeps a repeated setup from piling up IDs.
        target_object_list.Clear();

        InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;

        if(po == null)
        {
            return;
        }

        if(po.generateData == null)
        {
            return;
        }

        string strVal = po.generateData.variable;
        if (string.IsNullOrEmpty(strVal))
        {
            return;
        }

        // TrgObj:id1:id2...
        string[] keyvals = strVal.Split('|');

        foreach (string keyval in keyvals)
        {
            if (string.IsNullOrEmpty(keyval))
            {
                continue;
            }
            string[] kv = keyval.Split(':');

            if (kv.Count() >= 2)
            {
                int id = 0;
                switch (kv[0])
                {
                    // 感知対象オブジェクトID
                    case "TrgObj":
                        // IDs are read from index DEF_TRGOBJ_OBJID onward and pieces that are not
                        // integers are skipped, so "TrgObj:12:x:34" adds 12 and 34 when that index
                        // is 1.
                        for (int i = (int)Refer.ParamFloorSwitchObjSenserForPlacementObjIdx.DEF_TRGOBJ_OBJID; i < kv.Count(); i++)
                        {
                            if (int.TryParse(kv[i], out id))
                            {
                                target_object_list.Add(id);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }


    protected override void Invalidate()
    {
    }

    protected override void OnTriggerExit(Collider collider)
    {
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        onEnterObj(collider);
    }

    protected override void OnTriggerStay(Collider collider)
    {
        onEnterObj(collider);
    }


    /// <summary>
    /// Unlike the base OnTriggerStay, this does not check press, and only StageObject-layer objects
    /// carrying a PlacementObject component can count.
    /// </summary>
    protected void onEnterObj(Collider collider)
    {
        if (!onSwitch)
        {
            GameObject obj = collider.gameObject;
            int layer = obj.layer;
            if (layer == LayerMask.NameToLayer("StageObject"))
            {
                PlacementObject po = obj.GetComponent<PlacementObject>();

                if (null != po && target_object_list.Contains(po.objectId))
                {
                    SwitchReaction(true);
                }
            }
        }
    }

}
