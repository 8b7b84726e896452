/*
 * Passed as the BeginConnect state so that OnConnect can compare its client with the current one
 * and report errors.
 */
using System;
using System.Net.Sockets;

namespace Zenlevel.HOG.Network {
	public class AsyncContextConnect {
		public TcpClient  Client           { get; set; }
		public Action<System.Exception> ExceptionHandler { get; set; }

		public AsyncContextConnect(TcpClient client, Action<System.Exception> exceptionHandler) {
			this.Client           = client;
			ExceptionHandler = exceptionHandler;
		}
	}
}
