using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the world as the host program does and drives it with the text screen's commands.
static class World
{
    public static void Start()
    {
        // The scene loader is set before the first load so "Main" goes through Scenes.Load.
        StandIn.Reset();
        StandIn.sceneLoader = Scenes.Load;
        Application.LoadLevel("Main");
        // Two frames so the main menu is on the screen before the first command.
        StandIn.Frame();
        StandIn.Frame();
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            // A command returns an empty string on success and error text otherwise, so a bad
            // command fails the test.
            Assert.Equal(string.Empty, StandIn.Command(command));
            StandIn.Frame();
            StandIn.Frame();
        }
    }

    public static void Wait(float seconds)
    {
        // Runs whole frames, so the wait can overshoot by up to one frame.
        float end = Time.time + seconds;
        while (Time.time < end) StandIn.Frame();
    }

    public static bool Shows(string line) { return StandIn.screen.Contains(line); }

    // the scoreboard's row that starts with the box TEXT, while F1 is held
    public static string Row(string first, int cells)
    {
        // The row is CELLS boxes in a row from the first match. For example "[box] Ann", "[box]
        // 0", "[box] 1" gives "Ann | 0 | 1".
        int at = StandIn.screen.IndexOf("[box] " + first);
        Assert.True(at >= 0, first + " is not on the scoreboard");
        return string.Join(" | ", StandIn.screen.GetRange(at, cells)).Replace("[box] ", string.Empty);
    }

    /// <summary>
    /// Null when no such component exists.
    /// </summary>
    public static T Find<T>() where T : Component { return (T)Object.FindObjectsOfType(typeof(T)).FirstOrDefault(); }

    // hosts through the menus; settings are pairs of a text field's number and its text
    public static void Host(string[] maps, params string[] fields)
    {
        Do("click Host game");
        foreach (string map in maps) Do("click Add " + map);
        // Fields come in pairs: field number, then text.
        for (int i = 0; i < fields.Length; i += 2) Do("type " + fields[i] + " " + fields[i + 1]);
        Do("click Start");
        Wait(0.1f);
    }

    public static void Spawn(string ship)
    {
        Do("click " + ship, "click SPAWN!");
        Wait(0.1f);
    }
}

static class Fleet
{
    // a second player made on the host, announced to the game type as a joining one is, with its own ship
    public static Player AddPlayer(string name)
    {
        GameObject made = (GameObject)Network.Instantiate(World.Find<Game>().clientPrefab, Vector3.zero, Quaternion.identity, 0);
        Player player = made.GetComponent<Player>();
        // Keeps the added player from taking this program's keyboard and mouse.
        player.GetComponent<ShipInput>().enabled = false;
        player.playerName = name;
        // Announced to the game type the way a joining player is.
        GameObject.Find("GameType").SendMessage("OnNewPlayer", player);
        World.Wait(0.1f);
        return player;
    }

    // the camera stays with the local player's ship: the other player's view is this program's too
    public static GameObject SpawnFor(Player player, string ship)
    {
        MainCamera camera = Camera.main.GetComponent<MainCamera>();
        Transform followed = camera.target;
        GameObject.Find("GameType").GetComponent<NetworkView>().RPC("OnPlayerPressedSpawn", RPCMode.Server, player.networkView.viewID, ship);
        World.Wait(0.1f);
        // Spawning retargets the camera, so the local player's ship is put back.
        camera.target = followed;
        return player.currentShip;
    }

    // places the ship where the pointer is over the sea of stars
    public static void PlaceUnderPointer(GameObject ship)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Meets the plane y = 0 at t = -origin.y / direction.y. For example, origin y 100 and
        // direction y -0.5 give t = 200.
        ship.transform.position = ray.GetPoint(-ray.origin.y / ray.direction.y);
        // Stops the ship so it stays under the pointer.
        ship.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    // the ship loses its hull to a hit from KILLER, as a shot would take it
    public static void Destroy(GameObject ship, Player killer)
    {
        DamageTaker hull = ship.GetComponent<DamageTaker>();
        // Set before the health drops so the death is credited to the killer. Null leaves it
        // uncredited.
        hull.lastHitBy = killer;
        hull.Health = 0;
        World.Wait(0.1f);
    }

    public static float Hull(GameObject ship) { return ship.GetComponent<DamageTaker>().Health; }
}
