/*
 * Keeps a chat log and draws its newest entries, plus a chat row while the game is running.
 * Messages reach AddMessage by RPC, either on every peer or only on the owner of a given player's
 * view, where a view owned here is called directly. Once a GameType object exists, each command it
 * lists becomes a button that hands it the typed text, which is cleared after use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Messaging : MonoBehaviour
{
    public int shownMessages = 5;
    private List<string> messages = new List<string>();
    private string chatText = string.Empty;

    public void SendToAll(string message)
    {
        networkView.RPC("AddMessage", RPCMode.All, message);
    }

    public void SendTo(string message, NetworkViewID playerView)
    {
        NetworkView view = NetworkView.Find(playerView);
        if (view && view.isMine)
        {
            AddMessage(message);
        }
        else if (view)
        {
            networkView.RPC("AddMessage", view.owner, message);
        }
    }

    [RPC]
    private void AddMessage(string message)
    {
        messages.Add(message);
    }

    private void OnGUI()
    {
        // Example: with 8 messages and shownMessages 5, i runs from 3 to 7; with 3 messages, Max
        // keeps the start at 0.
        for (int i = System.Math.Max(0, messages.Count - shownMessages); i < messages.Count; i++)
        {
            GUILayout.Label(messages[i]);
        }

        GameObject gameTypeObject = GameObject.Find("GameType");
        if (GetComponent<Game>().currentState == Game.State.Running && gameTypeObject)
        {
            GameType gameType = gameTypeObject.GetComponent<GameType>();
            GUILayout.BeginHorizontal();
            chatText = GUILayout.TextField(chatText);
            foreach (string command in gameType.getMessagingCommands())
            {
                if (GUILayout.Button(command) && chatText.Length > 0)
                {
                    gameType.ProcessMessage(command, chatText);
                    chatText = string.Empty;
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
