using UnityEngine;

namespace mivilix
{
    /// <summary>On each car; the race switches it off while the cars are held.</summary>
    public class PlayerManager : MonoBehaviour
    {
    }
}
