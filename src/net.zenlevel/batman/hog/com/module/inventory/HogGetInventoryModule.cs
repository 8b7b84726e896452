/*
 * Request and response for the full server inventory. The request is only its id. The response
 * writes three InventoryItem lists, each as an int16 count followed by its elements, then an int64
 * timestamp.
 */
using System.Collections.Generic;
using net.zenlevel.batman.core.network.serialisation;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// Asks for the whole server inventory; answered with a HogInventoryModuleResponse.
	/// </summary>
	public class HogGetInventoryModule : IModule
	{
		public const short ID = 116;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
		}

		/// <summary>
		/// Nothing follows the id on the wire, so there is nothing to read.
		/// </summary>
		public void read(BigEndianBinaryReader reader)
		{
		}
	}

	/// <summary>
	/// The whole server inventory and its timestamp.
	/// </summary>
	public class HogInventoryModuleResponse : IModule
	{
		public const short ID = 117;

		/// <summary>
		/// The lists start empty, so writing a fresh response sends three zero counts.
		/// </summary>
		public List<InventoryItem> items = new List<InventoryItem>();
		public List<InventoryItem> notifications = new List<InventoryItem>();
		public List<InventoryItem> timers = new List<InventoryItem>();
		public long timestamp;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			ListSerialiser.Write(writer, items, InventoryItem.Write);
			ListSerialiser.Write(writer, notifications, InventoryItem.Write);
			ListSerialiser.Write(writer, timers, InventoryItem.Write);
			writer.Write(timestamp);
		}

		/// <summary>
		/// Must follow write's order exactly; since all three lists hold InventoryItem, swapping
		/// two would misfile data without any error.
		/// </summary>
		public void read(BigEndianBinaryReader reader)
		{
			items = ListSerialiser.Read(reader, InventoryItem.Read);
			notifications = ListSerialiser.Read(reader, InventoryItem.Read);
			timers = ListSerialiser.Read(reader, InventoryItem.Read);
			timestamp = reader.ReadInt64();
		}
	}
}
