/*
 * Runs a two-car race scene. On Start it finds the RTM_Manager and spawns both cars: locally with
 * an AI opponent in a fake match, or through the manager otherwise. It then registers every
 * "Player"-tagged car in a list that is re-ranked each frame. Update drives a state machine from
 * PRE_START through COUNTDOWN and RACING to FINISHED, and refreshes the lap, position and speed
 * labels for whichever car is the manager's current player. The prestart coroutine or an outside
 * call to StartCountdown moves the race into countdown, and StartRace resets the clock. When the
 * local car reports FINISHED, the winner is stored on the manager, a message goes out over Google
 * Play Games real-time multiplayer, and the results panel is filled; the remaining methods handle
 * coins, leaving to the menu and rematch requests.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using mivilix;

public class RTM_LevelLoader: MonoBehaviour {

    /// <summary>
    /// Set in Awake; raceResult and the finish code reach their own labels through this static
    /// rather than through this.
    /// </summary>
    public static RTM_LevelLoader instance;

	/// <summary>
	/// Tracker of the manager's CurrentPlayer, captured once in CreateCar; Update reads it every
	/// frame, so CreateCar must run before the first Update, which Start ensures.
	/// </summary>
	private RTM_CarTracker localCar;

    [Header("RACE COMPONENT")]
    public GameObject[] spawner;
    public GameObject[] navObj;
    public RaceState state = RaceState.PRE_START;
    public GameObject RaceUI;
    public GameObject EndRacePanel;
    public Camera[] introCamera;
    public Camera CarCamera;
    public GameObject MiniMapCamera;

    [Header("Race UI")]
	public Text LapsLbl;
	public Text PosLbl;
    public Text TimeLbl;
	public Text mphLbl;
    public Text MassagesText;
    public Text NameFollowLbl;

    [Header("Result UI")]
    public Text Winlose;
    public Text[] StatusLbl;
    public Text[] NameLbl;
    public Text[] CoinsEarn;
    public Text[] TotalCoins;


    [Header("Prompt")]
    public GameObject promptPanel;
    public Text PrompText;
    public Button Accept;
    public Button Decline;

    /// <summary>
    /// Filled by CreateCar; SortCars orders it in place, and its Count is the total shown after the
    /// slash in the position label.
    /// </summary>
    private System.Collections.Generic.List<RTM_CarTracker> allPlayers = new System.Collections.Generic.List<RTM_CarTracker>();
    /// <summary>
    /// Grows by Time.deltaTime every frame in every state, so during COUNTDOWN it counts from scene
    /// start and is compared against startTimestamp on that same clock; StartRace sets it back to
    /// zero.
    /// </summary>
    public float raceTime = 0.0f;
    public double startTimestamp;

    public Text textInfo0;
    public Text textInfo1;

	public RTM_Manager rtm;

	void Awake(){
		instance = this;
	}

	
	void Start() {
		rtm = FindObjectOfType<RTM_Manager> ();
		StartCoroutine ("prestart");

		if(rtm.fakeMatch){

			spawner = GameObject.FindGameObjectsWithTag ("startposition");
			// A fake match needs at least two "startposition" objects: the player's car is loaded
			// from "PlayerCars/" plus the PlayerPrefs "CarSelected" value at the first, and the
			// opponent's car from its carName at the second.
			rtm.players [0].carObj = Instantiate (Resources.Load ("PlayerCars/"+PlayerPrefs.GetString ("CarSelected")),spawner[0].transform.position,spawner[0].transform.rotation) as GameObject;
			rtm.players [1].carObj = Instantiate (Resources.Load ("PlayerCars/"+rtm.players[1].carName),spawner[1].transform.position,spawner[1].transform.rotation) as GameObject;

			rtm.CurrentPlayer = rtm.players [0].carObj;
			// The opponent gets an AI controller, and its car controller stays disabled until the
			// RACING branch of Update turns it on.
			rtm.players [1].carObj.AddComponent<RCC_AICarController> ();
			rtm.players [1].carObj.GetComponent<RCC_CarControllerV3> ().enabled = false;

		}
		else{
			rtm.Instantiate ();
		}

		// Runs after the cars exist so that the "Player" tag search finds them and localCar can be
		// set.
		CreateCar ();

		GameObject.Find ("GoogleMobileAds").GetComponent<GoogleMobileAdsDemoScript> ().DestroyBanner ();
		Destroy (FindObjectOfType<UnityAdsManager> ());
    }

	void Update () {

		// Ranking happens before the label refresh below, so the position shown is the one
		// computed this frame.
		SortCars ();
        raceTime += Time.deltaTime;

        switch (state)
        {
            case RaceState.PRE_START:
            {
                    // While in PRE_START, the player's car cannot be driven, PlayerManager is off,
                    // and the label above the opponent shows its name.
                    StartCoroutine("prestart");
                    NameFollowLbl.text = rtm.players[1].name;
                    rtm.players[0].carObj.GetComponent<RCC_CarControllerV3>().canControl = false;
                    rtm.players[0].carObj.GetComponent<PlayerManager>().enabled = false;
            }
            break;
            case RaceState.COUNTDOWN:
            {
                CarCamera.gameObject.SetActive(true);
                RaceUI.SetActive(true);
                MiniMapCamera.SetActive(true);
                // Shows the whole seconds left plus one: with startTimestamp 5 and raceTime 2.4,
                // (int)2.6 + 1 gives "3", and at 4.9 it gives "1".
                MassagesText.text = "" + ((int)(startTimestamp - raceTime) + 1);
                if (raceTime >= startTimestamp)
                    StartRace();
            }
            break;
            case RaceState.RACING:
            {
                // For the first 3 seconds after StartRace it shows "GO!" and re-enables both cars
                // each frame, then clears the message.
                if (raceTime>3) { MassagesText.text = "";}
                else
                    {
                        MassagesText.text = "GO!";
                        rtm.state = RaceState.RACING;
                        rtm.players[0].carObj.GetComponent<RCC_CarControllerV3>().canControl = true;
                        rtm.players[1].carObj.GetComponent<RCC_CarControllerV3>().enabled = true;
                    }
                TimeLbl.text = "Time : " + raceTime.ToString();
            }
            break;
            case RaceState.FINISHED:
            {
            }
            break;
            default:
                break;
        }

        // The lap total in the text is fixed at 3, and the labels follow whichever of the two cars
        // is CurrentPlayer.
        if (rtm.CurrentPlayer == rtm.players[0].carObj)
        {
            LapsLbl.text = "Lap : " + rtm.players[0].carObj.GetComponent<RTM_CarTracker>().lapsCompleted + "/3";
            PosLbl.text = "Pos : " + rtm.players[0].carObj.GetComponent<RTM_CarTracker>().currentPosition + "/" + allPlayers.Count;
            mphLbl.text = rtm.players[0].carObj.GetComponent<RCC_CarControllerV3>().speed.ToString("0") + "/MPH";
        }
        else if (rtm.CurrentPlayer == rtm.players[1].carObj)
        {
            LapsLbl.text = "Lap : " + rtm.players[1].carObj.GetComponent<RTM_CarTracker>().lapsCompleted + "/3";
            PosLbl.text = "Pos : " + rtm.players[1].carObj.GetComponent<RTM_CarTracker>().currentPosition + "/" + allPlayers.Count;
            mphLbl.text = rtm.players[1].carObj.GetComponent<RCC_CarControllerV3>().speed.ToString("0") + "/MPH";
        }

        // Once the local car finishes, this block runs again on every later frame, refreshing the
        // results each time; the message is sent on the first.
        if (localCar.state == RaceState.FINISHED)
        {
            // True only on the first finished frame, because state is set to FINISHED on the next
            // line and stays there.
            bool justFinished = state != RaceState.FINISHED;
            state = RaceState.FINISHED;

            // players[0]'s rank is checked first; if neither car ranks 1, Winner and the banner
            // keep whatever they held before.
            if (rtm.players[0].carObj.GetComponent<RTM_CarTracker>().currentPosition == 1)
            {
                instance.Winlose.gameObject.SetActive(true);
                instance.Winlose.text = "YOU WIN...!!!";
                rtm.Winner = rtm.players[0].name;

            }
            else if (rtm.players[1].carObj.GetComponent<RTM_CarTracker>().currentPosition == 1)
            {
                instance.Winlose.gameObject.SetActive(true);
                instance.Winlose.text = "YOU LOSE...!!!";
                rtm.Winner = rtm.players[1].name;
            }


            if (justFinished)
            {
                // Sent as a reliable message to every participant, using "RaceFinished:" plus the
                // local user name encoded with the platform default encoding.
                byte[] data = System.Text.Encoding.Default.GetBytes("RaceFinished:" + Social.localUser.userName);
                GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
            }

            raceResult();
        }

        if (rtm.fakeMatch)
        {
            fakeMatchStat();
        }

    }

    /// <summary>
    /// Covers the fake-match case where the AI car finishes while the local car is still racing;
    /// while that holds, it redraws the loss banner and results every frame.
    /// </summary>
    void fakeMatchStat() {

        if (localCar.state != RaceState.FINISHED && rtm.players [1].carObj.GetComponent<RTM_CarTracker> ().state == RaceState.FINISHED) {
            instance.Winlose.gameObject.SetActive (true);
            instance.Winlose.text = "YOU LOSE...!!!";
            rtm.Winner = rtm.players [1].name;
            raceResult ();
        }
    }

    /// <summary>
    /// StatusLbl is set by comparing Winner with each player's name; if Winner matches neither
    /// name, the status labels are left unchanged.
    /// </summary>
    public void raceResult()
    {
        EndRacePanel.SetActive(true);
        NameLbl[0].text = rtm.players[0].name;
        NameLbl[1].text = rtm.players[1].name;

        if (rtm.Winner == rtm.players[0].name)
        {
            instance.StatusLbl[0].text = "Winner";
            instance.StatusLbl[1].text = "Losser";
        }
        if (rtm.Winner == rtm.players[1].name)
        {
            instance.StatusLbl[1].text = "Winner";
            instance.StatusLbl[0].text = "Losser";
        }
    }

    /// <summary>
    /// Runs after the cars have moved this frame. The opponent's name is projected 2.1 units above
    /// its marker, and the speed label is projected at player 0's car, both through Camera.main.
    /// </summary>
    void LateUpdate() {

        navObj[0].transform.position = rtm.players[0].carObj.transform.position;
        navObj[1].transform.position = rtm.players[1].carObj.transform.position;
		NameFollowLbl.transform.position = Camera.main.WorldToScreenPoint(navObj[1].transform.position+ (new Vector3(0,2.1f,0)));

		mphLbl.transform.position = Camera.main.WorldToScreenPoint(rtm.players[0].carObj.transform.position);

	}

    /// <summary>
    /// List.Sort uses RTM_CarTracker's default comparer, and ranks are 1-based in sorted order, so
    /// three trackers become positions 1, 2 and 3.
    /// </summary>
    void SortCars()
    {
        allPlayers.Sort();
        int i = 1;
        foreach (RTM_CarTracker player in allPlayers)
        {
            player.currentPosition = i;
            i++;
        }
    }

    /// <summary>
    /// The timestamp must be on the raceTime clock, because the COUNTDOWN branch compares the two
    /// directly.
    /// </summary>
    public void StartCountdown(double startTimestamp)
    {
        Debug.Log("Countdown");
        state = RaceState.COUNTDOWN;
        this.startTimestamp = startTimestamp;
    }

	/// <summary>
	/// After 3 seconds it swaps intro camera 0 for camera 1, and enters COUNTDOWN only if the
	/// manager's isReady1 is set or the match is fake; otherwise the state stays PRE_START.
	/// </summary>
	IEnumerator prestart(){
        yield return new WaitForSeconds(3);
		introCamera [0].gameObject.SetActive (false);
		introCamera [1].gameObject.SetActive (true);

        if (rtm.isReady1){
            state = RaceState.COUNTDOWN;
        }
        if (rtm.fakeMatch)
        {
            state = RaceState.COUNTDOWN;
        }

	}

    /// <summary>
    /// Zeroing raceTime makes the 3-second "GO!" window and the time label both start at the moment
    /// the race begins.
    /// </summary>
    public void StartRace()
    {
        Debug.Log("Start");
        state = RaceState.RACING;
        raceTime = 0.0f;
    }

    /// <summary>
    /// Each call appends every "Player"-tagged car again, points it at the "Checkpoint1" object as
    /// its first waypoint and sets it to PRE_START.
    /// </summary>
    public void CreateCar()
    {
        GameObject[] cars = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject car in cars)
        {
            allPlayers.Add(car.GetComponent<RTM_CarTracker>());
            car.GetComponent<RTM_CarTracker>().currentWaypoint = GameObject.Find("Checkpoint1").GetComponent<Checkpoint>();
            car.GetComponent<RTM_CarTracker>().state = RaceState.PRE_START;
        }
        localCar = rtm.CurrentPlayer.GetComponent<RTM_CarTracker>();
    }

    public void ResetCar() {
    }

    /// <summary>
    /// Adds 100 coins when Winner equals player 0's name and 10 otherwise; GetInt returns 0 for a
    /// missing key, so a first win stores 100, and 250 becomes 350.
    /// </summary>
    public void MainMenu() {

		if (rtm.Winner == rtm.players [0].name) {
			PlayerPrefs.SetInt ("totalCoins",PlayerPrefs.GetInt ("totalCoins")+100);
		} else {
			PlayerPrefs.SetInt ("totalCoins",PlayerPrefs.GetInt ("totalCoins")+10);
		}
		GameObject.Find ("GoogleMobileAds").GetComponent<GoogleMobileAdsDemoScript> ().ShowInterstitial ();
        Application.LoadLevel("MainMenu");
		Destroy (rtm.gameObject);
    }

    public void OkReady() {
        
    }

    /// <summary>
    /// Sent unreliably to every participant as "Rematch:" plus the local user name, and the prompt
    /// panel then shows a waiting message.
    /// </summary>
    public void Rematch() {
        byte[] data = System.Text.Encoding.Default.GetBytes("Rematch:" + Social.localUser.userName);
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, data);
        promptPanel.SetActive(true);
        PrompText.text = "A Message has been sent to the Opponent \n Please Wait...!!!";
    }

    /// <summary>
    /// Hides both panels, reloads the current scene, then sends "Accept" to every participant.
    /// </summary>
    public void AcceptReq() {
        EndRacePanel.SetActive(false);
        promptPanel.SetActive(false);
        Application.LoadLevel(Application.loadedLevel);
        byte[] data = System.Text.Encoding.Default.GetBytes("Accept");
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, data);
    }

    public void DeclineReq() {
        promptPanel.SetActive(false); 
        byte[] data = System.Text.Encoding.Default.GetBytes("Decline");
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, data);
    }

}
