/*
 * Makes a pressure switch that scans whoever steps on it and validates only if the first character
 * to arrive passes the ConditionalChecker. AddCharaFromCollider records that verdict while the
 * user list is empty. UpdateSwitchState enters the PRESSING state when someone steps onto an empty
 * switch, and once the FinishScan animation state is reached it calls Validate or Invalidate based
 * on that verdict. OnLogicChange then plays the valid or invalid sound and shows the matching line
 * dialog, but only after Start has finished. The placement's variable and talkEventName strings
 * select a sound suffix and the two messages, and GetPreloadPaths lists the same sound assets for
 * loading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// 設定ファイルを見て、条件を満たしていれば機能するスイッチ.
/// </summary>
public class ConditionalPushSwitch : PushSwitch
{
    /// <summary>
    /// User count from the previous update; a change from 0 to above 0 starts a scan.
    /// </summary>
    private int prevUserCount = 0;

    /// <summary>
    /// Per-instance names start from the base names and gain a suffix from an 'se:mode' entry.
    /// </summary>
    private string scanSEName = scanSENameBase;
    private string validSEName = validSENameBase;
    private string inValidSEName = inValidSENameBase;

    private static string scanSENameBase = "dl_sensor_scan";
    private static string validSENameBase = "dl_sensor_valid";
    private static string inValidSENameBase = "dl_sensor_invalid";

    /// <summary>
    /// Verdict for the first character to step on; later arrivals don't change it until the switch
    /// is empty again.
    /// </summary>
    private bool isValidPlayer = false;
    /// <summary>
    /// False during base Start, so OnLogicChange stays silent for logic changes made while loading.
    /// </summary>
    private bool isSetup = false;

    private string validMessage;
    private string inValidMessage;

    private ConditionalChecker conditionalChecker;

    public static List<string> GetPreloadPaths(InGameManager.PlacementObject data)
    {
        List<string> list = new List<string>();

        // The three unsuffixed sounds are always listed, whatever the placement says.
        list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}", scanSENameBase)));
        list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}", validSENameBase)));
        list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}", inValidSENameBase)));

        if (data != null && data.generateData != null)
        {
            string variable = data.generateData.variable;
            if (!string.IsNullOrEmpty(variable))
            {
                string[] settings = variable.Split('|');
                foreach (var setting in settings)
                {
                    // Entries are 'type:mode' separated by '|'. For example, 'se:b' adds
                    // dl_sensor_scan_b, dl_sensor_valid_b and dl_sensor_invalid_b alongside the
                    // base sounds.
                    string[] words = setting.Split(':');

                    string type = words[0];
                    string mode = words[1];
                    switch (type)
                    {
                        case "se":
                            list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", scanSENameBase, mode)));
                            list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", validSENameBase, mode)));
                            list.Add(AssetModel.Sound.GetAssetPath(string.Format("{0}_{1}", inValidSENameBase, mode)));
                            break;
                    }
                }
            }
        }

        return list;
    }

    protected override void Start()
    {
        isSetup = false;
        base.Start();
        // Reset so the first update with someone on the switch counts as a new arrival.
        this.prevUserCount = 0;
        isSetup = true;
    }

    /// <summary>
    /// クエストデータの設定.
    /// </summary>
    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);
        var placement = baseData as InGameManager.PlacementObject;
        // The checker is created even when placement is null, before the early return.
        this.conditionalChecker = new ConditionalChecker(placement);
        if (placement == null || placement.generateData == null)
        {
            return;
        }

        string variable = placement.generateData.variable;
        if (!string.IsNullOrEmpty(variable))
        {
            // Same format as in GetPreloadPaths; a later 'se' entry overrides an earlier one.
            string[] settings = variable.Split('|');
            foreach (var setting in settings)
            {
                string[] words = setting.Split(':');

                string type = words[0];
                string mode = words[1];
                switch (type)
                {
                    case "se":
                        scanSEName = string.Format("{0}_{1}", scanSENameBase, mode);
                        validSEName = string.Format("{0}_{1}", validSENameBase, mode);
                        inValidSEName = string.Format("{0}_{1}", inValidSENameBase, mode);
                        break;
                }
            }
        }

        // 成功メッセージ:失敗メッセージ
        if (!string.IsNullOrEmpty(placement.generateData.talkEventName))
        {
            // talkEventName holds 'valid:invalid'; for example, 'ok_msg:ng_msg' gives validMessage
            // ok_msg and inValidMessage ng_msg.
            string[] message = placement.generateData.talkEventName.Split(':');
            this.validMessage = message[0];
            this.inValidMessage = message[1];
        }
    }

    protected override void OnTriggerStay(Collider collider)
    {
        // Once valid, the switch ignores stays, so standing on it cannot restart a scan.
        if (IsValid)
        {
            return;
        }
        base.OnTriggerStay(collider);
    }

    protected override void AddCharaFromCollider(Collider collider)
    {
        // A MIRROR copy forwards the touch to the owner by packet and keeps no user of its own.
        if (CoopMode == CoopModeType.MIRROR)
        {
            SendOnTouchEventPacket(collider);
            return;
        }
        GameObject go = collider.gameObject;
        int i = go.layer;
        // Only CharacterPusher-layer colliders are handled, and the character is taken from their
        // CharacterPushListener.
        if (i == LayerMask.NameToLayer("CharacterPusher"))
        {
            CharacterPushListener characterPushListener = go.GetComponent<CharacterPushListener>();
            Character character = characterPushListener.parentChara;
            if (IgnoreChara(character))
            {
                return;
            }
            bool flag = usersOnMyself.Contains(character);
            // A character flagged for removal is dropped if it is listed and is never added.
            if (IsRemoveCharacter(character))
            {
                if (flag)
                {
                    RemoveCharaFromCollider(collider);
                }
                return;
            }
            if (flag)
            {
                return;
            }
            // Only the first arrival decides isValidPlayer; a non-Player character reaches the
            // checker as null.
            if (usersOnMyself.Count == 0)
            {
                var player = character as Player;
                isValidPlayer = this.conditionalChecker.IsValidPlayer(player);
            }
            usersOnMyself.Add(character);
        }
    }

    protected override void UpdateSwitchState()
    {
        // A scan starts only on the change from nobody to somebody: counts 0 then 1 start it, but
        // 1 then 2 do not. During a scan, the verdict is read once the animator's base layer is in
        // the FinishScan state.
        if (StateContext.CurrentState.GetID() != (int)SwitchBase.StateID.PRESSING)
        {
            // スキャン中ではない
            if (pushingCount > 0 && prevUserCount == 0)
            {
                // プレイヤーが上にいる
                // ⇒起動中アニメに変更
                Pressing();
            }
        }
        else if (this.fwk.GetCurrentAnimatorStateInfo(0).IsName("FinishScan"))
        {
            // スキャン中で、アニメが終わったところ
            if (isValidPlayer)
            {
                // 有効キャラが上にいた
                Validate();
            }
            else
            {
                // 無効
                Invalidate();
            }
        }

        // Ignored characters are cleared from the user list on every update, after the state
        // check.
        RemoveUserListFromIgnoreCharacter();

        // Saved after the checks so the next update compares against this one.
        this.prevUserCount = pushingCount;
    }

    /// <summary>
    /// 押下中状態に変更する.
    /// </summary>
    protected void Pressing()
    {
        // A MIRROR copy never starts a scan itself.
        if (CoopMode == CoopModeType.MIRROR)
        {
            return;
        }
        var nextState = new SwitchBaseStatePressing(this);
        StateContext.SetState(nextState);
    }

    /// <summary>
    /// Pressing plays the scan sound, which may carry the 'se' suffix.
    /// </summary>
    public override void OnPressed()
    {
        if (!string.IsNullOrEmpty(scanSEName))
        {
            Singleton<SoundManager>.I.PlaySplitSE(scanSEName);
        }
    }

    /// <summary>
    /// Feedback follows IsValid at the time of the change. Nothing plays during base Start because
    /// isSetup is still false then.
    /// </summary>
    protected override void OnLogicChange()
    {
        // 読み込み終わった後なら
        if (this.isSetup)
        {
            // 連動OKならば、
            if (IsValid)
            {
                if (!string.IsNullOrEmpty(validSEName))
                {
                    Singleton<SoundManager>.I.PlaySplitSE(validSEName);
                }

                if (!string.IsNullOrEmpty(validMessage))
                {
                    Singleton<UIManager>.I.CommonUI.OpenLineDialog(validMessage);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(inValidSEName))
                {
                    Singleton<SoundManager>.I.PlaySplitSE(inValidSEName);
                }

                if (!string.IsNullOrEmpty(inValidMessage))
                {
                    Singleton<UIManager>.I.CommonUI.OpenLineDialog(inValidMessage);
                }
            }
        }
    }

    /// <summary>
    /// Overridden empty; the result sounds come from OnLogicChange instead.
    /// </summary>
    protected override void ValidateSE()
    {
    }

    protected override void InvalidateSE()
    {
    }
}
