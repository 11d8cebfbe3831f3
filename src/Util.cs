/*
 * Shortcuts for the right mouse button, button 1: held, and pressed this frame.
 */
using UnityEngine;
public static class Util
{
    public static bool RightClick
    {
        get { return Input.GetMouseButton(1); }
    }

    public static bool RightClickDown
    {
        get { return Input.GetMouseButtonDown(1); }
    }
}
