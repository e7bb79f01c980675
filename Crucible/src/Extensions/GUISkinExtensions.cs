using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Crucible.Extensions
{

 public static class GUISkinExtensions
 {
  /// <summary>
  /// Built-in styles are yielded as they are and may be null. Null custom styles are skipped.
  /// </summary>
  public static IEnumerable<GUIStyle> GetStyles(this GUISkin skin)
  {
    yield return skin.box;
    yield return skin.label;
    yield return skin.textField;
    yield return skin.textArea;
    yield return skin.button;
    yield return skin.toggle;
    yield return skin.window;
    yield return skin.horizontalSlider;
    yield return skin.horizontalSliderThumb;
    yield return skin.verticalSlider;
    yield return skin.verticalSliderThumb;
    yield return skin.horizontalScrollbar;
    yield return skin.horizontalScrollbarThumb;
    yield return skin.horizontalScrollbarLeftButton;
    yield return skin.horizontalScrollbarRightButton;
    yield return skin.verticalScrollbar;
    yield return skin.verticalScrollbarThumb;
    yield return skin.verticalScrollbarUpButton;
    yield return skin.verticalScrollbarDownButton;
    yield return skin.scrollView;

    if (skin.customStyles != null)
    {
        foreach (GUIStyle style in skin.customStyles)
        {
            if (style != null)
                yield return style;
        }
    }
  }

  public static GUIStyle AddStyle(this GUISkin skin, GUIStyle style)
  {
    // Appends without checking names, so adding a name twice leaves duplicates. This throws if
    // customStyles is null.
    skin.customStyles = skin.customStyles.Concat(style.AsEnumerable()).ToArray();
    return style;
  }

  public static GUIStyle CreateStyle(this GUISkin skin, string name)
  {
    var style = new GUIStyle();
    style.name = name;

    return AddStyle(skin, style);
  }

  public static void RemoveStyle(this GUISkin skin, string name)
  {
    // Removes every custom style with the given name.
    skin.customStyles = skin.customStyles.Where(x => x == null || !x.name.Equals(name)).ToArray();
  }

  public static GUIStyle CloneStyle(this GUISkin skin, string sourceName, string cloneName)
  {
    var source = skin.GetStyle(sourceName);
    if (source == null) throw new System.Exception("No style named " + sourceName);

    // The clone is a separate copy, so changing it does not alter the source style.
    var clone = new GUIStyle(source);
    clone.name = cloneName;

    return AddStyle(skin, clone);
  }

  /// <summary>
  /// A name that matches a GUIStyle property of GUISkin, such as "button", replaces that built-in
  /// style. Otherwise the first null slot or the first same-named custom style is replaced, and
  /// only then is the style appended.
  /// </summary>
  public static void SetStyle(this GUISkin skin, string name, GUIStyle style)
  {
     var type = typeof(GUISkin);

     // Get all the memberinfo for the properties of GUISkins
     var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.PropertyType == typeof(GUIStyle));
     var customStyles = skin.customStyles;

     // Check for when name matches a style equal to one of the styles in the properties list.
     foreach (var prop in properties)
     {
        if (prop.Name == name)
        {
           prop.SetValue(skin, style, null);
           return;
        }
     }

     // if customstyles already exist, and is not null, check for style by name.
     if (customStyles != null)
     {
        for(int i = 0; i < customStyles.Length; i++)
        {
           // if an empty slot or a custom style container with the same name is found, put the style at that location
           if (customStyles[i] == null || customStyles[i].name == name)
           {
              // A style placed in a null slot keeps its own name, which may differ from the
              // requested name.
              customStyles[i] = style;
              return; // we already found our style and assigned it, so we exit the method.
           }
        }

     }

     // if the GUIStyle is completely unamed before we add it to the container, give it a name to
     // match the container itself.
     style.name = name;

     //Add style to customstyles
     skin.customStyles = (customStyles ?? new GUIStyle[0]).Concat(style.AsEnumerable()).ToArray();
  }

  public static GUISkin Clone(this GUISkin skin)
  {
     // Only the styles are copied. The styles themselves are shared, not duplicated.
     var skinClone = ScriptableObject.CreateInstance<GUISkin>();

     foreach(var s in skin.GetStyles())
        if (s != null)
           skinClone.SetStyle(s.name, s);

     return skinClone;
  }

  public static GUISkin Scale(this GUISkin skin, int amount)
  {
     var skinClone = ScriptableObject.CreateInstance<GUISkin>();

     foreach(var style in skin.GetStyles())
     {
        if (style != null)
        {
           var font = style.font;
           var styleClone = style;

           // If no font is assigned, or scale is
           // equal to 1 (no scaling) we skip checking
           // the style for scaling.
           if (font != null && amount > 1)
           {
              // Split the font name into its base name (group 1)
              // and its trailing size (group 2).
              string fontname = font.name;
              // The lazy first group with \d+$ takes every trailing digit as the size. For
              // example, "Arial18" gives "Arial" and "18".
              Regex theRegex = new Regex(@"(.*?)(\d+)$");
              var matchresult = theRegex.Match(fontname);

              // if the fontname matches, clone the style
              // and set the font to the new sized font.
              if (matchresult.Success)
              {
                 // Create the new font name ie: Arial18 becomes Arial36 for an amount of 2.
                 var basename = matchresult.Groups[1].Value;
                 var size = matchresult.Groups[2].Value;
                 // With amount 2, size 18 becomes 36, so the font is loaded from "Fonts/Arial36".
                 var newsize = int.Parse(size) * amount;
                 var fontpath = "Fonts/" + basename + newsize.ToString();

                 // Load the scaled font from the resources folder.
                 // we also check to make sure the new font isn't null before we clone the style.
                 var scaled = Resources.Load(fontpath) as Font;
                 // If no scaled font resource exists, the original style is kept without copying
                 // it.
                 if (scaled != null)
                 {
                    // The style is copied before its font is changed, so the source skin keeps its
                    // original font.
                    styleClone = new GUIStyle(style);
                    styleClone.font = scaled;
                 }
              }
           }

           // add the style, or scaled style to the new skin object, and return it
           // the skin object will contain scaled versions of the styles found in the source skin.
           skinClone.SetStyle(style.name, styleClone);
        }
     }

     return skinClone;

  }
 }
}
