/*
 * Base for game modes: Start finds the Messaging and Game components on the Main object, and
 * ProcessMessage handles the chat commands that getMessagingCommands lists, of which the base
 * knows only All; subclasses extend both.
 */
using UnityEngine;

public abstract class GameType : MonoBehaviour
{
    protected Messaging messaging;
    private Game game;

    protected virtual void Start()
    {
        GameObject main = GameObject.Find("Main");
        messaging = main.GetComponent<Messaging>();
        game = main.GetComponent<Game>();
    }

    public virtual void ProcessMessage(string command, string message)
    {
        // only handle "all" command in base class
        if (command == "All")
        {
            messaging.SendToAll("<" + game.localPlayer.playerName + "> " + message);
        }
    }
    
    public virtual string[] getMessagingCommands()
    {
        return new string[] { "All" };
    }
}
