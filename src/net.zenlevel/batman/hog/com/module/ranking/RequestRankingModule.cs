/*
 * Defines a request message that sends a list of int64 friend ids followed by an int32 location.
 * write puts ID 120 before the body, and read must take the list before the location, matching
 * that order.
 */
using System.Collections.Generic;
using net.zenlevel.batman.core.network.serialisation;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.ranking
{
	/// <summary>
	/// Asks for the ranking of the given friends at a location.
	/// </summary>
	public class RequestRankingModule : IModule
	{
		public const short ID = 120;

		public List<long> friends = new List<long>();
		public int location;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			ListSerialiser.Write(writer, friends, (w, friend) => w.Write(friend));
			writer.Write(location);
		}

		public void read(BigEndianBinaryReader reader)
		{
			friends = ListSerialiser.Read(reader, r => r.ReadInt64());
			location = reader.ReadInt32();
		}
	}
}
