/*
 * Builds the fixed map catalogue in Awake, keyed by the same string as each LevelInfo's name, so
 * it is filled before any Start runs; Levels returns the live dictionary, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelList : MonoBehaviour
{
    private Dictionary<string, LevelInfo> m_levels = new Dictionary<string, LevelInfo>();
    
    public Dictionary<string, LevelInfo> Levels
    {
        get
        {
            return m_levels;
        }
    }
    
    private void Awake()
    {
        m_levels["Asteroids (Deathmatch)"] = new LevelInfo("Asteroids (Deathmatch)", "Deathmatch");
        m_levels["Asteroids (Fleet Battle)"] = new LevelInfo("Asteroids (Fleet Battle)", "Fleet Battle");
        m_levels["Derelict (Deathmatch)"] = new LevelInfo("Derelict (Deathmatch)", "Deathmatch");
        m_levels["Derelict (Fleet Battle)"] = new LevelInfo("Derelict (Fleet Battle)", "Fleet Battle");
        m_levels["Expanse (Fleet Battle)"] = new LevelInfo("Expanse (Fleet Battle)", "Fleet Battle");
    }
}
