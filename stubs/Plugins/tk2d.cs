// Stand-in for the 2D Toolkit (tk2d) plug-in: sprites keep the sprite name, colour and sliced
// size they are given; a button raises ButtonPressedEvent when the host presses it, only while it
// is enabled, not destroyed and active in the hierarchy; cameras keep their zoom and anchors their
// offset.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public string spriteName = string.Empty;
    public Color color = Color.white;

    public void SetSprite(string name)
    {
        spriteName = name;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions;
}

public class tk2dButton : MonoBehaviour
{
    public delegate void ButtonHandlerDelegate(tk2dButton source);

    public event ButtonHandlerDelegate ButtonPressedEvent;

    public Camera viewCamera;

    /// <summary>A tap from the host: ignored while disabled, destroyed or inactive.</summary>
    internal bool Press()
    {
        if (!enabled || destroyed || !gameObject.activeInHierarchy)
            return false;
        Engine.Guard(() => ButtonPressedEvent?.Invoke(this));
        return true;
    }
}

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor = 1f;
}

public class tk2dCameraAnchor : MonoBehaviour
{
    public Vector2 AnchorOffsetPixels;
    public Camera AnchorCamera;
}

namespace tk2dRuntime.TileMap
{
    /// <summary>The game imports this namespace and uses nothing from it.</summary>
    internal static class TileMapNamespacePlaceholder
    {
    }
}
