/*
 * xUnit tests that drive the Example through its Do commands and check scene objects, console
 * output and the messages sent. Each test's constructor sends Console output to a StringWriter,
 * destroys every object left by an earlier test and clears the sent list. Play creates the Example
 * on first use, offline with a null name and online with a name, then runs its commands in order.
 * PlayerPrefs and Time are static and are not reset, so coin checks compare against the total read
 * at the start of the test.
 */
using System;
using System.IO;
using mivilix;
using UnityEngine;
using Xunit;

public class RaceTests
{
    readonly StringWriter printed = new();
    Example game;
    RTM_LevelLoader race => RTM_LevelLoader.instance;
    RTM_Manager rtm => RTM_Manager.instance;
    RTM_Menu menu => RTM_Menu.instance;
    RCC_CarControllerV3 Car(int player) => rtm.players[player].carObj.GetComponent<RCC_CarControllerV3>();
    /// <summary>
    /// Joins the texts with spaces and appends the Winner. The expected strings therefore end with
    /// a space when there is no winner, as in "… SportCar 1 ".
    /// </summary>
    string Texts(params UnityEngine.UI.Text[] texts) => string.Join(" ", Array.ConvertAll(texts, t => t.text)) + " " + rtm.Winner;

    public RaceTests()
    {
        Console.SetOut(printed);
        Application.Quit();
        GooglePlayGames.PlayGamesPlatform.Instance.RealTime.sent.Clear();
    }

    void Play(string name, float speed, params string[] commands)
    {
        // Only the first call builds the game; the name and speed of later calls are ignored.
        game ??= new Example(name, speed);
        Array.ForEach(commands, game.Do);
    }

    void Play(float speed, params string[] commands) => Play(null, speed, commands);
    void Online(params string[] commands) => Play("Alice", 30, commands);
    /// <summary>
    /// Passes if the text appears anywhere in everything printed so far.
    /// </summary>
    void Printed(string text) => Assert.Contains(text, printed.ToString());
    string Sent => string.Join(" ", GooglePlayGames.PlayGamesPlatform.Instance.RealTime.sent);

    void BothCarsOnTheGrid()
    {
        Assert.Equal(race.spawner[0].transform.position, rtm.CurrentPlayer.transform.position);
        Assert.Equal(race.spawner[1].transform.position, rtm.players[1].carObj.transform.position);
    }

    [Fact]
    public void OfflineStartHoldsBothCarsOnTheGridThreeSecondsThenCountsDownToGo()
    {
        // 28 frames of 0.1 s, which is still before the countdown ends.
        Play(30, "wait 2.8");
        BothCarsOnTheGrid();
        Assert.True(rtm.players[1].carObj.GetComponent<RCC_AICarController>() && !Car(1).enabled);
        Assert.False(UnityEngine.Object.FindObjectOfType<UnityAdsManager>());
        Printed("ads: banner destroyed");
        Assert.False(race.state != RaceState.PRE_START || Car(0).canControl || race.RaceUI.activeSelf);
        Play(30, "wait 7.5");
        // The countdown text's whole history, in the format Do prints.
        Printed("MassagesText: \"\" -> \"4\" -> \"3\" -> \"2\" -> \"1\" -> \"GO!\" -> \"\"");
        Assert.True(race.RaceUI.activeSelf && race.MiniMapCamera.activeSelf && Car(0).canControl && Car(1).enabled);
        Assert.Equal("Time : " + race.raceTime, race.TimeLbl.text);
    }

    [Fact]
    public void TheNearerCarLeadsLapsCountAtTheFinishLineAndAWinEarnsAHundredCoins()
    {
        int coins = PlayerPrefs.GetInt("totalCoins");
        Play(30, "wait 2");
        Assert.Equal("Pos : 2/2", race.PosLbl.text);
        // Racing from 7 s at 30 m/s: three corners by 19 s, the 400 m lap by 21 s.
        Play(30, "wait 17");
        // At 30 m/s the stub's speed reads 30 × 3.6 = 108, which the label shows.
        Assert.Equal("Lap : 0/3 Pos : 1/2 108/MPH ", Texts(race.LapsLbl, race.PosLbl, race.mphLbl));
        Play(30, "wait 2");
        Assert.Equal("Lap : 1/3", race.LapsLbl.text);
        // At 50 s the player's 1200 m of three laps, begun at 7 s and finished at about 47 s, is
        // done, while the AI car is still racing.
        Play(30, "wait 29");
        Assert.Equal("YOU WIN...!!! Player AI Winner Losser Player", Texts(race.Winlose, race.NameLbl[0], race.NameLbl[1], race.StatusLbl[0], race.StatusLbl[1]));
        Play(30, "wait 20");
        // During the 20 s after the finish, the finish message is the only one sent.
        Assert.Equal("RaceFinished:Player", Sent);
        Play(30, "MainMenu");
        Assert.Equal(coins + 100, PlayerPrefs.GetInt("totalCoins"));
        Printed("ads: interstitial shown");
        Assert.True(game.ended && !rtm);
    }

