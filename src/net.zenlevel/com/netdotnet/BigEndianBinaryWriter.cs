using System.IO;
using System.Text;

namespace net.zenlevel.com.netdotnet
{
	/// <summary>
	/// Writes numbers most significant byte first, and strings as an int16 byte count followed by
	/// their UTF-8 bytes; a null string goes as an empty one.
	/// </summary>
	public class BigEndianBinaryWriter : BinaryWriter
	{
		public BigEndianBinaryWriter(Stream output) : base(output)
		{
		}

		public override void Write(short value)
		{
			WriteBigEndian(value, 2);
		}

		public override void Write(int value)
		{
			WriteBigEndian(value, 4);
		}

		public override void Write(long value)
		{
			WriteBigEndian(value, 8);
		}

		public override void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			Write((short)bytes.Length);
			Write(bytes);
		}

		private void WriteBigEndian(long value, int size)
		{
			for (int shift = (size - 1) * 8; shift >= 0; shift -= 8)
			{
				Write((byte)(value >> shift));
			}
		}
	}
}
