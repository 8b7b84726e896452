/*
 * Runs a TCP connection that sends and receives length-prefixed modules. Connect starts an
 * asynchronous connect, tries IPv6 first, and falls back to IPv4 once. Update must be called
 * regularly from one thread. It keeps a single BeginRead in flight. OnRead appends the received
 * bytes to readStreamMain on a callback thread. Update then parses whole frames from
 * readStreamPosition, queues them, and passes them to the dispatcher. Callbacks only set state to
 * ConnectionError. Update then closes the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using net.zenlevel.com.module;
using net.zenlevel.com.netdotnet;
using UnityEngine;

namespace Zenlevel.HOG.Network {
	public class AsyncNetworkLayer {
		private const int InitialReadQueueSize = 32;
		private const int InitialBufferCacheSize = 32;
		private readonly HogDispatcher dispatcher;
		/// <summary>
		/// A one-byte buffer written once as soon as a connect completes, before any module.
		/// </summary>
		private readonly byte[] initialLibcomByte = new byte[1];
		private readonly IModuleFactory moduleFactory;
		private readonly Action<System.Exception> exceptionHandler;
		private readonly Queue<IModule> readQueue;
		private readonly Queue<byte[]> bufferCache;
		private readonly int readBufferSize;
		private readonly int readStreamSize;
		private volatile TcpClient client;
		private MemoryStream readStreamMain;
		private MemoryStream readStreamSwap;
		/// <summary>
		/// Offset in readStreamMain up to which Update has parsed. Bytes after it are an incomplete
		/// frame or unread data.
		/// </summary>
		private long readStreamPosition;
		private BigEndianBinaryReader reader;
		private volatile AsyncNetworkState state;
		private volatile bool reading;
		/// <summary>
		/// Guards both read streams and readStreamPosition between OnRead on callback threads and
		/// Update.
		/// </summary>
		private object readStreamLock = new object();


		//store the last used connection parameters so the net layer can reconnect
		private string hostname;
		/// <summary>
		/// Kept so OnConnect can retry over IPv4 with the same parameters.
		/// </summary>
		private int port;
		private int timeout;
		private bool ipv6;

		public AsyncNetworkLayer(IModuleFactory moduleFactory, HogDispatcher dispatcher, int readBufferSize = 2048, int readStreamSize = 1048576, Action<System.Exception> exceptionHandler = null) {
			this.readBufferSize = readBufferSize;
			this.readStreamSize = readStreamSize;
			this.moduleFactory = moduleFactory;
			this.dispatcher = dispatcher;

			readQueue = new Queue<IModule>(InitialReadQueueSize);
			readStreamMain = new MemoryStream(this.readStreamSize);
			readStreamSwap = new MemoryStream(this.readStreamSize);
			reader = new BigEndianBinaryReader(readStreamMain);
			bufferCache = new Queue<byte[]>(InitialBufferCacheSize);
			this.exceptionHandler = exceptionHandler;
		}


		public AsyncNetworkState State {
			get { return state; }
		}

		//Connect either with IPv6, if possible, or IPv4, if not
		public void Connect(string hostname, int port, int timeout = 3000, bool ipv6 = true) {
			this.hostname = hostname;
			this.port     = port;
			this.timeout  = timeout;
			this.ipv6     = ipv6;

			// The parameters are stored even when a connection already exists. Such a call does
			// nothing else.
			if (state != AsyncNetworkState.Disconnected)
				return;

			state = AsyncNetworkState.Connecting;

			if (ipv6)
			{
				client = new TcpClient(AddressFamily.InterNetworkV6);
			}
			else
			{
				client = new TcpClient();
			}

			client.ReceiveTimeout = timeout;
			client.SendTimeout    = timeout;
			client.NoDelay        = true;
			try {
				client.BeginConnect(hostname, port, OnConnect, new AsyncContextConnect(client, exceptionHandler));
			} catch (System.Exception err) {
				// A synchronous BeginConnect failure resets everything to Disconnected. On IPv6 it
				// falls back to IPv4, as OnConnect does.
				Close();
				if (ipv6)
					Connect(hostname, port, timeout, ipv6: false);
				else if (exceptionHandler != null)
					exceptionHandler(err);
			}
		}

		public bool IsConnected() {
			if (client == null) {
				return false;
			}

			Socket socket = client.Client;

			// A readable socket with zero bytes available means the peer closed the connection.
			// The poll waits up to 100 microseconds.
			var socketConnected = !(socket.Poll(100, SelectMode.SelectRead) && socket.Available == 0 || !socket.Connected);

			return socketConnected;
		}

		/// <summary>
		/// Frames each module as a 2-byte big-endian length that does not count itself, then the
		/// module bytes. Example: 6 written bytes give a stream length of 8 and a header of 6. A
		/// client must exist.
		/// </summary>
		public void Write(IModule module) {


			using (var stream = new MemoryStream()) {
				//write into a seperate buffer - we dont know our length yet / and size header is part of the protocol :(
				using (var writer = new BigEndianBinaryWriter(stream)) {

					//size placeholder
					writer.Write((short) 0);

					//module content
					module.write(writer);
					// Back to offset 0 so the real size overwrites the placeholder.
					stream.Seek(0, SeekOrigin.Begin);

					//set size
					writer.Write((short) (stream.Length - 2));

					//pass buffer to network
					var p = stream.ToArray();
					var networkStream = client.GetStream();
					networkStream.BeginWrite(p, 0, p.Length, OnWrite, new AsyncContextIO(networkStream, p, exceptionHandler));
				}
			}

		}

		public void Update() {
			if (state == AsyncNetworkState.Connected && !reading) {
				// One read at a time is issued while connected, reusing a cached buffer when one
				// is available.
				reading = true;
				byte[] bufferUsedForReading;
				lock (bufferCache) {
					if (bufferCache.Count > 0) {
						bufferUsedForReading = bufferCache.Dequeue();
					} else {
						bufferUsedForReading = new byte[readBufferSize];
					}
				}

				var stream = client.GetStream();
				stream.BeginRead(bufferUsedForReading, 0, readBufferSize, OnRead, new AsyncContextIO(stream, bufferUsedForReading, exceptionHandler));
			}

			lock (readStreamLock) {
				//restore last read position
				readStreamMain.Position = readStreamPosition;

				// Four bytes cover the size header and the module id, the least a frame can hold.
				// If fewer than size bytes follow the header, the reader steps back 2 and waits
				// for more. Example: a header of 10 with only 7 bytes behind it stays until the
				// next Update.
				while((readStreamMain.Length-readStreamMain.Position >= 4)) {
					try {
						//remember size header
						var size = reader.ReadInt16();

						//enough data available?
						if (readStreamMain.Length-readStreamMain.Position < size) {
							//rewind and skip for later recall
							readStreamMain.Seek(-2, SeekOrigin.Current);
							break;
						}

						//identify module
						var moduleId = reader.ReadInt16();
						var module = moduleFactory.createInstance(moduleId);

						//parse it
						module.read(reader);

						//put at dispatch / handling queue
						readQueue.Enqueue(module);
					} catch (System.Exception e) {
						// A failed parse stops parsing for this Update. The position stays where
						// reading stopped.
						state = AsyncNetworkState.Disconnected;

						if (exceptionHandler != null)
							exceptionHandler(e);
						break;
					}
				}

				//store last read position
				readStreamPosition = readStreamMain.Position;

				//if read up to half the stream size, swap to a second stream and start anew
				if (readStreamMain.Length > readStreamSize/2) {
					// Compaction: once more than half of readStreamSize is in use (524288 bytes by
					// default), the unparsed tail moves to the start of the cleared swap stream
					// and the two streams swap roles. The reader is rebuilt because it is bound to
					// one stream.
					var bytesLeft = readStreamMain.Length - readStreamPosition;

					readStreamSwap.Write(readStreamMain.GetBuffer(),(int)readStreamPosition,(int)bytesLeft);
					readStreamMain.Seek(0, SeekOrigin.Begin);
					readStreamMain.SetLength(0);

					var swap = readStreamMain;

					readStreamMain = readStreamSwap;
					readStreamSwap = swap;
					readStreamPosition = 0;

					reader = new BigEndianBinaryReader(readStreamMain);
				}
			}

			// Dispatch runs outside the lock. A handler that throws is reported, and the modules
			// after it still run.
			while (readQueue.Count > 0) {
				try {
					dispatcher.Dispatch(readQueue.Dequeue());
				}
				catch (System.Exception e) {
					if (exceptionHandler != null)
						exceptionHandler(e);
				}
			}

			// Errors flagged on callback threads are cleaned up here on the Update thread.
			if (state == AsyncNetworkState.ConnectionError)
				Close();
		}

		public void Terminate() {
			Dispose();
		}

		/// <summary>
		/// Puts the layer back to Disconnected with empty streams and queue, so Connect can run
		/// again. Close and Terminate do the same. Cached buffers are kept.
		/// </summary>
		public void Dispose() {
			Debug.Log("AsyncNetworkLayer - Dispose");
			state = AsyncNetworkState.Disconnected;
			reading = false;
			lock (readStreamLock) {
				readStreamMain.Seek(0, SeekOrigin.Begin);
				readStreamMain.SetLength(0);
				readStreamSwap.Seek(0, SeekOrigin.Begin);
				readStreamSwap.SetLength(0);
				readStreamPosition = 0;
			}
			readQueue.Clear();

			if (client != null) {
				client.Close();
				client = null;
			}
		}

		public void Close() {
			Dispose();
		}

		private void OnConnect(IAsyncResult ar) {
			AsyncContextConnect aci = (AsyncContextConnect) ar.AsyncState;
			// A callback from a client that has since been replaced is ignored.
			if (!aci.Client.Equals(client))
				return; // Ignore old connections

			try {
				aci.Client.EndConnect(ar);
				state = AsyncNetworkState.Connected;
				var stream = aci.Client.GetStream();
				stream.BeginWrite(initialLibcomByte, 0, initialLibcomByte.Length, OnWrite, new AsyncContextIO(stream, initialLibcomByte, exceptionHandler));
			} catch (System.Exception e) {
				// The nested Connect sets the ipv6 field to false, so a failed IPv4 attempt goes
				// to ConnectionError instead of retrying again.
				if (ipv6)
				{
					state = AsyncNetworkState.Disconnected;
					Connect(hostname, port, timeout, ipv6: false);
				}
				else
				{
					state = AsyncNetworkState.ConnectionError;
					if (aci.ExceptionHandler != null) aci.ExceptionHandler(e);
				}
			}
		}

		private void OnWrite(IAsyncResult ar) {
			AsyncContextIO ai = (AsyncContextIO) ar.AsyncState;
			TcpClient c = client;
			if (c == null || !ai.Stream.Equals(c.GetStream()))
				return; // Ignore old connections

			try {
				ai.Stream.EndWrite(ar);
			} catch (System.Exception e) {
				state = AsyncNetworkState.ConnectionError;
				if (ai.ExceptionHandler != null) ai.ExceptionHandler(e);
			}
		}

		private void OnRead(IAsyncResult ar) {
			AsyncContextIO ai = (AsyncContextIO) ar.AsyncState;
			TcpClient c = client;
			// A stream from an older client, or a closed client, means the read belongs to a dead
			// connection.
			if (c == null || !c.Connected || !ai.Stream.Equals(c.GetStream()))
				return; // Ignore old connections

			try {
				int read = ai.Stream.EndRead(ar);
				// Zero bytes means the server closed the connection; Update closes it.
				if (read == 0)
					state = AsyncNetworkState.ConnectionError;
				lock (readStreamLock) {
					// Appends at the end. Update restores its own parse position afterwards.
					readStreamMain.Position = readStreamMain.Length;
					readStreamMain.Write(ai.Buffer, 0, read);
				}

			} catch (System.Exception e) {
				state = AsyncNetworkState.ConnectionError;

				if (ai.ExceptionHandler != null) ai.ExceptionHandler(e);

			} finally {
				// Runs on success and on failure, so the buffer is reused and Update may start the
				// next read.
				lock (bufferCache) {
					bufferCache.Enqueue(ai.Buffer);
				}
				reading = false;
			}
		}
	}
}
