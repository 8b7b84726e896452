/*
 * Turns a module id into a new, empty module of that type, ready to be filled by its read. One
 * shared instance is handed out by get. It holds no state, so every call builds a fresh object.
 * Both requests and responses are listed, so either side's messages can be created here. An id
 * with no case throws ArgumentException, never returning null.
 */
using System;
using net.zenlevel.batman.core.network;
using net.zenlevel.batman.core.network.login;
using net.zenlevel.batman.core.network.payment;
using net.zenlevel.batman.hog.com.module.inventory;
using net.zenlevel.batman.hog.com.module.ranking;
using net.zenlevel.batman.hog.com.module.time;
using net.zenlevel.com.module;

namespace net.zenlevel.batman.hog.com.module
{
	/// <summary>
	/// Knows every module of the game's protocol by its id.
	/// </summary>
	public class ModuleFactory : IModuleFactory
	{
		private static readonly ModuleFactory instance = new ModuleFactory();

		public static ModuleFactory get()
		{
			return instance;
		}

		public IModule createInstance(short moduleId)
		{
			// Each case uses the module's own ID constant, so two modules with the same id fail to
			// compile instead of one silently shadowing the other.
			switch (moduleId)
			{
			case LoginModule.ID: return new LoginModule();
			case LoginResponseModule.ID: return new LoginResponseModule();
			case PingPongModule.ID: return new PingPongModule();
			case DisconnectModule.ID: return new DisconnectModule();
			case PaymentVerificationResponseModule.ID: return new PaymentVerificationResponseModule();
			case HogServerTimeModule.ID: return new HogServerTimeModule();
			case HogServerTimeModuleResponse.ID: return new HogServerTimeModuleResponse();
			case HogInventoryTimestampModule.ID: return new HogInventoryTimestampModule();
			case HogInventoryTimestampModuleResponse.ID: return new HogInventoryTimestampModuleResponse();
			case HogInventoryTransactionModule.ID: return new HogInventoryTransactionModule();
			case HogInventoryTransactionModuleResponse.ID: return new HogInventoryTransactionModuleResponse();
			case HogOverrideInventoryModule.ID: return new HogOverrideInventoryModule();
			case HogOverrideInventoryModuleResponse.ID: return new HogOverrideInventoryModuleResponse();
			case HogGetInventoryModule.ID: return new HogGetInventoryModule();
			case HogInventoryModuleResponse.ID: return new HogInventoryModuleResponse();
			case RequestRankingModule.ID: return new RequestRankingModule();
			default: throw new ArgumentException("Unknown module id " + moduleId);
			}
		}
	}
}
