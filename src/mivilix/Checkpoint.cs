using UnityEngine;

namespace mivilix
{
    /// <summary>A point that the cars pass in turn; the race starts at "Checkpoint1".</summary>
    public class Checkpoint : MonoBehaviour
    {
        public Checkpoint nextCheckpoint;
        public bool endsLap;
    }
}
