/*
 * Keeps level changes in step across the network: the host calls LoadLevel, which sends the scene
 * name, a new level prefix and the current settings as XML to every peer in a buffered RPC.
 * LoadLevelRPC then runs as a coroutine on each peer, pausing network traffic while the scene
 * loads and sending OnNetworkLoadedLevel to all objects when it is done.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class LevelLoader : MonoBehaviour
{
    public Game game;
    
    private int lastLevelPrefix = 0;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    
    public void LoadLevel(string level)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(LevelSettings));
        StringWriter myWriter = new StringWriter();
        serializer.Serialize(myWriter, game.CurrentSettings);
        string loadMessage = myWriter.ToString();
        
        // Clearing this view's buffered RPCs first leaves only the newest load in the buffer, so a
        // late joiner loads the current level instead of replaying every earlier one.
        Network.RemoveRPCs(networkView.viewID);
        // Prefixes count up from the last one seen: 1 for the first load, 2 for the next.
        networkView.RPC("LoadLevelRPC", RPCMode.AllBuffered, level, lastLevelPrefix + 1, loadMessage);
    }
    
    [RPC]
    private IEnumerator LoadLevelRPC(string level, int levelPrefix, string serializedSettings)
    {
        game.currentState = Game.State.LoadingLevel;
        
        // Stored on every peer, so whichever peer calls LoadLevel next continues the count.
        lastLevelPrefix = levelPrefix;
        
        // The host keeps its own map settings; only clients replace CurrentSettings, reading the
        // XML with DTDs prohibited and no resolver for external resources.
        if (!Network.isServer)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(LevelSettings));
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ProhibitDtd = true;
            readerSettings.XmlResolver = null;
            game.CurrentSettings = deserializer.Deserialize(XmlReader.Create(new StringReader(serializedSettings), readerSettings)) as LevelSettings;
        }
        
        Network.SetSendingEnabled(0, false);	
        Network.isMessageQueueRunning = false;
        
        // All network views loaded from a level will get a prefix into their NetworkViewID.
        // This will prevent old updates from clients leaking into a newly created scene.
        Network.SetLevelPrefix(levelPrefix);
        Application.LoadLevel(level);
        
        // Waits two frames for the scene load before network traffic resumes.
        yield return null;
        yield return null;		
        Network.isMessageQueueRunning = true;    
        Network.SetSendingEnabled(0, true);
        
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
        }
    }
}
