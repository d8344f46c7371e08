using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Two-team deathmatch. The server assigns teams, charges ship purchases to team resources, scores
/// kills, checks the end conditions and streams the stats to clients.
/// </summary>
public class TeamDeathMatch : GameType {
	ShipList shipList;
	Game game;
	List<Player> players = new List<Player>();
	int shipSelectionIndex = -1;
	
	public Transform[] team1SpawningLocations;
	
	public Transform[] team2SpawningLocations;
	
	public Collider gameArea; // area players are allowed in
	
	public int resourceIncome;
	
	public int scoreLimit;
	int team1HudScore, team2HudScore;
	
	public Color team1Color;
	public Color team2Color;
	
	/// <summary>
	/// Team class. Contains number of players, resource count and id-s
	/// </summary>
	public class Team {
		public int playerCount;
		public int resources;
		/// <summary>
		/// starting id is 1
		/// </summary>
		public int id;

		/// <summary>
		/// Initializes a new team
		/// </summary>
		/// <param name="resources">Resource amount to start with</param>
		public Team (int resources, int id) {
			this.resources = resources;
			this.id = id;
		}
	}
	
	/// <summary>
	/// Team1 object
	/// </summary>
	public Team team1;
	
	/// <summary>
	/// Team2 object
	/// </summary>
	public Team team2;

	public float timeLimit;
	
	/// <summary>
	/// Starting resources. At the moment it works the same way for both teams.
	/// </summary>
	public int initialResources = 1000;
	
	/// <summary>
	/// Keep track of players and each ones points and by doing that keep track of teams scores.
	/// PlayerStats class is database of player stats. Each player needs a entry.
	/// </summary>
	public class PlayerStats {
		public Player player;
		public int score;
		public int deaths;
		public Team team;
		public int teamId;
		
		
		/// <summary>
		/// Adds a new player to stat trekking
		/// </summary>
		public PlayerStats (Player player) {
			this.player = player;
		}
	}
	
	
	List<PlayerStats> scoreBoard = new List<PlayerStats>();

	// Use this for initialization
	void Start () {
		base.Start();
		
		GameObject main = GameObject.Find("Main");
		game = main.GetComponent<Game>();
		shipList = main.GetComponent<ShipList>();
		
		// Get initial resources from settings
		initialResources = game.CurrentSettings["Starting Resources"];
		timeLimit = game.CurrentSettings["Time Limit (seconds)"];
		scoreLimit = game.CurrentSettings["Score Limit"];
		resourceIncome = game.CurrentSettings["Resource Income"];
		scoreBoardDisplayTime = game.CurrentSettings["Stay in scoreboard (seconds)"];
		
		// Construct a team based on initial resource count
		
		team1 = new Team(initialResources, 1);
		team2 = new Team(initialResources, 2);
		
		players.AddRange((Player[])GameObject.FindObjectsOfType(typeof(Player)));
		
		foreach (Player player in players) {
			// Ties go to team 1, so three players are assigned 1, 2, 1.
			int teamId = getTeamWithLessPlayers();
			Team team;
			PlayerStats pInfo = new PlayerStats(player);
			
			if (teamId == 1) {
				team = team1;
			} else {
				team = team2;
			}
			pInfo.team = team;
			pInfo.teamId = teamId;
			scoreBoard.Add(pInfo);
			team.playerCount++;
		}
		
		// Construct score table
		ConstructScoreboard();
		
		
		// Set map camera size
		Hud hud = GameObject.Find("Main").GetComponent<Hud>();
		// Covers the larger horizontal half-extent of the area. Extents of 40 in x and 25 in z
		// give a size of 40.
		hud.minimapCamera.orthographicSize = Mathf.Max(gameArea.bounds.extents.x, gameArea.bounds.extents.z);
		
		// Income is added once a second, starting after one second, on the server only. Clients
		// get the totals through OnSerializeNetworkView.
		InvokeRepeating("AddResource", 1, 1);
	}
	
	void AddResource() {
		if (Network.isServer) {
			team1.resources += resourceIncome;
			team2.resources += resourceIncome;
		}
	}
	
