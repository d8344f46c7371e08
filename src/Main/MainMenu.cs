/*
 * Switches menus on one object: each button disables this menu and enables HostMenu or JoinMenu,
 * whose Back buttons reverse the switch.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    private void OnGUI()
    {
        if (GUILayout.Button("Host game"))
        {
            enabled = false;
            GetComponent<HostMenu>().enabled = true;
        }
        if (GUILayout.Button("Join game"))
        {
            enabled = false;
            GetComponent<JoinMenu>().enabled = true;
        }
        if (GUILayout.Button("Quit"))
        {
            Application.Quit();
        }
    }
}
