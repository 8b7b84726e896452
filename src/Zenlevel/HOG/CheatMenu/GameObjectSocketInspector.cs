/*
 * Runs a debug inspector that lets a local TCP client read live scene data. A listener on the
 * loopback port accepts clients, and each client gets a UserConnection whose background thread
 * parses request lines into Request objects and adds them to the shared queue. Update, on Unity's
 * main thread, empties that queue under the same lock. For each request it resolves a GameObject,
 * an optional component and a chain of member names through reflection, then writes one JSON-like
 * line or an error message back through the request's own connection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System;
using System.IO;
using Zenlevel.HOG;
using System.Threading;
using System.Reflection;

namespace Zenlevel.HOG.CheatMenu
{
	public class GameObjectSocketInspector : ASingleton<GameObjectSocketInspector>
	{
		private TcpListener listener;
		private Thread listenerThread;
		private const int PORT_NUM = 12666;
	
		/// <summary>
		/// Filled by client threads and drained by Update; every access locks on this queue object.
		/// </summary>
		Queue<Request> requests = new Queue<Request> ();

		public void Start ()
		{
			DoListen ();
			
			if (IsPlayingInGameOrEditor ()) {
				// Keep the game running always, even if not focused (that way it can still answer the GSI)
				Application.runInBackground = true;
			}
		}

		private bool IsPlayingInGameOrEditor()
		{
			return Application.isPlaying;
		}

		protected void OnDestroy ()
		{
			// Stopping the listener makes a pending accept end with ObjectDisposedException, which
			// the accept callback catches.
			Application.runInBackground = false;
			if (listener != null) {
				lock (listener) {
					listener.Stop ();
				}
			}
		}

		protected void Update ()
		{
			// The client threads enqueue while this dequeues, so both hold the queue's lock.
			lock (requests) {
				while (requests.Count > 0) {
					// Requests are handled while the lock is held, so client threads that try to
					// enqueue wait until the queue is empty.
					FindGameVariable (requests.Dequeue ());
				}
			}
		}

		void DoListen ()
		{
			// Creates TcpListener to Port 12666, on this device only
			try {
				listener = new TcpListener (IPAddress.Loopback, PORT_NUM);
				lock (listener) {
					// Start TcpListener
					listener.Start ();
					// Any failure here, such as the port already being bound, is only logged, and
					// no accept is left pending.
					listener.BeginAcceptTcpClient (new AsyncCallback (DoAcceptTcpClientCallback), listener);
				}
			} catch (Exception ex) {
				Debug.LogException (ex);
			}
		}

		void DoAcceptTcpClientCallback (IAsyncResult ar)
		{
			// Runs on a pool thread; locking the listener orders it against OnDestroy's Stop.
			lock (listener) {
				TcpClient client;
				try {
					client = listener.EndAcceptTcpClient (ar);
				} catch (ObjectDisposedException) {
					// The listener was stopped (OnDestroy): no client is waiting.
					return;
				}
			
				// The connection is not stored here; its own reading thread keeps it working.
				new UserConnection (client);
			
				//Restart listening
				listener.Stop ();
				// Each accepted client leads to a fresh listener on the same port with a new
				// pending accept.
				DoListen ();
			}
		}

		/// <summary>
		/// request.GameObject is a plain path, "path[x]" for a JSON array of all children, or
		/// "path[n]" for the n-th child. Any exception, such as a bad index, becomes the response
		/// text, and the finally block sends exactly one line per request.
		/// </summary>
		private void FindGameVariable (Request request)
		{
			string reponse = string.Empty;
			try {
				string gameObjectPath = request.GameObject;
				string index = null;

				if (request.GameObject.Contains ("[") && request.GameObject.Contains ("]")) {
					// Example: "Panel[3]" splits on '[' into "Panel" and "3]", and the second
					// split yields "3".
					index = request.GameObject.Split (new char[]{ '[' })[1].Split (new char[]{ ']' })[0];
					gameObjectPath = request.GameObject.Split (new char[]{ '[' })[0];
				}

				GameObject gameObject = null;
				//Finds by index
				if (index != null) {
					if (index == "x") {
						gameObject = GameObject.Find (gameObjectPath);

						var children = new List<GameObject> ();
						for (int i = 0; i < gameObject.transform.childCount; ++i) {
							children.Add (gameObject.transform.GetChild (i).gameObject);
						}

						reponse = CollectionToJSON (children);
					} else {
						var children = new List<GameObject> ();
						for (int i = 0; i < GameObject.Find (gameObjectPath).transform.childCount; ++i) {
							children.Add (GameObject.Find (gameObjectPath).transform.GetChild (i).gameObject);
						}
						// A non-numeric index makes int.Parse throw, and an index past the last
						// child makes the list indexer throw; either message is sent back.
						gameObject = children [int.Parse (index)];
						reponse = ObjectToJSON (gameObject);
					}
					
				} else {
					gameObject = GameObject.Find (request.GameObject);
					reponse = ObjectToJSON (gameObject);
				}
			
				// Only the plain-path branch reaches this check with a null object, because the
				// indexed branches dereference the Find result first.
				if (gameObject == null) {
					reponse = string.Format ("Game Object {0} not found on the scene!", request.GameObject);
				} else if (request.Component != null) {
					// Looks the component up by type name; a component that is not a MonoBehaviour
					// gives null and the whole GameObject is serialized instead.
					var monoBehaviour = gameObject.GetComponent (request.Component) as MonoBehaviour;
					if (monoBehaviour != null) {
						BindingFlags flags = BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.Instance
		                     | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
						object currentObject = monoBehaviour;
					
						if (request.Fields.Count > 0) {
							
							// Names are followed as a path, each looked up on the current value's
							// type. Example: "stats,hp" reads monoBehaviour.stats, then stats.hp.
							// Only the last step's result is sent; a missing name sets the error
							// text but leaves currentObject unchanged.
							foreach (var field in request.Fields) {
								gameObjectPath = field;
								index = null;
								if (field.Contains ("[") && field.Contains ("]")) {
									index = field.Split (new char[]{ '[' })[1].Split (new char[]{ ']' })[0];
									gameObjectPath = field.Split (new char[]{ '[' })[0];
								}
								// Fields are tried before properties, with public, non-public,
								// instance and static members all included.
								FieldInfo fieldInfo = currentObject.GetType ().GetField (gameObjectPath, flags);
								PropertyInfo propertyInfo = null;
								if (fieldInfo != null) {
									// An index on a value that is not a collection is ignored, and
									// the whole value is used.
									if (index != null && fieldInfo.GetValue (currentObject) is ICollection) {
										currentObject = GetValueCollection (fieldInfo.GetValue (currentObject) as ICollection, index);
									} else {
										currentObject = fieldInfo.GetValue (currentObject);
									}
									if (IsPrimitive (currentObject)) {
										reponse = "{\"value\":" + PrimitiveToJSON (currentObject) + "}";
									} else {
										reponse = ObjectToJSON (currentObject);
									}
								
								} else if ((propertyInfo = currentObject.GetType ().GetProperty (gameObjectPath, flags))
							          != null) {
									if (index != null
								     && propertyInfo.GetGetMethod ().Invoke (currentObject, new object[0]) is ICollection) {
										currentObject = GetValueCollection (propertyInfo.GetGetMethod ().Invoke (currentObject, new object[0]) as ICollection, index);
									} else {
										currentObject = propertyInfo.GetGetMethod ().Invoke (currentObject, new object[0]);
									}
								
									if (IsPrimitive (currentObject)) {
										reponse = "{\"value\":" + PrimitiveToJSON (currentObject) + "}";
									} else {
										reponse = ObjectToJSON (currentObject);
									}
								} else {
									reponse = string.Format ("Field {0} of {1} on {2} not found on the scene!", field, currentObject, request.GameObject);
								}
							}	
						} else {
							reponse = ObjectToJSON (monoBehaviour);
						}
					} else {
						reponse = ObjectToJSON (gameObject);
					}
				}
			
			
			} catch (Exception e) {
				reponse = e.Message;
			
			} finally {
				request.Connection.SendResponse (reponse);
			}
		}

		/// <summary>
		/// Arrays and lists are indexed with the parsed integer, and dictionaries with the raw
		/// index string. Any other collection gives null.
		/// </summary>
		private object GetValueCollection (ICollection obj, string index)
		{
			if (obj is Array) {
				return ((Array)obj).GetValue (int.Parse (index));
			} else if (obj is IList) {
				return ((IList)obj) [int.Parse (index)];
			} else if (obj is IDictionary) {
				return ((IDictionary)obj) [index];
			}

			return null;
		}

		/// <summary>
		/// UserConnection threads enqueue through this property and must lock on the returned
		/// queue.
		/// </summary>
		public Queue<Request> Requests {
			get {
				return requests;
			}
		}

		#region JSON Serialization

		/// <summary>
		/// Only these eight types count as primitives; others such as byte, decimal or enums are
		/// serialized as objects or as ToString text.
		/// </summary>
		private bool IsPrimitive (object obj)
		{
			return obj is int
				|| obj is string
				|| obj is bool
				|| obj is float
				|| obj is long
				|| obj is double
				|| obj is short
				|| obj is uint;
		}

		private string PrimitiveToJSON (object obj)
		{
			if (obj is string) {
				return "\"" + (obj != null ? this.cleanLineBreaks (obj as string) : "null") + "\"";
			}

			return obj == null ? null : obj.ToString ();
		}

		/// <summary>
		/// Keeps each response on one line for the client's line reader: "a\nb" becomes
		/// "a[newLine]b".
		/// </summary>
		private string cleanLineBreaks (string str)
		{
			string lineBreak = "\n";
			string rightLineBreak = "[newLine]";

			return str.Replace (lineBreak, rightLineBreak);

		}

		/// <summary>
		/// Numbers stay unquoted, as in "hp":5. Bools and plain objects become quoted ToString
		/// text, as in "on":"True", so nested objects are not expanded unless they are collections.
		/// </summary>
		private string FieldToJSON (object obj, string field)
		{
			if (obj is string) {
				return string.Format ("\"{0}\":\"{1}\"", field, obj != null ? this.cleanLineBreaks (obj as string) : "null");
			} else if (obj is bool) {
				return string.Format ("\"{0}\":\"{1}\"", field, obj ?? "null");
			} else if (IsPrimitive (obj)) {
				return string.Format ("\"{0}\":{1}", field, obj ?? "null");
			} else if (obj is ICollection) {
				return "\"" + field + "\":" + CollectionToJSON (obj as ICollection);
			} else {
				return string.Format ("\"{0}\":\"{1}\"", field, obj ?? "null");
		
			}
		}

		/// <summary>
		/// Arrays and lists become JSON arrays. Dictionaries become arrays of one-member objects,
		/// so {a:1,b:2} gives [{"a":1},{"b":2}]. Any other ICollection gives "[]".
		/// </summary>
		private string CollectionToJSON (ICollection obj)
		{
			if (obj is Array) {

				string response = "[";
				int i = 0;
				Array array = obj as Array;
				foreach (var item in array) {
					if (IsPrimitive (item)) {
						response += PrimitiveToJSON (item);
					} else {
						response += ObjectToJSON (item);
					}
					// Adds a comma after every item but the last: with 3 items, after items 0 and
					// 1.
					if (i++ < array.Length - 1) {
						response += ",";
					}
				}
				response += "]";
				return response;
			} else if (obj is IList) {
				string response = "[";
				int i = 0;
				IEnumerator enumerator = (obj as IList).GetEnumerator ();
				while (enumerator.MoveNext ()) {
					if (IsPrimitive (enumerator.Current)) {
						response += PrimitiveToJSON (enumerator.Current);
					} else {
						response += ObjectToJSON (enumerator.Current);
					}
					
					if (i++ < (obj as IList).Count - 1) {
						response += ",";
					}
				}
				response += "]";
				return response;
			} else if (obj is IDictionary) {
				string response = "[";
				int i = 0;
				IDictionaryEnumerator enumerator = (obj as IDictionary).GetEnumerator ();
				while (enumerator.MoveNext ()) {
					response += "{" + FieldToJSON (enumerator.Entry.Value, enumerator.Entry.Key.ToString ()) + "}";								
					if (i++ < (obj as IDictionary).Count - 1) {
						response += ",";
					}
				}
				response += "]";
				return response;
			} else {
				return "[]";

			}
		}

		/// <summary>
		/// Lists every field and then every property of the object's type, both public and
		/// non-public. A property whose public getter is missing, or whose call throws, as an
		/// indexer does with no arguments, is skipped by the empty catch.
		/// </summary>
		private string ObjectToJSON (object obj)
		{

			if (obj == null) {
				return "{}";
			}
			if (obj is ICollection) {
				return this.CollectionToJSON (obj as ICollection);
			}

			string json = "{";
			BindingFlags flags = BindingFlags.GetField | BindingFlags.GetProperty | BindingFlags.Instance
		                     | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

			FieldInfo[] fieldsInfo = obj.GetType ().GetFields (flags);

			int i = 0;
			foreach (var field in fieldsInfo) {
				++i;
				string response = FieldToJSON (field.GetValue (obj), field.Name);
				json += response;
				if (i < fieldsInfo.Length && response != string.Empty) {
					json += ",";
				}

			}
			i = 0;
			PropertyInfo[] propertiesInfo = obj.GetType ().GetProperties (flags);

			// Joins the field section and the property section.
			if (fieldsInfo.Length > 0
			    && propertiesInfo.Length > 0) {
				json += ",";
			}
			foreach (var property in propertiesInfo) {
				try {
					++i;
					string response = FieldToJSON (property.GetGetMethod ().Invoke (obj, new object[0]), property.Name);
					json += response;
					if (i < propertiesInfo.Length && response != string.Empty) {
						json += ",";
					}
				} catch {
				}
			}

			if (obj is GameObject) {
				if (propertiesInfo.Length > 0
				    || fieldsInfo.Length > 0) {
					json += ",";
				}
				// Camera.main projects the world position to screen pixels. The UI position is the
				// RectTransform's rect center in world space when the object has a Canvas parent,
				// and zero otherwise.
				Vector3 screenPos = Camera.main.WorldToScreenPoint ((obj as GameObject).transform.position);
				Vector3 screenPosUI = new Vector3 ();
				Canvas canvas = (obj as GameObject).GetComponentInParent <Canvas> ();
				if (canvas != null) {
					Vector2 rectCenter = ((obj as GameObject).transform as RectTransform).rect.center;
					screenPosUI = (obj as GameObject).GetComponent <RectTransform> ().TransformPoint (rectCenter);
				}
				json += string.Format ("\"{0}\":{1}", "screenPosition", "{" + string.Format ("\"x\":{0},\"y\":{1}", screenPos.x, screenPos.y) + "}");
                json += ",";
                json += string.Format("\"{0}\":{1}", "screenPositionUI", "{" + string.Format("\"x\":{0},\"y\":{1}", screenPosUI.x, screenPosUI.y) + "}");
                json += ",";
                // Converts pixels to points as pixels * 72 / (dpi / 2): at 326 dpi, x = 652 gives
                // 652 * 72 / 163 = 288.
                json += string.Format("\"{0}\":{1}", "screenPositionPoints", "{" + string.Format("\"x\":{0},\"y\":{1}", screenPos.x * 72f / (Screen.dpi / 2f), screenPos.y * 72f / (Screen.dpi / 2f)) + "}");
                json += ",";
                json += string.Format("\"{0}\":{1}", "screenPositionUIPoints", "{" + string.Format("\"x\":{0},\"y\":{1}", screenPosUI.x * 72f / (Screen.dpi / 2f), screenPosUI.y * 72f / (Screen.dpi / 2f)) + "}");
			}

			// Drops a trailing comma left by the separators above or by skipped properties.
			if (json.EndsWith (",")) {
				json = json.Substring (0, json.Length - 1);
			}
			json += "}";

			return json;
		}
		#endregion
	}

	/// <summary>
	/// Holds one client's socket, reader and writer. A dedicated thread reads request lines, and
	/// the inspector writes replies from the main thread through SendResponse.
	/// </summary>
	public class UserConnection
	{
		// Client communication
		private Stream clientStream;
		private TcpClient client;
		private StreamWriter streamWriter;
		private StreamReader streamReader;
		private Thread clientThread;

		public UserConnection (TcpClient client)
		{
			this.client = client;
			clientStream = client.GetStream ();
			streamWriter = new StreamWriter (clientStream);
			streamReader = new StreamReader (clientStream);

			// A greeting line is sent before any request is read.
			streamWriter.WriteLine ("Connected!");
			streamWriter.Flush ();
			clientThread = new Thread (new ThreadStart (ListenMessages));
			clientThread.Start ();	
		}

		/// <summary>
		/// Writes one line per handled request and does nothing once the socket reports it is
		/// disconnected.
		/// </summary>
		public void SendResponse (string message)
		{
			if (client.Connected) {
				streamWriter.WriteLine (message);
				streamWriter.Flush ();
			}
		}

		//Reads every request from the socket to know which variable they want to read and send it back
		private void ListenMessages ()
		{
			while (client.Connected) {
				if (clientStream.CanRead) {

					// Blocks until a full line arrives; null means the stream has ended.
					string message = streamReader.ReadLine ();
					if (message != null) {
						Debug.Log (message);
						// The format is "GameObjectPath,Component,field1,field2...". For example,
						// "Player,Health,stats,hp" gives Component "Health" and Fields
						// ["stats","hp"]. A single token leaves Component null and Fields empty,
						// and names cannot contain commas.
						string[] request = message.Trim ().Split (new char[]{ ',' });
						Request req = new Request ();
						req.Connection = this;
						req.GameObject = request [0];
						if (request.Length >= 2) {
							req.Component = request [1];
						}
						List<string> fields = new List<string> ();
						for (int i = 2; i < request.Length; i++) {
							fields.Add (request [i]);
						}
						req.Fields = fields;
						// Reaches the inspector through its singleton instance and locks on the
						// same queue that Update drains.
						var requests = ASingleton<GameObjectSocketInspector>.Instance.Requests;
						lock (requests) {
							requests.Enqueue (req);
						}

					
					} else {
						// The client closed the connection; the thread ends with this method.
						break;
					}
				}
				// Pauses 10 ms between reads.
				System.Threading.Thread.Sleep (10);
			} 
		}
	}
}
