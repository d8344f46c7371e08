// The host example: plays the Unity player's part. It registers the game's start as the scene loader,
// loads the scene "Main" and runs the text screen on standard input and output.
using System;
using UnityEngine;

StandIn.sceneLoader = Scenes.Load;
Application.LoadLevel("Main");
StandIn.Run(Console.In, Console.Out);
