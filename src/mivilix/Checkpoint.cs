using UnityEngine;

namespace mivilix
{
    /// <summary>
    /// A point of the track that the cars pass in turn; the one that ends a lap is the finish line.
    /// The race starts at the one named "Checkpoint1".
    /// </summary>
    public class Checkpoint : MonoBehaviour
    {
        public Checkpoint nextCheckpoint;
        public bool endsLap;
    }
}
