/*
 * Load runs the main setup for "Main" and treats any other name as a level listed in LevelList.
 * The main setup makes the cameras, the "Main" object with its game components, the inactive
 * prefabs kept across loads, and a menu child on which MainMenu is the only menu left enabled. A
 * level builds a trigger game area, a repair platform and a GameType object that holds either a
 * DeathMatch or a TeamDeathMatch with generated spawn points. The helpers share no state, but
 * LoadLevel depends on LoadMain having run, since it finds "Main" by name.
 */
using UnityEngine;

// The start: builds the scene "Main", the prefabs and each level in code, as Unity would load them from scene files.
public static class Scenes
{
    public static void Load(string name)
    {
        if (name == "Main")
        {
            LoadMain();
        }
        else
        {
            LoadLevel(name);
        }
    }

    private static void LoadMain()
    {
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<MainCamera>();
        mainCamera.transform.position = new Vector3(0, 200, 0);
        // Euler(90, 0, 0) turns the camera's forward axis to (0, -1, 0), so it looks straight down
        // from 200 onto the XZ plane.
        mainCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameObject starfield = Child(mainCamera, "Starfield", Vector3.zero, 0);
        starfield.AddComponent<ParticleEmitter>();
        starfield.AddComponent<StarfieldSimulation>().maxRange = 300;

        GameObject main = new GameObject("Main");
        main.AddComponent<NetworkView>();
        Game game = main.AddComponent<Game>();
        Hud hud = main.AddComponent<Hud>();
        // MakeCamera gives each extra camera the same straight-down rotation, so the two differ
        // only in height and projection.
        hud.minimapCamera = MakeCamera("Minimap Camera", 500);
        hud.minimapCamera.orthographic = true;
        hud.damageViewCamera = MakeCamera("Damage View Camera", 0);
        hud.miniMapNoiseTexture = new Texture2D(256, 256);
        hud.damageViewFullHealthColor = new Color(0, 1, 0);
        hud.damageViewZeroHealthColor = new Color(1, 0, 0);
        main.AddComponent<LevelList>();
        ShipList shipList = main.AddComponent<ShipList>();
        main.AddComponent<Messaging>();
        LevelLoader levelLoader = main.AddComponent<LevelLoader>();
        main.AddComponent<DeveloperMenu>();
        // Game and LevelLoader are linked both ways here, before any level exists.
        game.levelLoader = levelLoader;
        levelLoader.game = game;

        // The player prefab stays inactive and survives level loads; Game receives it as
        // clientPrefab.
        GameObject player = Prefab("Player");
        player.AddComponent<Player>();
        player.AddComponent<ShipInput>();
        player.AddComponent<NetworkView>();
        game.clientPrefab = player;
        // The order fixes each ship's index in shipPrefabs: 0 is the fighter and 1 is the capital
        // ship.
        shipList.shipPrefabs = new GameObject[] { MakeFighter(), MakeCapitalShip() };

        GameObject menu = Child(main, "Menu", Vector3.zero, 0);
        menu.AddComponent<MainMenu>();
        menu.AddComponent<HostMenu>().enabled = false;
        menu.AddComponent<JoinMenu>().enabled = false;
    }

