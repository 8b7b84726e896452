namespace net.zenlevel.batman.hog.com.module.inventory
{
	/// <summary>
	/// Marks the client-side model that the inventory modules keep in step with the server.
	/// </summary>
	public interface IDataModel
	{
	}
}
