/*
 * Routes between game states and their network packets. The static constructor scans loaded types
 * for packet classes marked with StatePacketAttribute and builds two maps: packet type to
 * converter type, and state type to converter type. ToState on a packet and the static ToPacket on
 * a state look up the converter by exact runtime type. They build the converter lazily through
 * GetConverter and cache it, and they return null when no mapping exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class Coop_Model_StatePacket : Coop_Model_Base
{
    // packetType to converterType
    static Dictionary<Type, Type> _converterTypesForPacketTypes = null;
    // stateType to converterType
    static Dictionary<Type, Type> _converterTypesForStateTypes = null;
    // converterType to converterInstance (for cache)
    static Dictionary<Type, IStatePacketConverter>	_converters = new Dictionary<Type, IStatePacketConverter>();

    protected Coop_Model_StatePacket()
    {

    }

    static Coop_Model_StatePacket()
    {
        // Takes every loaded type deriving from Coop_Model_Base. Classes without the attribute are
        // dropped by the Where below.
        var packetTypes = TypeHelper.GetAllTypes().Where( type => type.IsSubclassOf(typeof(Coop_Model_Base)) ).ToArray();

        _converterTypesForPacketTypes =
            packetTypes
            .Select( packetType => new { packetType = packetType, attr = packetType.GetCustomAttributes(typeof(StatePacketAttribute),false).Cast<StatePacketAttribute>().FirstOrDefault() } )
            .Where( a => a.attr != null )
            .Select( a => new Dictionary<string, Type>() {
                { "p", a.packetType }, { "s", a.attr.StateType }, { "c", a.attr.ConverterType }
            } )
            .ToArray()
            .GroupBy( d => d["p"], d => d["c"] )
            .ToDictionary( g => g.Key, g => g.FirstOrDefault() );

        // GroupBy plus FirstOrDefault keeps one converter per state type. If two packet classes
        // name the same state, the first in scan order wins.
        _converterTypesForStateTypes =
            packetTypes
            .Select( packetType => new { packetType = packetType, attr = packetType.GetCustomAttributes(typeof(StatePacketAttribute),false).Cast<StatePacketAttribute>().FirstOrDefault() } )
            .Where( a => a.attr != null )
            .Select( a => new Dictionary<string, Type>() {
                { "p", a.packetType }, { "s", a.attr.StateType }, { "c", a.attr.ConverterType }
            } )
            .ToArray()
            .GroupBy( d => d["s"], d => d["c"] )
            .ToDictionary( g => g.Key, g => g.FirstOrDefault() );
    }
    

    public IState ToState()
    {
        Type converterType;
        // Uses the exact runtime type, so a subclass of a registered packet that lacks its own
        // attribute gets null.
        if ( _converterTypesForPacketTypes.TryGetValue( this.GetType(), out converterType ) )
        {
            return GetConverter( converterType ).ToState( this );
        }

        return null;
    }

    public static Coop_Model_StatePacket ToPacket( IState state )
    {
        Type converterType;
        // state must be non-null. A state type no packet declares yields null rather than an
        // exception.
        if ( _converterTypesForStateTypes.TryGetValue( state.GetType(), out converterType ) )
        {
            return GetConverter( converterType ).ToPacket( state );
        }
        
        return null;
    }

    static IStatePacketConverter GetConverter( Type type )
    {
        IStatePacketConverter converter;
        if ( ! _converters.TryGetValue( type, out converter ) )
        {
            // Needs a public parameterless constructor, which is why every Converter declares one.
            // The instance is reused for all later calls with that type.
            converter = (IStatePacketConverter)Activator.CreateInstance( type );
            _converters.Add( type, converter );
        }
        return converter;
    }

}

/// <summary>
/// Read with inherit set to false, so each packet class must carry its own attribute to be
/// registered.
/// </summary>
public class StatePacketAttribute : Attribute
{
    public StatePacketAttribute( Type stateType, Type converterType )
    {
        StateType = stateType;
        ConverterType = converterType;
    }

    public Type StateType { get; private set; }
    public Type ConverterType { get; private set; }
}
