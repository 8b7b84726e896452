// Stand-in for Unity's UnityEngine.WWW and WWWForm: a form POST awaited by yielding it; error holds a transport failure or an HTTP error status.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url, WWWForm form)
        {
            Web.Fetch(url, form.data, "application/x-www-form-urlencoded", 0, Complete);
        }

        public string error { get; private set; }
        public bool isDone { get; private set; }
        public override bool keepWaiting { get { return !isDone; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        private void Complete(long status, byte[] data, string failure)
        {
            // An HTTP error status reads as the number and the enum's name, such as "404
            // NotFound", where Unity writes "404 Not Found".
            error = failure ?? (status >= 400 ? status + " " + (HttpStatusCode)status : null);
            isDone = true;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        internal byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
        }
    }
}
