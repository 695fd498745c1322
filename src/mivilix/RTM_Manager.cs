using UnityEngine;

namespace mivilix
{
    /// <summary>One player of the match: the name shown, the car's resource name and the car spawned.</summary>
    [System.Serializable]
    public class RTM_Player
    {
        public string name;
        public string carName;
        public GameObject carObj;
    }

    /// <summary>
    /// Holds the match across scene loads: the two players (0 is the local one, 1 the opponent or,
    /// offline, the AI car), the car the cameras follow, the race state and the winner.
    /// </summary>
    public class RTM_Manager : MonoBehaviour
    {
        public static RTM_Manager instance;

        public bool fakeMatch;
        public RTM_Player[] players = { new RTM_Player(), new RTM_Player() };
        public GameObject CurrentPlayer;
        public RaceState state;
        public bool isReady1;
        public string Winner;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>Spawns the online players' cars; comes with the online race.</summary>
        public void Instantiate()
        {
        }

        /// <summary>The opponent's messages; handled with the online race.</summary>
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
        }
    }
}
