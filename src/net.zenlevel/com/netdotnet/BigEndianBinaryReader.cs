using System.IO;
using System.Text;

namespace net.zenlevel.com.netdotnet
{
	/// <summary>
	/// Reads numbers most significant byte first, and strings as an int16 byte count followed by
	/// that many UTF-8 bytes.
	/// </summary>
	public class BigEndianBinaryReader : BinaryReader
	{
		public BigEndianBinaryReader(Stream input) : base(input)
		{
		}

		public override short ReadInt16()
		{
			return (short)ReadBigEndian(2);
		}

		public override int ReadInt32()
		{
			return (int)ReadBigEndian(4);
		}

		public override long ReadInt64()
		{
			return ReadBigEndian(8);
		}

		public override string ReadString()
		{
			int length = ReadInt16();
			byte[] bytes = ReadBytes(length);
			if (bytes.Length < length)
			{
				throw new EndOfStreamException();
			}
			return Encoding.UTF8.GetString(bytes);
		}

		private long ReadBigEndian(int size)
		{
			long value = 0;
			for (int i = 0; i < size; i++)
			{
				value = (value << 8) | ReadByte();
			}
			return value;
		}
	}
}
