/*
 * Draws the join form and, on Join, hides itself and passes name, IP and port in a Game.Setup to
 * the parent's Game. A failed connection comes back through OnFailedToConnect.
 */
using UnityEngine;

public class JoinMenu : MonoBehaviour
{
    private Game.Setup setup = new Game.Setup();
    private string error = string.Empty;

    private void OnGUI()
    {
        setup.playerName = HostMenu.LabelledField("Player name", setup.playerName);
        setup.ip = HostMenu.LabelledField("Server IP", setup.ip);
        setup.port = HostMenu.NumberField("Port", setup.port);

        if (error.Length > 0)
        {
            GUILayout.Label(error);
        }
        if (GUILayout.Button("Join"))
        {
            enabled = false;
            error = string.Empty;
            transform.parent.GetComponent<Game>().Join(setup);
        }
        if (GUILayout.Button("Back"))
        {
            enabled = false;
            GetComponent<MainMenu>().enabled = true;
        }
    }

    private void OnFailedToConnect(NetworkConnectionError connectionError)
    {
        // Setting the error and re-enabling the menu brings the form back with the reason shown,
        // since Join had disabled it.
        error = "Failed to connect: " + connectionError;
        enabled = true;
    }
}
