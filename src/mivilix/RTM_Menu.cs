/*
 * Runs the lobby for a two-player real-time match. On Start it asks GUIManager to sign in to
 * Google Play Games if needed and wires the cancel button. Each LateUpdate, once signed in, it
 * copies the local user's picture, name, car and level into the first profile slot. ready marks
 * the local player ready and tells the other participants with a "readyLobby:" message. It loads
 * the race map only when the opponent's ready marker is already showing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace mivilix
{
    public class RTM_Menu : MonoBehaviour
    {
        public static RTM_Menu instance;

        public GameObject LobbyPanel;
        public GameObject ButtonMenu;
        public GameObject PromptPanel;
        public Text PromptText;
        public Text PromptTime;
        public Button LoginBt;
        public Button TryAgainBt;
        public Button CancelBt;
        public Button BackBt;
        public Button readyBt;

        [Header("Connected Content")]
        public GameObject localPanel;
        public GameObject clientPanel;


        public Image ProfilePicture0;
        public Image ProfilePicture1;
        public Text ProfileName0;
        public Text ProfileName1;
        public Text CurrentCar0;
        public Text CurrentCar1;
        public Text UserLevel0;
        public Text UserLevel1;
        public Image readyLbl0;
        public Image readyLbl1;

        public Text loading;
        public RaceState state;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            if (!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
                GUIManager.instance.Authenticate();

            CancelBt.onClick.AddListener(Cancel);

        }

        void LateUpdate()
        {
            if (GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
            {
                // A new sprite is built every frame from the 96 by 96 region at the origin of the
                // local user's image.
                instance.ProfilePicture0.sprite = Sprite.Create(Social.localUser.image, new Rect(0, 0, 96, 96), new Vector2(0, 0));
                ProfileName0.text = GUIManager.instance.playerName;
                CurrentCar0.text = GUIManager.instance.currentCar;
                UserLevel0.text = GUIManager.instance.playerLevel;
            }
        }


        public void Cancel()
        {
            PromptPanel.SetActive(false);
        }


        public void ready()
        {
            readyLbl0.gameObject.SetActive(true);
            byte[] data = System.Text.Encoding.Default.GetBytes("readyLobby:" + Social.localUser.userName);
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, data);
            // If the opponent's marker is not active yet, nothing more happens here; otherwise the
            // menu is hidden and "RTM_Map1" loads.
            if (readyLbl1.gameObject.activeSelf)
            {
                loading.gameObject.SetActive(true);
                readyBt.gameObject.SetActive(false);
                ButtonMenu.SetActive(false);
                Application.LoadLevel("RTM_Map1");
            }
        }

        public void OpenRTMpanel() {
            
        }
    }
}