	// Called every fixed framerate frame
	void FixedUpdate () {
		
		// Totals are recomputed every fixed frame on every peer. Only the server acts on them
		// below.
		List<PlayerStats> team1Players = getPlayersOfTeam(1);
		List<PlayerStats> team2Players = getPlayersOfTeam(2);
		
		
		int team1Resources = 0;
		int team2Resources = 0;
		int team1Score = 0;
		int team2Score = 0;
		

		// Count team score points
		// Count team resource points
		foreach (PlayerStats pInfo in team1Players) {
			team1Score += pInfo.score;
			if (pInfo.player.currentShip != null) {
				team1Resources += pInfo.player.currentShip.GetComponent<Ship>().price;
				Transform minimapIcon = pInfo.player.currentShip.transform.Find("Minimap Icon");
				// Icons are recolored every frame, so a new ship takes its team color at once.
				if (minimapIcon) minimapIcon.renderer.materials[0].color = team1Color;
			}
		}
		
		foreach (PlayerStats pInfo in team2Players) {
			team2Score += pInfo.score;
			if (pInfo.player.currentShip != null) {
				team2Resources += pInfo.player.currentShip.GetComponent<Ship>().price;
				Transform minimapIcon = pInfo.player.currentShip.transform.Find("Minimap Icon");
				if (minimapIcon) minimapIcon.renderer.materials[0].color = team2Color;
			}
		}
		
		// If team has allocated all resourcesin ships take that into count
		team1Resources += team1.resources;
		team2Resources += team2.resources;

		// Save these for gui
		team1HudScore = team1Score;
		team2HudScore = team2Score;
		
		// Rebuilt every fixed frame on server and clients, so the table follows the synced stats.
		ConstructScoreboard();

		if (Network.isServer) {
			// Has time ran out
			if (timeLimit > 0 && Time.timeSinceLevelLoad >= timeLimit && !gameEndedDisplayingScoreboard) {
				if (team1Score < team2Score) {
					GameOver("Team 2");
				} else if (team1Score > team2Score) {
					GameOver("Team 1");
				} else {
					GameOver(string.Empty);
				}
			} else if (team1Resources <= 0 && team2Resources > 0) {
				GameOver("Team 2");
			} else if (team2Resources <= 0 && team1Resources > 0) {
				GameOver("Team 1");
			} else if (team1Resources <= 0 && team2Resources <= 0) {
				GameOver(string.Empty);
			} else if (team1Score >= scoreLimit && team2Score < scoreLimit) {
				GameOver("Team 1");
			} else if (team2Score >= scoreLimit && team1Score < scoreLimit) {
				GameOver("Team 2");
			} else if (team1Score >= scoreLimit && team2Score >= scoreLimit) {
				GameOver(string.Empty);
			}
		}

		// After game over the display time counts down to 0. Then only the server loads the next
		// level. nextLevelCalled stops a repeat on later frames.
		if (gameEndedDisplayingScoreboard && scoreBoardDisplayTime <= 0 && !nextLevelCalled) {
			if (Network.isServer) game.NextLevel();
			nextLevelCalled = true;
		} else if (gameEndedDisplayingScoreboard) {
			scoreBoardDisplayTime -= Time.deltaTime;
			if (scoreBoardDisplayTime < 0) scoreBoardDisplayTime = 0;
			System.TimeSpan t = System.TimeSpan.FromSeconds(scoreBoardDisplayTime);
			// TimeSpan parts are not zero-padded, so 65 seconds shows as "0:1:5".
			scoreboardUI.footerMessage = "Next round/level in " + t.Hours + ":" + t.Minutes + ":" + t.Seconds;
		} else {
			System.TimeSpan t = System.TimeSpan.FromSeconds(Time.timeSinceLevelLoad);
			scoreboardUI.footerMessage = t.Hours + ":" + t.Minutes + ":" + t.Seconds;
			if (timeLimit > 0) {
				t = System.TimeSpan.FromSeconds(timeLimit);
				scoreboardUI.footerMessage += " / " + t.Hours + ":" + t.Minutes + ":" + t.Seconds;
			}
		}
		
		
	}
	
	/// <summary>
	/// Runs on the server. An empty winner is a draw and leaves the winner text as it was. Other
	/// peers get the same state through GameOverRPC.
	/// </summary>
	void GameOver(string winner) {
		// Decide who the winner is and save / dfiplay it
		if (winner != string.Empty) {
			scoreboardUI.winner = winner;
		}
		scoreboardUI.gameOver = true;

		gameEndedDisplayingScoreboard = true;

		// Static, so it affects all ship input on this peer until OnDestroy resets it.
		ShipInput.shipControlsDisabled = true;
		
		networkView.RPC("GameOverRPC", RPCMode.Others, winner);
	}
	
