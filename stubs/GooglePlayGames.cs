// Stand-in for Google Play Games, a game's server that can't be had here: its local user is
// Social.localUser; the real-time messages sent go nowhere: they are printed (a message sent frame
// after frame, once) and kept for tests to read.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace GooglePlayGames;

public class PlayGamesPlatform
{
    public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
    public LocalUser localUser => Social.localUser;
    public RealTimeMultiplayer RealTime { get; } = new RealTimeMultiplayer();
}

public class RealTimeMultiplayer
{
    public readonly List<string> sent = new List<string>();

    public void SendMessageToAll(bool reliable, byte[] data)
    {
        string message = Encoding.Default.GetString(data);
        if (message != sent.LastOrDefault())
            System.Console.WriteLine("sent: " + message);
        sent.Add(message);
    }
}
