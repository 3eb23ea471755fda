// A stand-in for the MsgPack library's ObjectPacker (not the original code): packs an object
// into MessagePack bytes and back, its public fields and properties keyed by their names.
// The format work is done by the MessagePack package.
using System;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	public class ObjectPacker
	{
		static readonly MessagePackSerializerOptions s_options = ContractlessStandardResolver.Options;

		public byte[] Pack(object o)
		{
			if (o == null) return new byte[] { 0xc0 };	// nil
			return MessagePackSerializer.Serialize(o.GetType(), o, s_options);
		}

		public T Unpack<T>(byte[] buf)
		{
			return MessagePackSerializer.Deserialize<T>(buf, s_options);
		}

		public object Unpack(Type type, byte[] buf)
		{
			return MessagePackSerializer.Deserialize(type, buf, s_options);
		}
	}
}
