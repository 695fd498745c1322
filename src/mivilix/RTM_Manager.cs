/*
 * Holds the match's two players across scene loads and handles the opponent's text messages. Awake
 * sets the static instance and keeps its object through loads. Instantiate must run after the
 * scene's two "startposition" spawners exist: it clones each player's car prefab onto a spawner
 * and makes player 0's car the CurrentPlayer. OnRealTimeMessageReceived reads a tag from each
 * message and drives the lobby labels, the opponent's finish and the rematch prompt.
 */
using UnityEngine;

namespace mivilix
{
    /// <summary>One player: the name shown, the car's resource name and the car spawned.</summary>
    [System.Serializable]
    public class RTM_Player
    {
        public string name;
        public string carName;
        public GameObject carObj;
    }

    /// <summary>The match, across loads: players 0 (local) and 1 (the opponent or AI car).</summary>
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

        public void Instantiate()
        {
            // Player i goes to the i-th spawner found, in scene order; with fewer than two
            // spawners the loop throws.
            GameObject[] spawner = GameObject.FindGameObjectsWithTag("startposition");
            for (int i = 0; i < players.Length; i++)
                players[i].carObj = Instantiate(Resources.Load("PlayerCars/" + players[i].carName), spawner[i].transform.position, spawner[i].transform.rotation) as GameObject;
            CurrentPlayer = players[0].carObj;
        }

        /// <summary>The opponent's messages: a tag, then after ':' its name.</summary>
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
        {
            string msg = System.Text.Encoding.Default.GetString(data);
            // Takes the text after the first ':', so "Rematch:X" gives "X". With no ':', IndexOf
            // gives -1 and the whole message is kept, so "Accept" gives "Accept".
            string sender = msg.Substring(msg.IndexOf(':') + 1);
            RTM_LevelLoader race = RTM_LevelLoader.instance;
            if (msg.StartsWith("readyLobby:"))
            {
                players[1].name = sender;
                isReady1 = true;
                RTM_Menu.instance.readyLbl1.gameObject.SetActive(true);
                // The race loads only if the local player was already ready. Otherwise loading is
                // left to the local side.
                if (RTM_Menu.instance.readyLbl0.gameObject.activeSelf)
                    Application.LoadLevel("RTM_Map1");
            }
            else if (msg.StartsWith("RaceFinished:"))
                players[1].carObj.GetComponent<RTM_CarTracker>().Finish();
            else if (msg.StartsWith("Rematch:"))
            {
                race.promptPanel.SetActive(true);
                race.PrompText.text = sender + " asks for a Rematch";
                race.Accept.gameObject.SetActive(true);
                race.Decline.gameObject.SetActive(true);
            }
            else if (msg == "Accept")
                Application.LoadLevel(Application.loadedLevel);
            else if (msg == "Decline")
                race.promptPanel.SetActive(false);
        }
    }
}
