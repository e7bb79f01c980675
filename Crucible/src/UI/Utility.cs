/*
 * Converts between text and Unity layout values in both directions, so settings stored as strings
 * can be read back as bools, numbers, vectors, rectangles, colors, alignments and Unity style
 * enums. FromString looks up the target type in typeMap and passes the string to the matching To*
 * parser. The ToString overloads write values in the same space-separated or hex forms those
 * parsers read. Parsers return a fixed default, such as 0, false, Left or black, when the text
 * does not match, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
namespace Crucible.UI {
[Serializable]
public enum HorizontalAlignment {
    Left, Right, Center, Stretch, Fill
}

[Serializable]
public enum VerticalAlignment {
    Top, Bottom, Center, Stretch, Fill
}

public class ValueConverter {
    /// <summary>
    /// Boolean.TryParse accepts "true" or "false" in any case. Other text, and any object that is
    /// neither bool nor string (such as the int 1), gives false.
    /// </summary>
    public static bool ToBoolean(object o) {
        if (o is bool) {
            return (bool)o;
        } else if (o is string) {
            bool value;
            Boolean.TryParse(o as string, out value);
            return value;
        }
        return false;
    }
    /// <summary>
    /// Text with a decimal point, such as "2.5", fails to parse and gives 0. A boxed float also
    /// gives 0.
    /// </summary>
    public static int ToInt(object o) {
        if (o is int) {
            return (int)o;
        } else if (o is string) {
            int value;
            int.TryParse(o as string, out value);
            return value;
        }
        return 0;
    }
    public static float ToFloat(object o) {
        if (o is float) {
            return (float)o;
        } else if (o is string) {
            float result;
            // Layout text always has a decimal point, whatever the machine's culture; text that
            // fails gives 0.
            float.TryParse((o as string), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }
        return 0.0f;
    }
    /// <summary>
    /// Splits on single spaces, so "3 4" gives (3, 4). "3  4" gives (3, 0), because the empty
    /// middle entry parses as 0. Parts beyond the second are ignored.
    /// </summary>
    public static Vector2 ToCoord(object o) {
        if (o is string) {
            string[] v = (o as string).Split(' ');
            if (v.Length < 2) {
                return new Vector2(0.0f, 0.0f);
            }
            return new Vector2(ToFloat(v[0]), ToFloat(v[1]));
        } else if (o is Vector2) {
            return (Vector2)o;
        }
        return new Vector2(0.0f, 0.0f);
    }
    /// <summary>
    /// Reads "x y width height", so "10 20 100 50" is a rect at (10, 20) sized 100 by 50. Fewer
    /// than four parts gives an empty rect at the origin.
    /// </summary>
    public static Rect ToRect(object o) {
        if (o is string) {
            string[] v = (o as string).Split(' ');
            if (v.Length < 4) {
                return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
            }
            return new Rect(ToFloat(v[0]), ToFloat(v[1]), ToFloat(v[2]), ToFloat(v[3]));
        } else if (o is Rect) {
            return (Rect)o;
        }
        return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
    }
    /// <summary>
    /// Compared ignoring case, so "CENTER" works. Null, empty or unknown text falls through to
    /// Left; the vertical version below falls back to Top.
    /// </summary>
    public static HorizontalAlignment ToHorizontalAlignment(string s) {
        if (String.Equals(s, "right", StringComparison.OrdinalIgnoreCase)) {
            return HorizontalAlignment.Right;
        }
        if (String.Equals(s, "center", StringComparison.OrdinalIgnoreCase)) {
            return HorizontalAlignment.Center;
        }
        if (String.Equals(s, "stretch", StringComparison.OrdinalIgnoreCase)) {
            return HorizontalAlignment.Stretch;
        }
        if (String.Equals(s, "fill", StringComparison.OrdinalIgnoreCase)) {
            return HorizontalAlignment.Fill;
        }
        return HorizontalAlignment.Left;
    }
    public static VerticalAlignment ToVerticalAlignment(string s) {
        if (String.Equals(s, "bottom", StringComparison.OrdinalIgnoreCase)) {
            return VerticalAlignment.Bottom;
        }
        if (String.Equals(s, "center", StringComparison.OrdinalIgnoreCase)) {
            return VerticalAlignment.Center;
        }
        if (String.Equals(s, "stretch", StringComparison.OrdinalIgnoreCase)) {
            return VerticalAlignment.Stretch;
        }
        if (String.Equals(s, "fill", StringComparison.OrdinalIgnoreCase)) {
            return VerticalAlignment.Fill;
        }
        return VerticalAlignment.Top;
    }
    /// <summary>
    /// A string is tried as a "#" hex code, then as space-separated float channels, then as the
    /// name of a Color property.
    /// </summary>
    public static Color ToColor(object o) {
        if (o is Color) {
            return (Color)o;
        } else if (o is string) {
            Color c;
            string value = (o as string).Trim();
            if (value.StartsWith("#")) {
                uint intValue = 0u;
                // Hex is packed as alpha, red, green, blue from the high byte down, the order
                // ToString(Color) writes. Invalid hex leaves 0, which is transparent black.
                uint.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out intValue);
                // "#rrggbb" has no alpha byte, so alpha is forced to full. For example, "#ff8000"
                // becomes 0xffff8000: red 1, green 128/255, blue 0, alpha 1.
                if (value.Length == 7) {
                    intValue |= 0xff000000u;
                }
                c = new Color((float)((intValue >> 16) & 0xff) / 255.0f,
                              (float)((intValue >> 8) & 0xff) / 255.0f,
                              (float)((intValue >> 0) & 0xff) / 255.0f,
                              (float)((intValue >> 24) & 0xff) / 255.0f);
            } else {
                if (value.Contains(" ")) {
                    string[] cs = value.Split(' ');
                    // "1 0" contains a space but has only two parts, so it ends here as opaque
                    // black. A fourth part sets alpha; without one, alpha is 1.
                    if (cs.Length < 3) {
                        return new Color(0.0f, 0.0f, 0.0f);
                    }
                    float r = ToFloat(cs[0]);
                    float g = ToFloat(cs[1]);
                    float b = ToFloat(cs[2]);
                    float a = cs.Length > 3 ? ToFloat(cs[3]) : 1.0f;
                    return new Color(r, g, b, a);
                } else {
                    // A single word is looked up as a public static Color property, matching case
                    // exactly. "red" gives Color.red, while "Red" gives black.
                    PropertyInfo pi = typeof(Color).GetProperty(value, BindingFlags.Static | BindingFlags.Public);
                    if (pi != null) {
                        c = (Color)pi.GetValue(null, null);
                    } else {
                        c = Color.black;
                    }
                }
            }
            return c;
        }
        return Color.black;
    }
    /// <summary>
    /// This parser and the three enum parsers below need the exact member name, including case.
    /// Anything else gives the first listed default.
    /// </summary>
    public static FontStyle ToFontStyle(string s) {
        switch (s) {
            case "Normal":
                return FontStyle.Normal;
            case "Bold":
                return FontStyle.Bold;
            case "Italic":
                return FontStyle.Italic;
            case "BoldAndItalic":
                return FontStyle.BoldAndItalic;
        }
        return FontStyle.Normal;
    }
    public static TextAnchor ToTextAnchor(string s) {
        switch (s) {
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
        }
        return TextAnchor.UpperLeft;
    }
    /// <summary>
    /// Reuses ToRect's four-float parse and maps its fields to left, right, top and bottom,
    /// truncating each. "2 4 6.9 8" gives 2, 4, 6, 8, the order ToString(RectOffset) writes.
    /// </summary>
    public static RectOffset ToRectOffset(string s) {
        Rect r = ToRect(s);
        return new RectOffset((int)r.x, (int)r.y, (int)r.width, (int)r.height);
    }
    public static ImagePosition ToImagePosition(string s) {
        switch (s) {
            case "ImageLeft":
                return ImagePosition.ImageLeft;
            case "ImageAbove":
                return ImagePosition.ImageAbove;
            case "ImageOnly":
                return ImagePosition.ImageOnly;
            case "TextOnly":
                return ImagePosition.TextOnly;
        }
        return ImagePosition.ImageLeft;
    }
    public static TextClipping ToTextClipping(string s) {
        switch (s) {
            case "Overflow":
                return TextClipping.Overflow;
            case "Clip":
                return TextClipping.Clip;
        }
        return TextClipping.Overflow;
    }
    public static string ToString(Rect r) {
        // The floats are written with a decimal point, as ToRect reads them.
        return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", r.x, r.y, r.width, r.height);
    }
    public static string ToString(RectOffset r) {
        return r.left+" "+r.right+" "+r.top+" "+r.bottom;
    }
    public static string ToString(Vector2 v) {
        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", v.x, v.y);
    }
    /// <summary>
    /// Writes "#aarrggbb", alpha first, matching what ToColor unpacks. Channels are truncated, so
    /// 0.5 becomes 7f (127).
    /// </summary>
    public static string ToString(Color c) {
        Func<float, int> h = (float x) => { return (int)(x * 255.0f); };
        return string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", h(c.a), h(c.r), h(c.g), h(c.b));
    }
    /// <summary>
    /// Picks the typed overload for the four Unity types by runtime type; any other value uses its
    /// own ToString.
    /// </summary>
    public static string ToString(object v) {
        if (v is Rect) {
            return ToString((Rect)v);
        } else if (v is RectOffset) {
            return ToString((v as RectOffset));
        } else if (v is Vector2) {
            return ToString((Vector2)v);
        } else if (v is Color) {
            return ToString((Color)v);
        }
        return v.ToString();
    }

    /// <summary>
    /// Writes the namespace-qualified name, which the Type entry in typeMap hands to Type.GetType.
    /// </summary>
    public static string ToString(Type t) {
        return t.FullName;
    }



    /// <summary>
    /// Maps each supported target type to its parser. Lookup uses the exact Type, so an unlisted
    /// type, including a derived one, is not found. The string entry returns the text unchanged.
    /// </summary>
    private static Dictionary<Type, Func<string, object>> typeMap = new Dictionary<Type, Func<string, object>> {
        { typeof(bool),             (x) => { return ToBoolean(x); } },
        { typeof(int),              (x) => { return ToInt(x); }     },
        { typeof(float),            (x) => { return ToFloat(x); }   },
        { typeof(Vector2),          (x) => { return ToCoord(x); }   },
        { typeof(Rect),             (x) => { return ToRect(x);  }   },
        { typeof(HorizontalAlignment),(x)=>{ return ToHorizontalAlignment(x); } },
        { typeof(VerticalAlignment),(x)=>{ return ToVerticalAlignment(x); } },
        { typeof(Color),            (x) => { return ToColor(x); }   },
        { typeof(FontStyle),        (x) => { return ToFontStyle(x); } },
        { typeof(TextAnchor),       (x) => { return ToTextAnchor(x);} },
        { typeof(ImagePosition),    (x) => { return ToImagePosition(x);} },
        { typeof(RectOffset),       (x) => { return ToRectOffset(x); } },
        { typeof(TextClipping),     (x) => { return ToTextClipping(x);} },
        { typeof(string),           (x) => { return x; }            },
        { typeof(Type),             (x) => { return Type.GetType(x); } },
    };


    /// <summary>
    /// The result is boxed, so callers still cast, as in (int)FromString&lt;int&gt;("5").
    /// </summary>
    public static object FromString<T>(string value) {
        return FromString(value, typeof(T));
    }

    /// <summary>
    /// Returns null when the type has no entry in typeMap, instead of throwing.
    /// </summary>
    public static object FromString(string value, Type type) {
        Func<string, object> f;
        if (typeMap.TryGetValue(type, out f)) {
            return f(value);
        }
        return null;
    }

}
}
