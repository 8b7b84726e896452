namespace net.zenlevel.com.module
{
	/// <summary>
	/// Makes an empty module for an id read from the socket; an unknown id throws.
	/// </summary>
	public interface IModuleFactory
	{
		IModule createInstance(short moduleId);
	}
}