    private static Camera MakeCamera(string name, float height)
    {
        GameObject camera = new GameObject(name);
        camera.transform.position = new Vector3(0, height, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        return camera.AddComponent<Camera>();
    }

    // an inactive root object kept across levels, cloned by Instantiate
    private static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.active = false;
        Object.DontDestroyOnLoad(prefab);
        return prefab;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition, float colliderSize)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        child.transform.localRotation = Quaternion.identity;
        // A size of 0 or less adds no collider; a size of 2 gives a 2×2×2 box.
        if (colliderSize > 0)
        {
            child.AddComponent<BoxCollider>().size = Vector3.one * colliderSize;
        }
        return child;
    }

    private static Rigidbody MakeProjectile(string name, float damage, float timeToLive, bool physical, float burstRadius)
    {
        GameObject prefab = Prefab(name);
        prefab.AddComponent<SphereCollider>().radius = physical ? 1 : 0.5f; // a missile reaches up to the beam, which shoots it down
        Projectile projectile = prefab.AddComponent<Projectile>();
        projectile.damage = damage;
        projectile.timeToLive = timeToLive;
        projectile.physical = physical;
        projectile.burstRadius = burstRadius;
        // The Rigidbody is returned because projectilePrefab takes a Rigidbody rather than a
        // GameObject.
        return prefab.AddComponent<Rigidbody>();
    }

    private static ProjectileWeapon AddProjectileWeapon(GameObject parent, string name, Rigidbody projectile, float muzzleVelocity, float timeBetweenShots)
    {
        ProjectileWeapon weapon = Child(parent, name, Vector3.zero, 0).AddComponent<ProjectileWeapon>();
        weapon.projectilePrefab = projectile;
        weapon.muzzleVelocity = muzzleVelocity;
        weapon.timeBetweenShots = timeBetweenShots;
        return weapon;
    }

    private static Turret AddTurret(GameObject ship, string name, Vector3 localPosition, float facing)
    {
        GameObject turret = Child(ship, name, localPosition, 2);
        turret.transform.localRotation = Quaternion.Euler(0, facing, 0);
        turret.AddComponent<DamageTaker>().m_maxHealth = 50;
        Turret t = turret.AddComponent<Turret>();
        t.angleConstraintCw = facing + 89; // Turret's check holds an arc under 90 degrees each side
        // Example: the flak turret's facing of 180 gives limits of 269 clockwise and 91
        // counterclockwise.
        t.angleConstraintCcw = facing - 89;
        return t;
    }

    // a ship with every part its scripts need: hull, mesh bounds, minimap icon, engine, gyro and sensor
    private static T MakeShip<T>(string name, int price, float hull, Vector3 size) where T : Ship
    {
        GameObject prefab = Prefab(name);
        T ship = prefab.AddComponent<T>();
        ship.price = price;
        // No DamageTaker is added here, so this line needs T to come with one of its own.
        prefab.GetComponent<DamageTaker>().m_maxHealth = hull;
        prefab.AddComponent<BoxCollider>().size = size;
        prefab.AddComponent<Renderer>();
        // The mesh bounds match the collider box, so both describe the same hull size.
        prefab.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
        Child(prefab, "Minimap Icon", Vector3.zero, 0).AddComponent<Renderer>();
        // Engine, gyro and sensor each get half the hull's health, with the engine a third of the
        // length behind the centre and the sensor a third ahead; the fighter's 4-long hull puts
        // them at z -1.33 and 1.33 with 50 health each.
        Child(prefab, "Engine", new Vector3(0, 0, -size.z / 3), 1).AddComponent<Engine>().m_maxHealth = hull / 2;
        Child(prefab, "Gyro", Vector3.zero, 1).AddComponent<Gyro>().m_maxHealth = hull / 2;
        Child(prefab, "Sensor", new Vector3(0, 0, size.z / 3), 1).AddComponent<Sensor>().m_maxHealth = hull / 2;
        return ship;
    }

    private static GameObject MakeFighter()
    {
        Fighter fighter = MakeShip<Fighter>("Fighter", 100, 100, new Vector3(4, 2, 4));
        fighter.maxSpeed = 40;
        AddProjectileWeapon(fighter.gameObject, "Cannon", MakeProjectile("Shell", 10, 2, false, 0), 150, 0.3f);
        // Only the missile launcher has primary cleared; the cannon keeps its default.
        AddProjectileWeapon(fighter.gameObject, "Missiles", MakeProjectile("Missile", 30, 4, true, 0), 60, 2).primary = false;
        return fighter.gameObject;
    }

    private static GameObject MakeCapitalShip()
    {
        CapitalShip capitalShip = MakeShip<CapitalShip>("Capital Ship", 500, 300, new Vector3(8, 3, 16));
        capitalShip.maxSpeed = 20;
        capitalShip.rigidbody.mass = 5;
        capitalShip.rigidbody.angularDrag = 2;
        // The beam hangs from a child of the turret, so the turret's turning carries it.
        BeamWeapon beam = Child(AddTurret(capitalShip.gameObject, "Beam Turret", new Vector3(0, 0.75f, 4), 0).gameObject, "Beam", Vector3.zero, 0).AddComponent<BeamWeapon>();
        GameObject beamPrefab = Prefab("Beam");
        // The beam prefab is an inactive object holding just a LineRenderer, which is what
        // beamPrefab stores.
        beam.beamPrefab = beamPrefab.AddComponent<LineRenderer>();
        beam.rechargeTime = 2;
        beam.beamDuration = 1;
        beam.damagePerSecond = 40;
        beam.maxRange = 150;
        beam.linearDissipation = true;
        // The flak shell has a burst radius of 10, so when its 1.5 s life ends, Projectile damages
        // everything within 10 units of it.
        ProjectileWeapon flak = AddProjectileWeapon(AddTurret(capitalShip.gameObject, "Flak Turret", new Vector3(0, 1, -4), 180).gameObject, "Flak", MakeProjectile("Flak Shell", 8, 1.5f, false, 10), 80, 1.5f);
        flak.flak = true;
        flak.spray = true;
        flak.numOfShots = 5;
        flak.scatterAngle = 30;
        return capitalShip.gameObject;
    }

    private static void LoadLevel(string name)
    {
        LevelInfo level = GameObject.Find("Main").GetComponent<LevelList>().Levels[name];
        // The level size comes from the name prefix: Expanse 800, Derelict 400, anything else 600.
        // Example: a 600 level gets a 600×50×600 trigger area, a repair platform at z -150,
        // deathmatch spawn spacing of 120, and team spawn rows at z -200 and 200.
        float size = name.StartsWith("Expanse") ? 800 : name.StartsWith("Derelict") ? 400 : 600;

        GameObject gameType = new GameObject("GameType");
        gameType.AddComponent<NetworkView>();
        BoxCollider gameArea = new GameObject("Game Area").AddComponent<BoxCollider>();
        gameArea.gameObject.layer = 8;
        gameArea.isTrigger = true;
        gameArea.size = new Vector3(size, 50, size);
        gameArea.gameObject.AddComponent<AreaLimitsHandler>();
        BoxCollider platform = new GameObject("Repair Platform").AddComponent<BoxCollider>();
        platform.gameObject.layer = 10;
        platform.isTrigger = true;
        platform.size = new Vector3(30, 50, 30);
        platform.transform.position = new Vector3(0, 0, -size / 4);
        platform.gameObject.AddComponent<RepairPlatform>();

        // Any gameType other than "Deathmatch" gets team deathmatch.
        if (level.gameType == "Deathmatch")
        {
            DeathMatch deathMatch = gameType.AddComponent<DeathMatch>();
            deathMatch.gameArea = gameArea;
            deathMatch.spawningLocations = SpawnPoints("Spawn Point", 4, size / 5, 0);
        }
        else
        {
            TeamDeathMatch teamDeathMatch = gameType.AddComponent<TeamDeathMatch>();
            teamDeathMatch.gameArea = gameArea;
            teamDeathMatch.team1Color = new Color(0, 0, 1);
            teamDeathMatch.team2Color = new Color(1, 0, 0);
            teamDeathMatch.team1SpawningLocations = SpawnPoints("Team 1 Spawn Point", 2, 50, -size / 3);
            teamDeathMatch.team2SpawningLocations = SpawnPoints("Team 2 Spawn Point", 2, 50, size / 3);
        }
    }

    /// <summary>
    /// Spreads the points along x, centred on 0. Example: count 4 with spacing 120 gives x -180,
    /// -60, 60 and 180; count 2 with spacing 50 gives -25 and 25.
    /// </summary>
    private static Transform[] SpawnPoints(string name, int count, float spacing, float z)
    {
        Transform[] points = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = new GameObject(name).transform;
            // The 2f keeps (count - 1) / 2 out of integer division: with count 4 it is 1.5, not 1.
            points[i].position = new Vector3((i - (count - 1) / 2f) * spacing, 0, z);
        }
        return points;
    }
}
