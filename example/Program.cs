// The start: does the engine's part. Builds scene 0, then turns each typed line into a click, tap,
// key press, typing, pick or another machine joining, runs the frames and prints what the screen shows.
using System;
using UnityEngine;

bool quit = false;
Application.quitting += () => quit = true;
Driver.Load();
Console.Write(Driver.Screen());
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.Write(Driver.Do(line));
}
