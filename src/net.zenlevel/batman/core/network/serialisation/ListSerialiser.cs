using System;
using System.Collections.Generic;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network.serialisation
{
	/// <summary>
	/// Lists go on the wire as an int16 element count followed by the elements.
	/// </summary>
	public static class ListSerialiser
	{
		public static void Write<T>(BigEndianBinaryWriter writer, List<T> list, Action<BigEndianBinaryWriter, T> writeElement)
		{
			writer.Write((short)list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				writeElement(writer, list[i]);
			}
		}

		public static List<T> Read<T>(BigEndianBinaryReader reader, Func<BigEndianBinaryReader, T> readElement)
		{
			int count = reader.ReadInt16();
			List<T> list = new List<T>(count);
			for (int i = 0; i < count; i++)
			{
				list.Add(readElement(reader));
			}
			return list;
		}
	}
}
