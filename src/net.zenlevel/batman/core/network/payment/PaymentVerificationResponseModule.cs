using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;

namespace net.zenlevel.batman.core.network.payment
{
	/// <summary>
	/// The server's verdict on a purchase receipt; payload is the receipt it checked.
	/// </summary>
	public class PaymentVerificationResponseModule : IModule
	{
		public const short ID = 10;

		public string payload;
		public bool valid;

		public void write(BigEndianBinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(payload);
			writer.Write(valid);
		}

		public void read(BigEndianBinaryReader reader)
		{
			payload = reader.ReadString();
			valid = reader.ReadBoolean();
		}
	}
}
