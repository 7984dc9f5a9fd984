/*
 * Lists the supported language codes, a matching enum, and a conversion from enum to code. List
 * and LanguageType use the same order, so List[(int)type] gives the same code as
 * GetLanguageFromLanguageType.
 */
using System.Collections.Generic;

namespace Jalvabex
{
    namespace Consts
    {
        public static class Language
        {
            public const string JA = "ja";
            public const string EN = "en";
            public const string DE = "de";
            public const string FR = "fr";

            private static readonly List<string> list = new List<string>()
            {
              JA,
              EN,
              DE,
              FR,
            };

            /// <summary>
            /// Returns a copy on each call, so the list inside cannot be changed by callers.
            /// </summary>
            public static List<string> List { get { return new List<string>(list); } }

            public enum LanguageType
            {
                JA,
                EN,
                DE,
                FR,
            }

            public static string GetLanguageFromLanguageType(LanguageType langType)
            {
                // EN is also the default, so LanguageType.EN and any value outside the enum both
                // return "en".
                string language = EN;
                switch (langType)
                {
                    case LanguageType.JA:
                        language = JA;
                        break;
                    case LanguageType.DE:
                        language = DE;
                        break;
                    case LanguageType.FR:
                        language = FR;
                        break;
                    default:
                        break;
                }
                return language;
            }
        }
    }
}