	[RPC]
	void GameOverRPC(string winner) {
		if (winner != string.Empty) {
			scoreboardUI.winner = winner;
		}
		scoreboardUI.gameOver = true;
		
		gameEndedDisplayingScoreboard = true;
		ShipInput.shipControlsDisabled = true;
	}
	
	void OnGUI() {
		// If player hasnt spawned yet, display spawn menu
		if (game.currentState == Game.State.Running && game.localPlayer.currentShip == null && !gameEndedDisplayingScoreboard) {
			
			string[] shipNames = shipList.GetShipNames();
			string[] shipNamesWithPrice = new string[shipNames.Length];
			int counter = 0;


			
			foreach (string name in shipNames) {
				shipNamesWithPrice[counter] = name + " (" + shipList.GetShipPrefab(name).GetComponent<Ship>().price + ")";
				counter++;
			}
			
			
			// Start next box
			GUILayout.BeginVertical();
			
			// change team button
			if (GUILayout.Button("Change team")) {
				if (Network.isServer) {
					// On the server the handler is called directly rather than through an RPC.
					OnPlayerPressedChangeTeam(game.localPlayer.networkView.viewID, new NetworkMessageInfo());
				} else {
					this.networkView.RPC("OnPlayerPressedChangeTeam", RPCMode.Server, game.localPlayer.networkView.viewID);
				}
			}
			
			int localPlayerTeam = GetLocalPlayerTeam();
			
			string resourceString;
			if (localPlayerTeam == 1) {
				resourceString = "Team 1 resources: " + team1.resources + " (You)\n" + "Team 2 resources: " + team2.resources;
			} else {
				resourceString = "Team 1 resources: " + team1.resources + " \n" + "Team 2 resources: " + team2.resources + " (You)";
			}
		
			GUILayout.Label(resourceString);
			
			
			
			// Display names and prices
			shipSelectionIndex = GUILayout.SelectionGrid(shipSelectionIndex, shipNamesWithPrice, 1);
			
			bool enoughResources = false;
			
			foreach (PlayerStats pInfo in scoreBoard) {
				if (pInfo.player == game.localPlayer) {
					// The index starts at -1 (nothing picked), so no price is looked up until a
					// row is selected.
					if (shipSelectionIndex >= 0) {
						int price = shipList.GetShipPrefab(shipNames[shipSelectionIndex]).GetComponent<Ship>().price;
						
						if (pInfo.team.resources >= price) {
							enoughResources = true;
						}
					}
				}
			}
			
			// is player selection valid
			if (enoughResources) {
				if (GUILayout.Button("SPAWN!")) {
					if (shipSelectionIndex >= 0 && shipSelectionIndex < shipNames.Length) {
						if (Network.isServer) {
							OnPlayerPressedSpawn(game.localPlayer.networkView.viewID, shipNames[shipSelectionIndex], new NetworkMessageInfo());
						} else {
							this.networkView.RPC("OnPlayerPressedSpawn", RPCMode.Server, game.localPlayer.networkView.viewID, shipNames[shipSelectionIndex]);
						}
					}
				}
			} else if (!enoughResources && shipSelectionIndex >= 0) {
				GUILayout.Label("Not enough resources");
			} else {
				GUILayout.Label("Select a ship");
			}
			
			GUILayout.EndVertical();
		}
		DisplayPlayerNames();
		
		// Shown while F1 is held, and always after game over.
		if (Input.GetKey(KeyCode.F1) || gameEndedDisplayingScoreboard) {
			// Show scoreboard
			scoreboardUI.DoGUI();
		}
	}
	
	
	void DisplayPlayerNames() {
		GUI.BeginGroup(Camera.main.pixelRect);
		
		int localPlayerTeam = GetLocalPlayerTeam();
		
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.player != game.localPlayer && pInfo.player.currentShip) {
				// Player does not want to see his own name
				
				// Convert world space to screen point
				
				Vector3 pos = Camera.main.WorldToScreenPoint(pInfo.player.currentShip.transform.position);
				
				// GUI y runs down from the top while screen points run up, so y is flipped against
				// the pixel height.
				GUILayout.BeginArea(new Rect(pos.x, Camera.main.pixelRect.height - pos.y, 200, 50));
				
				string name;
				
				if (pInfo.teamId == localPlayerTeam) {
					name = pInfo.player.playerName;
				} else {
					name = pInfo.player.playerName + " (Enemy!)";
				}
				
				GUIStyle style = new GUIStyle(GUI.skin.label);
				style.normal.textColor = (pInfo.teamId == 1 ? team1Color : team2Color);
				
				GUILayout.Label(name, style);
				
				GUILayout.EndArea();
				
				
				
			}
		}
		GUI.EndGroup();
	}
	
	int GetLocalPlayerTeam() {
		
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.player == game.localPlayer) {
				return pInfo.teamId;
			}
		}
		
		// 0 means the player is not on the board. The spawn menu shows any value but 1 as team 2.
		return 0; // this should never happen but gets rid of some console errors
				
	}
	
	/// <summary>
	/// Creates the scoretable array from scoreBoard List. List is way more easy to work with but scorelabel wants an array.
	/// </summary>
	void ConstructScoreboard () {
		// default 
		// teams
		// players
		scoreboardUI.table = new string[5 + scoreBoard.Count][];
		
		scoreboardUI.table[0] = new string[]{"Team", "Score", "Resources"};

		scoreboardUI.table[1] = new string[]{"Team 1", team1HudScore + " / " + scoreLimit, team1.resources.ToString()};
		scoreboardUI.table[2] = new string[]{"Team 2", team2HudScore + " / " + scoreLimit, team2.resources.ToString()};
		
		scoreboardUI.table[3] = new string[]{string.Empty};
		scoreboardUI.table[4] = new string[]{"Player", "Score", "Deaths", "Team"};
		
		int counter = 5;
		foreach (PlayerStats pInfo in scoreBoard) {
			scoreboardUI.table[counter] = new string[]{pInfo.player.playerName, pInfo.score.ToString(), pInfo.deaths.ToString(), pInfo.teamId.ToString()};
			counter++;
		}
	}
	
	[RPC]
	void OnPlayerPressedSpawn(NetworkViewID playerNid, string shipName, NetworkMessageInfo info) {
		Player player = NetworkView.Find(playerNid).gameObject.GetComponent<Player>();

		// The server repeats the menu checks, because the client check only decides whether the
		// button is shown. The game must be running, the player must have no ship, the sender must
		// own the player's view, and the team must afford the price.
		if (Network.isServer && game.currentState == Game.State.Running && player.currentShip == null && player.networkView.owner == info.sender
			&& (GetPlayerTeam(player) == 1 ? team1 : team2).resources >= shipList.GetShipPrefab(shipName).GetComponent<Ship>().price) {
			Vector3 spawningLocation;
			Quaternion rotation;

			// Get the ship prefab
			GameObject ship = shipList.GetShipPrefab(shipName);
			
			// Get a spawning location from team spawning locations
			getSpawningLocation(GetPlayerTeam(player) == 1  ? team1SpawningLocations : team2SpawningLocations, out spawningLocation, out rotation, ship.renderer.bounds.extents.magnitude);
			
			// Spawn it
			player.currentShip = (GameObject)Network.Instantiate(ship, spawningLocation, rotation, 0);

			// Lower resources
			int price = ship.GetComponent<Ship>().price;
			
			foreach (PlayerStats pInfo in scoreBoard) {
				if (pInfo.player == player) {
					// The price is charged to the team the buyer is on now.
					pInfo.team.resources -= price;
					break;
				}
			}
			
			SendMessageToTeam(GetPlayerTeam(player), player.playerName + " bought a " + ship.name);
		}
	}
	
	[RPC]
	void OnPlayerPressedChangeTeam(NetworkViewID playerNid, NetworkMessageInfo info) {
		Player player = NetworkView.Find(playerNid).gameObject.GetComponent<Player>();
		// Only the owner of the player's view may switch its team.
		if (player.networkView.owner != info.sender) return;
		
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.player == player) {
				// The count moves from the old team to the new one so getTeamWithLessPlayers stays
				// accurate.
				pInfo.team.playerCount--;
				if (pInfo.teamId == 1) {
					pInfo.teamId = 2;
					pInfo.team = team2;
					messaging.SendToAll(player.playerName + " switched to team 2");
				} else {
					pInfo.teamId = 1;
					pInfo.team = team1;
					messaging.SendToAll(player.playerName + " switched to team 1");
				}
				pInfo.team.playerCount++;
				break;
			}
		}
		
		ConstructScoreboard();
		
	}
	
	public void OnShipWasDestroyed(Object[] parameters) {
		Ship ship = parameters[0] as Ship;
		Player victim = parameters[1] as Player;
		
		// Only the server scores kills. Clients see the result through serialization.
		if (Network.isServer && victim) {
			
			Player murderer = parameters[2] as Player;
			
			messaging.SendToAll(victim.playerName + " was destroyed" + (murderer != null ? " by " + murderer.playerName : string.Empty));
			
			foreach (PlayerStats pInfo in scoreBoard) {
				// Destroying a teammate's ship costs the killer its price, and an enemy's ship
				// earns it. Destroying a 300 enemy ship gives +300.
				if (pInfo.player == murderer && murderer != null) {
					if (pInfo.teamId == GetPlayerTeam(victim)) {
						// Friendly ship was destroyed
						pInfo.score -= ship.price;
					} else {
						pInfo.score += ship.price;
					}
				}
				
				if (pInfo.player == victim) {
					pInfo.deaths++;
				}
			}
			
			// Redraw score table
			ConstructScoreboard();
		}
	}
	
	/// <summary>
	/// Call this when a new player has joined the game.
	/// </summary>
	/// <param name="player">The player who joined</param>
	public void OnNewPlayer(Player player) {
		// Check for name duplicates
		string name = player.playerName;
		// Duplicate names get a numeric suffix starting at 2: "Bob", "Bob2", "Bob3".
		int sameNames = 2;
		while (playerWithNameExists(name)) {
			name = player.playerName + sameNames;
			sameNames++;
		}
		if (name != player.playerName) {
			player.playerName = name;
		}
		
		messaging.SendToAll(player.playerName + " joined the game");
		
		// Now create fresh stat db for new player
		int teamId = getTeamWithLessPlayers();
		Team team;
		PlayerStats pInfo = new PlayerStats(player);
		
		if (teamId == 1) {
			team = team1;
		} else {
			team = team2;
		}
		pInfo.team = team;
		pInfo.teamId = teamId;
		scoreBoard.Add(pInfo);
		team.playerCount++;
		
		ConstructScoreboard();
	}
	
	bool playerWithNameExists (string name) {
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.player.playerName == name) return true;
		}
		return false;
	}
	
	/// <summary>
	/// Call this when a player has left.
	/// Not that is doesnt mean he/she crashed in ship which could be a part of this players properties.
	/// </summary>
	/// <param name="player">The player who left</param>
	public void OnPlayerDestroyed (Player player) {
		// Remove this players score keeping board and decrement team count.
		foreach (PlayerStats p in scoreBoard) {
			// Also drops an entry whose player is already gone. The break is required because the
			// list was changed inside the foreach.
			if (p.player == player || p.player == null) {
				scoreBoard.Remove(p);
				p.team.playerCount--;
				break;
			}
		}
		ConstructScoreboard();
	}
	
	int getTeamWithLessPlayers() {
		int id;
		if (team1.playerCount <= team2.playerCount) {
			id = 1;
		} else {
			id = 2;
		}
		return id;
	}
	
	List<PlayerStats> getPlayersOfTeam(int id) {
		List<PlayerStats> ret = new List<PlayerStats>();
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.teamId == id) {
				ret.Add(pInfo);
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Returns a vector and a rotation for spawning location
	/// </summary>
	void getSpawningLocation(Transform[] spawningLocations, out Vector3 location, out Quaternion rotation, float freeRadiusNeeded) {
		Vector3 l;
				
		// With no spawn points, the ship spawns at the origin with no rotation.
		if (spawningLocations.Length > 0) {
			Transform t = spawningLocations[Random.Range(0, spawningLocations.Length)];
			l = t.position;
			rotation = t.rotation;
		} else {
			l = new Vector3(0, 0, 0);
			rotation = Quaternion.identity;
		}
		
		// Check that no object is already using this spawn point
		int layerMask = 1 << 8 | 1 << 10; // layers to ignore
		layerMask = ~layerMask;

		Collider[] intersecting = Physics.OverlapSphere(l, freeRadiusNeeded, layerMask);
		
		while (intersecting.Length > 0) {
			// Each step moves exactly freeRadiusNeeded in a random horizontal direction, keeping
			// y. The loop only ends at a free spot.
			Vector2 offsetV2 = Random.insideUnitCircle.normalized;
			Vector3 offset = new Vector3(offsetV2.x, 0, offsetV2.y) * freeRadiusNeeded;
			l += offset;
			
			intersecting = Physics.OverlapSphere(l, freeRadiusNeeded, layerMask);
		}
		
		location = l;
	}
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		// The write and read branches must stay in the same order: count, then per player the view
		// id, score, deaths and team id, then the team 1 and team 2 resources. A field added to
		// one branch must be added to the other.
		if (stream.isWriting) {
			// Count how many stats we are sending
			int playerCount = scoreBoard.Count;
			stream.Serialize(ref playerCount);
			
			foreach (PlayerStats pInfo in scoreBoard) {
				// Send player nid
				NetworkViewID playerNid = pInfo.player.networkView.viewID;
				
				stream.Serialize(ref playerNid);
				stream.Serialize(ref pInfo.score);
				stream.Serialize(ref pInfo.deaths);
				stream.Serialize(ref pInfo.teamId);
				
			}
			
			
			
			// Send resource counts
			stream.Serialize(ref team1.resources);
			stream.Serialize(ref team2.resources);
		} else {
			int playerCount = 0;
			stream.Serialize(ref playerCount);
			// Shouldnt receive data before some has joined the game, but just in case the scoreboard is not empty
			scoreBoard.Clear();
			
			// Clients rebuild the whole score board from the server's list on each update, so
			// local entries only hold what the server last sent.
			for (int i = 0; i < playerCount; i++) {
				NetworkViewID playerNid = new NetworkViewID();
				stream.Serialize(ref playerNid);
				NetworkView view = NetworkView.Find(playerNid);
				if (view) {
					PlayerStats pInfo = new PlayerStats(view.gameObject.GetComponent<Player>());
					stream.Serialize(ref pInfo.score);
					stream.Serialize(ref pInfo.deaths);
					stream.Serialize(ref pInfo.teamId);
					
					// Any team id other than 1 maps to team2.
					if (pInfo.teamId == 1) {
						pInfo.team = team1;
					} else {
						pInfo.team = team2;
					}
					
					scoreBoard.Add(pInfo);
				} else {
					// a player not known here yet: its values are read all the same, so the ones after it stay in place
					PlayerStats unknown = new PlayerStats(null);
					stream.Serialize(ref unknown.score);
					stream.Serialize(ref unknown.deaths);
					stream.Serialize(ref unknown.teamId);
				}
			}
			
			// Read resource counts
			stream.Serialize(ref team1.resources);
			stream.Serialize(ref team2.resources);
			
			ConstructScoreboard();
		}
	}
	
	void OnDestroy () {
		// Reset 
		ShipInput.shipControlsDisabled = false;
	}

	private Scoreboard scoreboardUI = new Scoreboard();
	public override void ProcessMessage (string command, string message) {
		
		if (command == "All") {
			messaging.SendToAll("<" + game.localPlayer.playerName + "> " + message);
		} else if (command == "Team") {
			int team = GetPlayerTeam(game.localPlayer);
			SendMessageToTeam(team, "<" + game.localPlayer.playerName + " - Team " + team + "> " + message);
		}
		
	}
	
	public float scoreBoardDisplayTime = 15;
	public override string[] getMessagingCommands () {
		return new string[]{"All", "Team"};
	}
	
	int GetPlayerTeam (Player player) {
		// -1 when the player is not on the board.
		int team = -1;
		
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.player == player) {
				team = pInfo.teamId;
				break;
			}
		}
		
		return team;
	}
	
	void SendMessageToTeam (int team, string message) {
		foreach (PlayerStats pInfo in scoreBoard) {
			if (pInfo.teamId == team) {
				messaging.SendTo(message, pInfo.player.networkView.viewID);
			}
		}
	}
	
	bool nextLevelCalled = false;
	bool gameEndedDisplayingScoreboard = false;
	
}
