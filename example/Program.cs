// Starts the game: builds the scene, then reads commands from standard input, one a line, until
// the input ends or the game quits.
using System;

Host host = new Host(new Scene(), Console.Out);
string line;
while (!host.quit && (line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length > 0 && !line.StartsWith("#"))
    {
        Console.WriteLine("> " + line);
        host.Run(line);
    }
}
if (host.quit)
{
    Console.WriteLine("the game has quit");
}
