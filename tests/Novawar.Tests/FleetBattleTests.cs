using System.Linq;
using UnityEngine;
using Xunit;

public class FleetBattleTests
{
    static Player Ann() { return World.Find<Game>().localPlayer; }

    // hosts Derelict (Fleet Battle) with these starting resources, income, time limit and score limit
    static void Host(string resources, string income, string timeLimit, string scoreLimit)
    {
        World.Start();
        World.Host(new[] { "Derelict (Fleet Battle)" }, "1", "Ann", "5", resources, "6", income, "7", timeLimit, "8", scoreLimit);
    }

    [Fact]
    public void TeamsAreBalancedPlayersChangeTeamAndBuyOnlyWhatTheirTeamAffords()
    {
        // An income of 0 leaves each team's resources at whatever purchases leave.
        Host("300", "0", "0", "500");
        Assert.True(World.Shows("[label] Team 1 resources: 300 (You)\nTeam 2 resources: 300"));
        Player bob = Fleet.AddPlayer("Bob");
        Player carl = Fleet.AddPlayer("Carl");
        World.Do("hold F1");
        // Bob joins team 2, the smaller one. With the teams then even, Carl lands on team 1.
        Assert.Equal("Bob | 0 | 0 | 2", World.Row("Bob", 4));
        Assert.Equal("Carl | 0 | 0 | 1", World.Row("Carl", 4));
        // At 500 the capital ship costs more than the 300 available, so no SPAWN! button appears.
        World.Do("release F1", "click Capital Ship (500)");
        Assert.True(World.Shows("[label] Not enough resources"));
        Assert.False(World.Shows("[button] SPAWN!"));
        World.Do("click Change team", "click Fighter (100)", "click SPAWN!");
        Assert.True(World.Shows("[label] Ann switched to team 2"));
        Assert.True(World.Shows("[label] Ann bought a Fighter"));
        // Team 2 spawns on the positive z side.
        Assert.True(Ann().currentShip.transform.position.z > 0);
        // Team 2 has 200 left after Ann's fighter, less than 500, so nothing spawns.
        Assert.Null(Fleet.SpawnFor(bob, "Capital Ship"));
        World.Do("hold F1");
        // The cells are score / score limit, then resources: 300 - 100 = 200.
        Assert.Equal("Team 2 | 0 / 500 | 200", World.Row("Team 2", 3));
    }

    [Fact]
    public void ShipPricesScoreEnemyKillsAndFriendlyKillsCostThem()
    {
        Host("1000", "0", "0", "1000");
        Player bob = Fleet.AddPlayer("Bob");
        Player carl = Fleet.AddPlayer("Carl");
        GameObject capitalShip = Fleet.SpawnFor(bob, "Capital Ship");
        Assert.True(World.Shows("[label] Bob (Enemy!)"));
        Fleet.Destroy(capitalShip, Ann());
        Fleet.Destroy(Fleet.SpawnFor(carl, "Fighter"), Ann());
        World.Do("hold F1");
        // Ann gets 500 for the enemy capital ship and loses 100 for her teammate's fighter: 400.
        // Team 1 has 1000 - 100 = 900 left, team 2 has 1000 - 500 = 500.
        Assert.Equal("Ann | 400 | 0 | 1", World.Row("Ann", 4));
        Assert.Equal("Team 1 | 400 / 1000 | 900", World.Row("Team 1", 3));
        Assert.Equal("Team 2 | 0 / 1000 | 500", World.Row("Team 2", 3));
    }

    [Fact]
    public void TheRoundEndsAtTheScoreLimitWhenResourcesRunOutOrAtTheTimeLimit()
    {
        Host("1000", "0", "0", "100");
        Fleet.Destroy(Fleet.SpawnFor(Fleet.AddPlayer("Bob"), "Fighter"), Ann());
        Assert.True(World.Shows("[label] Team 1 wins!"));

        Host("100", "0", "0", "1000");
        // The fighter spends all 100 of team 1's resources. The round goes on while that last ship
        // lives.
        World.Spawn("Fighter (100)");
        Assert.False(World.Shows("[label] Game Over"));
        Fleet.Destroy(Ann().currentShip, null);
        Assert.True(World.Shows("[label] Team 2 wins!"));

        // A one-second time limit with no score on either side ends in a tie.
        Host("1000", "0", "1", "1000");
        World.Wait(1);
        Assert.True(World.Shows("[label] Game is a tie!"));
    }

    [Fact]
    public void TeamChatReachesTheTeamOnly()
    {
        Host("1000", "0", "0", "1000");
        Fleet.AddPlayer("Bob");
        World.Do("type 1 hi", "click Team");
        // Every player is on this program's screen. Bob is on team 2, so only Ann's own copy
        // appears.
        Assert.Single(StandIn.screen, line => line == "[label] <Ann - Team 1> hi");
        Fleet.AddPlayer("Carl");
        World.Do("type 1 hey", "click Team");
        // Carl joins team 1, so a second copy lands on the same screen.
        Assert.Equal(2, StandIn.screen.Count(line => line == "[label] <Ann - Team 1> hey"));
    }
}
