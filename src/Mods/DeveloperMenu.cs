/*
 * Shows a next-level button on the host only; pressing it advances Game's map rotation, which
 * clients follow through the level loader.
 */
using UnityEngine;

public class DeveloperMenu : MonoBehaviour {
    Game game;

    void Start() {
        game = GameObject.Find("Main").GetComponent<Game>();
    }
    
    void Update() {
    }
    
    void OnGUI() {
        if (Network.isServer) {
            // next level button
            if (GUILayout.Button("next level")) {
                game.NextLevel();
            }
        }
    }
}
