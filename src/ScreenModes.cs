/*
 * Immutable pairing of a display name with a full-screen mode, set in the constructor and exposed
 * read-only.
 */
using UnityEngine;

public class ScreenModes
{
    private string name;
    private FullScreenMode fullScreenMode;
    public ScreenModes(string _name, FullScreenMode _fullScreenMode)
    {
        name = _name;
        fullScreenMode = _fullScreenMode;
    }
    public string Name => name;
    public FullScreenMode FullScreenMode => fullScreenMode;
}
