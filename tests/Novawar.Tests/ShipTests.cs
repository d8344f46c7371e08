/*
 * Tests that start the game fresh with World.Start, host through the menus, and then drive play
 * with text-screen commands and frame waits, asserting on game objects and on-screen lines. Fleet
 * adds a second player, Bob, on the host so one program can fight itself. The order matters in
 * each test: hosting must come before spawning, and spawning before reading ship components.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests
{
    [Fact]
    public void HostingReachesTheFirstMapWithItsSettingsAndNextLevelWraps()
    {
        World.Start();
        // Settings come in field-number and text pairs, and the test expects the text typed into
        // field 5 to become the kill limit.
        World.Host(new[] { "Asteroids (Deathmatch)", "Derelict (Fleet Battle)" }, "1", "Ann", "5", "3");
        Assert.Equal(Game.State.Running, World.Find<Game>().currentState);
        Assert.Equal(3, World.Find<DeathMatch>().killLimit);
        Assert.Equal(new[] { "novawar_0.21", "Novawar", "A game of Novawar" }, MasterServer.registeredHosts[0]);
        Assert.True(World.Shows("[button] SPAWN!"));
        // With two maps, the first advance reaches the map without a DeathMatch and the second
        // wraps back to the first map, keeping its kill limit of 3.
        World.Do("click next level");
        World.Wait(0.1f);
        Assert.Null(World.Find<DeathMatch>());
        Assert.True(World.Shows("[button] Change team"));
        World.Do("click next level");
        World.Wait(0.1f);
        Assert.Equal(3, World.Find<DeathMatch>().killLimit);
        World.Do("key Escape");
        Assert.True(World.Shows("[label] Really exit?"));
        World.Do("click No");
        Assert.False(World.Shows("[label] Really exit?"));
        World.Do("key Escape", "click Yes");
        Assert.True(StandIn.hasQuit);
    }

    [Fact]
    public void ShipsMoveAndTurnUnderTheirInput()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" });
        World.Spawn("Fighter");
        Fighter fighter = World.Find<Fighter>();
        Assert.Same(fighter.transform, Camera.main.GetComponent<MainCamera>().target);
        World.Do("mouse 412 700", "axis Vertical 1");
        World.Wait(3);
        // After three seconds of thrust, the fighter should point at a heading of about 0 and fly
        // near maxSpeed.
        Assert.InRange(fighter.transform.eulerAngles.y, 0, 1);
        Assert.InRange(fighter.rigidbody.velocity.z, fighter.maxSpeed - 0.1f, fighter.maxSpeed + 0.01f);
        World.Do("mouse 0 384");
        World.Wait(1);
        // Moving the pointer to the screen's left edge should turn the fighter toward a heading of
        // about 270.
        Assert.InRange(fighter.transform.eulerAngles.y, 265, 275);

        World.Do("axis Vertical 0");
        Fleet.AddPlayer("Bob");
        World.Do("click next level");
        World.Wait(0.1f);
        World.Do("click next level");
        World.Wait(0.1f);
        World.Spawn("Capital Ship");
        CapitalShip capitalShip = World.Find<CapitalShip>();
        World.Do("axis Turn 1");
        World.Wait(1);
        Assert.InRange(capitalShip.transform.eulerAngles.y, 5, 90);
    }

    [Fact]
    public void ShellsAndBeamsWearAShipDownAndItsLossIsCreditedToTheKiller()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" }, "1", "Ann");
        World.Spawn("Capital Ship");
        Player bob = Fleet.AddPlayer("Bob");
        GameObject target = Fleet.SpawnFor(bob, "Fighter");
        World.Do("mouse 412 600");
        World.Wait(2);
        Fleet.PlaceUnderPointer(target);
        Vector3 between = Vector3.Lerp(target.transform.position, World.Find<BeamWeapon>().transform.position, 0.5f);
        // This takes the prefab of the target's first weapon whose projectile is physical, then
        // places one halfway between the target and the beam.
        Rigidbody missile = target.GetComponentsInChildren<ProjectileWeapon>().First(w => w.projectilePrefab.GetComponent<Projectile>().physical).projectilePrefab;
        missile = (Rigidbody)Object.Instantiate(missile, new Vector3(between.x, 0, between.z), Quaternion.identity);
        World.Do("mousedown 0");
        World.Wait(0.5f);
        // A destroyed Unity object compares as false, so this asserts that the beam removed the
        // missile in passing.
        Assert.False(missile);
        Assert.True(Fleet.Hull(target) < 100);
        Assert.Equal(300, Fleet.Hull(World.Find<CapitalShip>().gameObject));
        World.Do("mouseup 0", "mouse 1000 100");
        World.Wait(1.5f);
        Assert.InRange(World.Find<BeamWeapon>().transform.parent.localRotation.eulerAngles.y, 80, 89);
        Assert.False(World.Shows("[label] Bob was destroyed by Ann"));

        World.Do("mouse 412 600", "click next level");
        World.Wait(0.1f);
        World.Spawn("Fighter");
        target = Fleet.SpawnFor(bob, "Fighter");
        World.Wait(2);
        Fleet.PlaceUnderPointer(target);
        World.Do("mousedown 0");
        // The loop caps the firing at 500 frames and ends early once the target is destroyed.
        for (int i = 0; i < 500 && target; i++) StandIn.Frame();
        Assert.True(World.Shows("[label] Bob was destroyed by Ann"));
        Assert.Null(bob.currentShip);
    }
}
