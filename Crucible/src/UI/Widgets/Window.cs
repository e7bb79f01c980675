/*
 * Widget that adds no members; all its behavior comes from Widget.
 */
using UnityEngine;
using Crucible;

namespace Crucible.UI.Widgets
{
    public class Window : Widget
    {
    }
}
