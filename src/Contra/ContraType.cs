/*
 * Gathers the game's shared constants under one static-only holder. It covers stage limits and
 * asset paths, bracketed tags for finding child objects, UI object and parameter names, popup
 * button codes, and asset bundle folders with a per-bundle version table. It also holds a
 * share-text template table, a built-in four-language string table, and enums for cameras,
 * difficulty, tasks, units, items, bullets and packed stage-progress keys. Only two nested classes
 * carry logic: PIVOT_TAG rebuilds tags with a prefix or suffix, and SHARE.GetString expands
 * template keys. Several "lang:" values in the share table name items in the string table, and
 * some of those items hold braced placeholders that point back into the share table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Contra
{
    /// <summary>
    /// Nothing here needs an instance: every member is a const, a static field, a nested class or
    /// an enum. The static collections are built once, when their class is first initialised, and
    /// every reader shares them. Even readonly ones such as VERSION_LIST can have their contents
    /// changed, and the non-readonly STAGE_ASSETS_LIST, SCORE_CHARS and BUILTIN_DATA can be
    /// reassigned outright. STAGE_ASSETS_LIST holds stage i+1's path at index i, and its four
    /// entries match MAX_STAGE in count. Each entry is a compile-time concatenation such as
    /// ASSET_BUNDLES.ENDOR + "/Stage/Stage1".
    /// </summary>
    public class ContraType
    {
        /// <summary>
        /// コンティニュー強制の残機数
        /// </summary>
        public const int CONTINUE_DEAD_COUNT = 3;
        
        /// <summary>
        /// ステージ数
        /// </summary>
        public const int MAX_STAGE = 4;

        /// <summary>
        /// ステージアセットリスト
        /// </summary>
        public static string[] STAGE_ASSETS_LIST = new string[]
        {
            ASSETS.STAGE1,
            ASSETS.STAGE2,
            ASSETS.STAGE3,
            ASSETS.STAGE4,
        };

        /// <summary>
        /// Each value is a name wrapped in one square bracket on each side. The PIVOT_TAG helpers
        /// strip exactly one character from each end of a tag, so tags passed to them must keep
        /// this shape for the result to stay well formed.
        /// </summary>
        public class GAME_OBJECT_TAG
        {
            /// <summary>
            /// These are const strings, so their text is copied into each compiled caller; code in
            /// another assembly sees a changed value only after it is rebuilt.
            /// </summary>
            public const string UNIT		= "[Unit]";
            public const string COLLISION	= "[Collision]";
            public const string GRAPHICS2D	= "[Graphics2D]";
            public const string PIVOT		= "[Pivot]";
            public const string EVENT		= "[Event]";
            public const string ATTRIBUTE	= "[Attribute]";
            public const string REF			= "[Ref]";
        }

        /// <summary>
        /// Bracketed names of pivot points, plus two helpers that build variant tags from them. The
        /// helpers only rebuild the string and look nothing up, so a derived tag such as
        /// "[L_CorePoint]" matches something only if an object really carries that name.
        /// </summary>
        public class PIVOT_TAG
        {
            public const string BULLET_FIRE_POINT	= "[BulletFirePoint]";
            public const string CORE_POINT			= "[CorePoint]";
            public const string ATTACK_PUNCH_POINT	= "[AttackPunchPoint]";
            public const string ATTACK_TARGET_POINT	= "[AttackTargetPoint]";//ロック対象
            /// <summary>
            /// The text keeps the spelling GrasbPoint, so object names must match it letter for
            /// letter.
            /// </summary>
            public const string GRASB_POINT			= "[GrasbPoint]";
            public const string DAMAGE_AREA			= "[DamageArea]";
            public const string TARGET_POINT		= "[TargetPoint]";
            public const string DAMAGE_EFFECT_POINT	= "[DamageEffectPoint]";
            
            /// <summary>
            /// Inserts the prefix and an underscore after the opening bracket: the first and last
            /// characters of tag are dropped and the rest is rewrapped. Example: prefix "L" with
            /// BULLET_FIRE_POINT gives "[L_BulletFirePoint]". A null or empty prefix, or a tag
            /// shorter than two characters, returns tag unchanged. The outer characters are dropped
            /// without checking that they are brackets, and the two-character tag "[]" yields
            /// "[L_]".
            /// </summary>
            public static string GetPrefixTag(string prefix, string tag)
            {
                // The order of the checks matters. With a null or empty prefix the method returns
                // before touching tag, so a null tag comes back as null. With a real prefix, a
                // null tag throws NullReferenceException at tag.Length.
                if (null == prefix || prefix.Equals(string.Empty) || tag.Length < 2)
                {
                    return tag;
                }
                // Substring(1, Length - 2) keeps everything between the first and last character.
                // For "[CorePoint]", 11 characters long, that is 9 characters from index 1:
                // "CorePoint".
                string tmp = tag.Substring( 1, (tag.Length-2) );
                return "[" + prefix + "_" + tmp + "]";
            }
            /// <summary>
            /// Mirror of GetPrefixTag: it puts an underscore and the suffix before the closing
            /// bracket, so CORE_POINT with suffix "2" gives "[CorePoint_2]". The same early return
            /// covers a null or empty suffix or a tag under two characters, and the same null-tag
            /// behaviour follows from the check order.
            /// </summary>
            public static string GetSuffixTag(string tag, string suffix)
            {
                if (null == suffix || suffix.Equals(string.Empty) || tag.Length < 2)
                {
                    return tag;
                }
                string tmp = tag.Substring( 1, (tag.Length-2) );
                // The two helpers nest cleanly because each result again has one bracket at each
                // end. GetSuffixTag(GetPrefixTag("L", DAMAGE_AREA), "2") gives "[L_DamageArea]"
                // and then "[L_DamageArea_2]".
                return "[" + tmp + "_" + suffix + "]";
            }
        }

        public class GAME_BASE_SETTING
        {
            /// <summary>
            /// At 30 frames per second one frame lasts 1/30 s, about 33.3 ms, so 90 frames span 3
            /// seconds.
            /// </summary>
            public const int FPS	= 30;
        }

        /// <summary>
        /// Names of objects and parameters in the in-game UI, nested by screen and then by kind, so
        /// references read as UI_NAME.GAME_UI.OBJECT.SCORE.
        /// </summary>
        public class UI_NAME
        {
            public class GAME_UI
            {
                /// <summary>
                /// Unlike the bracketed tags above, these are bare lower-case or camelCase words.
                /// The four *_CHAR_PREFIX values end in an underscore and are prefixes rather than
                /// whole names.
                /// </summary>
                public class OBJECT
                {
                    public const string LIFE                = "life";

                    /// <summary>
                    /// Six on-screen control names; each string is its constant's name in lower
                    /// case, e.g. BTN_LIEDOWN is "btn_liedown".
                    /// </summary>
                    public const string BTN_LEFT            = "btn_left";
                    public const string BTN_RIGHT           = "btn_right";
                    public const string BTN_ATTACK          = "btn_attack";
                    public const string BTN_JUMP            = "btn_jump";
                    public const string BTN_LIEDOWN         = "btn_liedown";
                    public const string BTN_PAUSE           = "btn_pause";

                    /// <summary>
                    /// Three score displays, each with its own character prefix. The detail and
                    /// bonus prefixes extend their display's name ("scoreDetail" + "_char_"), while
                    /// the main score's prefix is only "char_", without "score".
                    /// </summary>
                    public const string SCORE               = "score";
                    public const string SCORE_CHAR_PREFIX   = "char_";
                    public const string SCORE_DETAIL        = "scoreDetail";
                    public const string SCORE_DETAIL_CHAR_PREFIX    = "scoreDetail_char_";
                    public const string SCORE_BONUS         = "scoreBonus";
                    public const string SCORE_BONUS_CHAR_PREFIX    = "scoreBonus_char_";

                    /// <summary>
                    /// Combo display, its gauge and its character prefix, named in the same
                    /// camelCase style as the score entries.
                    /// </summary>
                    public const string COMBO               = "combo";
                    public const string COMBO_GAUGE         = "comboGauge";
                    public const string COMBO_CHAR_PREFIX   = "combo_char_";

                    /// <summary>
                    /// The seconds and milliseconds texts are separate objects from the time bar
                    /// and from the "time" container name.
                    /// </summary>
                    public const string TIME                = "time";
                    public const string TEXT_TIME_S         = "text_time_s";
                    public const string TEXT_TIME_MS        = "text_time_ms";
                    public const string BAR_TIME            = "bar_time";

                    /// <summary>
                    /// Progress is shown both as text and as a bar, with separate icon names below
                    /// for the progress marker and the current position.
                    /// </summary>
                    public const string TEXT_PROGRESS       = "text_progress";
                    public const string BAR_PROGRESS        = "bar_progress";

                    public const string ICON_PROGRESS       = "icon_progress";
                    public const string ICON_CURRENT        = "icon_current";

                    /// <summary>
                    /// Arrow icon names mix an underscore with camelCase ("icon_arrowUp"), so they
                    /// must be written exactly as stored.
                    /// </summary>
                    public const string ICON_ARROW_UP       = "icon_arrowUp";
                    public const string ICON_ARROW_RIGHT    = "icon_arrowRight";
                }

                /// <summary>
                /// Parameter names rather than object names. LIFE_NUM has the same text, "life", as
                /// OBJECT.LIFE, but the two are separate constants and editing one does not change
                /// the other.
                /// </summary>
                public class PARAM
                {
                    /// <summary>
                    /// パラメータセット用 残機数パラメータ名
                    /// </summary>
                    public const string LIFE_NUM        = "life";

                    /// <summary>
                    /// パラメータセット用 残機数MAXパラメータ名
                    /// </summary>
                    public const string MAX_LIFE_NUM    = "max_life";

                    /// <summary>
                    /// パラメータセット用 数値パラメータ名
                    /// </summary>
                    public const string SCORE_NUM       = "num";
                }

                /// <summary>
                /// Static but neither const nor readonly, so any code can reassign it at run time;
                /// it starts at 10.
                /// </summary>
                public static int SCORE_CHARS = 10;

                /// <summary>
                /// Maps one-character strings to indices 0 to 11: each digit maps to its own value
                /// ("7" to 7), "," to 10 and "+" to 11. Keys are strings, not chars, so a single
                /// char must be looked up through its string form. Any other character, such as "-"
                /// or ".", is absent: the Dictionary indexer throws KeyNotFoundException for it,
                /// and TryGetValue returns false.
                /// </summary>
                public static readonly Dictionary<string, int> SCORE_CHARMAP =
                    new Dictionary<string, int>()
                    {
                        {"0", 0},{"1", 1},{"2", 2},{"3", 3},{"4", 4},{"5", 5},{"6", 6},{"7", 7},{"8", 8},{"9", 9},
                        {",", 10},{"+", 11}
                };
            }
        }

        /// <summary>
        /// Integer result codes for popup buttons. Several names share one value: 0 for BUTTON_0
        /// and BUTTON_UNKNOWN, 1 for OK, YES and QUIT, and 2 for CANCEL, NO, RESUME and CLOSE. A
        /// result of 1 therefore does not by itself say whether OK, YES or QUIT was meant.
        /// </summary>
        public class UI_POPUP
        {
            /// <summary>
            /// Zero doubles as the unknown code, so an int left at its default of 0 compares equal
            /// to BUTTON_UNKNOWN.
            /// </summary>
            public const int BUTTON_0       = 0;
            public const int BUTTON_UNKNOWN = 0;

            /// <summary>
            /// Because these are equal consts, a switch cannot list BUTTON_OK and BUTTON_YES as
            /// separate cases; the compiler rejects duplicate case labels.
            /// </summary>
            public const int BUTTON_1       = 1;
            public const int BUTTON_OK      = 1;
            public const int BUTTON_YES     = 1;
            public const int BUTTON_QUIT    = 1;

            public const int BUTTON_2       = 2;
            public const int BUTTON_CANCEL  = 2;
            public const int BUTTON_NO      = 2;
            public const int BUTTON_RESUME  = 2;
            public const int BUTTON_CLOSE   = 2;

            /// <summary>
            /// Codes 3 to 9 have only numbered names, with no word aliases.
            /// </summary>
            public const int BUTTON_3       = 3;
            public const int BUTTON_4       = 4;
            public const int BUTTON_5       = 5;
            public const int BUTTON_6       = 6;
            public const int BUTTON_7       = 7;
            public const int BUTTON_8       = 8;
            public const int BUTTON_9       = 9;
            
            /// <summary>
            /// Maps upper-case label text to a button code, with 16 labels over codes 1 to 9. No
            /// label maps to 0, and the default comparer is case-sensitive, so "ok" and "BTN0" are
            /// both absent. For them the indexer throws KeyNotFoundException and TryGetValue
            /// returns false.
            /// </summary>
            public static readonly Dictionary<string, int> BUTTON_LABELS = new Dictionary<string, int>()
            {
                {"BTN1", BUTTON_1}, {"OK", BUTTON_1}, {"YES", BUTTON_1}, {"QUIT", BUTTON_1},
                {"BTN2", BUTTON_2}, {"CANCEL", BUTTON_2}, {"NO", BUTTON_2}, {"RESUME", BUTTON_2}, {"CLOSE", BUTTON_2},
                {"BTN3", BUTTON_3}, {"BTN4", BUTTON_4}, {"BTN5", BUTTON_5}, {"BTN6", BUTTON_6},
                {"BTN7", BUTTON_7}, {"BTN8", BUTTON_8}, {"BTN9", BUTTON_9},
            };
        }
        
        /// <summary>
        /// Asset paths made by joining a bundle folder from ASSET_BUNDLES with a path inside it.
        /// Both parts are const, so each join is done at compile time. Stages 1 and 2 share the
        /// ENDOR bundle, while stages 3 and 4 use their own, e.g. STAGE3 is
        /// "AssetBundle/Base3D/Stage/Stage3".
        /// </summary>
        public class ASSETS
        {
            public const string OP_MOVIE	= ASSET_BUNDLES.OP_MOVIE     + "/SampleUnit";        // for sample test
            public const string STAGE1      = ASSET_BUNDLES.ENDOR        + "/Stage/Stage1";
            public const string STAGE2      = ASSET_BUNDLES.ENDOR        + "/Stage/Stage2";
            public const string STAGE3      = ASSET_BUNDLES.BASE3D       + "/Stage/Stage3";
            public const string STAGE4      = ASSET_BUNDLES.BASETOWER    + "/Stage/Stage4";
            /// <summary>
            /// LOADING and MASK share the UI bundle and its Prefab sub-folder, whose name matches
            /// ASSET_BUNDLES.CATEGORY.PREFAB but is written out literally here.
            /// </summary>
            public const string LOADING     = ASSET_BUNDLES.UI           + "/Prefab/UI.LoadingIcon";
            public const string MASK        = ASSET_BUNDLES.UI           + "/Prefab/UI.Mask";
            /// <summary>
            /// LANGUAGE and LOGO come from different bundles, DATA and RC, and LOGO sits at the
            /// bundle's top level with no sub-folder.
            /// </summary>
            public const string LANGUAGE    = ASSET_BUNDLES.DATA         + "/Language";
            public const string LOGO        = ASSET_BUNDLES.RC           + "/UI.Logo_t";
        }

        /// <summary>
        /// Bundle folder paths, all under "AssetBundle/", plus path pieces and a version table.
        /// Each of the ten folder constants appears exactly once in VERSION_LIST, so a new bundle
        /// needs both a constant here and an entry there before the list covers it.
        /// </summary>
        public class ASSET_BUNDLES
        {
            public const string BOOT		        = "AssetBundle/Boot";
            public const string OP_MOVIE	        = "AssetBundle/OpMovie";
            public const string ENDOR               = "AssetBundle/Endor";
            public const string BASE3D              = "AssetBundle/Base3D";
            public const string BASETOWER           = "AssetBundle/BaseTower";
            public const string COMMON              = "AssetBundle/Common";
            public const string DATA                = "AssetBundle/Data";
            public const string UI                  = "AssetBundle/UI";
            public const string SOUND               = "AssetBundle/Sound";
            public const string RC                  = "AssetBundle/RC";

            /// <summary>
            /// Sub-folder names inside a bundle. EFFECT already contains a slash, "Prefab/Effect",
            /// because it sits one level below PREFAB.
            /// </summary>
            public class CATEGORY
            {
                public const string ANIMATION       = "Animation";
                public const string MATERIAL        = "Material";
                public const string PREFAB          = "Prefab";
                public const string SOUND           = "Sound";
                public const string TEXTURE         = "Texture";
                public const string EFFECT          = "Prefab/Effect";
            }
            
            /// <summary>
            /// Relative path with no leading or trailing slash, like the bundle folders above, so
            /// joining it to a file name needs an explicit "/".
            /// </summary>
            public const string RESOURCES_BASE_PATH	= "Contra/Resources";

            /// <summary>
            /// The extension includes its leading dot and a platform name, so plain concatenation
            /// turns "contra.boot" into "contra.boot.android.unity3d".
            /// </summary>
            public const string EXT			        = ".android.unity3d";

            /// <summary>
            /// One entry per bundle folder, in the same order as the constants above. Each entry
            /// pairs the folder with a lower-case file name, an integer version and a UInt32 CRC,
            /// and all ten carry version 1 and CRC 0. The field is readonly only as a reference, so
            /// entries can still be added, removed or edited.
            /// </summary>
            public static readonly List<VERSION_INFO> VERSION_LIST = new List<VERSION_INFO>()
            {
                new VERSION_INFO{ PATH = BOOT         , FILE_NAME = "contra.boot"         , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = OP_MOVIE   , FILE_NAME = "contra.opmovie"      , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = ENDOR      , FILE_NAME = "contra.endor"        , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = BASE3D     , FILE_NAME = "contra.base3d"       , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = BASETOWER  , FILE_NAME = "contra.basetower"    , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = COMMON     , FILE_NAME = "contra.common"       , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = DATA       , FILE_NAME = "contra.data"         , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = UI         , FILE_NAME = "contra.ui"           , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = SOUND      , FILE_NAME = "contra.sound"        , VER = 1, CRC = 0 }
                , new VERSION_INFO{ PATH = RC         , FILE_NAME = "contra.rc"           , VER = 1, CRC = 0 }
            };
            
            
            
            /// <summary>
            /// Mutable holder with public fields and no constructor; VERSION_LIST fills it through
            /// object initializers, and any field left out keeps its default (null, 0).
            /// </summary>
            public class VERSION_INFO
            {
                public string PATH;
                public string FILE_NAME;
                public int VER;
                /// <summary>
                /// Unsigned 32-bit, the width of a CRC-32 value.
                /// </summary>
                public UInt32 CRC;
            }

            public static readonly string STREAMING_ASSETS_BASE_PATH    = "jar:file://" + Application.dataPath + "!/assets";
            /// <summary>
            /// The base ends in a slash, so a file name can be appended directly without adding
            /// one.
            /// </summary>
            public static readonly string DOWNLOAD_BASE_URL    = "https://assets.example/app_assets/contra/";
        }

        /// <summary>
        /// Text templates for score-sharing messages and links, keyed by upper-case names. A value
        /// is a literal, a "lang:" reference resolved by the language manager, or text with {KEY}
        /// placeholders naming other entries; "{encode:KEY}" also URL-escapes the result. Chains
        /// can be long: FB_LINK goes to LANDING_PAGE, LANDING_PAGE_NORMAL,
        /// lang:landing_page_normal, {LANDING_PAGE_BASE_URL}, {HTML_BASE_URL} and finally
        /// lang:html_base_url.
        /// </summary>
        public class SHARE
        {
            /// <summary>
            /// Prefix string ending in an underscore. GetString never prepends it, so any key built
            /// with it must be passed in complete.
            /// </summary>
            public const string GAMEPARAM_PREFIX = "EXTERNAL_SNS_";

            /// <summary>
            /// Fallback values, consulted only when the caller's dictionary lacks a key. There are
            /// three groups. First, lang references for text, links and pictures in NORMAL and HARD
            /// variants. Second, per-message defaults: SCORE "0", USER_NAME, and LANDING_PAGE,
            /// TEXT, PICTURE and the like pointing at the NORMAL variants. Third, Facebook and
            /// Twitter fields ending in full share URLs. Overrides reach every level of expansion,
            /// so passing TEXT = "{TEXT_HARD}" switches both TW_TEXT and FB_DESCRIPTION.
            /// </summary>
            public static readonly Dictionary<string, string> DEFAULT_PARAMS = new Dictionary<string, string>()
            {
                {"LANDING_PAGE_NORMAL", "lang:landing_page_normal"},
                {"LANDING_PAGE_HARD", "lang:landing_page_hard"},
                {"LANDING_PAGE_BASE_URL", "{HTML_BASE_URL}"},
                {"REDIRECT_URL_NORMAL", "lang:redirect_url_normal"},
                {"REDIRECT_URL_HARD", "lang:redirect_url_hard"},
                {"REDIRECT_BASE_URL", "{HTML_BASE_URL}"},
                {"TEXT_NORMAL", "lang:text_normal"},
                {"TEXT_HARD", "lang:text_hard"},
                {"PICTURE_NORMAL", "lang:picture_normal"},
                {"PICTURE_HARD", "lang:picture_hard"},
                {"PICTURE_CUSTOM_NORMAL", "lang:picture_custom_normal"},
                {"PICTURE_CUSTOM_HARD", "lang:picture_custom_hard"},
                {"PICTURE_N", "lang:picture_num"},
                {"PICTURE_BASE_URL", "lang:picture_base_url"},
                {"HTML_BASE_URL", "lang:html_base_url"},

                {"SCORE", "0"},
                {"USER_NAME", "no name"},
                {"LANDING_PAGE", "{LANDING_PAGE_NORMAL}"},
                {"REDIRECT_URL", "{REDIRECT_URL_NORMAL}"},
                {"TEXT", "{TEXT_NORMAL}"},
                {"PICTURE", "{PICTURE_NORMAL}"},
                {"PICTURE_CUSTOM", "{PICTURE_CUSTOM_NORMAL}"},
                {"PICTURE_NUMBER", "{PICTURE_N}"},
                {"HASHTAG", "lang:hashtag"},
                {"HASH", "{HASHTAG}"},
                
                {"FB_APP_ID", "YOUR_FB_APP_ID"},
                {"FB_CAPTION", "example caption"},
                {"FB_NAME", "example name"},
                {"FB_LINK", "{LANDING_PAGE}"},
                {"FB_DESCRIPTION", "{TEXT}"},
                {"FB_PICTURE", "{PICTURE}"},
                {"FB_REDIRECT_URI", "{REDIRECT_URL}"},
                {"FB_SHARE_URL", "https://www.facebook.com/dialog/feed?app_id={encode:FB_APP_ID}&caption={encode:FB_CAPTION}&name={encode:FB_NAME}&link={encode:FB_LINK}&description={encode:FB_DESCRIPTION}&picture={encode:FB_PICTURE}&redirect_uri={encode:FB_REDIRECT_URI}&display=popup"},
                
                {"TW_TEXT", "{TEXT}"},
                {"TW_LINK", "{LANDING_PAGE}"},
                {"TW_SHARE_URL", "https://twitter.com/share/?text={encode:TW_TEXT}&url={encode:TW_LINK}"},
                
            };

            /// <summary>
            /// Public entry point: it expands key using the caller's overrides first and
            /// DEFAULT_PARAMS second. parameters may be null, meaning defaults only, and an unknown
            /// key gives an empty string rather than an exception. Example: GetString("TEXT",
            /// {SCORE = "1200"}) goes TEXT, then {TEXT_NORMAL}, then lang:text_normal, whose
            /// built-in English text is "[Normal Mode] Score: {SCORE} {HASH}". SCORE then becomes
            /// "1200" from the override, and HASH resolves through HASHTAG to the hashtag language
            /// item.
            /// </summary>
            public static string GetString(string key, Dictionary<string, string> parameters = null)
            {
                return ExpandStringComponent(key, parameters, DEFAULT_PARAMS);
            }

            /// <summary>
            /// Resolves one key in three stages: fetch the raw value (caller dictionary, then
            /// defaults), translate it if it starts with "lang:", then replace the leftmost
            /// remaining {...} placeholder with that key's recursively expanded value, over and
            /// over. Both dictionaries are passed down unchanged, so an override affects nested
            /// placeholders as well as the top key. Every placeholder triggers another recursive
            /// call, so the tables must not form a cycle of references.
            /// </summary>
            private static string ExpandStringComponent(
                string key,
                Dictionary<string, string> parameters,
                Dictionary<string, string> defaultParameters
                )
            {
                string ret = string.Empty;

                // Caller values win over defaults, and a null parameters dictionary skips straight
                // to the defaults.
                if (null != parameters && parameters.ContainsKey(key))
                {
                    ret = parameters[key];
                }
                else if (defaultParameters.ContainsKey(key))
                {
                    ret = defaultParameters[key];
                }
                else
                {
                    // Unknown key: return empty at once. A placeholder naming a missing key is
                    // therefore deleted, so "a{MISSING}b" becomes "ab".
                    return string.Empty;
                }

                const string LANGUAGE_PREFIX = "lang:";
                // Translation happens before placeholder expansion, so braces inside a translated
                // string, such as {SCORE} in text_normal, are expanded by the loop below. Only a
                // value that starts with the prefix is translated; "lang:" later in the text is
                // left alone.
                if (ret.StartsWith(LANGUAGE_PREFIX))
                {
                    ret = ret.Substring(LANGUAGE_PREFIX.Length);
                    // The manager is fetched from the engine singleton on each translated lookup.
                    // The text after "lang:", e.g. "text_normal", is the item key passed to it.
                    LORBERIA.LanguageManager langManager = ContraGameEngine.GetInstance().GetLanguageManager();

                    ret = langManager.GetString(ret);
                }

                // A null result from the translation step becomes an empty string before the loop
                // calls IndexOf on ret.
                if (null == ret)
                {
                    return string.Empty;
                }

                // Placeholder delimiters. There is no escape for a literal brace, so any "{"
                // followed somewhere later by "}" is read as a placeholder.
                const string BEGIN_TAG = "{";
                const string END_TAG = "}";
                // Each pass rescans from the start and expands the leftmost "{". The loop ends
                // when no "{" remains, when no "}" follows it, or when a replacement changes
                // nothing.
                while (true)
                {
                    int head = ret.IndexOf(BEGIN_TAG);
                    if (head < 0)
                    {
                        break;
                    }
                    // The closing brace is searched from head onward, so a "}" before the first
                    // "{" is ignored. With nested braces such as "{A{B}}", the first "}" closes
                    // the match and the key becomes "A{B".
                    int tail = ret.IndexOf(END_TAG, head);
                    if (tail < 0)
                    {
                        break;
                    }
                    // Moving head past "{" and tail before "}" leaves just the key, with length
                    // tail - head + 1. In "x{SCORE}y", head 1 and tail 7 become 2 and 6, giving 5
                    // characters, "SCORE". Empty braces "{}" give an empty key, which expands to
                    // "" and so removes them.
                    head++;
                    tail--;
                    var newKey = ret.Substring(head, tail - head + 1);

                    // newKey keeps the raw text inside the braces for the Replace below, while
                    // _newKey drops the "encode:" prefix for the lookup. Replacing with the
                    // stripped name would miss the placeholder in ret.
                    var _newKey = newKey;
                    //EncodeURLの確認
                    const string ENCODE_PREFIX = "encode:";
                    bool isEscapeUrl = false;
                    // Example: "{encode:TW_TEXT}" looks up TW_TEXT and marks its expansion for
                    // escaping.
                    if (_newKey.StartsWith(ENCODE_PREFIX))
                    {
                        _newKey = _newKey.Substring(ENCODE_PREFIX.Length);
                        isEscapeUrl = true;
                    }

                    // Recursive call with the same two dictionaries, so the inserted value is
                    // already fully expanded, including its own lang reference and placeholders.
                    var newValue = ExpandStringComponent(_newKey, parameters, defaultParameters);

                    if (isEscapeUrl)
                    {
                        newValue = WWW.EscapeURL(newValue);
                    }

                    // Snapshot used to detect a pass that changed nothing.
                    var beforeString = ret;

                    // Replace swaps every occurrence of this exact placeholder, so a key repeated
                    // in the text is expanded once and all its copies are filled; other
                    // placeholders wait for later passes.
                    ret = ret.Replace(BEGIN_TAG + newKey + END_TAG, newValue);

                    // The placeholder text was just found in ret, so the string stays the same
                    // only when the expanded value equals the placeholder itself. Stopping then
                    // prevents an endless loop.
                    if (beforeString == ret)
                    {
                        break;
                    }
                }

                // Unmatched braces, such as a lone "{", remain in the returned text.
                return ret;
            }
        }

        /// <summary>
        /// Built-in localisation data held in one LORBERIA.Language object. Each item pairs a key
        /// with per-language strings, and the language names are text spelled like the
        /// SystemLanguage members listed in supportLanguages.
        /// </summary>
        public class LANGUAGE
        {
            /// <summary>
            /// items and each strings block use nested collection initializers without new, which
            /// in C# call Add on collections that the Language and Item constructors must already
            /// have created; a null collection throws here. English is the default language. Most
            /// items list English, German, French and Japanese in that order.
            /// </summary>
            public static LORBERIA.Language BUILTIN_DATA = new LORBERIA.Language()
            {
                defaultLanguage = SystemLanguage.English,
                supportLanguages = new List<SystemLanguage>()
                {
                    SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Japanese,
                },
                items =
                {
					new LORBERIA.Language.Item
					{
						// Keys are case-sensitive and used as written. This table mixes lower case
						// ("hard"), camelCase ("stageClear1_title") and upper case ("OK").
						key = "hard",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The Japanese entry repeats the English "HARD"; many items below
								// likewise give Japanese the same Latin text as English.
								language = "English",
								value = "HARD"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "HART"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "DIFFICILE"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "HARD"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "normal",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The normal label is the same word in all four languages.
								language = "English",
								value = "NORMAL"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "NORMAL"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NORMAL"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "NORMAL"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "health",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// HUD label for health; German and French use their own words,
								// GESUNDHEIT and VIE.
								language = "English",
								value = "HEALTH"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "GESUNDHEIT"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "VIE"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "HEALTH"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "time",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Time label: ZEIT in German, TEMPS in French.
								language = "English",
								value = "TIME"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ZEIT"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "TEMPS"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "TIME"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "progress",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The progress label is longer in German (FORTSCHRITT) and French
								// (PROGRESSION) than in English.
								language = "English",
								value = "PROGRESS"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "FORTSCHRITT"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "PROGRESSION"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "PROGRESS"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "OK",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Key "OK" is upper case, unlike the lower-case "yes" and "no"
								// that follow, and its text is OK in all four languages.
								language = "English",
								value = "OK"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "OK"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "OK"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "OK"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "yes",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Yes answer label: JA in German, OUI in French.
								language = "English",
								value = "YES"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "JA"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "OUI"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "YES"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "no",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// No answer label: NEIN in German, NON in French.
								language = "English",
								value = "NO"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "NEIN"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NON"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "NO"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "on",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// On label for toggles; the French MARCHE pairs with ARRÊT in the
								// off item below.
								language = "English",
								value = "ON"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "AN"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "MARCHE"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "ON"
							},
						}
					},

					new LORBERIA.Language.Item
					{
						key = "off",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Off label; the French value carries an accented capital Ê.
								language = "English",
								value = "OFF"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "AUS"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "ARRÊT"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "OFF"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "skip",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Skip label; the German value starts with the capital umlaut Ü.
								language = "English",
								value = "SKIP"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ÜBERSPRINGEN"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "PASSER"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "SKIP"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "next",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Next label: WEITER in German, SUIVANT in French.
								language = "English",
								value = "NEXT"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "WEITER"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SUIVANT"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "NEXT"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "cancel",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The cancel label keeps the English word CANCEL in all four
								// languages.
								language = "English",
								value = "CANCEL"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "CANCEL"
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "CANCEL"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "CANCEL"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "loading",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Loading text ends in three full stops rather than one ellipsis
								// character, in all four languages.
								language = "English",
								value = "Loading..."
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Ladevorgang..."
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Chargement..."
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Loading..."
							},
						}
					},

                    new LORBERIA.Language.Item
                    {
                        key = "OpMovie_subtitle",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                language = "English",
                                value = " "
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Es war einmal vor langer Zeit, in einer Galaxy, weit weit entfernt."
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Il y a bien longtemps, dans une galaxie lointaine, très lointaine...."
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "遠い昔\u3000はるかかなたの銀河系で...."
                            },
                        }
                    },

					
					new LORBERIA.Language.Item
					{
						key = "quit_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Title of the exit confirmation. Its body and subtitle follow as
								// quit_main and quit_subtitle.
								language = "English",
								value = "EXIT"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "SCHLIESSEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SORTIR"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "EXIT"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "quit_main",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Question text of the exit confirmation, translated in German and
								// French and left in English for Japanese.
								language = "English",
								value = "EXIT THIS MODE?"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "DIESEN MODUS VERLASSEN?"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SORTIR DE CE MODE?"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "EXIT THIS MODE?"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "quit_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Only the Japanese entry has visible text; the other three hold a
								// single space.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "このモードを終了しますか？"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "selectStage_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// German and French say LEVEL and NIVEAU for stage, the same words
								// the stageN items and the result titles use.
								language = "English",
								value = "SELECT STAGE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL AUSWÄHLEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "CHOISIR NIVEAU"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "SELECT STAGE"
							},
						}
					},


					new LORBERIA.Language.Item
					{
						key = "difficulty_normal",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Normal difficulty line in plain text, counterpart of
								// difficulty_hard below.
								language = "English",
								value = "DIFFICULTY NORMAL"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "SCHWIERIGKEITSGRAD NORMAL"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "DIFFICULTÉ NORMAL"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "DIFFICULTY NORMAL"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "difficulty_hard",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The hard word is wrapped in Unity rich-text color tags, so it
								// shows coloured only where rich text is enabled; elsewhere the
								// tags appear as literal text.
								language = "English",
								value = "DIFFICULTY <color=#be2517ff>HARD</color>"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "SCHWIERIGKEITSGRAD <color=#be2517ff>HART</color>"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "DIFFICULTÉ <color=#be2517ff>DIFFICILE</color>"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "DIFFICULTY <color=#be2517ff>HARD</color>"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stage1",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage items follow the pattern stageN, stageN_title and
								// stageN_subtitle for N from 1 to 4, matching MAX_STAGE, so each
								// key differs only by its digit.
								language = "English",
								value = "STAGE 1"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 1"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 1"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 1"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage1_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 1 objective line, translated in German and French and left
								// in English for Japanese.
								language = "English",
								value = "Defeat The Stormtroopers!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Besiege die Stormtrooper!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Éliminez Les Stormtroopers!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Defeat The Stormtroopers!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage1_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "ストームトルーパーを倒せ！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stage2",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage number label for stage 2, following the same pattern as
								// stage1.
								language = "English",
								value = "STAGE 2"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 2"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 2"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 2"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage2_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 2 objective line; only German and French are translated.
								language = "English",
								value = "Invade The Enemy Base!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Dringe in die feindliche Basis ein!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Envahissez La Base Ennemie!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Invade The Enemy Base!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage2_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// As with the other stage subtitles, English, German and French
								// hold a single space and only Japanese has text.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "基地に侵入せよ！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stage3",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage number label for stage 3.
								language = "English",
								value = "STAGE 3"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 3"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 3"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 3"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage3_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 3 objective line.
								language = "English",
								value = "Proceed to the Control Room!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Rücke zum Kontrollraum vor!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Accédez À La Salle De Contrôle!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Proceed to the Control Room!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage3_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 3 subtitle; only the Japanese entry carries text.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "基地の制御室へ向かえ！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stage4",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage number label for stage 4, the last one, since MAX_STAGE is
								// 4.
								language = "English",
								value = "STAGE 4"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 4"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 4"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 4"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage4_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 4 objective line.
								language = "English",
								value = "Take Control Over The Bunker!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Nimm den Bunker ein!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Prenez Le Contrôle Du Bunker!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Take Control Over The Bunker!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stage4_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Stage 4 subtitle; only the Japanese entry carries text.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "バンカー基地を制圧せよ！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "pause_quit",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Pause menu label. UI_POPUP has code names with matching words,
								// BUTTON_QUIT (1) and BUTTON_RESUME (2), but nothing here ties
								// those codes to these keys.
								language = "English",
								value = "QUIT"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "BEENDEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "QUITTER"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "QUIT"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "pause_resume",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Pause menu resume label; German FORTSETZEN.
								language = "English",
								value = "RESUME"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "FORTSETZEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "CONTIMUER"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "RESUME"
							},
						}
					},




					new LORBERIA.Language.Item
					{
						key = "stageClear1_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Result titles stageClear1_title to stageClear4_title differ only
								// by their digit, in the key and in the text.
								language = "English",
								value = "STAGE 1 RESULTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 1 RESULTATE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 1 RÉSULTATS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 1 RESULTS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear2_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Results title for stage 2.
								language = "English",
								value = "STAGE 2 RESULTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 2 RESULTATE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 2 RÉSULTATS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 2 RESULTS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear3_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Results title for stage 3.
								language = "English",
								value = "STAGE 3 RESULTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 3 RESULTATE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 3 RÉSULTATS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 3 RESULTS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear4_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Results title for stage 4.
								language = "English",
								value = "STAGE 4 RESULTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 4 RESULTATE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 4 RÉSULTATS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 4 RESULTS"
							},
						}
					},




					new LORBERIA.Language.Item
					{
						key = "stageClear1_title_clear",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The _clear variants add "_clear" to the key. The French RÉUSSIE
								// values have no exclamation mark, while the other three languages
								// do.
								language = "English",
								value = "STAGE 1 CLEARED!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 1 ABGESCHLOSSEN!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 1 RÉUSSIE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 1 CLEARED!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear2_title_clear",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Cleared title for stage 2, same shape as stage 1's.
								language = "English",
								value = "STAGE 2 CLEARED!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 2 ABGESCHLOSSEN!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 2 RÉUSSIE"
							},

							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 2 CLEARED!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear3_title_clear",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Cleared title for stage 3.
								language = "English",
								value = "STAGE 3 CLEARED!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 3 ABGESCHLOSSEN!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 3 RÉUSSIE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 3 CLEARED!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear4_title_clear",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Cleared title for stage 4.
								language = "English",
								value = "STAGE 4 CLEARED!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "LEVEL 4 ABGESCHLOSSEN!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "NIVEAU 4 RÉUSSIE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "STAGE 4 CLEARED!"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stageClear_beginner",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Opens with a full-width left parenthesis but closes with an
								// ASCII one, and has two spaces before "x 0.5". The 0.5 here is
								// display text only.
								language = "English",
								value = "（BEGINNERS  x 0.5)"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "（ANFÄNGER  x 0.5)"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "（DÉBUTANTS  x 0.5)"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "（BEGINNERS  x 0.5)"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "allStageClear_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Headline shown with all-stage results.
								language = "English",
								value = "CONGRATULATIONS!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "GLÜCKWUNSCH!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "FÉLICITATIONS!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "CONGRATULATIONS!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "allStageClear_title2_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The Japanese text matches garvetraCode_unlock_sub; the other
								// languages hold a single space.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "ハードモードに挑戦しよう！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "stageClear_score",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// First of the result breakdown labels: score, completion bonus,
								// time bonus and total score.
								language = "English",
								value = "SCORE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "PUNKTZAHL"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SCORE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "SCORE"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear_clearBonus",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Completion bonus label; German uses the compound
								// KOMPLETTIERUNGSBONUS.
								language = "English",
								value = "COMPLETION BONUS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "KOMPLETTIERUNGSBONUS"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "BONUS DE FIN"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "COMPLETION BONUS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear_timeBonus",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Time bonus label.
								language = "English",
								value = "TIME BONUS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ZEITBONUS"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "BONUS DE TEMPS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "TIME BONUS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "stageClear_totalScore",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Total score label; its German text, GESAMTPUNKTZAHL, is
								// identical to results_overAllScore's German text.
								language = "English",
								value = "TOTAL SCORE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "GESAMTPUNKTZAHL"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SCORE TOTAL"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "TOTAL SCORE"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "results_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Title of the results screen.
								language = "English",
								value = "RESULTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "RESULTATE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "RÉSULTATS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "RESULTS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "results_overAllScore",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Overall score label; German repeats the stageClear_totalScore
								// wording, so the two labels read alike in German only.
								language = "English",
								value = "OVERALL SCORE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "GESAMTPUNKTZAHL"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SCORE GÉNÉRAL"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "OVERALL SCORE"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "results_highScore",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// German uses BESTENLISTE here, the same value as the highScore
								// item further down.
								language = "English",
								value = "HIGH SCORE!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "BESTENLISTE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "MEILLEUR SCORE!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "HIGH SCORE!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "results_btn_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Results screen button labels: title and retry.
								language = "English",
								value = "TITLE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "TITEL"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "TITRE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "TITLE"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "results_btn_retry",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Retry label; the French REESSAYER is written without accents.
								language = "English",
								value = "RETRY"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ERNEUT VERSUCHEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "REESSAYER"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "RETRY"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "gameOver",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The game-over text is identical in all four languages.
								language = "English",
								value = "GAME OVER"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "GAME OVER"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "GAME OVER"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "GAME OVER"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "timeUp",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Time-up headline; German ZEIT IST UM, French TEMPS ÉCOULÉ.
								language = "English",
								value = "TIME UP"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ZEIT IST UM"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "TEMPS ÉCOULÉ"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "TIME UP"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "timeUp_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Time-up subtitle, visible only in Japanese.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "タイムアップ"
							},
						}
					},
					

					new LORBERIA.Language.Item
					{
						key = "help_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Help screen title.
								language = "English",
								value = "HELP"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "HILFE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "AIDE"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "HELP"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_title",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The garvetraCode_* items come in main/sub pairs for code entry,
								// success (ok), unlock and failure (ng); each subtitle or _sub
								// item has visible text only in Japanese.
								language = "English",
								value = "Enter The GARVETRA CODE !"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Gebe den GARVETRA CODE ein !"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Entrez le CODE GARVETRA !"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Enter The GARVETRA CODE !"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_subtitle",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Entry-prompt subtitle, Japanese only.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "コナミコマンドを入力しよう"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_ok",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Success headline; the French SUCCES is written without an
								// accent.
								language = "English",
								value = "SUCCESS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "ERFOLG"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "SUCCES"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "SUCCESS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_ok_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Success subtitle, Japanese only.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "成功"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_unlock",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Unlock headline, translated in all three non-Japanese languages.
								language = "English",
								value = "Hard Mode Unlocked!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Hart-Modus freigeschaltet!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Mode Difficile Débloqué!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Hard Mode Unlocked!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_unlock_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Unlock subtitle; its Japanese text repeats
								// allStageClear_title2_sub.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "ハードモードに挑戦しよう！"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_ng",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Failure headline.
								language = "English",
								value = "FAILED"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "FEHLGESCHLAGEN"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "ECHEC"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "FAILED"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "garvetraCode_ng_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Failure subtitle, Japanese only.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "失敗"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "Continue_success",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Continue headline; German keeps the English wording, French adds
								// "de".
								language = "English",
								value = "Bonus Chance!"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Bonus Chance!"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Bonus de Chance!"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Bonus Chance!"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "Continue_success_sub",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Continue subtitle, Japanese only.
								language = "English",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = " "
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "復活チャンス！"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "highScore",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// High score label outside the results screen; German shares
								// BESTENLISTE with results_highScore, while French uses CLASSEMENT
								// here.
								language = "English",
								value = "HIGH SCORE"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "BESTENLISTE"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "CLASSEMENT"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "HIGH SCORE"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "autoShoot",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Auto-fire setting label, with per-state captions in
								// autoShoot_on_comment and autoShoot_off_comment.
								language = "English",
								value = "AUTO FIRE"
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "AUTO-FEUER"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "TIR AUTO"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "AUTO FIRE"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "autoShoot_on_comment",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Caption for the auto-fire on state.
								language = "English",
								value = "FOR BEGINNERS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "FÜR ANFÄNGER"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "POUR DÉBUTANT"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "FOR BEGINNERS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "autoShoot_off_comment",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Caption for the auto-fire off state.
								language = "English",
								value = "FOR EXPERTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "FÜR PROFIS"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "POUR EXPERTS"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "FOR EXPERTS"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "start",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Start label; French uses COMMENCER.
								language = "English",
								value = "START"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "START"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "COMMENCER"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "START"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "error_twitter",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The Japanese values of these error items contain \n, an explicit
								// line break, which the other languages do not have.
								language = "English",
								value = "You do not have the Twitter app installed."
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Du hast die Twitter-App nicht installiert."
							},
							
							
							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "L'application Twitter n'est pas installée."
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "Twitterアプリが\nインストールされていません。"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "error_facebook",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// English keeps lower-case "facebook", while German writes
								// "Facebook"; the Japanese text also covers a missing account, not
								// just a missing app.
								language = "English",
								value = "You do not have the facebook app installed."
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Du hast die Facebook-App nicht installiert."
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "L'application facebook n'est pas installée."
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "端末にFacebookアカウントが設定されていないか、Facebookアプリがインストールされていません。"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "error_network",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// The English value ends with a trailing space, which the other
								// languages lack.
								language = "English",
								value = "An error has occurred. "
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Ein Fehler ist aufgetreten."
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "Une erreure s'est produite."
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "通信エラーが発生しました。"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "error_os",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Error text about the iOS version needed for posting scores, with
								// a line break in the Japanese value.
								language = "English",
								value = "Posting mini-game scores is only supported on iOS 6 and above."
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "Das Posten von Minispiel-Punktzahlen erfordert iOS 6 oder neuer."
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "iOS 6 ou ultérieur requis pour publier les score des mini-jeux."
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "プレイスコア投稿機能は\niOS6以上に対応しています。"
							},
						}
					},

                    new LORBERIA.Language.Item
                    {
                        key = "debug_invincible",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug menu labels. English, German and French share the English
                                // text, and only Japanese differs.
                                language = "English",
                                value = "Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "無敵、タイムアップなし"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_completelyInvincible",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for the stronger invincibility option.
                                language = "English",
                                value = "Completely Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Completely Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Completely Invincible"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "無敵（死亡演出なし）"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_resetGarvetraCode",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for resetting the code-entry state.
                                language = "English",
                                value = "Reset Garvetra Code"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Reset Garvetra Code"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Reset Garvetra Code"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "コナミコマンドをリセット"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_unloackAllStage",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // The key keeps the spelling "unloackAllStage", so lookups must
                                // use it exactly.
                                language = "English",
                                value = "Unlock all stage"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Unlock all stage"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Unlock all stage"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "すべてのステージをアンロック"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_ending",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for jumping to the ending.
                                language = "English",
                                value = "Ending"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Ending"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Ending"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "エンディングへ"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_continue",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for the continue option.
                                language = "English",
                                value = "Continue"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Continue"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Continue"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "常にコンティニュー"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_fps",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for the frame-rate display.
                                language = "English",
                                value = "fps"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "fps"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "fps"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "fpsを表示"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "debug_resetHighScore",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Debug label for resetting the high score, the last of the debug
                                // entries.
                                language = "English",
                                value = "Reset HighScore"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "Reset HighScore"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Reset HighScore"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "ハイスコアをリセット"
                            },
                        }
                    },
					
					new LORBERIA.Language.Item
					{
						key = "landing_page_normal",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Link items hold placeholders, not finished text. SHARE reaches
								// this one through lang:landing_page_normal, and
								// ExpandStringComponent then expands {LANDING_PAGE_BASE_URL}
								// through {HTML_BASE_URL} to the html_base_url item.
								language = "English",
								value = "{LANDING_PAGE_BASE_URL}"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "{LANDING_PAGE_BASE_URL}"
							},
							
							
							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "{LANDING_PAGE_BASE_URL}"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "{LANDING_PAGE_BASE_URL}"
							},
						}
					},

					
					new LORBERIA.Language.Item
					{
						key = "landing_page_hard",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Normal and hard landing pages expand to the same address in
								// every language, since both items hold only
								// {LANDING_PAGE_BASE_URL}.
								language = "English",
								value = "{LANDING_PAGE_BASE_URL}"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "{LANDING_PAGE_BASE_URL}"
							},


							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "{LANDING_PAGE_BASE_URL}"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "{LANDING_PAGE_BASE_URL}"
							},
						}
					},

                    new LORBERIA.Language.Item
                    {
                        key = "redirect_url_normal",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Appends a query parameter to the expanded {REDIRECT_BASE_URL},
                                // which SHARE resolves through HTML_BASE_URL. The parameter's
                                // value has an n_ prefix here, an h_ prefix in redirect_url_hard,
                                // and a per-language ending.
                                language = "English",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=n_en"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=n_de"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=n_fr"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=n_jp"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "redirect_url_hard",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Hard-mode redirect link, same shape as the normal one, with h_
                                // in place of n_.
                                language = "English",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=h_en"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=h_de"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=h_fr"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{REDIRECT_BASE_URL}/redirect.php?l=h_jp"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "text_normal",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Share message text. {SCORE} and {HASH} are SHARE keys, so SCORE
                                // comes from the caller's parameters or defaults to "0", and HASH
                                // resolves through HASHTAG to the hashtag item.
                                language = "English",
                                value = "[Normal Mode] Score: {SCORE} {HASH}"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "[Normaler Modus] Punktzahl: {SCORE} {HASH}"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Score [Mode Normal]: {SCORE} {HASH}",
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "［ノーマル］スコア\u3000{SCORE} {HASH}"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "text_hard",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                language = "English",
                                value = "[Hard Mode] Score: {SCORE} {HASH}"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "[Schwerer Modus] Punktzahl: {SCORE} {HASH}"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "Score [Mode Difficile]: {SCORE} {HASH}",
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "［ハード］スコア\u3000{SCORE} {HASH}"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "picture_normal",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Picture paths vary only for German and French (_de, _fr);
                                // English and Japanese share n.png. Each value starts with
                                // {PICTURE_BASE_URL}.
                                language = "English",
                                value = "{PICTURE_BASE_URL}/n.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{PICTURE_BASE_URL}/n_de.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{PICTURE_BASE_URL}/n_fr.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{PICTURE_BASE_URL}/n.png"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "picture_hard",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Hard-mode picture, with the same language split as
                                // picture_normal.
                                language = "English",
                                value = "{PICTURE_BASE_URL}/h.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{PICTURE_BASE_URL}/h_de.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{PICTURE_BASE_URL}/h_fr.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{PICTURE_BASE_URL}/h.png"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "picture_custom_normal",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Custom-picture path for normal mode, with the same language
                                // split.
                                language = "English",
                                value = "{PICTURE_BASE_URL}/pn.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{PICTURE_BASE_URL}/pn_de.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{PICTURE_BASE_URL}/pn_fr.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{PICTURE_BASE_URL}/pn.png"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "picture_custom_hard",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Custom-picture path for hard mode.
                                language = "English",
                                value = "{PICTURE_BASE_URL}/ph.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{PICTURE_BASE_URL}/ph_de.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{PICTURE_BASE_URL}/ph_fr.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{PICTURE_BASE_URL}/ph.png"
                            },
                        }
                    },
                    new LORBERIA.Language.Item
                    {
                        key = "picture_num",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // The same number image is used in all four languages.
                                language = "English",
                                value = "{PICTURE_BASE_URL}/num.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "{PICTURE_BASE_URL}/num.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "{PICTURE_BASE_URL}/num.png"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "{PICTURE_BASE_URL}/num.png"
                            },
                        }
                    },

                    new LORBERIA.Language.Item
                    {
                        key = "picture_base_url",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // Same base in all four languages; SHARE's PICTURE_BASE_URL reads
                                // it through lang:picture_base_url. The picture items append a
                                // path starting with "/", and this value has no trailing slash.
                                language = "English",
                                value = "http://share.example/share/picture"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "http://share.example/share/picture"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "http://share.example/share/picture"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "http://share.example/share/picture"
                            },
                        }
                    },
					
                    new LORBERIA.Language.Item
                    {
                        key = "html_base_url",
                        strings =
                        {
                            new LORBERIA.Language.Strings
                            {
                                // End of the link chains: HTML_BASE_URL resolves here, and through
                                // it so do LANDING_PAGE_BASE_URL and REDIRECT_BASE_URL.
                                language = "English",
                                value = "http://share.example/share/html"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "German",
                                value = "http://share.example/share/html"
                            },
                            
                            
                            new LORBERIA.Language.Strings
                            {
                                language = "French",
                                value = "http://share.example/share/html"
                            },


                            new LORBERIA.Language.Strings
                            {
                                language = "Japanese",
                                value = "http://share.example/share/html"
                            },
                        }
                    },

					new LORBERIA.Language.Item
					{
						key = "hashtag",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Same hashtag in all four languages. SHARE maps HASHTAG to this
								// item and HASH to {HASHTAG}, so the message texts get it through
								// {HASH}.
								language = "English",
								value = "#SWFC_Contra"
							},


							new LORBERIA.Language.Strings
							{
								language = "German",
								value = "#SWFC_Contra"
							},
							
							
							new LORBERIA.Language.Strings
							{
								language = "French",
								value = "#SWFC_Contra"
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = "#SWFC_Contra"
							},
						}
					},
					new LORBERIA.Language.Item
					{
						key = "credit",
						strings =
						{
							new LORBERIA.Language.Strings
							{
								// Uses string.Empty rather than the single space of the subtitle
								// items, so the stored text is zero-length in every language.
								language = "English",
								value = string.Empty
							},

							new LORBERIA.Language.Strings
							{
								language = "German",
								value = string.Empty
							},

							new LORBERIA.Language.Strings
							{
								language = "French",
								value = string.Empty
							},


							new LORBERIA.Language.Strings
							{
								language = "Japanese",
								value = string.Empty
							},
						}
					},
				}
            };
        }

        /// <summary>
        /// カメラタイプ
        /// </summary>
        public enum CAMERA_TYPE
        {
            /// <summary>
            /// Values are 0 to 3 in declaration order. DEFAULT is 0, so an uninitialised
            /// CAMERA_TYPE field reads as DEFAULT. VIERTICAL keeps that spelling.
            /// </summary>
            DEFAULT,
            VIERTICAL,
            HORIZONTAL,
            AREA3D,
            /// <summary>
            /// UNKNOWN and DEFAULT are both 0, so they compare equal, and ToString on 0 may return
            /// either name, since .NET does not fix which alias it picks.
            /// </summary>
            UNKNOWN = DEFAULT,	// Player's name for DEFAULT
        }


        /// <summary>
        /// 難易度
        /// </summary>
        public enum STAGE_DIFFICULT
        {
            /// <summary>
            /// UNKNOWN is 0 and so the type's default value; NORMAL is 1 and HARD is 2. These
            /// differ from GAME_KEY's NORMAL and HARD bits (4096, 8192), so converting between the
            /// two types needs an explicit mapping, not a cast.
            /// </summary>
            UNKNOWN,
            NORMAL,
            HARD,
        }


        /// <summary>
        /// タスク種別
        /// </summary>
        public enum GLOBAL_TASK_TYPE
        {
            /// <summary>
            /// システム処理
            /// </summary>
            SYSTEM,

            /// <summary>
            /// 呼び出し
            /// </summary>
            INVOKE,

            /// <summary>
            /// カメラ制御
            /// </summary>
            CAMERA,
            
            /// <summary>
            /// プレイヤー制御
            /// </summary>
            LEVEL_PLAYER,

            /// <summary>
            /// カメラエフェクト
            /// </summary>
            CAMERA_EFFECT,
            
            /// <summary>
            /// Equals the number of task types above it, 5 (SYSTEM 0 to CAMERA_EFFECT 4). New task
            /// types must go before it to keep that count right.
            /// </summary>
            MAX_NUM,
        }


        /// <summary>
        /// ユニット種別
        /// </summary>
        public enum UNIT_TYPE
        {
            /// <summary>
            /// Seventeen distinct values, UNKNOWN 0 to FOREGROUND 16, assigned by position.
            /// Inserting a member shifts every later value, which changes what stored numbers mean,
            /// for example in Unity-serialized fields, which save enums as integers.
            /// </summary>
            UNKNOWN,
            CHARACTER,
            COLLISION,
            GROUND,
            EVENT,
            /// <summary>
            /// GIMICK keeps that spelling.
            /// </summary>
            GIMICK,
            BULLET,
            EFFECT,
            DECORATION,
            ITEM,
            AREA,
            SOUND,
            /// <summary>
            /// PLAYER, ENEMY and SUPPORT are 12, 13 and 14, distinct from CHARACTER (1), so a
            /// character-type unit can be recorded with any of these values.
            /// </summary>
            PLAYER,
            ENEMY,
            SUPPORT,
            BACKGROUND,
            FOREGROUND,
            
            // Names other files use for UNKNOWN (no type given).
            NONE = UNKNOWN,
            /// <summary>
            /// NONE, INVALID and DEFAULT all equal UNKNOWN, 0, so a switch cannot give them
            /// separate cases; the compiler rejects duplicate case values.
            /// </summary>
            INVALID = UNKNOWN,
            DEFAULT = UNKNOWN,
        }



        /// <summary>
        /// アイテム種別
        /// </summary>
        public enum ITEM_TYPE
        {
            /// <summary>
            /// UNKNOWN is 0, then HEAL1 1, SPREAD_GUN 2, LASER_GUN 3 and EVENT_HEAL1 4, all by
            /// position.
            /// </summary>
            UNKNOWN,
            
            HEAL1,
            SPREAD_GUN,
            LASER_GUN,
            EVENT_HEAL1,
        }

        /// <summary>
        /// 弾丸種別
        /// </summary>
        public enum BULLET_TYPE
        {
            UNKNOWN,

            /// <summary>
            /// Player bullets take 1 to 6 (PLAYER_NORMAL to PLAYER_MACHINEGUN_3D), with the three
            /// 2D kinds before their _3D counterparts.
            /// </summary>
            PLAYER_NORMAL,
            PLAYER_SPREAD,
            PLAYER_MACHINEGUN,
            PLAYER_NORMAL_3D,
            PLAYER_SPREAD_3D,
            PLAYER_MACHINEGUN_3D,

            /// <summary>
            /// Enemy bullets take 7 to 14, 2D kinds (7 to 10) before 3D kinds (11 to 14). Every
            /// player kind is numbered below ENEMY_NORMAL only as long as this order is kept.
            /// </summary>
            ENEMY_NORMAL,
            ENEMY_GRENADE,
            ENEMY_EXPLOSION_BULLET,
            ENEMY_MIDDLE,
            ENEMY_NORMAL_3D,
            ENEMY_RUN_NORMAL_3D,
            ENEMY_GRENADE_3D,
            ENEMY_EXPLOSION_BULLET_3D,
        }

        /// <summary>
        /// Packs a stage number, a difficulty, progress flags and a played flag into one int. Bits
        /// 0-11 (mask STAGEALL, 0xfff = 4095) hold the stage as a number, not one bit per stage.
        /// Bit 12 is NORMAL (4096), bit 13 HARD (8192), bit 16 UNLOCK (65536), bit 17 CLEAR
        /// (131072) and bit 18 PLAYED (262144). The enum has no [Flags] attribute, so ToString of a
        /// combination that is not a named member prints the number.
        /// </summary>
        public enum GAME_KEY
        {
            UNKNOWN,
            STAGE1,
            STAGE2,
            /// <summary>
            /// STAGE3 is 3, which has the same bits as STAGE1 | STAGE2. A stage must therefore be
            /// read by masking with STAGEALL and comparing the number, since (key &amp; STAGE1) !=
            /// 0 is also true for stage 3.
            /// </summary>
            STAGE3,
            STAGE4,
            /// <summary>
            /// All twelve low bits set. As a mask it extracts the stage number; inside the
            /// STAGEALL_* members it fills the whole stage field.
            /// </summary>
            STAGEALL      = 0xfff,
            
            /// <summary>
            /// Difficulty bits sit just above the stage field, so masking with NORMAL or HARD tests
            /// difficulty without overlapping any stage number up to 4095.
            /// </summary>
            NORMAL        = 0x01 << 12,
            HARD          = 0x01 << 13,

            /// <summary>
            /// Progress flags start at bit 16; bits 14 and 15 have no named member.
            /// </summary>
            UNLOCK        = 0x01 << 16,
            CLEAR         = 0x01 << 17,
            /// <summary>
            /// READY is UNLOCK and CLEAR together, 65536 + 131072 = 196608. Testing (key &amp;
            /// READY) == READY needs both flags, while != 0 accepts either one.
            /// </summary>
            READY         = (0x01 << 16) | (0x01 << 17),

            PLAYED        = 0x01 << 18,
            /// <summary>
            /// GAME_PLAYED repeats PLAYED's value, 262144, so both names compare equal and ToString
            /// may print either.
            /// </summary>
            GAME_PLAYED   = 0x01 << 18,
            
            /// <summary>
            /// HARD_UNLOCK is 8192 + 65536 = 73728, and HARD_READY adds CLEAR for 204800. Neither
            /// sets a stage, so masking with STAGEALL gives 0, UNKNOWN.
            /// </summary>
            HARD_UNLOCK   = (0x01 << 13) | (0x01 << 16),
            HARD_READY    = (0x01 << 13) | (0x01 << 16) | (0x01 << 17),

            /// <summary>
            /// Each STAGEn_NORMAL_UNLOCK is n | NORMAL | UNLOCK. For stage 1 that is 1 + 4096 +
            /// 65536 = 69633, and masking with STAGEALL gives back 1.
            /// </summary>
            STAGE1_NORMAL_UNLOCK = 0x01 | (0x01 << 12) | (0x01 << 16),
            STAGE2_NORMAL_UNLOCK = 0x02 | (0x01 << 12) | (0x01 << 16),
            STAGE3_NORMAL_UNLOCK = 0x03 | (0x01 << 12) | (0x01 << 16),
            STAGE4_NORMAL_UNLOCK = 0x04 | (0x01 << 12) | (0x01 << 16),

            /// <summary>
            /// Hard unlocks swap NORMAL for HARD; STAGE2_HARD_UNLOCK is 2 + 8192 + 65536 = 73730.
            /// </summary>
            STAGE1_HARD_UNLOCK = 0x01 | (0x01 << 13) | (0x01 << 16),
            STAGE2_HARD_UNLOCK = 0x02 | (0x01 << 13) | (0x01 << 16),
            STAGE3_HARD_UNLOCK = 0x03 | (0x01 << 13) | (0x01 << 16),
            STAGE4_HARD_UNLOCK = 0x04 | (0x01 << 13) | (0x01 << 16),

            /// <summary>
            /// Normal clears swap UNLOCK for CLEAR; STAGE3_NORMAL_CLEAR is 3 + 4096 + 131072 =
            /// 135171.
            /// </summary>
            STAGE1_NORMAL_CLEAR = 0x01 | (0x01 << 12) | (0x01 << 17),
            STAGE2_NORMAL_CLEAR = 0x02 | (0x01 << 12) | (0x01 << 17),
            STAGE3_NORMAL_CLEAR = 0x03 | (0x01 << 12) | (0x01 << 17),
            STAGE4_NORMAL_CLEAR = 0x04 | (0x01 << 12) | (0x01 << 17),

            /// <summary>
            /// Hard clears combine HARD and CLEAR; STAGE4_HARD_CLEAR is 4 + 8192 + 131072 = 139268.
            /// </summary>
            STAGE1_HARD_CLEAR = 0x01 | (0x01 << 13) | (0x01 << 17),
            STAGE2_HARD_CLEAR = 0x02 | (0x01 << 13) | (0x01 << 17),
            STAGE3_HARD_CLEAR = 0x03 | (0x01 << 13) | (0x01 << 17),
            STAGE4_HARD_CLEAR = 0x04 | (0x01 << 13) | (0x01 << 17),
            
            /// <summary>
            /// STAGEALL_NORMAL_CLEAR is 4095 + 4096 + 131072 = 139263. Its stage field is 4095, not
            /// 1 to 4, so a masked stage compared against STAGE1 to STAGE4 never matches it.
            /// </summary>
            STAGEALL_NORMAL_CLEAR = 0xfff | (0x01 << 12) | (0x01 << 17),
            /// <summary>
            /// STAGEALL_HARD_CLEAR is 4095 + 8192 + 131072 = 143359, differing from the normal
            /// version only in the difficulty bit.
            /// </summary>
            STAGEALL_HARD_CLEAR = 0xfff | (0x01 << 13) | (0x01 << 17),
        }
    }
}