    [Fact]
    public void AICarFinishingFirstIsALossWorthTenCoins()
    {
        int coins = PlayerPrefs.GetInt("totalCoins");
        // The AI car, at 20 m/s, finishes at about 67 s; the player at about 87 s.
        Play(15, "wait 70");
        // The trailing "AI" is the Winner that Texts appends.
        Assert.Equal("YOU LOSE...!!! Losser Winner Pos : 2/2 AI", Texts(race.Winlose, race.StatusLbl[0], race.StatusLbl[1], race.PosLbl));
        Play(15, "wait 20", "MainMenu");
        Assert.Equal(coins + 10, PlayerPrefs.GetInt("totalCoins"));
    }

    [Fact]
    public void CarCameraSettlesBehindThePlayersCarAndTheMiniMapCameraTurnsToTheAICar()
    {
        Play(30, "wait 10");
        Transform camera = race.CarCamera.transform, car = rtm.CurrentPlayer.transform;
        // The camera sits 6 m behind and 2 m above the car, in the car's yaw frame, which is why
        // (0, -2, 6) is subtracted.
        Assert.Equal($"{car.position - Quaternion.Euler(0, car.eulerAngles.y, 0) * new Vector3(0, -2, 6)}", $"{camera.position}");
        // Its pitch looks down at the car: atan(2 / 6) ≈ 18.4 degrees.
        Assert.Equal($"{new Vector3(18.4f, car.eulerAngles.y, 0)}", $"{camera.eulerAngles}");
        // From (0, 0, 0) to the AI car at (0.885, 0, 54): 0.94 degrees of yaw.
        Assert.Equal($"{rtm.players[1].carObj.transform.position} (3.0, 0.9, 3.0)", $"(0.9, 0.0, 54.0) {race.MiniMapCamera.transform.eulerAngles}");
    }

    [Fact]
    public void MarkersSitOnTheCarsAndLabelsOnTheCarCamerasScreen()
    {
        Play(30, "wait 6");
        // The player's marker follows the player's car.
        Assert.Equal(rtm.CurrentPlayer.transform.position, race.navObj[0].transform.position);
        // From (-2, 2, -14), 18.4 degrees down: the point 2.1 above the AI car and the player's car.
        Assert.Equal("(903.8, 574.8, 9.5) (640.0, 360.0, 6.3)", $"{race.NameFollowLbl.transform.position} {race.mphLbl.transform.position}");
    }

    [Fact]
    public void LobbySignsInShowsTheProfileAndCancelClosesThePrompt()
    {
        Online();
        Assert.True(menu.ProfilePicture0.sprite);
        Assert.Equal("Alice SportCar 1 ", Texts(menu.ProfileName0, menu.CurrentCar0, menu.UserLevel0));
        menu.CancelBt.onClick.Invoke();
        Assert.False(menu.PromptPanel.activeSelf);
    }

    [Fact]
    public void WithoutAnAccountTheLobbyShowsNoProfile()
    {
        // An empty name still opens the lobby, but sign-in fails with no account, so no name is
        // shown.
        Play("", 30);
        Assert.Equal("", menu.ProfileName0.text);
    }

    [Fact]
    public void ReadyAfterTheOpponentsLoadsTheRaceThatTheOpponentFinishingFirstWins()
    {
        // The opponent is ready first: their label shows, but no race loads until the local side
        // is ready.
        Online("msg readyLobby:Bob");
        Assert.True(menu.readyLbl1.gameObject.activeSelf && !race);
        // With both ready, one frame loads the race.
        Online("ready", "wait 0.1");
        BothCarsOnTheGrid();
        // The second finish message changes nothing, because Finish returns for a car that has
        // already finished.
        Online("wait 20", "msg RaceFinished:Bob", "wait 40", "msg RaceFinished:Bob");
        Assert.Equal("YOU LOSE...!!! Losser Winner Bob", Texts(race.Winlose, race.StatusLbl[0], race.StatusLbl[1]));
    }

    [Fact]
    public void ReadyWaitsForTheOpponentsAsTheRaceDoesAndAWinStaysAWin()
    {
        Online("ready");
        Assert.True(menu.readyLbl0.gameObject.activeSelf && !race);
        Printed("sent: readyLobby:Alice");
        Online("msg readyLobby:Bob");
        // While the opponent is marked not ready, the race stays in PRE_START.
        rtm.isReady1 = false;
        Online("wait 5");
        Assert.Equal(RaceState.PRE_START, race.state);
        rtm.isReady1 = true;
        Online("wait 60", "msg RaceFinished:Bob");
        // The opponent's finish arrives after the player's, so the win stands.
        Assert.Equal("YOU WIN...!!! Alice", Texts(race.Winlose));
    }

    [Fact]
    public void RematchPromptsEitherSideAndADeclineOrAnAcceptAnswersIt()
    {
        // A rematch asked for locally shows the prompt without its Accept and Decline buttons.
        Online("msg readyLobby:Bob", "ready", "Rematch");
        Assert.True(race.promptPanel.activeSelf && !race.Accept.gameObject.activeSelf);
        Online("msg Decline");
        Assert.False(race.promptPanel.activeSelf);
        Online("msg Rematch:Bob");
        Assert.True(race.promptPanel.activeSelf && race.Accept.gameObject.activeSelf);
        Online("DeclineReq");
        Assert.False(race.promptPanel.activeSelf);
        var first = race;
        Online("AcceptReq");
        Assert.False(first);
        first = race;
        Online("msg Accept");
        Assert.True(race && !first);
        // The messages sent, in order, across the whole test.
        Assert.Equal("readyLobby:Alice Rematch:Alice Decline Accept", Sent);
    }
}
