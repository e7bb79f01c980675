/*
 * Converts layout values between text and typed Unity values. Each To... parser accepts either a
 * value of the target type or a string. On unparsable or unknown text it returns a default such as
 * 0, false, a zero vector or rect, black, or a fixed enum member. The ToString overloads write
 * text that those parsers read back. FromString picks a parser from typeMap by exact type and
 * returns null for types it has no parser for.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Crucible.UI;
using UnityEngine;

namespace Crucible
{
    public class ValueParser
    {
        /// <summary>
        /// A bool passes through. A string goes through bool.TryParse, which ignores case. Anything
        /// else, or text that fails to parse, gives false.
        /// </summary>
        public static bool ToBoolean(object o)
        {
            if (o is bool)
                return (bool)o;
            else if (o is string)
            {
                bool b = false;
                bool.TryParse(o as string, out b);
                return b;
            }
            else
                return false;
        }

        /// <summary>
        /// Only a boxed int passes through, so a boxed float such as 3.0f gives 0, as does text
        /// that fails to parse.
        /// </summary>
        public static int ToInt(object o)
        {
            if (o is int)
                return (int)o;
            else if (o is string)
            {
                int i = 0;
                int.TryParse(o as string, out i);
                return i;
            }
            else
                return 0;
        }

        /// <summary>
        /// Only a boxed float passes through: a boxed double or int gives 0.
        /// </summary>
        public static float ToFloat(object o)
        {
            if (o is float)
                return (float)o;
            else if (o is string)
            {
                float f = 0;
                // Layout text always has a decimal point, whatever the device's culture.
                float.TryParse(o as string, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
                return f;
            }
            else
                return 0;
        }

        /// <summary>
        /// Splits on single spaces, so "1 2" gives (1, 2). "1  2" leaves an empty second field,
        /// which parses as 0. Fields past the second are ignored.
        /// </summary>
        public static Vector2 ToCoord(object o)
        {
            if (o is string)
            {
                string[] arr = (o as string).Split(' ');
                if (arr.Length < 2)
                    return new Vector2(0, 0);

                return new Vector2(ToFloat(arr[0]), ToFloat(arr[1]));
            }
            else if (o is Vector2)
                return (Vector2)o;
            else
                return new Vector2(0, 0);
        }

        /// <summary>
        /// Fields are x y width height: "10 20 30 40" gives a rect at (10, 20) of size 30 by 40.
        /// Fewer than four fields give an all-zero rect.
        /// </summary>
        public static Rect ToRect(object o)
        {
            if (o is string)
            {
                string[] arr = (o as string).Split(' ');
                if (arr.Length < 4)
                    return new Rect(0, 0, 0, 0);

                return new Rect(ToFloat(arr[0]), ToFloat(arr[1]), ToFloat(arr[2]), ToFloat(arr[3]));
            }
            else if (o is Rect)
                return (Rect)o;
            else
                return new Rect(0, 0, 0, 0);
        }

        /// <summary>
        /// Comparison ignores case under the current culture. Null, empty or unknown text gives
        /// Left.
        /// </summary>
        public static HorizontalAlignment ToHorizontalAlignment(string s)
        {
            if (string.Equals(s, "right", StringComparison.CurrentCultureIgnoreCase))
                return HorizontalAlignment.Right;
            else if (string.Equals(s, "center", StringComparison.CurrentCultureIgnoreCase))
                return HorizontalAlignment.Center;
            else if (string.Equals(s, "stretch", StringComparison.CurrentCultureIgnoreCase))
                return HorizontalAlignment.Stretch;
            else if (string.Equals(s, "fill", StringComparison.CurrentCultureIgnoreCase))
                return HorizontalAlignment.Fill;
            else
                return HorizontalAlignment.Left;
        }

        /// <summary>
        /// Same matching as ToHorizontalAlignment; anything unrecognized gives Top.
        /// </summary>
        public static VerticalAlignment ToVerticalAlignment(string s)
        {
            if (string.Equals(s, "bottom", StringComparison.CurrentCultureIgnoreCase))
                return VerticalAlignment.Bottom;
            else if (string.Equals(s, "center", StringComparison.CurrentCultureIgnoreCase))
                return VerticalAlignment.Center;
            else if (string.Equals(s, "stretch", StringComparison.CurrentCultureIgnoreCase))
                return VerticalAlignment.Stretch;
            else if (string.Equals(s, "fill", StringComparison.CurrentCultureIgnoreCase))
                return VerticalAlignment.Fill;
            else
                return VerticalAlignment.Top;
        }

        public static Color ToColor(object o)
        {
            if (o is Color)
                return (Color)o;
            else if (o is string)
            {
                Color c;

                string s = (o as string).Trim();

                if (s.StartsWith("#"))
                {
                    uint argb = 0;
                    // The digits after # are read as hex. If parsing fails, argb stays 0, which
                    // unpacks to transparent black.
                    uint.TryParse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb);
                    // Six digits carry no alpha byte, so full alpha is ORed in. With eight digits,
                    // as in #80ff0000, the top byte is the alpha: red at 128/255 opacity.
                    if (s.Length == 7)
                        argb |= 0xff000000;

                    // Unpacks ARGB, with bits 16-23 as red, 8-15 green, 0-7 blue and 24-31 alpha,
                    // each divided by 255.
                    c = new Color((float)((argb >> 16) & 0xff) / 255, (float)((argb >> 8) & 0xff) / 255, (float)((argb) & 0xff) / 255, (float)((argb >> 24) & 0xff) / 255);
                }
                else
                {
                    // Space-separated floats r g b and an optional a, each read with ToFloat. For
                    // example, "1 0.5 0" gives orange with alpha 1. Fewer than three fields give
                    // opaque black.
                    if (s.Contains(" "))
                    {
                        string[] split = s.Split(' ');
                        if (split.Length < 3)
                            return new Color(0f, 0f, 0f);

                        float r = ToFloat(split[0]);
                        float g = ToFloat(split[1]);
                        float b = ToFloat(split[2]);
                        float a = (split.Length > 3) ? ToFloat(split[3]) : 1;

                        return new Color(r, g, b, a);
                    }
                    else
                    {
                        // Any other text names a public static Color property such as red or
                        // clear. The lookup is case-sensitive, so "Red" finds nothing and gives
                        // black.
                        var prop = typeof(Color).GetProperty(s, BindingFlags.Public | BindingFlags.Static);

                        if (prop != null)
                        {
                            c = (Color)prop.GetValue(null, null);
                        }
                        else
                        {
                            c = Color.black;
                        }
                    }
                }

                return c;
            }
            else
            {
                return Color.black;
            }
        }

        /// <summary>
        /// Exact, case-sensitive names; anything else gives Normal.
        /// </summary>
        public static FontStyle ToFontStyle(string s)
        {
            switch (s)
            {
                case "Normal":
                    return FontStyle.Normal;
                case "Bold":
                    return FontStyle.Bold;
                case "Italic":
                    return FontStyle.Italic;
                case "BoldAndItalic":
                    return FontStyle.BoldAndItalic;
                default:
                    return FontStyle.Normal;
            }
        }

        /// <summary>
        /// Exact, case-sensitive names; anything else gives UpperLeft.
        /// </summary>
        public static TextAnchor ToTextAnchor(string s)
        {
            switch (s)
            {
                case "UpperLeft":
                    return TextAnchor.UpperLeft;
                case "UpperCenter":
                    return TextAnchor.UpperCenter;
                case "UpperRight":
                    return TextAnchor.UpperRight;
                case "MiddleLeft":
                    return TextAnchor.MiddleLeft;
                case "MiddleCenter":
                    return TextAnchor.MiddleCenter;
                case "MiddleRight":
                    return TextAnchor.MiddleRight;
                case "LowerLeft":
                    return TextAnchor.LowerLeft;
                case "LowerCenter":
                    return TextAnchor.LowerCenter;
                case "LowerRight":
                    return TextAnchor.LowerRight;
                default:
                    return TextAnchor.UpperLeft;
            }
        }

        /// <summary>
        /// Reads four numbers as left right top bottom, the order ToString(RectOffset) writes.
        /// Fractions truncate toward zero, so 2.7 becomes 2.
        /// </summary>
        public static RectOffset ToRectOffset(string s)
        {
            Rect r = ToRect(s);
            return new RectOffset((int)r.x, (int)r.y, (int)r.width, (int)r.height);
        }

        /// <summary>
        /// Exact names; anything else gives ImageLeft.
        /// </summary>
        public static ImagePosition ToImagePosition(string s)
        {
            switch (s)
            {
                case "ImageLeft":
                    return ImagePosition.ImageLeft;
                case "ImageAbove":
                    return ImagePosition.ImageAbove;
                case "ImageOnly":
                    return ImagePosition.ImageOnly;
                case "TextOnly":
                    return ImagePosition.TextOnly;
                default:
                    return ImagePosition.ImageLeft;
            }
        }

        /// <summary>
        /// Exact names; anything else gives Overflow.
        /// </summary>
        public static TextClipping ToTextClipping(string s)
        {
            switch (s)
            {
                case "Overflow":
                    return TextClipping.Overflow;
                case "Clip":
                    return TextClipping.Clip;
                default:
                    return TextClipping.Overflow;
            }
        }

        /// <summary>
        /// Invariant culture keeps the decimal point that ToRect's parser expects.
        /// </summary>
        public static string ToString(Rect r)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", r.x, r.y, r.width, r.height);
        }

        /// <summary>
        /// Plain integers need no culture. The field order matches what ToRectOffset reads.
        /// </summary>
        public static string ToString(RectOffset r)
        {
            return r.left + " " + r.right + " " + r.top + " " + r.bottom;
        }

        public static string ToString(Vector2 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", v.x, v.y);
        }

        /// <summary>
        /// Writes #aarrggbb, the byte order ToColor unpacks. Channels truncate, so 0.5 becomes 127
        /// (7f) and reads back as about 0.498.
        /// </summary>
        public static string ToString(Color c)
        {
            Func<float, int> f = x => ((int)(x * 255.0f));

            return String.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", f(c.a), f(c.r), f(c.g), f(c.b));
        }

        /// <summary>
        /// Sends boxed Rect, RectOffset, Vector2 and Color to the overloads above. Any other value
        /// uses its own ToString.
        /// </summary>
        public static string ToString(object v)
        {
            if (v is Rect)
                return ToString((Rect)v);
            else if (v is RectOffset)
                return ToString(v as RectOffset);
            else if (v is Vector2)
                return ToString((Vector2)v);
            else if (v is Color)
                return ToString((Color)v);
            else
                return v.ToString();
        }

        /// <summary>
        /// FullName carries no assembly name, so Type.GetType in typeMap resolves it only from the
        /// calling assembly or mscorlib.
        /// </summary>
        public static string ToString(Type t)
        {
            return t.FullName;
        }

        /// <summary>
        /// One parser per supported target type. A string passes through unchanged, and a Type name
        /// resolves through Type.GetType.
        /// </summary>
        static Dictionary<Type, Func<string, object>> typeMap = new Dictionary<Type, Func<string, object>>
        {
            { typeof(bool), x => ToBoolean(x) },
            { typeof(int), x => ToInt(x) },
            { typeof(float), x => ToFloat(x) },
            { typeof(Vector2), x => ToCoord(x) },
            { typeof(Rect), x => ToRect(x) },
            { typeof(HorizontalAlignment), x => ToHorizontalAlignment(x) },
            { typeof(VerticalAlignment), x => ToVerticalAlignment(x) },
            { typeof(Color), x => ToColor(x) },
            { typeof(FontStyle), x => ToFontStyle(x) },
            { typeof(TextAnchor), x => ToTextAnchor(x) },
            { typeof(ImagePosition), x => ToImagePosition(x) },
            { typeof(RectOffset), x => ToRectOffset(x) },
            { typeof(TextClipping), x => ToTextClipping(x) },
            { typeof(string), x => x },
            { typeof(Type), x => Type.GetType(x) },
        };
        
        /// <summary>
        /// The result is boxed as object rather than T, so callers still cast it.
        /// </summary>
        public static object FromString<T>(string value){
            return FromString(value, typeof(T));
        }
        
        public static object FromString(string value, Type type){
            Func<string, object> parser;
            // Lookup is by exact type, so subclasses and nullable forms such as int? get null.
            if (typeMap.TryGetValue(type, out parser)) {
                return parser(value);
            } else {
                return null;
            }
        }
    }
}
