/*
 * Defines a pair of socket messages that override the inventory. The request carries three lists
 * of InventoryItem: items, timers and notifications. The response carries one int64 timestamp.
 * Each write sends the class's ID first and then its body, and read assigns the body's fields in
 * the same order.
 */
using System.Collections.Generic;
using net.zenlevel.batman.core.network.serialisation;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// Replaces the whole server inventory with the client's.
	/// </summary>
	public class HogOverrideInventoryModule : IModule
	{
		public const short ID = 114;

		public List<InventoryItem> items = new List<InventoryItem>();
		public List<InventoryItem> timers = new List<InventoryItem>();
		public List<InventoryItem> notifications = new List<InventoryItem>();

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			ListSerialiser.Write(writer, items, InventoryItem.Write);
			ListSerialiser.Write(writer, timers, InventoryItem.Write);
			ListSerialiser.Write(writer, notifications, InventoryItem.Write);
		}

		public void read(BigEndianBinaryReader reader)
		{
			// write and read must handle items, timers and notifications in this order. All three
			// lists share one format, so swapping two of them would misplace data without any read
			// error.
			items = ListSerialiser.Read(reader, InventoryItem.Read);
			timers = ListSerialiser.Read(reader, InventoryItem.Read);
			notifications = ListSerialiser.Read(reader, InventoryItem.Read);
		}
	}

	/// <summary>
	/// Confirms the override with the inventory's new timestamp.
	/// </summary>
	public class HogOverrideInventoryModuleResponse : IModule
	{
		public const short ID = 115;

		public long timestamp;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(timestamp);
		}

		public void read(BigEndianBinaryReader reader)
		{
			timestamp = reader.ReadInt64();
		}
	}
}
