using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the world as the host program does and drives it with the text screen's commands.
static class World
{
    public static void Start()
    {
        StandIn.Reset();
        StandIn.sceneLoader = Scenes.Load;
        Application.LoadLevel("Main");
        StandIn.Frame();
        StandIn.Frame();
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Equal(string.Empty, StandIn.Command(command));
            StandIn.Frame();
            StandIn.Frame();
        }
    }

    public static void Wait(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end) StandIn.Frame();
    }

    public static bool Shows(string line) { return StandIn.screen.Contains(line); }

    public static T Find<T>() where T : Component { return (T)Object.FindObjectsOfType(typeof(T)).FirstOrDefault(); }

    // hosts through the menus; settings are pairs of a text field's number and its text
    public static void Host(string[] maps, params string[] fields)
    {
        Do("click Host game");
        foreach (string map in maps) Do("click Add " + map);
        for (int i = 0; i < fields.Length; i += 2) Do("type " + fields[i] + " " + fields[i + 1]);
        Do("click Start");
        Wait(0.1f);
    }

    public static void Spawn(string ship)
    {
        Do("click " + ship, "click SPAWN!");
        Wait(0.1f);
    }
}
