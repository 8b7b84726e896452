/*
 * Passed as the BeginRead/BeginWrite state so the callbacks can end the call, ignore stale
 * streams, and return read buffers to the cache.
 */
using System;
using System.IO;

namespace Zenlevel.HOG.Network {
	public class AsyncContextIO {
		public Stream Stream { get; set; }
		public byte[] Buffer { get; set; }
		public Action<System.Exception> ExceptionHandler { get; set; }

		public AsyncContextIO(Stream stream, byte[] buffer, Action<System.Exception> exceptionHandler) {
			this.Stream      = stream;
			this.Buffer      = buffer;
			ExceptionHandler = exceptionHandler;
		}
	}
}
