using UnityEngine;
using Xunit;

public class DeathMatchTests
{
    /// <summary>
    /// The host's own player, named Ann by the host menu's field 1.
    /// </summary>
    static Player Ann() { return World.Find<Game>().localPlayer; }

    [Fact]
    public void KillsDeathsAndSelfKillsCountAsShipsAreDestroyed()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" }, "1", "Ann");
        Player bob = Fleet.AddPlayer("Bob");
        // Ann needs a ship of her own so she can destroy it as a self-kill.
        World.Spawn("Fighter");
        Fleet.Destroy(Fleet.SpawnFor(bob, "Fighter"), Ann());
        Assert.True(World.Shows("[label] Bob was destroyed by Ann"));
        Fleet.Destroy(Ann().currentShip, Ann());
        // A null killer still counts a death, and the message has no "by".
        Fleet.Destroy(Fleet.SpawnFor(bob, "Capital Ship"), null);
        Assert.True(World.Shows("[label] Bob was destroyed"));
        World.Do("hold F1");
        // Ann's kill of Bob and her self-kill net to 0 in the second cell. The third cell holds
        // her one death.
        Assert.Equal("Ann | 0 | 1", World.Row("Ann", 3));
        Assert.Equal("Bob | 0 | 2", World.Row("Bob", 3));
    }

    [Fact]
    public void TheKillLimitEndsTheRoundWithItsWinnerAndTheNextMapFollows()
    {
        World.Start();
        // Field 5 is the kill limit, so one kill ends the round. Field 7 at 1 lets the next map
        // start after a second's wait.
        World.Host(new[] { "Asteroids (Deathmatch)", "Derelict (Deathmatch)" }, "1", "Ann", "5", "1", "7", "1");
        Player bob = Fleet.AddPlayer("Bob");
        Fleet.Destroy(Fleet.SpawnFor(bob, "Fighter"), Ann());
        World.Wait(0.1f);
        Assert.True(World.Shows("[label] Game Over") && World.Shows("[label] Ann wins!"));
        Assert.True(ShipInput.shipControlsDisabled);
        Assert.True(World.Shows("[label] Next round/level in 0:0:0"));
        World.Wait(1);
        Assert.False(World.Shows("[label] Game Over"));
        Assert.False(ShipInput.shipControlsDisabled);
        // An extent of 200 is what shows the second map has loaded.
        Assert.Equal(200, World.Find<DeathMatch>().gameArea.bounds.extents.x);
    }

    [Fact]
    public void TheTimeLimitEndsTheRoundWithTheMostKillsOrATie()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" }, "1", "Ann", "6", "2", "7", "1");
        World.Do("hold F1");
        Assert.True(World.Shows("[label] 0:0:0 / 0:0:2"));
        World.Wait(2);
        Assert.True(World.Shows("[label] Game is a tie!"));
        // The 1.1 seconds outlast the one-second pause, so the next round is running before Bob
        // joins.
        World.Wait(1.1f);
        Player bob = Fleet.AddPlayer("Bob");
        Fleet.Destroy(Fleet.SpawnFor(bob, "Fighter"), Ann());
        World.Wait(2);
        Assert.True(World.Shows("[label] Ann wins!"));
    }

    [Fact]
    public void JoiningNamesAreMadeUniqueLeaversGoAndChatReachesTheMessages()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" }, "1", "Ann");
        // A duplicate name gets a number appended.
        Player twin = Fleet.AddPlayer("Ann");
        Assert.Equal("Ann2", twin.playerName);
        Assert.True(World.Shows("[label] Ann2 joined the game"));
        // Destroying the player object is how leaving shows here.
        Object.Destroy(twin.gameObject);
        World.Do("hold F1");
        Assert.DoesNotContain("[box] Ann2", StandIn.screen);
        World.Do("type 1 hello", "click All");
        Assert.True(World.Shows("[label] <Ann> hello"));
        int shown = StandIn.screen.Count;
        // With the message already sent, a second click adds no line.
        World.Do("click All");
        Assert.Equal(shown, StandIn.screen.Count);
    }
}
