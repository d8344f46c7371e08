/*
 * Runs a deathmatch round. It keeps kill and death counts per player, lets the server end the
 * round at a kill limit or a time limit, and shows a scoreboard with a countdown before moving to
 * the next level. On the server the scoreboard list changes when players join, lose a ship or
 * leave, and each change rebuilds the text table through ConstructScoreboard. Clients receive the
 * list through OnSerializeNetworkView and learn of the round's end through GameOverRPC. A client's
 * spawn request reaches the server as the OnPlayerPressedSpawn RPC, which checks it before
 * creating the ship.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeathMatch : GameType {

    /// <summary>
    /// One scoreboard row. The winner flag is set on the winning entry when the round ends, and it
    /// is sent to clients along with the counts.
    /// </summary>
    public class PlayerStats {

        public PlayerStats(Player player) {
            this.player = player;
        }

        public Player player;
        public int kills;
        public int deaths;
        public bool winner;
    }
    private List<Player> players = new List<Player>();
    private List<PlayerStats> scoreBoard = new List<PlayerStats>();
    private ShipList shipList;
    /// <summary>
    /// -1 leaves the selection grid with nothing chosen, so SPAWN! does nothing until the player
    /// picks a ship.
    /// </summary>
    private int shipSelectionIndex = -1;
    private Game game;
    public Transform[] spawningLocations;
    public Collider gameArea;
    private string scoreBoardString;
    public int killLimit = 5;
    public float timeLimit = 0.0f;
    /// <summary>
    /// Counted down in FixedUpdate once the round has ended. When it reaches zero the level
    /// advances.
    /// </summary>
    public float scoreBoardDisplayTime = 30.0f;

    /// <summary>
    /// Makes sure game.NextLevel is called only once, since FixedUpdate keeps running after the
    /// countdown reaches zero.
    /// </summary>
    private bool nextLevelCalled = false;
    /// <summary>
    /// GameOver sets this on the server and GameOverRPC sets it on clients. It stops further end
    /// checks and starts the countdown.
    /// </summary>
    private bool gameEndedDisplayingScoreboard = false;

    private Scoreboard scoreboardUI = new Scoreboard();

    // Use this for initialization
    void Start() {
        base.Start();

        GameObject main = GameObject.Find("Main");
        game = main.GetComponent<Game>();

        shipList = main.GetComponent<ShipList>();

        // Entries come from every Player object present when the level starts. Later arrivals are
        // added by OnNewPlayer.
        players.AddRange(FindObjectsOfType(typeof(Player)) as Player[]);
        foreach (Player p in players) {
            scoreBoard.Add(new PlayerStats(p));
        }

        ConstructScoreboard();

        Hud hud = main.GetComponent<Hud>();
        // The larger of the game area's X and Z half-extents becomes the minimap camera's
        // orthographic size, which is half the height that camera shows.
        hud.minimapCamera.orthographicSize = Mathf.Max(gameArea.bounds.extents.x, gameArea.bounds.extents.z);
        // The match settings replace the values set on the component, so a limit of 0 in the
        // settings turns that limit off.
        killLimit = game.CurrentSettings["Kill Limit"];
        timeLimit = game.CurrentSettings["Time Limit (seconds)"];
        scoreBoardDisplayTime = game.CurrentSettings["Stay in scoreboard (seconds)"];
    }

    void FixedUpdate() {
        // Only the server decides when the round ends. Clients learn of it through GameOverRPC.
        if (Network.isServer) {
            if (timeLimit > 0.0f && Time.timeSinceLevelLoad >= timeLimit && !gameEndedDisplayingScoreboard) {
                // Finds the highest kill count. Because the search starts from 0, nobody leads
                // when every player has 0 kills, and the round ends with no winner.
                int maximum = 0;
                PlayerStats winning = null;
                foreach (PlayerStats p in scoreBoard) {
                    if (maximum < p.kills) {
                        maximum = p.kills;
                        winning = p;
                    }
                }
                // A tie at the top clears the winner. Example: kills of 3, 5 and 5 give a maximum
                // of 5 and a first leader; the second 5 then sets winning to null, so GameOver
                // reports a draw.
                foreach (PlayerStats p in scoreBoard) {
                    if (maximum == p.kills && p != winning) {
                        winning = null;
                        break;
                    }
                }

                GameOver(winning);
            }
            else if (killLimit > 0) {
                foreach (PlayerStats p in scoreBoard) {
                    if (p.kills >= killLimit && !gameEndedDisplayingScoreboard) {
                        GameOver(p);
                    }
                }
            }
        }

        // Runs on every peer. The server loads the next level once the countdown hits zero, while
        // clients only set nextLevelCalled so they stop counting.
        if (gameEndedDisplayingScoreboard && scoreBoardDisplayTime <= 0.0f && !nextLevelCalled) {
            if (Network.isServer) {
                game.NextLevel();
            }
            nextLevelCalled = true;
        }
        else {
            if (gameEndedDisplayingScoreboard) {
                // Inside FixedUpdate, Time.deltaTime gives the fixed step, so this counts seconds
                // down. The clamp below keeps the footer from going negative and lets the zero
                // test above be met.
                scoreBoardDisplayTime -= Time.deltaTime;
                if (scoreBoardDisplayTime < 0.0f) {
                    scoreBoardDisplayTime = 0.0f;
                }
                TimeSpan ts = TimeSpan.FromSeconds(scoreBoardDisplayTime);
                // Hours, minutes and seconds are not zero-padded, so 75 seconds shows as 0:1:15.
                scoreboardUI.footerMessage = "Next round/level in " + ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
            }
            else {
                // While the round runs, the footer shows the elapsed time, followed by the limit
                // when one is set, e.g. 0:2:5 / 0:5:0.
                TimeSpan ts = TimeSpan.FromSeconds(Time.timeSinceLevelLoad);
                scoreboardUI.footerMessage = ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
                if (timeLimit > 0.0f) {
                    ts = TimeSpan.FromSeconds(timeLimit);
                    scoreboardUI.footerMessage += " / " + ts.Hours.ToString() + ":" + ts.Minutes.ToString() + ":" + ts.Seconds.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Runs on the server. A null winnerStats means a draw, which is sent to clients as an empty
    /// name. Controls are turned off through a static flag that OnDestroy clears again.
    /// </summary>
    void GameOver(PlayerStats winnerStats) {
        if (winnerStats != null) {
            winnerStats.winner = true;
            scoreboardUI.winner = winnerStats.player.playerName;
        }
        scoreboardUI.gameOver = true;
        gameEndedDisplayingScoreboard = true;
        ShipInput.shipControlsDisabled = true;

        networkView.RPC("GameOverRPC", RPCMode.Others,
            (winnerStats != null) ? winnerStats.player.playerName : string.Empty);
    }

    [RPC]
    void GameOverRPC(string winner) {
        // An empty name means a draw, so the winner field keeps its current value.
        if (winner != string.Empty) {
            this.scoreboardUI.winner = winner;
        }
        scoreboardUI.gameOver = true;
        gameEndedDisplayingScoreboard = true;
        ShipInput.shipControlsDisabled = true;
    }

    void OnGUI() {
        DisplayPlayerNames();

        // The ship picker shows only while the round runs and the local player has no ship.
        if (game.currentState == Game.State.Running && game.localPlayer.currentShip == null) {
            string[] names = shipList.GetShipNames();

            GUILayout.BeginVertical();
            shipSelectionIndex = GUILayout.SelectionGrid(shipSelectionIndex, names, 1);
            if (GUILayout.Button("SPAWN!")) {
                if (shipSelectionIndex >= 0 && shipSelectionIndex < names.Length) {
                    if (Network.isServer) {
                        // The server runs the handler directly instead of sending the RPC to
                        // itself, and passes an empty NetworkMessageInfo.
                        OnPlayerPressedSpawn(game.localPlayer.networkView.viewID, names[shipSelectionIndex], new NetworkMessageInfo());
                    }
                    else {
                        networkView.RPC("OnPlayerPressedSpawn", RPCMode.Server, game.localPlayer.networkView.viewID, names[shipSelectionIndex]);
                    }
                }
            }
            GUILayout.EndVertical();
        }

        // The scoreboard shows while F1 is held, and stays up once the round has ended.
        if (Input.GetKey(KeyCode.F1) || gameEndedDisplayingScoreboard) {
            scoreboardUI.DoGUI();
        }
    }

    void DisplayPlayerNames() {
        GUI.BeginGroup(Camera.main.pixelRect);
        foreach (PlayerStats playerStats in scoreBoard) {
            // Skips the local player and anyone without a ship. The ship is tested with Unity's
            // object truth test, so a destroyed ship also counts as none.
            if (playerStats.player != game.localPlayer && playerStats.player.currentShip) {
                Vector3 pos = Camera.main.WorldToScreenPoint(playerStats.player.currentShip.transform.position);
                // Screen points have their origin at the bottom left and GUI areas at the top
                // left, so y is flipped against the camera's pixel height.
                GUILayout.BeginArea(new Rect(pos.x, Camera.main.pixelRect.height - pos.y, 200, 50));
                string text = playerStats.player.playerName;
                GUILayout.Label(text);
                GUILayout.EndArea();
            }
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Rebuilds the whole table: row 0 holds the headers, and each following row holds one entry in
    /// list order. The table holds text copies of the counts, so this must run after every change
    /// to the list.
    /// </summary>
    void ConstructScoreboard() {
        scoreboardUI.table = new string[1 + scoreBoard.Count][];
        scoreboardUI.table[0] = new string[] { "Player", "Kills", "Deaths" };
        int i = 1;
        foreach (PlayerStats playerStats in scoreBoard) {
            scoreboardUI.table[i] = new string[] { playerStats.player.playerName, playerStats.kills.ToString(), playerStats.deaths.ToString() };
            i++;
        }
    }

    [RPC]
    void OnPlayerPressedSpawn(NetworkViewID playerNid, string shipName, NetworkMessageInfo info) {
        Player player = NetworkView.Find(playerNid).gameObject.GetComponent<Player>();
        if (Network.isServer && game.currentState == Game.State.Running && player.currentShip == null && player.networkView.owner == info.sender) {
            Vector3 pos; Quaternion rot;
            GameObject shipPrefab = shipList.GetShipPrefab(shipName);
            // The free radius needed is the half-diagonal of the prefab's renderer bounds.
            getSpawningLocation(out pos, out rot, shipPrefab.renderer.bounds.extents.magnitude);

            player.currentShip = (GameObject)Network.Instantiate(shipPrefab, pos, rot, 0);
        }
    }

    /// <summary>
    /// parameters[1] is the destroyed ship's player and parameters[2] is the killer, which may be
    /// null. Nothing happens on clients or when the destroyed player is missing.
    /// </summary>
    public void OnShipWasDestroyed(UnityEngine.Object[] parameters) {
        Player playerDestroyed = parameters[1] as Player;
        if (Network.isServer && playerDestroyed) {
            Player playerWhoKilled = parameters[2] as Player;
            messaging.SendToAll(playerDestroyed.playerName + " was destroyed" + (playerWhoKilled != null ? " by " + playerWhoKilled.playerName : string.Empty));

            // The killer gains a kill, or loses one for destroying their own ship, and the
            // destroyed player always gains a death. Example: when A destroys B, A's kills rise by
            // 1 and B's deaths rise by 1. When A destroys A, A's kills drop by 1 and A's deaths
            // rise by 1.
            foreach (PlayerStats playerStats in scoreBoard) {
                if (playerStats.player == playerWhoKilled && playerWhoKilled != null) {
                    if (playerStats.player != playerDestroyed) {
                        playerStats.kills++;
                    }
                    else {
                        playerStats.kills--;
                    }
                }
                if (playerStats.player == playerDestroyed) {
                    playerStats.deaths++;
                }
            }

            ConstructScoreboard();
        }
    }

    public void OnNewPlayer(Player player) {
        if (Network.isServer) {
            string name = player.playerName;
            int count = 2;
            // The new player is not in the scoreboard yet, so it cannot match itself. Suffixes
            // start at 2 and are added to the original name: with "Ace" and "Ace2" taken, the
            // player becomes "Ace3".
            while (playerWithNameExists(name)) {
                name = player.playerName + count;
                count++;
            }

            if (name != player.playerName) {
                player.playerName = name;
            }

            messaging.SendToAll(player.playerName + " joined the game");
            scoreBoard.Add(new PlayerStats(player));
            ConstructScoreboard();
        }
    }

    bool playerWithNameExists(string name) {
        foreach (PlayerStats playerStats in scoreBoard) {
            if (playerStats.player.playerName == name) {
                return true;
            }
        }
        return false;
    }

    public void OnPlayerDestroyed(Player player) {
        if (Network.isServer) {
            foreach (PlayerStats playerStats in scoreBoard) {
                // Also removes an entry whose player compares equal to null, as a destroyed Unity
                // object does. The loop stops right after Remove because continuing a foreach over
                // a changed List throws.
                if (playerStats.player == player || playerStats.player == null) {
                    scoreBoard.Remove(playerStats);
                    break;
                }
            }
            ConstructScoreboard();
        }
    }

    /// <summary>
    /// Picks a spawn point, then moves it until a sphere of freeRadiusNeeded there overlaps no
    /// collider outside the excluded layers.
    /// </summary>
    void getSpawningLocation(out Vector3 location, out Quaternion rotation, float freeRadiusNeeded) {
        Vector3 newPos;
        if (spawningLocations.Length > 0) {
            // Random.Range with int arguments excludes the upper bound, so any spawn point can be
            // picked. Without spawn points, the world origin with no rotation is used.
            Transform randomLocation = spawningLocations[UnityEngine.Random.Range(0, spawningLocations.Length)];
            newPos = randomLocation.position;
            rotation = randomLocation.rotation;
        }
        else {
            newPos = new Vector3(0, 0, 0);
            rotation = Quaternion.identity;
        }

        // Every layer except 8 and 10 is tested for overlap.
        int layerMask = (1 << 8) | (1 << 10);
        layerMask = ~layerMask;
        Collider[] colliders = Physics.OverlapSphere(newPos, freeRadiusNeeded, layerMask);
        while (colliders.Length > 0) {
            // Each try steps one radius in a random horizontal direction from the last try, so the
            // search wanders outward from the spawn point while y stays unchanged.
            Vector2 rand = UnityEngine.Random.insideUnitCircle.normalized;
            newPos += new Vector3(rand.x, 0.0f, rand.y) * freeRadiusNeeded;
            colliders = Physics.OverlapSphere(newPos, freeRadiusNeeded, layerMask);
        }

        location = newPos;
    }

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
        // The reader must consume the same fields in the same order: the count, then the view ID,
        // kills, deaths and winner for each entry.
        if (stream.isWriting) {
            int count = scoreBoard.Count;
            stream.Serialize(ref count);
            foreach (PlayerStats stats in scoreBoard) {
                NetworkViewID nid = stats.player.networkView.viewID;
                stream.Serialize(ref nid);
                stream.Serialize(ref stats.kills);
                stream.Serialize(ref stats.deaths);
                stream.Serialize(ref stats.winner);
            }
        }
        else {
            int count = 0;
            stream.Serialize(ref count);
            // Clients rebuild the list from scratch on each update, so the server's list replaces
            // the local one.
            scoreBoard.Clear();
            for (int i = 0; i < count; i++) {
                NetworkViewID nid = new NetworkViewID();
                stream.Serialize(ref nid);
                NetworkView nv = NetworkView.Find(nid);
                if (nv) {
                    PlayerStats stats = new PlayerStats(nv.gameObject.GetComponent<Player>());
                    stream.Serialize(ref stats.kills);
                    stream.Serialize(ref stats.deaths);
                    stream.Serialize(ref stats.winner);

                    scoreBoard.Add(stats);
                }
                else {
                    // a player not known here yet: its values are read all the same, so the ones after it stay in place
                    PlayerStats unknown = new PlayerStats(null);
                    stream.Serialize(ref unknown.kills);
                    stream.Serialize(ref unknown.deaths);
                    stream.Serialize(ref unknown.winner);
                }
            }
            ConstructScoreboard();
        }
    }

    void OnDestroy() {
        // Clears the static flag set at game over, so ship controls work again after this object
        // goes away.
        ShipInput.shipControlsDisabled = false;
    }
}
