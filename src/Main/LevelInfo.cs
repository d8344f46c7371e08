/*
 * Describes one playable map: its name, its game type, and a string-to-int settings dictionary
 * filled with defaults for that type. LevelSettings is the type LevelLoader serializes to XML and
 * sends to clients.
 */
using System.Xml.Serialization;
using UnityEngine;

public class LevelSettings : SerializableDictionary<string, int>
{
}

/**
 * Note that LevelInfo is never sent over the network, so it does not need to be serializable
 */
public class LevelInfo
{
    public string name;
    public LevelSettings settings = new LevelSettings();
    public string gameType;

    public LevelInfo(string name, string gameType)
    {
        this.name = name;
        this.gameType = gameType;
        
        // An unknown game type leaves the settings dictionary empty.
        switch (gameType)
        {
            case "Deathmatch":
                settings["Kill Limit"] = 20;
                settings["Time Limit (seconds)"] = 600;
                settings["Stay in scoreboard (seconds)"] = 10;
                break;
            case "Fleet Battle":
                settings["Starting Resources"] = 1000;
                settings["Resource Income"] = 10;
                settings["Time Limit (seconds)"] = 600;
                settings["Score Limit"] = 1000;
                settings["Stay in scoreboard (seconds)"] = 10;
                break;
        }
    }
}
