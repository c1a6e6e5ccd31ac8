using System;
using UnityEngine;

// The host: builds the scene, runs each typed line, and unloads the scene at end of input.
var scene = new Scene();
Console.WriteLine(scene.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    scene.Run(line);
}
Engine.Unload();
