// Stand-ins for two small outside helpers: Standard Assets' BlurOptimized image effect (no
// rendering here: it keeps its blur size and enabled flag) and Mathfx, the community easing
// helper, in the global namespace.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3f;
    }
}

public static class Mathfx
{
    /// <summary>Eases in and out: smoothstep between start and end.</summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3f - 2f * value));
    }

    /// <summary>Eases out along a quarter sine.</summary>
    public static float Sinerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    /// <summary>Straight line, not clamped.</summary>
    public static float Lerp(float start, float end, float value)
    {
        return (1f - value) * start + value * end;
    }

    public static Vector3 Vector3Hermite(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Hermite(start.x, end.x, value), Hermite(start.y, end.y, value), Hermite(start.z, end.z, value));
    }

    public static Vector3 Vector3Sinerp(Vector3 start, Vector3 end, float value)
    {
        return new Vector3(Sinerp(start.x, end.x, value), Sinerp(start.y, end.y, value), Sinerp(start.z, end.z, value));
    }
}
