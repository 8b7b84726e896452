/*
 * Routes inbound network modules to their handlers. On construction it scans the assembly that
 * declares HogDispatcherClassAttribute; for each type that implements IModuleHandler and carries
 * that attribute, it creates an instance of the attribute's ClientHandlerType and maps it under
 * NetworkModuleType. Dispatch looks up a handler by the module's exact runtime type and calls
 * Handle, or logs a network warning when none is registered.
 */
using System;
using System.Collections.Generic;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;
using net.zenlevel.batman.hog.com.module;
using Zenlevel.Logging;

namespace Zenlevel.HOG.Network
{
	public class HogDispatcher : IDispatcher
	{
		private readonly Dictionary<Type, IModuleHandler> handlers = new Dictionary<Type, IModuleHandler>();

		public HogDispatcher()
		{
			Type handlerType = typeof(IModuleHandler);
			Type attrType = typeof(HogDispatcherClassAttribute);

			Type[] assemblyTypes = attrType.Assembly.GetTypes();
			foreach (Type t in assemblyTypes) {
				// The interface is matched by name, ignoring case, not by type identity.
				if (t.GetInterface(handlerType.Name, true) != null) {
					HogDispatcherClassAttribute[] attributes = (HogDispatcherClassAttribute[])t.GetCustomAttributes(attrType, true);

					if (attributes.Length == 0) continue;
					// The instance built is the attribute's ClientHandlerType, which needs a
					// public parameterless constructor; a later type claiming the same module type
					// overwrites the earlier entry.
					object handlerTmp = Activator.CreateInstance(attributes[0].ClientHandlerType);

					IModuleHandler currentHandler = (IModuleHandler)handlerTmp;

					handlers[attributes[0].NetworkModuleType] = currentHandler;
				}
			}
		}
		
		public void Dispatch<T>(T module) where T : IModule
		{
			IModuleHandler handler;
			if (handlers.TryGetValue(module.GetType(), out handler)) {
				handler.Handle(module);
			} else {
				HogLog.LogWarning(string.Format("Module Handler not found! {0}", module), Zenlevel.HOG.Logging.LogChannel.Network);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class HogDispatcherClassAttribute : Attribute
	{
		public readonly Type ClientHandlerType;
		public readonly Type NetworkModuleType;

		public HogDispatcherClassAttribute(Type clientHandlerType, Type networkModuleType)
		{
			ClientHandlerType = clientHandlerType;
			NetworkModuleType = networkModuleType;
		}
	}
}
