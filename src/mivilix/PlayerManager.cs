using UnityEngine;

namespace mivilix
{
    /// <summary>
    /// The player's own script on each car; the race switches it off while the cars are held.
    /// </summary>
    public class PlayerManager : MonoBehaviour
    {
    }
}
