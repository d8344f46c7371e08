/*
 * Draws the host setup form on each GUI pass and writes every edited field back into one
 * Game.Setup. The level buttons come from the LevelList on the parent object and add its entries
 * to the setup's map list, whose numeric settings are then edited in place. Start runs setup.Check
 * and keeps its text as the error to show; only an empty result hides this menu and passes the
 * setup to the parent's Game. Back re-enables the MainMenu on this same object.
 */
using UnityEngine;
using System.Collections.Generic;

public class HostMenu : MonoBehaviour
{
    private Game.Setup setup = new Game.Setup();
    private string error = string.Empty;

    private void OnGUI()
    {
        setup.playerName = LabelledField("Player name", setup.playerName);
        setup.gameName = LabelledField("Game name", setup.gameName);
        setup.port = NumberField("Port", setup.port);
        setup.maxPlayers = NumberField("Max players", setup.maxPlayers);

        LevelList levelList = transform.parent.GetComponent<LevelList>();
        foreach (string level in levelList.Levels.Keys)
        {
            if (GUILayout.Button("Add " + level))
            {
                setup.mapList.Add(levelList.Levels[level]);
            }
        }
        if (GUILayout.Button("Clear maps"))
        {
            setup.mapList.Clear();
        }

        foreach (LevelInfo map in setup.mapList)
        {
            GUILayout.Label(map.name);
            // The keys are copied into a new list first, so that writing each setting back does
            // not happen while its own key collection is being enumerated.
            foreach (string setting in new List<string>(map.settings.Keys))
            {
                map.settings[setting] = NumberField(setting, map.settings[setting]);
            }
        }

        if (error.Length > 0)
        {
            GUILayout.Label(error);
        }
        if (GUILayout.Button("Start"))
        {
            error = setup.Check();
            if (error.Length == 0)
            {
                // Disabling the menu first stops it drawing on later passes once hosting has
                // started.
                enabled = false;
                transform.parent.GetComponent<Game>().StartHosting(setup);
            }
        }
        if (GUILayout.Button("Back"))
        {
            enabled = false;
            GetComponent<MainMenu>().enabled = true;
        }
    }

    public static string LabelledField(string label, string text)
    {
        GUILayout.Label(label);
        return GUILayout.TextField(text);
    }

    // a text that is not a number keeps the previous value
    public static int NumberField(string label, int value)
    {
        int number;
        // Example: with value 8, the typed text "12" gives 12, while "12a" fails to parse and 8 is
        // returned.
        return int.TryParse(LabelledField(label, value.ToString()), out number) ? number : value;
    }
}
