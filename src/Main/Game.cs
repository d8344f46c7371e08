/*
 * Runs the session lifecycle: a menu hands a Setup to StartHosting or Join, which copy it and open
 * the network connection. Unity then calls OnServerInitialized on the host or OnConnectedToServer
 * on a client, and each spawns the local Player and wires it to the Hud on the same object. The
 * host then asks LevelLoader for the map at currentLevelIndex, and the loader's
 * OnNetworkLoadedLevel message moves currentState to Running. NextLevel steps through the host's
 * map list, OnGUI draws the exit prompt and the lost-server popup, and CurrentSettings serves
 * level settings to both sides.
 */
using UnityEngine;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
    public enum State { MainMenu, LoadingLevel, Running };
    public int menuWidth = 200;
    public int menuHeight = 300;
    public GameObject clientPrefab;
    
    private int currentLevelIndex = 0; // index of currentSetup.mapList
    /// <summary>
    /// Set only on a client after its server connection ends; OnGUI shows the lost-connection popup
    /// while this holds text.
    /// </summary>
    private string serverHasBeenLostStr = string.Empty;
    private bool exitConfirmOpen = false;
    
    // menus
    private MainMenu mainMenu;
    private HostMenu hostMenu;
    private JoinMenu joinMenu;
    
    // settings for the game
    private Setup currentSetup;
    private LevelSettings clientSettings;
    
    public State currentState = State.MainMenu;
    public Player localPlayer;
    public LevelLoader levelLoader;
    
    public class Setup
    {
        public bool isDedicatedServer = false;
        public string ip = string.Empty;
        public int port = 25000;
        public int maxPlayers = 32;
        public string playerName = "Player";
        
        // master server info
        public string gameName = "Novawar";
        public string gameDescription = "A game of Novawar";
        
        public List<LevelInfo> mapList = new List<LevelInfo>();
        
        public Setup()
        {
        }
        
        /// <summary>
        /// Scalar fields are copied and a new list is made, but the list's LevelInfo entries are
        /// shared with the previous Setup, so editing one entry's settings affects both copies.
        /// </summary>
        public Setup(Setup previous)
        {
            mapList = new List<LevelInfo>(previous.mapList);
            ip = string.Copy(previous.ip);
            port = previous.port;
            maxPlayers = previous.maxPlayers;
            isDedicatedServer = previous.isDedicatedServer;
            playerName = previous.playerName;
            gameName = previous.gameName;
            gameDescription = previous.gameDescription;
        }
        
        /// <summary>
        /// Builds a fresh array of map names in mapList order; changing the array does not change
        /// mapList.
        /// </summary>
        public string[] MapNameList
        {
            get
            {
                string[] ret = new string[mapList.Count];
                for (int i = 0; i < mapList.Count; i++)
                {
                    ret[i] = mapList[i].name;
                }
                return ret;
            }
        }
        
        /// <summary>
        /// Returns an empty string when the setup is usable, otherwise a message for the first rule
        /// broken, testing the map list before maxPlayers.
        /// </summary>
        public string Check()
        {
            if (mapList.Count < 1)
            {
                return "maplist empty";
            }
            
            if (maxPlayers < 1)
            {
                return "max players cannot be zero";
            }
            
            return string.Empty;
        }
    }
    
    public static string version = "0.21";
    
    /// <summary>
    /// With the version above this yields "novawar_0.21", so hosts of different versions register
    /// under different game types.
    /// </summary>
    public static string GameTypeNameForMasterServer
    {
        get { return "novawar_" + version; }
    }

    /// <summary>
    /// A client reads the settings it last received, because LevelLoader assigns them here; the
    /// host never sets clientSettings and so reads the settings of the map at currentLevelIndex.
    /// </summary>
    public LevelSettings CurrentSettings
    {
        get
        {
            if (clientSettings != null)
            {
                return clientSettings;
            }
            else
            {
                return currentSetup.mapList[currentLevelIndex].settings;
            }
        }
        set
        {
            clientSettings = value;
        }
    }
    
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The main camera is kept across level loads as well, since Hud resizes its pixelRect
        // every frame.
        DontDestroyOnLoad(Camera.main.gameObject);
    }
    
    private void Start()
    {
        // Expects one object named Menu that carries all three menu components; OnGUI reads their
        // enabled flags to decide whether Escape may open the exit prompt.
        GameObject menu = GameObject.Find("Menu");
        mainMenu = menu.GetComponent<MainMenu>();
        hostMenu = menu.GetComponent<HostMenu>();
        joinMenu = menu.GetComponent<JoinMenu>();
    }

    private void Update()
    {
    }
    
    public void StartHosting(Setup setup)
    {
        // Works on a copy, so later edits to the menu's Setup do not change the running session.
        currentSetup = new Setup(setup);
        
        // The version string doubles as the connection password, and Join passes version to
        // Network.Connect, so only matching versions connect.
        Network.incomingPassword = version;
        Network.InitializeServer(currentSetup.maxPlayers, currentSetup.port, false);
        MasterServer.RegisterHost(GameTypeNameForMasterServer, currentSetup.gameName, currentSetup.gameDescription);
    }
    
    public void Join(Setup setup)
    {
        currentSetup = new Setup(setup);
        Network.Connect(setup.ip, setup.port, version);
    }
    
    /// <summary>
    /// Host side: spawns its own player through the network so it is replicated, then starts the
    /// first level; clients get that level through the loader's buffered RPC instead.
    /// </summary>
    private void OnServerInitialized()
    {
        GameObject playerObject = Network.Instantiate(clientPrefab, new Vector3(0, 0, 0), Quaternion.identity, 0) as GameObject;
        Hud hud = GetComponent<Hud>();
        localPlayer = playerObject.GetComponent<Player>();
        localPlayer.playerName = currentSetup.playerName;
        hud.localPlayer = localPlayer;
        levelLoader.LoadLevel(currentSetup.mapList[currentLevelIndex].name);
    }
    
    /// <summary>
    /// Sent by LevelLoader after every load, on host and clients alike.
    /// </summary>
    private void OnNetworkLoadedLevel()
    {
        currentState = State.Running;
    }
    
    /// <summary>
    /// Client counterpart of OnServerInitialized, without the level load.
    /// </summary>
    private void OnConnectedToServer()
    {
        GameObject playerObject = Network.Instantiate(clientPrefab, new Vector3(0, 0, 0), Quaternion.identity, 0) as GameObject;
        Hud hud = GetComponent<Hud>();
        localPlayer = playerObject.GetComponent<Player>();
        localPlayer.playerName = currentSetup.playerName;
        hud.localPlayer = localPlayer;
    }
    
    private void OnPlayerDisconnected(NetworkPlayer player)
    {
        // Drops the leaving player's buffered RPCs so later joiners do not replay them, then
        // destroys the objects that player network-instantiated.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }
    
    /// <summary>
    /// DeveloperMenu calls this on the server only; clients follow because LevelLoader broadcasts
    /// the load.
    /// </summary>
    public void NextLevel()
    {
        // increment and wrap around
        if (currentLevelIndex < currentSetup.mapList.Count - 1)
        {
            currentLevelIndex++;
        }
        else
        {
            currentLevelIndex = 0;
        }
        
        // With three maps, index 2 is not below 2, so the index returns to 0 and the first map
        // loads again. With an empty mapList the lookup here throws, which is the case Setup.Check
        // reports.
        levelLoader.LoadLevel(currentSetup.mapList[currentLevelIndex].name);
    }
    
    public void OnGUI()
    {
        // pop up exit confirm menu
        if (Input.GetKeyDown(KeyCode.Escape) && !exitConfirmOpen && !mainMenu.enabled && !hostMenu.enabled && !joinMenu.enabled)
        {
            // Escape opens the prompt only when none of the three menus is enabled; the flag then
            // keeps the prompt drawn on each GUI pass until No is pressed.
            exitConfirmOpen = true;
        }
        
        if (exitConfirmOpen)
        {
            // Centres a menuWidth by menuHeight area; with the defaults on a 1024x768 screen it
            // spans x 412 to 612 and y 234 to 534.
            GUILayout.BeginArea(new Rect(Screen.width/2 - menuWidth/2, Screen.height/2 - menuHeight/2, menuWidth, menuHeight));
            GUILayout.FlexibleSpace();
            GUILayout.Label("Really exit?");
            if (GUILayout.Button("Yes"))
            {
                Application.Quit();
            }
            if (GUILayout.Button("No"))
            {
                exitConfirmOpen = false;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndArea();
        }
        
        // connection to the server has been lost
        if (serverHasBeenLostStr.Length > 0)
        {
            // Closes the exit prompt, so only this popup remains, and its only way out is
            // quitting.
            exitConfirmOpen = false;
            GUILayout.BeginArea(new Rect(Screen.width/2 - menuWidth/2, Screen.height/2 - menuHeight/2, menuWidth, menuHeight));
            GUILayout.FlexibleSpace();
            GUILayout.Label(serverHasBeenLostStr);
            if (GUILayout.Button("Exit"))
            {
                Application.Quit();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndArea();
        }
    }
    
    private void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        // The host also gets this callback when it shuts down, which is not a lost server, so only
        // clients set the popup text.
        if (!Network.isServer)
        {
            if (info == NetworkDisconnection.LostConnection)
            {
                serverHasBeenLostStr = "Lost connection to the server";
            }
            else
            {
                serverHasBeenLostStr = "Server quit";
            }
        }
    }
}
