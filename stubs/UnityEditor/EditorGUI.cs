// Stand-in for Unity's editor (UnityEditor): the editor's colour and object pickers. Nothing is
// shown; the host sets what the user picks.
using System;
using UnityEngine;

namespace UnityEditor
{
    public static class EditorGUI
    {
        /// <summary>The colour the user picks next, set by the host; null while no pick is made.</summary>
        public static Color? PickedColor;
        /// <summary>Whether the user has picked an object, and which.</summary>
        public static bool ObjectPicked;
        public static UnityEngine.Object PickedObject;

        public static Color ColorField(Rect position, Color value)
        {
            var pick = PickedColor ?? value;
            PickedColor = null;
            return pick;
        }

        public static UnityEngine.Object ObjectField(Rect position, UnityEngine.Object obj, Type objType, bool allowSceneObjects)
        {
            if (!ObjectPicked) return obj;
            ObjectPicked = false;
            return PickedObject;
        }
    }
}
