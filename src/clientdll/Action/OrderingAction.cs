/*
 * Holds one named, serializable action as a list of text messages, and either runs them against a
 * GameObject through Unity's SendMessage or scans them to list the assets they need. Each message
 * is split on single spaces: the first token is the method or command name and the rest are
 * arguments. A token holding {n} is a placeholder, resolved from the n-th runtime value, falling
 * back to the n-th Argument's default, and converted by that Argument's type. OnExec and
 * FindFunctionArgs resolve placeholders from a string array, while the asset collectors resolve
 * them from an Executer through GetStringArgs and TryGetIntArgs. Projectile weapon lookups, which
 * follow bullet references recursively, are shared by the effect, prefab and sound collectors.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class OrderingAction
{
    /// <summary>
    /// Describes the placeholder {n} for index n in the args list: type picks the conversion
    /// applied to the resolved text, and defaultValue is used when no runtime value is supplied.
    /// </summary>
    [System.Serializable]
    public class Argument
    {
        /// <summary>
        /// Selects how resolved text is converted: String passes it through, Bool, Int and Float
        /// parse it, and Vector3 parses three comma-separated floats such as "1,2.5,0". Max has no
        /// conversion case: OnExec and GetFunctionArgs pass null for it, and SendMessageArg1 sends
        /// the raw token text.
        /// </summary>
        public enum Type
        {
            String = 0 ,
            Bool,
            Int,
            Float,
            Vector3,
            Max,
        }

        public Type type;
        public string    text             = string.Empty;
        public string    defaultValue     = string.Empty;
    }

    /// <summary>
    /// Compared with Executer.name by each asset collector except GetProjectileWeapons; on a
    /// mismatch they return null or add nothing.
    /// </summary>
    [SerializeField] string           m_name     = string.Empty;
    /// <summary>
    /// One message per entry, run in list order. Entries are split on ' ', so two adjacent spaces
    /// produce an empty token that still counts as an argument.
    /// </summary>
    [SerializeField] List<string>     m_messageList = new List<string>();
    /// <summary>
    /// Indexed by the number inside a {n} placeholder. Every placeholder id used by OnExec or
    /// FindFunctionArgs must be a valid index here, because args[id] is read directly.
    /// </summary>
    [SerializeField][OrderingActionArguments]
    List<Argument>    args = new List<Argument>();

    /// <summary>
    /// Normalizes CRLF to LF and makes each line one message. An empty string gives a single empty
    /// message, and a trailing newline adds an empty last entry; m_name and args keep their field
    /// initializers.
    /// </summary>
    public OrderingAction(string message_list)
    {
        m_messageList = new List<string>(message_list.Replace("\r\n", "\n").Split('\n'));
    }
    
    public string name
    {
        get{ return m_name; }
        set{ m_name = value; }
    }

    public List<string> messageList
    {
        get{ return m_messageList; }
        set{ m_messageList = value; }
    }

    /// <summary>
    /// Replacing this list changes how every existing {n} placeholder in the messages resolves.
    /// </summary>
    public List<Argument> Args
    {
        get{ return args; }
        set{ args = value; }
    }

    /// <summary>
    /// Rebuilds the multi-line form the constructor accepts, e.g. ["Foo", "Bar 1"] becomes
    /// "Foo\nBar 1". Whether a newline follows an entry is decided by comparing its text with the
    /// text of the last entry.
    /// </summary>
    public string messageSingleString
    {
        get
        {
            string ret = string.Empty;

            foreach (string message in m_messageList)
            {
                ret += message;

                if (message != m_messageList[ m_messageList.Count - 1 ])
                {
                    ret += '\n';
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Sends each message to target in list order. A message with no arguments is sent bare, and
    /// one with a single argument goes through SendMessageArg1. Longer ones pass all converted
    /// arguments together as one object[] value, so the receiving method must take that array.
    /// </summary>
    public void OnExec(
        GameObject target,
        string[] event_args)
    {
        // A null target skips every message.
        if (target == null)
            return;

        for (int m = 0; m < m_messageList.Count; ++m)
        {
            string message = m_messageList[m];
            // Token 0 is the method name; tokens 1 onward are its arguments.
            string[] message_args = message.Split(' ');

            if (message_args.Length == 1)
            {
                // Uses Unity's default SendMessage options, which log an error when no component
                // on target has the method.
                target.SendMessage(message_args[0]);
            }
            else
            {
                int need_arg_n = message_args.Length - 1;
                if (need_arg_n == 1)
                {
                    // メッセージ引数が単一なので、できるだけObject Pollingをせずにメッセージを送る
                    SendMessageArg1(target, event_args, message_args[0], message_args[1]);
                }
                else
                {
                    // The capacity of 10 is only a sizing hint; more arguments still fit.
                    List<object> message_arg = new List<object>(10);

                    for (int i = 1; i <= need_arg_n; ++i)
                    {
                        string arg = message_args[i];

                        // Example: token "{1}" with event_args ["a", ""] finds an empty runtime
                        // value and uses args[1].defaultValue. With event_args of length 1 the
                        // index is out of range, and the default is used as well.
                        int id = GetFixArgID(arg);

                        // 不定の引数を探す場合
                        if (id != -1)
                        {
                            object o = null;
                            string event_arg = string.Empty;

                            if (id < event_args.Length)
                            {
                                event_arg = event_args[ id ];
                            }

                            if ( event_arg == string.Empty )
                            {
                                event_arg = args[ id ].defaultValue;
                            }

                            // Bool, Int, Float and Vector3 use Parse here, so malformed text
                            // throws, whereas SendMessageArg1 returns quietly for bad Int, Float
                            // and Vector3 text. Vector3 needs at least three comma-separated
                            // parts.
                            switch (args[id].type)
                            {
                                case Argument.Type.String:
                                    o = event_arg; break;
                                case Argument.Type.Bool:
                                    o = bool.Parse(event_arg); break;
                                case Argument.Type.Int:
                                    o = int.Parse(event_arg); break;
                                case Argument.Type.Float:
                                    o = float.Parse(event_arg); break;
                                case Argument.Type.Vector3:
                                    string[] vectorArgs = event_arg.Split(',');
                                    o = new Vector3(
                                        float.Parse(vectorArgs[0]),
                                        float.Parse(vectorArgs[1]),
                                        float.Parse(vectorArgs[2])
                                        );
                                    break;
                            }

                            message_arg.Add(o);
                        }
                        else
                        {    // 不定でない場合
                            // A literal token is passed as a string without conversion, so "5"
                            // arrives as the string "5".
                            message_arg.Add(arg);
                        }
                    }
                    target.SendMessage(
                        message_args[0],
                        message_arg.ToArray()
                        );
                }
            }
        }
    }

    /// <summary>
    /// Finds the first message whose method name equals functionName and returns its converted
    /// arguments through retArgs, resolving placeholders the same way as OnExec. retArgs must be
    /// non-null on entry, but GetFunctionArgs replaces it, so on return it points to a fresh list
    /// rather than the one passed in. After a failed search over a non-empty message list it is a
    /// fresh empty list.
    /// </summary>
    public bool FindFunctionArgs(string functionName, string[] event_args, ref List<object> retArgs)
    {
        if (retArgs == null)
        {
            return false;
        }

        for (int m = 0; m < m_messageList.Count; ++m)
        {
            string message = m_messageList[m];
            string[] message_args = message.Split(' ');
            retArgs.Clear();

            if (!GetFunctionArgs(functionName, message_args, event_args, ref retArgs))
            {
                continue;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Converts one split message into arguments if its first token equals functionName. The args
    /// parameter shadows the field, so Argument definitions are reached as this.args. ["Jump"]
    /// returns true with an empty list; ["Move", "{0}", "fast"] returns true with two entries.
    /// </summary>
    protected bool GetFunctionArgs(string functionName, string[] args, string[] event_args, ref List<object> functionArgs)
    {
        if (functionArgs == null)
        {
            return false;
        }

        int need_arg_n = args.Length;
        // Split always yields at least one element, so only a caller-built empty array ends here.
        if (0 >= need_arg_n)
        {
            return false;
        }

        // Replaces the caller's list before the name test, so even a mismatch leaves functionArgs
        // pointing at a new empty list.
        functionArgs = new List<object>(10);

        if (functionName != args[0])
        {
            return false;
        }
        if (1 >= need_arg_n)
        {
            return true;
        }
        // From here need_arg_n counts only the arguments after the name token.
        --need_arg_n;

        for (int i = 1; i <= need_arg_n; ++i)
        {
            string arg = args[i];

            int id = GetFixArgID(arg);
            // 不定の引数を探す場合
            if (id != -1)
            {
                object o = null;

                string event_arg = string.Empty;
                if (id < event_args.Length)
                {
                    event_arg = event_args[id];
                }

                if (event_arg == string.Empty)
                {
                    event_arg = this.args[id].defaultValue;
                }

                // Same conversion as OnExec; Parse failures throw instead of skipping the
                // argument.
                switch (this.args[id].type)
                {
                    case Argument.Type.String:
                        o = event_arg; break;
                    case Argument.Type.Bool:
                        o = bool.Parse(event_arg); break;
                    case Argument.Type.Int:
                        o = int.Parse(event_arg); break;
                    case Argument.Type.Float:
                        o = float.Parse(event_arg); break;
                    case Argument.Type.Vector3:
                        string[] messageArgs = event_arg.Split(',');
                        o = new Vector3(
                            float.Parse(messageArgs[0]),
                            float.Parse(messageArgs[1]),
                            float.Parse(messageArgs[2])
                            );
                        break;
                }

                functionArgs.Add(o);
            }
            else
            {    // 不定でない場合
                functionArgs.Add(arg);
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the integer between the first '{' and the first '}' of a token, or -1 when there is
    /// no '{' or the text inside does not parse. "{2}" gives 2, "pos{0}" gives 0, "{x}" and "{}"
    /// give -1, and "{-1}" also gives -1, the same as a literal. A token with '{' must contain a
    /// '}' after it, since the Substring length is computed from that position.
    /// </summary>
    int GetFixArgID(string arg)
    {
        int leftBraketIndex = arg.IndexOf('{');
        if (leftBraketIndex >= 0)
        {
            int res = -1;
            if (int.TryParse(arg.Substring(leftBraketIndex + 1, arg.IndexOf('}') - (leftBraketIndex + 1)), out res))
            {
                return res;
            }
        }
        return -1;
    }

    /// <summary>
    /// Sends one argument with the single-value SendMessage overload, passing the converted value
    /// directly instead of building an argument list. For Int, Float and Vector3, text that does
    /// not parse returns without sending anything; Bool uses bool.Parse. A literal token, or a
    /// placeholder of type Max, is sent as the raw token string.
    /// </summary>
    void SendMessageArg1(
        GameObject target,
        string[] eventArgs,
        string msg,
        string arg)
    {
        int id = GetFixArgID(arg);

        if (id != -1)
        {
            // Same fallback as OnExec: a missing or empty runtime value is replaced by the
            // Argument's default.
            string eventArg = id < eventArgs.Length ? eventArgs[id] : string.Empty;

            if ( eventArg == string.Empty )
            {
                eventArg = args[id].defaultValue;
            }

            switch (args[id].type)
            {
                case Argument.Type.String:
                    target.SendMessage(msg, eventArg);
                    return;
                case Argument.Type.Bool:
                    target.SendMessage(msg, bool.Parse(eventArg));
                    return;
                case Argument.Type.Int:
                    {
                        int result = 0;
                        if (int.TryParse(eventArg, out result) == false)
                        {
                            return;
                        }
                        else
                        {
                            target.SendMessage(msg, result);
                        }
                    }
                    return;
                case Argument.Type.Float:
                    {
                        float result = 0.0f;
                        if (float.TryParse(eventArg, out result) == false)
                        {
                            return;
                        }
                        else
                        {
                            target.SendMessage(msg, result);
                        }
                    }
                    return;
                case Argument.Type.Vector3:
                    string[] messageArgs = eventArg.Split(',');
                    // "1,2,3" sends Vector3(1, 2, 3); "1,2" or "1,2,3,4" sends nothing.
                    if ( messageArgs.Length != 3 )
                    {
                        return;
                    }
                    float x = 0.0f;
                    float y = 0.0f;
                    float z = 0.0f;
                    if (float.TryParse(messageArgs[0], out x) == false)
                    {
                        return;
                    }
                    if (float.TryParse(messageArgs[1], out y) == false)
                    {
                        return;
                    }
                    if (float.TryParse(messageArgs[2], out z) == false)
                    {
                        return;
                    }
                    target.SendMessage(msg, new Vector3(x, y, z));
                    return;
            }
        }
        // Reached for non-placeholder tokens and for any type without a case above.
        target.SendMessage(msg, arg);
    }

	/// <summary>
	/// Collects the effect IDs referenced by this action's messages, resolving placeholders from
	/// exec. Each message is matched by exact command or by name prefix in chain order. A longer
	/// name that shares a prefix gets its own branch only if it is tested before the shorter one,
	/// as PlayEffectByConditions, PlayEffectAtReservePlayer and PlayEffectInsideArea are before
	/// PlayEffect. Duplicates are kept.
	/// </summary>
	public List<int> GetEffectIds(OrderingActionTable.Executer exec)
	{
		// Returns null rather than an empty list on a name mismatch, so callers must tell the two
		// apart.
		if (name != exec.name )	return null;

		List<int> ret = new List<int>();

		foreach(string message in messageList)
		{
			string[] args = message.Split(' ');

			if (args.Length == 0)		continue;

			// An empty message becomes the command "" and matches no branch, adding nothing.
			string command = args[0];

            if (command == "SkipCurrentAction")
            {
                int skipActionType = 0;
                if (args.Length >= (1 + 1) &&
                    TryGetIntArgs(exec, args[1], out skipActionType) &&
                    skipActionType == 13)
                {
                    ret.Add(15630);
                }
            }
			else if (message.StartsWith("CreateCatchPos") ||
                     message.StartsWith("BreakGuard"))
			{
				int effectId = 0;
				
				// (1 + 1) means the command token plus one argument.
				if (args.Length >= (1 + 1) &&
					TryGetIntArgs(exec, args[1], out effectId))
				{
					ret.Add( effectId );
				}
			}
            else if (message.StartsWith("PlayEffectAtReservePlayer"))
            {
                int effectId 	= 0;
                // The message must have more than three tokens for its third token to be read as
                // the ID.
                if (args.Length > (1 + 2) &&
                    TryGetIntArgs(exec, args[2], out effectId) && 
                    effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
			else if (message.StartsWith("PlayEffectInsideArea"))
			{
				int effectId = 0;
				
				if (args.Length >= (1 + 1) &&
					TryGetIntArgs(exec, args[1], out effectId))
				{
					ret.Add( effectId );
				}
			}
            else if (command == "PlayEffectByConditions")
            {
                // Token 2 resolves to a '|'-separated list, and each entry that parses is added
                // with no positivity check: "10|x|20" adds 10 and 20. The message needs at least
                // three tokens.
                string effectIds;
                GetStringArgs(exec, args[2], out effectIds);
                string[] effectIdList = effectIds.Split('|');
                int effectId;
                foreach (string effectIdStr in effectIdList)
                {
                    if (int.TryParse(effectIdStr, out effectId))
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (message.StartsWith("PlayEffect"))
			{
				int effectId = 0;
				
				if (args.Length >= (1 + 1) &&
					TryGetIntArgs(exec, args[1], out effectId))
				{
					ret.Add( effectId );
				}
			}
			else if (message.StartsWith("PlayEffectAction"))
            {
                int effectId = 0;

                if (args.Length >= (1 + 1) &&
                    TryGetIntArgs(exec, args[1], out effectId))
                {
                    ret.Add(effectId);
                }
            }
			else if (message.StartsWith("PlayEffectActionOfCharge"))
			{
				int effectId = 0;
				
				if (args.Length >= (1 + 1) &&
					TryGetIntArgs(exec, args[1], out effectId))
				{
					ret.Add( effectId );
				}
			}
			else if (message.StartsWith("PlayEffectActionOfCondition"))
			{
				int effectId = 0;

				if (args.Length >= (1 + 1) &&
					TryGetIntArgs(exec, args[1], out effectId))
				{
					ret.Add( effectId );
				}
			}
			else if (message.StartsWith("LockonAttack"))
			{
				int effectId = 0;
				
				// Needs at least three tokens and, unlike most branches, accepts an ID of 0.
				if (args.Length >= (1 + 2) &&
					TryGetIntArgs(exec, args[1], out effectId) && 
                    effectId >= 0)
				{
					ret.Add( effectId );
				}
			}
            else if (message.StartsWith("SetupChargeAttackSkill"))
            {
                int num;
                int baseEffectId;
                // Adds num - 1 consecutive IDs starting at the ID in token 5, stopping at the
                // first non-positive one. For example, num 4 and base 100 add 100, 101 and 102,
                // while num 1 or less adds none. GetSeNameList derives sound names from the same
                // tokens.
                if (args.Length > 5 &&
                    TryGetIntArgs(exec, args[1], out num) &&
                    TryGetIntArgs(exec, args[5], out baseEffectId))
                {
                    for (int i = 0; i < num-1; ++i)
                    {
                        if (baseEffectId + i <= 0)
                        {
                            break;
                        }
                        ret.Add(baseEffectId + i);
                    }
                }
            }
            else if (message.StartsWith("ChargeAttackSkillPlay"))
            {
                // Needs at least seven tokens. The entry count of the comma-separated list in
                // token 2 sets how many consecutive IDs follow token 1's ID: "a,b,c" with 200 adds
                // 200, 201 and 202, and an empty list still counts as one entry. Token 5 then adds
                // one more ID if positive.
                if (args.Length > 6)
                {
                    int effectId;
                    string seList;
                    GetStringArgs(exec, args[2], out seList);
                    int seCount = seList.Split(',').Length;
                    if (TryGetIntArgs(exec, args[1], out effectId))
                    {
                        for (int i =0 ;i < seCount ; ++i)
                        {
                            if (effectId + i <= 0)
                            {
                                break;
                            }
                            ret.Add(effectId + i);
                        }
                    }
                    if (TryGetIntArgs(exec, args[5], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (message.StartsWith("PlayReservePlayerEffect"))
            {
                int effectId;
                if (args.Length > 3 &&
                    TryGetIntArgs(exec, args[2], out effectId) &&
                    effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
			else if (message.StartsWith("DrawLineAttack"))
			{
				int effectId;
				// Token 4 is read by fixed index, so the message needs at least five tokens. Its
				// projectile weapon in token 2 is collected separately below.
				if (TryGetIntArgs(exec, args[4], out effectId) && effectId > 0)
				{
					ret.Add( effectId );
				}
			}
            else if (message.StartsWith("AngryWithParam"))
            {
                int effectId;
                if (TryGetIntArgs(exec, args[2], out effectId) && effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
            else if (message.StartsWith("AttackInsideAreaMulti"))
            {
                string effectIds;
                GetStringArgs(exec, args[3], out effectIds);
                // Token 3 resolves to a comma-separated list, and only entries that parse to a
                // positive number are added: "5,0,7" adds 5 and 7.
                string[] effectIdList = effectIds.Split(',');
                int effectId = 0;
                for (int i = 0; i < effectIdList.Length; ++i)
                {
                    if (int.TryParse(effectIdList[i], out effectId) &&
                        effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (message.StartsWith("TapAreaAttack"))
            {
                if (args.Length > 5)
                {
                    int effectId = -1;
                    // Reads tokens 5 through 8, adding each one that resolves to a positive
                    // number.
                    for (int i = 0; i < 4; ++i)
                    {
                        if (TryGetIntArgs(exec, args[5 + i], out effectId) &&
                            effectId > 0)
                        {
                            ret.Add(effectId);
                        }
                    }
                }
            }
            else if (command == "OnTriggerActionToCharacterStatus")
            {
                int effectId;
                // Needs at least four tokens; the ID is token 3.
                if (TryGetIntArgs(exec, args[3], out effectId) &&
                    effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
            else if (command == "SetupForceMovePolayerOrdering")
            {
                if (args.Length > 4)
                {
                    int effectId = -1;
                    if (TryGetIntArgs(exec, args[4], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (command == "PlayBurstDrive")
            {
                int effectId = 0;
                // Tokens 1 and 2 are separate IDs, each added when positive; the message needs at
                // least three tokens.
                if (TryGetIntArgs(exec, args[1], out effectId) && effectId > 0)
                {
                    ret.Add(effectId);
                }
                if (TryGetIntArgs(exec, args[2], out effectId) && effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
            else if (command == "PopEnemyRandomPositionOrdering")
            {
                int effectId = -1;
                if (TryGetIntArgs(exec, args[3], out effectId) && effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
            else if(command == "PopEnemyDependHPRateRandomOrdering")
            {
                // Requires at least five tokens, though the ID comes from token 3.
                if (args.Length > 4)
                {
                    int effectId = -1;
                    if (TryGetIntArgs(exec, args[3], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (command == "PopEnemyRandomPositionXZ")
            {
                int effectId = -1;
                if (TryGetIntArgs(exec, args[2], out effectId) && effectId > 0)
                {
                    ret.Add(effectId);
                }
            }
            else if (command == "Shoot")
            {
                // Token 14 holds an effect ID. Shoot's projectile weapon in token 2 is handled by
                // GetProjectileWeapons below.
                if (args.Length > 14)
                {
                    int effectId = -1;
                    if (TryGetIntArgs(exec, args[14], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (command == "ChangeBlockType")
            {
                int blockType = 0;
                // Only block type 9 contributes, and it adds a fixed ID instead of one read from
                // the message.
                if (TryGetIntArgs(exec, args[1], out blockType) && blockType == 9)
                {
                    ret.Add(14281);
                }
            }
            else if (command == "SetSkillCancelTime")
            {
                if (args.Length > 2)
                {
                    int effectId = -1;
                    if (TryGetIntArgs(exec, args[2], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                }
            }
            else if (command == "CreateHoldArea")
            {
                if (args.Length > 5)
                {
                    int effectId = -1;
                    // Tokens 4 and 5 are each added when positive.
                    if (TryGetIntArgs(exec, args[4], out effectId) && effectId > 0)
                    {
                        ret.Add(effectId);
                    }
                    int particleId = -1;
                    if (TryGetIntArgs(exec, args[5], out particleId) && particleId > 0)
                    {
                        ret.Add(particleId);
                    }
                }
            }
            else if (command == "DragLockOnAttackStart")
            {
                int prefabId = 0;
                // The DragLockOnAttack index constants count arguments from zero, so +1 skips the
                // command token.
                int argsIndex = DragLockOnAttack.LockOnSearchEffectArgsIndex;
                if (TryGetIntArgs(exec, args[argsIndex + 1], out prefabId) && prefabId > 0)
                {
                    ret.Add(prefabId);
                }
                argsIndex = DragLockOnAttack.LockOnEffectArgsIndex;
                if (TryGetIntArgs(exec, args[argsIndex + 1], out prefabId) && prefabId > 0)
                {
                    ret.Add(prefabId);
                }
            }
            else if (command == "DragLockOnAttack")
            {
                int prefabId = 0;
                int argsIndex = DragLockOnAttack.LockOnShootEffectArgsIndex;
                if (TryGetIntArgs(exec, args[argsIndex + 1], out prefabId) && prefabId > 0)
                {
                    ret.Add(prefabId);
                }
            }
			else if (command == "StartSearchPlayer")
			{
			    int effectId = -1;
			    int argsIndex = 1;
			    argsIndex = 2;
			    // Reads tokens 3 and 4, i.e. argument positions 2 and 3.
			    if (TryGetIntArgs(exec, args[argsIndex + 1], out effectId) && effectId > 0)
			    {
			        ret.Add(effectId);
			    }
			    argsIndex = 3;
			    if (TryGetIntArgs(exec, args[argsIndex + 1], out effectId) && effectId > 0)
			    {
			        ret.Add(effectId);
			    }
			}
			// Runs for every message regardless of the branch above. A weapon-firing command thus
			// contributes its own IDs plus those of its projectile weapons and their nested
			// bullets.
			List<GlobalDataManager.ProjectileWeapon> res = GetProjectileWeapons(message, exec);
			foreach(GlobalDataManager.ProjectileWeapon pwep in res)
			{
				ret.AddRange( pwep.GetEffectIds() );
			}
        }
        return ret;
    }

	/// <summary>
	/// Lists the prefab ID of every projectile weapon reachable from the messages, nested bullets
	/// included, in message order with duplicates kept. Returns null on a name mismatch.
	/// </summary>
	public List<int> GetBulletPrefabIds(OrderingActionTable.Executer exec)
	{
		if (name != exec.name )	return null;

		List<int> ret = new List<int>();
		
		foreach(string message in messageList)
		{
			List<GlobalDataManager.ProjectileWeapon> res = GetProjectileWeapons(message, exec);
			foreach(GlobalDataManager.ProjectileWeapon pwep in res)
			{
				ret.Add( pwep.prefabId );
			}
		}
		return ret;
	}

	/// <summary>
	/// Collects the resolved motion name at each animation command's position; a name is added even
	/// if it resolves to an empty string. SetPosAndAnimateReserveChara does not start with
	/// AnimateReserveChara, so the two prefix tests do not overlap.
	/// </summary>
	public List<string> GetMotionNames(OrderingActionTable.Executer exec)
	{
		if (name != exec.name )	return null;
				
		List<string> ret = new List<string>();
		
		for (int m = 0; m < m_messageList.Count; ++m)
		{
			string message = m_messageList[m];
			
			List<string> args = new List<string>(message.Split(' '));

			if (message.StartsWith("AnimateReserveChara"))
			{
				if (args.Count >= 1 + 1)
				{
					string motionName;
					GetStringArgs(exec, args[1], out motionName);
					ret.Add(motionName);
				}
			}
            else if (message.StartsWith("SetPosAndAnimateReserveChara"))
            {
                if (args.Count >= 1 + 1)
                {
                    string motionName;
                    GetStringArgs(exec, args[1], out motionName);
                    ret.Add(motionName);
                }
            }
			else if (message.StartsWith("ChangeCaughtCharaMotion"))
			{
				// The motion name is the second argument, so three tokens are required.
				if(args.Count >= 2 + 1)
				{
					string motionName;
					GetStringArgs(exec, args[2], out motionName);
					ret.Add(motionName);
				}
			}
            else if (message.StartsWith("PlayClonePlayerAnimation"))
            {
                // The motion name is the fourth argument, so five tokens are required.
                if (args.Count >= 4 + 1)
                {
                    string motionName;
                    GetStringArgs(exec, args[4], out motionName);
                    ret.Add(motionName);
                }
            }
		}
		return ret;
	}

    /// <summary>
    /// Appends, rather than returns, the resolved camera animation name from token 1 of each
    /// PlaySkillCameraManually or ChangeBossAppearCamera message. list is only touched when such a
    /// message exists and the names match; duplicates and empty names are appended as resolved.
    /// </summary>
    public void FindCameraAnimationNames(OrderingActionTable.Executer exec, List<string> list)
    {
        if (name != exec.name)
        {
            return;
        }

        for (int m = 0; m < m_messageList.Count; ++m)
        {
            string message = m_messageList[m];

            if (message.StartsWith("PlaySkillCameraManually"))
            {
                List<string> args = new List<string>(message.Split(' '));
                if (args.Count >= 1 + 1)
                {
                    string animeName;
                    GetStringArgs(exec, args[1], out animeName);
                    list.Add(animeName);
                }
            }
            else if (message.StartsWith("ChangeBossAppearCamera"))
            {
                List<string> args = new List<string>(message.Split(' '));
                if (args.Count >= 1 + 1)
                {
                    string animeName;
                    GetStringArgs(exec, args[1], out animeName);
                    list.Add(animeName);
                }
            }
        }
    }

	/// <summary>
	/// Maps a command to the argument position holding its projectile weapon ID, resolves that
	/// token from exec, and returns the weapon plus every weapon reachable through its bullets.
	/// Commands outside the switch return an empty list, and MeteorStrike uses a fixed weapon ID
	/// instead of reading one. No name check is made here. For PlayEffect the weapon ID is token 1,
	/// the same token GetEffectIds reads as an effect ID.
	/// </summary>
	public List<GlobalDataManager.ProjectileWeapon> GetProjectileWeapons(string msg, OrderingActionTable.Executer exec)
	{
		List<GlobalDataManager.ProjectileWeapon> ret = new List<GlobalDataManager.ProjectileWeapon>();

		int projectileWeaponArgsIndex = -1;
		List<string> args = new List<string>(msg.Split(' '));
        string command = args[0];

		if(command == "MeteorStrike")
		{
			GetBulletsIds(17, ref ret);
			return ret;
		}
        switch(command)
		{
            case "PlayEffect":
                projectileWeaponArgsIndex = 0;
                break;
			case "Shoot":
			case "ShootDependOnCharge":
			case "ShootParabolaBullet":
			case "ShootAndPursuit":
			case "LaunchFunnel":
			case "ShootHoveringBullet":
			case "CreateSatelliteBulletSnake":
			case "OmegaShootBulletAtTarget":
			case "MajoShootBulletAtTarget":
			case "ShootBulletAtTarget":
			case "ShootCannonShellBulletTidemark":
			case "ShootCannonShellBulletTidemarkLimitYAngle":
			case "DrawLineAttack":
			case "CreateFollowBullet":
			case "TapAreaAttack":
            case "ShootByConditions":
				projectileWeaponArgsIndex = 1;
				break;
			case "DropBullet":
			case "MonsterDropBulletOrdering":
			case "MonsterDropBulletOrderingWithPriority":
			case "SummonsMonsterPositionShoot":
			case "MonsterRandomDropBulletOrdering":
            case "MonsterDropBulletAllPlayer":
                projectileWeaponArgsIndex = 2;
				break;
			case "LockOnShoot":
				projectileWeaponArgsIndex = 3;
				break;
		}

		if(projectileWeaponArgsIndex == -1)		{return ret;}

		int proWepIndex = 0;

		// Positions count arguments from zero, so +1 skips the command token: "DropBullet a b 30"
		// reads 30 from token 3. The token must exist, and a value that does not parse yields an
		// empty list.
		if (TryGetIntArgs(exec, args[projectileWeaponArgsIndex+1], out proWepIndex))
		{
			GetBulletsIds(proWepIndex, ref ret);
		}

		return ret;
	}

    /// <summary>
    /// Adds the weapon for proWepId and then recurses depth first into each bullet's weapon ID. For
    /// example, weapon 5 with bullets 5 and 8, where 8 has no bullets, yields [5, 8]. Only a bullet
    /// naming its own weapon is skipped, and weapons reached twice are added twice. A null lookup
    /// adds nothing and stops that branch.
    /// </summary>
    void GetBulletsIds(int proWepId, ref List<GlobalDataManager.ProjectileWeapon> retProWepList)
    {
        GlobalDataManager.ProjectileWeapon proWepIndex = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(proWepId);

        if (proWepIndex != null)
        {
            retProWepList.Add(proWepIndex);

            foreach (GlobalDataManager.ProjectileWeapon.Bullet bullet in proWepIndex.Bullets)
            {
                if (proWepId == bullet.BulletId)
                {
                    continue;
                }

                GetBulletsIds( bullet.BulletId, ref retProWepList );
            }
        }
    }
    /// <summary>
    /// SEの取得
    /// </summary>
	public void GetSeNameList(OrderingActionTable.Executer exec, List<string> o_seNameList)
	{
		// Appends sound names to o_seNameList with duplicates kept, then appends each projectile
		// weapon's own sound names.
		if (name != exec.name )	return;

		int messageCount = messageList.Count;
		for (int cnt = 0; cnt < messageCount; ++cnt)
		{
            List<string> args = new List<string>(messageList[cnt].Split(' '));
            string command = args[0];

			string seName;
			// True only for a PlaySeActionOfCondition message when the global manager is valid,
			// has a player, and that player's info has IsBehigonSeLoad set. Such a message is then
			// read like PlaySEVoice, taking the sound name from token 1.
			bool isBgLiplayer = (Singleton<GlobalDataManager>.IsValid() &&
                                 Singleton<GlobalDataManager>.I.m_Player != null &&
			    		         Singleton<GlobalDataManager>.I.m_Player.info.IsBehigonSeLoad &&
			    		         messageList[cnt].StartsWith("PlaySeActionOfCondition"));
            if (messageList[cnt].StartsWith("PlaySEVoice") ||
				isBgLiplayer)
			{
				// Empty resolved names are skipped.
				if (2 <= args.Count)
				{
					GetStringArgs(exec, args[1], out seName);
					if(seName.Length > 0)
					{
						o_seNameList.Add( seName );
					}
				}
			}
			else if(messageList[cnt].StartsWith("SetupChargeAttackSkill"))
			{
				// Needs at least six tokens. The count comes from token 1 and the base name from
				// token 5, so num 3 with "se" adds "se_0", "se_1" and "se". A failed parse leaves
				// num at 0, which adds nothing.
				if (5 < args.Count)
				{
					int num;
					TryGetIntArgs(exec, args[1], out num);
					GetStringArgs(exec, args[5], out seName);
					if(num > 0 && seName.Length > 0)
					{
						for (int i = 0; i < num - 1; ++i)
						{
							o_seNameList.Add(seName + "_" + i);
						}
						o_seNameList.Add(seName);
					}
				}
			}
            else if (command == "DragLockOnAttack")
            {
                // The constant counts arguments from zero; +1 skips the command token.
                int index = DragLockOnAttack.LockOnShootSeIndex + 1;
                if (args.Count > index)
                {
                    GetStringArgs(exec, args[index], out seName);
                    if (seName.Length > 0)
                    {
                        o_seNameList.Add(seName);
                    }
                }
            }
			
			// Runs for every message, including those matched above.
			List<GlobalDataManager.ProjectileWeapon> projWeaponList = GetProjectileWeapons(messageList[cnt], exec);

            int length = projWeaponList.Count;
			for (int i = 0; i < length; ++i)
			{
				projWeaponList[i].GetSeNameList( o_seNameList );
			}
		}
	}

    /// <summary>
    /// Appends the resolved BGM name from token 1 of each PlayBGM, PlayBGMOneShot or
    /// PlayBgmStoppableFromAction message, skipping empty names and keeping duplicates. Other
    /// commands are ignored.
    /// </summary>
    public void GetBgmNameList(
        OrderingActionTable.Executer exec,
        List<string> o_bgmNameList)
    {
        if (name != exec.name)
        {
            return;
        }

        int messageCount = messageList.Count;
        for (int cnt = 0; cnt < messageCount; ++cnt)
        {
            List<string> args = new List<string>(messageList[cnt].Split(' '));
            string command = args[0];

            switch (command)
            {
                case "PlayBGM":
                case "PlayBGMOneShot":
                case "PlayBgmStoppableFromAction":
                    if (args.Count >= 2)
                    {
                        string bgmName;
                        GetStringArgs(exec, args[1], out bgmName);
                        if (bgmName.Length > 0)
                        {
                            o_bgmNameList.Add(bgmName);
                        }
                    }
                    break;

                default:
                    continue;
            }
        }
    }

    /// <summary>
    /// For each ShowCutIn message, turns the character ID in token 1 and the background ID in token
    /// 2 into texture paths through CutInUpper. Unlike the other collectors, it skips any path
    /// already in the list, including ones the caller put there. IDs that fail to parse or are not
    /// positive add nothing.
    /// </summary>
    public void GetImagePathList(
        OrderingActionTable.Executer exec,
        List<string> o_imagePathList)
    {
        if (name != exec.name)
        {
            return;
        }

        int messageCount = messageList.Count;
        for (int cnt = 0; cnt < messageCount; ++cnt)
        {
            List<string> args = new List<string>(messageList[cnt].Split(' '));
            string command = args[0];

            switch (command)
            {
                case "ShowCutIn":
                    if (Util.Size(args) >= 2)
                    {
                        int charaId = 0;
                        TryGetIntArgs(exec, args[1], out charaId);
                        if (charaId > 0)
                        {
                            string textureName = CutInUpper.GetCutInCharaTexturePath(charaId);
                            if (o_imagePathList.Contains(textureName) == false)
                            {
                                o_imagePathList.Add(textureName);
                            }
                        }
                    }
                    if (Util.Size(args) >= 3)
                    {
                        int bgId = 0;
                        TryGetIntArgs(exec, args[2], out bgId);
                        if (bgId > 0)
                        {
                            string textureName = CutInUpper.GetCutInBgTexturePath(bgId);
                            if (o_imagePathList.Contains(textureName) == false)
                            {
                                o_imagePathList.Add(textureName);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Resolves argPos through GetStringArgs and parses the result; arg is 0 whenever false is
    /// returned. "{0}" with exec.args ["12"] gives true and 12, while "abc" gives false and 0.
    /// </summary>
    private bool TryGetIntArgs(OrderingActionTable.Executer exec, string argPos, out int arg)
	{
		arg = 0;
		string argStr = string.Empty;

        GetStringArgs(exec, argPos, out argStr);

		if (int.TryParse(argStr, out arg))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns a literal token as it is. For {n}, takes exec.args[n] when exec has that many
	/// values, else this action's args[n].defaultValue, else an empty string. Unlike OnExec, an
	/// empty value in exec.args is used as is rather than falling back to the default. "{1}" with
	/// exec.args ["a"] and three Arguments gives args[1].defaultValue.
	/// </summary>
	private void GetStringArgs(OrderingActionTable.Executer exec, string argPos, out string arg)
	{
        int id = GetFixArgID(argPos);
		if (id == -1)
		{
			arg = argPos;
		}
		else if (exec.args.Count > id)
		{
			arg = exec.args[id];
		}
		else if (args.Count > id)
		{
			arg = args[id].defaultValue;
		}
		else
		{
			arg = string.Empty;
		}
	}
}
