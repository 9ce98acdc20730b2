/*
 * Holds shared Unity Color values as static fields, each built from RGBA components in the 0 to 1
 * range with full alpha. The fields are not readonly, so an assignment from anywhere changes the
 * shade for every reader.
 */
using UnityEngine;

// Colors give keys for common shades used
public class Colors
{
    public static Color COLOR_BLUE                  = new Color (0.03f, 0.8f, 1.0f, 1.0f);
    public static Color COLOR_GREEN                 = new Color (0.0f, 0.59f, 0.86f, 1.0f);
    public static Color COLOR_RED                   = new Color (1.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Same four components as COLOR_YELLOW, so the two draw exactly the same shade.
    /// </summary>
    public static Color COLOR_ORANGE                = new Color (1.0f, 0.75f, 0.0f, 1.0f);
    public static Color COLOR_WHITE                 = new Color (1.0f, 1.0f, 1.0f, 1.0f);
    public static Color COLOR_BUTTON_INACTIVE_BLUE  = new Color (0.0f, 0.28f, 0.39f, 1.0f);
    public static Color COLOR_YELLOW                = new Color(1.0f, 0.75f, 0.0f, 1.0f);
	public static Color COLOR_ACTIVE_GIFT			= new Color (1.0f, 0.72f, 0.02f, 1.0f);
    public static Color COLOR_INACTIVE_GIFT         = new Color (0.0f, 0.14f, 0.27f, 1.0f);
}
