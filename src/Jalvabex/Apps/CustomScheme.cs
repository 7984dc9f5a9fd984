/*
 * Maps custom-scheme URIs to handlers keyed by host and builds such URIs from call-like text.
 * Execute parses the query into Arguments and calls the handler registered under the URI's host.
 * Handlers are registered either directly or by method name found through reflection, with the
 * name derived from the host by a naming convention. CreateCustomScheme turns text such as
 * name(args) into a URI with a query string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;

namespace Jalvabex.Apps
{
    public class CustomScheme
    {
        #region ** variables **

        /// <summary>
        /// Query parameters of one URI as key/value pairs; values are unescaped, keys are kept as
        /// they appear.
        /// </summary>
        public class Arguments
        {
            Dictionary<string, string> args;

            public Arguments(Uri uri)
            {
                // Returns the query without the leading question mark; each part split on '&'
                // becomes one entry.
                string query = uri.GetComponents(UriComponents.Query, UriFormat.UriEscaped);
                if (query != null)
                {
                    string[] args = query.Split('&');
                    Dictionary<string, string> attributes = new Dictionary<string, string>();

                    for (int i = 0; i < args.Length; i++)
                    {
                        string[] keyValue = args[i].Split('=');
                        if (keyValue.Length >= 1)
                        {
                            // A part with no '=' gets an empty value; only the text between the
                            // first and second '=' is kept, so "a=b=c" gives "b". A repeated key
                            // throws from Dictionary.Add.
                            attributes.Add(keyValue[0], keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty);
                        }
                    }
                    this.args = attributes;
                }
            }

            /// <summary>
            /// Returns null both for a missing key and when no query was parsed.
            /// </summary>
            public string Get(string key)
            {
                string result;
                if (this.args != null && this.args.TryGetValue(key, out result))
                {
                    return result;
                }
                return null;
            }

            public Dictionary<string, string> GetAll()
            {
                return args;
            }
        }

        public class NamingConvention
        {
            public enum Case
            {
                Pascal,
                Camel,
                Snake
            }

            /// <summary>
            /// Turns a dotted host into a method name. Example: "open.page" gives "OpenPage"
            /// (Pascal), "openPage" (Camel) or "open_page" (Snake).
            /// </summary>
            public static string ApplyNamingConvention(Case c, string str)
            {
                switch (c)
                {
                    case Case.Pascal:
                        str = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.Replace(".", " ")).Replace(" ", string.Empty);
                        break;
                    case Case.Camel:
                        // The leading "a" takes the capital that title casing gives the first word
                        // and is then cut off, leaving the first word lower-case.
                        str = CultureInfo.CurrentCulture.TextInfo.ToTitleCase("a" + str.Replace(".", " ")).Substring(1).Replace(" ", string.Empty);
                        break;
                    case Case.Snake:
                        str = CultureInfo.CurrentCulture.TextInfo.ToLower(str).Replace(".", "_");
                        break;
                }
                
                return str;
            }
        }

        Dictionary<string, Action<Arguments>> events = new Dictionary<string, Action<Arguments>>();
        #endregion

        #region ** methods **

        static readonly char[] quotations = new char[]{'\'','"'};
        public bool Execute(Uri uri)
        {
            Arguments arguments = new Arguments(uri);

            Action<Arguments> action;
            bool succeeded = false;
            // Looks up the host and records whether a handler was found; exceptions thrown by the
            // handler propagate to the caller.
            if (succeeded = events.TryGetValue(uri.Host, out action))
            {
                action(arguments);
            }
            else
            {
                Debug.Log (uri.Host + "が見つかりません");
            }
            return succeeded;
        }

        public void AddEvent(string host, object instance, NamingConvention.Case namingConvention, string prefix = "")
        {
            // Example: host "open.page", Pascal and prefix "On" look for a method named
            // "OnOpenPage" taking Arguments.
            var delegateName = prefix + NamingConvention.ApplyNamingConvention(namingConvention, host);
            try
            {
                // Binds to an instance method of that name on the given object; if none fits, the
                // error is logged and nothing is registered.
                var functionDelegate = (Action<Arguments>)System.Delegate.CreateDelegate(typeof(Action<Arguments>), instance, delegateName);
                AddEvent(host, functionDelegate);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        public void AddEvent(string eventName, Action<Arguments> eventDelegate)
        {
            // Keys are stored in lower case, so Execute finds a handler only when the URI host is
            // lower case; registering the same name twice throws.
            events.Add(eventName.ToLower(), eventDelegate);
        }

        /// <summary>
        /// Reads text of the form name(params): characters before '(' are skipped, the name runs to
        /// ',' or ')', and parameters run to the next ')'. Example: "call('open', {id: 5})" gives
        /// name "open" and parameters "{id: 5}".
        /// </summary>
        public static string CreateCustomScheme(string message)
        {
            string eventName, parameters;
            using (var sr = new StringReader(message))
            {
                int state = 0;
                bool isEnded = false;
                StringBuilder sbEventName = new StringBuilder();
                StringBuilder sbParameters = new StringBuilder();
                while (sr.Peek() > -1 && !isEnded)
                {
                    char c = (char)sr.Read();
                    // States: 0 before '(', 1 reading the name, 2 reading parameters, 3 finished;
                    // the loop stops on the next character read in state 3 or at the end of the
                    // text.
                    switch (state)
                    {
                        default:
                        case 0:
                            if (c == '(') state++;
                            break;
                        case 1:
                            if (c == ',') state++;
                            else if (c == ')') state += 2;
                            else sbEventName.Append(c);
                            break;
                        case 2:
                            if (c == ')') state++;
                            else sbParameters.Append(c);
                            break;
                        case 3:
                            isEnded = true;
                            break;
                    }
                }
                // Surrounding whitespace and then quote marks are removed from the name.
                eventName = sbEventName.ToString().Trim().Trim(quotations);
                parameters = sbParameters.ToString().Trim();
            }
            return CreateCustomScheme(eventName, parameters);
        }

        public static string CreateCustomScheme(string e, string parameters)
        {
            // Outer braces are removed and the rest is split on commas, skipping empty parts.
            parameters = parameters.Trim().TrimStart('{').TrimEnd('}');
            string[] splitParam = parameters.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string uri = string.Empty;
            string separator = "?";
            if (splitParam != null && splitParam.Length > 0)
            {
                foreach (var item in splitParam)
                {
                    // Splits on the first ':' only, so a value may itself contain colons.
                    string[] sp = item.Split(new char[] {':'}, 2);
                    string key = sp[0].Trim().Trim(quotations);
                    string value = sp[1].Trim().Trim(quotations);
                    Debug.Log(key + " = " + value);

                    // Pairs are joined as "?k=v&k2=v2" after trimming; for example "{id: 5,
                    // 'name': \"x\"}" with event "open" gives the fixed prefix followed by
                    // "open/?id=5&name=x".
                    uri += separator + key + "=" + value;
                    separator = "&";
                }
            }
            Debug.Log("dciapp://" + e + "/" + uri);
            return "dciapp://" + e + "/" + uri;
        }
        #endregion
    }
}
