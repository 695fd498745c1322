// Stand-in for Google Play Games (a game's server): messages sent are printed and kept.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GooglePlayGames;

public class PlayGamesPlatform
{
    public static PlayGamesPlatform Instance { get; } = new();
    public LocalUser localUser => Social.localUser;
    public RealTimeMultiplayer RealTime { get; } = new();
}

public class RealTimeMultiplayer
{
    public readonly List<string> sent = new();

    public void SendMessageToAll(bool reliable, byte[] data)
    {
        string message = Encoding.Default.GetString(data);
        System.Console.WriteLine("sent: " + message);
        sent.Add(message);
    }
}
