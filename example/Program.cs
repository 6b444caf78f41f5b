// The start: builds the scene, then reads one user action a line and prints what the screen shows
// after it. The first argument, if given, is the shop server stand-in's data folder.
using System;

using Scene scene = new Scene(args.Length > 0 ? args[0] : null);
Console.WriteLine(scene.Describe());

string line;
while((line = Console.ReadLine()) != null)
{
    if(line.Trim().Length == 0)
    {
        continue;
    }

    Console.WriteLine("> " + line);
    try
    {
        scene.Act(line);
    }
    catch(Exception e) when(e is ArgumentException || e is FormatException || e is System.Collections.Generic.KeyNotFoundException)
    {
        Console.WriteLine("not an action here: " + e.Message);
    }
    Console.WriteLine(scene.Describe());
}
