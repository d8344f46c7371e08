using UnityEngine;
using Xunit;

public class HudTests
{
    static GameObject HostWithFighter()
    {
        World.Start();
        World.Host(new[] { "Asteroids (Deathmatch)" }, "1", "Ann");
        World.Spawn("Fighter");
        return World.Find<Game>().localPlayer.currentShip;
    }

    static void Place(GameObject ship, Vector3 position)
    {
        ship.transform.position = position;
        // Gives the game a tenth of a second to react to the move.
        World.Wait(0.1f);
    }

    [Fact]
    public void TheHudFollowsDamageWeaponsAndThePointer()
    {
        GameObject ship = HostWithFighter();
        Assert.True(World.Shows("[box] Engines 100") && World.Shows("[box] Hull 100"));
        ship.transform.Find("Engine").GetComponent<DamageTaker>().Health = 0;
        ship.transform.Find("Sensor").GetComponent<DamageTaker>().Health = 0;
        // The HUD figure is not the raw health: a gyro at 25 reads as 50.
        ship.transform.Find("Gyro").GetComponent<DamageTaker>().Health = 25;
        World.Wait(0.6f);
        Assert.True(World.Shows("[box] Engines 0") && World.Shows("[box] Sensors 0") && World.Shows("[box] Gyros 50"));
        // A destroyed engine is deactivated.
        Assert.False(ship.transform.Find("Engine").gameObject.activeInHierarchy);
        Assert.True(World.Shows("[texture]"));
        // The view leaves 200 pixels for the side panel. x 412 is the middle of the 824-pixel
        // view.
        Assert.Equal(824, Camera.main.pixelRect.width);
        // x 900 lies beyond the view, over the panel with the weapon list.
        World.Do("mouse 900 542");
        Assert.True(World.Shows("[box] 1."));
        World.Do("click 2. Missiles", "mouse 412 600", "mousedown 0");
        World.Wait(0.1f);
        Assert.NotEmpty(Object.FindObjectsOfType(typeof(Projectile)));
        Assert.True(World.Shows("[toggle on] 2. Missiles *"));
        World.Find<Hud>().panelLeft = true;
        World.Wait(0.1f);
        // With the panel on the left, the view starts after its 200 pixels.
        Assert.Equal(200, Camera.main.pixelRect.x);
    }

    [Fact]
    public void TheCameraFollowsZoomsWithinItsLimitsScrollsAndCentres()
    {
        GameObject ship = HostWithFighter();
        MainCamera camera = Camera.main.GetComponent<MainCamera>();
        World.Wait(2);
        Assert.Equal(ship.transform.position.x, camera.transform.position.x, 1);
        Assert.Equal(camera.defaultZoom, camera.transform.position.y, 1);
        // Twenty steps of 0.5 overshoot, so the zoom stops at its limit.
        for (int i = 0; i < 20; i++) World.Do("axis Mouse ScrollWheel 0.5");
        Assert.Equal(camera.minZoom, camera.offsetFromTarget.y);
        for (int i = 0; i < 20; i++) World.Do("axis Mouse ScrollWheel -0.5");
        Assert.Equal(camera.maxZoom, camera.offsetFromTarget.y);
        float before = camera.offsetFromTarget.x;
        // A pointer at the left edge scrolls the view left.
        World.Do("mouse 0 384");
        World.Wait(0.5f);
        Assert.True(camera.offsetFromTarget.x < before - 100);
        World.Do("hold Center On Player");
        Assert.Equal(0, camera.offsetFromTarget.x);
    }

    [Fact]
    public void LeavingTheAreaWarnsOnceAndDamagesUntilTheShipIsBack()
    {
        GameObject ship = HostWithFighter();
        // x = 400 lies outside the safe area.
        Place(ship, new Vector3(400, 0, 0));
        // Just past two seconds outside: one warning and 10 hull lost.
        World.Wait(2.05f);
        Assert.Single(StandIn.screen, line => line == "[label] Warning, leaving safe area, micrometeoroid damage imminent!");
        Assert.Equal(90, Fleet.Hull(ship));
        Place(ship, Vector3.zero);
        World.Wait(2);
        Assert.Equal(90, Fleet.Hull(ship));
    }

    [Fact]
    public void ThePlatformRepairsUpToTheMaximumAndHoldsTheWeaponsMeanwhile()
    {
        GameObject ship = HostWithFighter();
        ship.GetComponent<DamageTaker>().Health = 88;
        // z = -150 is on the repair platform. Weapons fire nothing while there.
        Place(ship, new Vector3(0, 0, -150));
        World.Do("mouse 412 600", "mousedown 0");
        World.Wait(1);
        Assert.Empty(Object.FindObjectsOfType(typeof(Projectile)));
        Assert.Equal(93, Fleet.Hull(ship));
        // 88 rises to 93 in a second, and two more would pass 100. The hull stops at 100.
        World.Wait(2);
        Assert.Equal(100, Fleet.Hull(ship));
        Place(ship, Vector3.zero);
        // The button is still held, so firing resumes once the ship leaves the platform.
        Assert.NotEmpty(Object.FindObjectsOfType(typeof(Projectile)));
    }
}
