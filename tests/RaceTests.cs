using System;
using System.IO;
using GooglePlayGames;
using mivilix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The offline race, played through the example's race scene.</summary>
public class RaceTests : IDisposable
{
    readonly StringWriter printed = new StringWriter();
    Example game;
    RTM_LevelLoader race => RTM_LevelLoader.instance;
    RTM_Manager rtm => RTM_Manager.instance;
    RCC_CarControllerV3 Car(int player) => rtm.players[player].carObj.GetComponent<RCC_CarControllerV3>();

    public RaceTests() => Console.SetOut(printed);

    public void Dispose() => game.Dispose();

    void Play(float speed, params string[] commands)
    {
        game ??= new Example(speed);
        Array.ForEach(commands, game.Do);
    }

    [Fact]
    public void OfflineStartPutsBothCarsOnTheGridAndHoldsTheAICar()
    {
        Play(30, "wait 1", "Jump");
        Assert.Equal(race.spawner[0].transform.position, rtm.CurrentPlayer.transform.position);
        Assert.Equal("SportCar(Clone)", rtm.players[0].carObj.name);
        Assert.Equal(race.spawner[1].transform.position, rtm.players[1].carObj.transform.position);
        Assert.Equal("RallyCar(Clone)", rtm.players[1].carObj.name);
        Assert.True(rtm.players[1].carObj.GetComponent<RCC_AICarController>() && !Car(1).enabled);
        Assert.False(UnityEngine.Object.FindObjectOfType<UnityAdsManager>());
        Assert.Contains("ads: banner destroyed", printed.ToString());
        Assert.Contains("no button Jump in this scene", printed.ToString());
    }

    [Fact]
    public void RaceHoldsTheCarsThreeSecondsThenCountsDownToGo()
    {
        Play(30, "wait 2.9");
        Assert.False(race.state != RaceState.PRE_START || Car(0).canControl || race.CarCamera.gameObject.activeSelf);
        Play(30, "wait 4.5");
        Assert.Contains("MassagesText: \"\" -> \"4\" -> \"3\" -> \"2\" -> \"1\" -> \"GO!\"", printed.ToString());
        Assert.True(race.CarCamera.gameObject.activeSelf && race.RaceUI.activeSelf && race.MiniMapCamera.activeSelf);
        Assert.True(race.state == RaceState.RACING && Car(0).canControl && Car(1).enabled);
        Play(30, "wait 3");
        Assert.Equal("", race.MassagesText.text);
        Assert.Equal("Time : " + race.raceTime, race.TimeLbl.text);
    }

    [Fact]
    public void StartCountdownShowsTheSecondsLeftRoundedUp()
    {
        Play(30, "wait 1", "StartCountdown 3.5");
        Assert.Equal("3", race.MassagesText.text);
        Play(30, "wait 0.5");
        Assert.Equal("2", race.MassagesText.text);
    }

    [Fact]
    public void LapCountsOnlyAtTheFinishLineAndTheCarAheadLeads()
    {
        // Racing from 7 s at 30 m/s: three corners by 19 s, the 400 m lap by 21 s.
        Play(30, "wait 19");
        Assert.Equal("Lap : 0/3 Pos : 1/2 108/MPH", $"{race.LapsLbl.text} {race.PosLbl.text} {race.mphLbl.text}");
        Play(30, "wait 2");
        Assert.Equal("Lap : 1/3", race.LapsLbl.text);
    }

    [Fact]
    public void BeforeTheFirstCheckpointTheCarNearerToItLeads()
    {
        Play(30, "wait 2");
        Assert.Equal("Pos : 2/2", race.PosLbl.text);
        Play(30, "wait 6.5");
        Assert.Equal("Pos : 1/2", race.PosLbl.text);
    }

    [Fact]
    public void WinningSendsAndShowsTheResultAndEarnsAHundredCoins()
    {
        int coins = PlayerPrefs.GetInt("totalCoins");
        Play(30, "wait 50");
        Assert.True(race.state == RaceState.FINISHED && race.EndRacePanel.activeSelf);
        Assert.Equal("YOU WIN...!!! Player Player AI Winner Losser",
            $"{race.Winlose.text} {rtm.Winner} {race.NameLbl[0].text} {race.NameLbl[1].text} {race.StatusLbl[0].text} {race.StatusLbl[1].text}");
        Assert.Equal("RaceFinished:Player", PlayGamesPlatform.Instance.RealTime.sent[^1]);
        Play(30, "MainMenu");
        Assert.Equal(coins + 100, PlayerPrefs.GetInt("totalCoins"));
        Assert.Contains("ads: interstitial shown", printed.ToString());
        Assert.True(game.ended && !rtm);
    }

    [Fact]
    public void AICarFinishingFirstIsALossWorthTenCoins()
    {
        int coins = PlayerPrefs.GetInt("totalCoins");
        // The AI car, at 20 m/s, finishes at about 67 s; the player at about 87 s.
        Play(15, "wait 70");
        Assert.Equal("YOU LOSE...!!! AI Losser Winner Pos : 2/2",
            $"{race.Winlose.text} {rtm.Winner} {race.StatusLbl[0].text} {race.StatusLbl[1].text} {race.PosLbl.text}");
        Play(15, "wait 20");
        Assert.Equal(RaceState.FINISHED, race.state);
        Assert.Equal("YOU LOSE...!!! Pos : 2/2", race.Winlose.text + " " + race.PosLbl.text);
        Play(15, "MainMenu");
        Assert.Equal(coins + 10, PlayerPrefs.GetInt("totalCoins"));
    }
}
