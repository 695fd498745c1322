using UnityEngine;

namespace mivilix
{
    /// <summary>The main menu's manager: signs in and holds the profile that the lobby shows.</summary>
    public class GUIManager : MonoBehaviour
    {
        public static GUIManager instance;

        public string playerName;
        public string playerLevel;

        public string currentCar
        {
            get { return PlayerPrefs.GetString("CarSelected"); }
        }

        void Awake()
        {
            instance = this;
        }

        public void Authenticate()
        {
            Social.localUser.Authenticate(success =>
            {
                if (success)
                    playerName = Social.localUser.userName;
            });
        }
    }
}
