/*
 * Implements no IModuleHandler and has no dispatcher attribute, so HogDispatcher never registers
 * it.
 */
using net.zenlevel.com.module;

namespace Zenlevel.HOG.Network
{
	public class RequestRankingModuleInboundHandler
		{
		public RequestRankingModuleInboundHandler()
			{


			}
		}
	}
