using UnityEngine;

namespace Dig
{
    /// <summary>
    /// The game state's pool of reusable in-game objects.
    /// </summary>
    public class ObjectPoolManager : MonoBehaviour
    {
    }
}
