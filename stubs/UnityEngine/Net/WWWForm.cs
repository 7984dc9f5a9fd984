// Engine stand-in: UnityEngine.WWWForm, form fields sent url-encoded as a POST body.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            // A null value is sent as an empty field here; Unity's AddField turns the value
            // straight into bytes, which fails on null.
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", "application/x-www-form-urlencoded" },
        };

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var pair in fields)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append('&');
                    }
                    sb.Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
