// The start: dotnet run --project play [-- SEED]. Reads commands from standard input, one a line:
// tap, click NAME, wait SECONDS; after each prints the screen.
using System;

Scene.Load(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
Console.Write(Scene.Screen());
string line;
while ((line = Console.ReadLine()) != null) {
    var words = line.Trim().Split(' ', 2);
    if (words[0] == "tap") {
        Scene.Tap();
    } else if (words[0] == "click" && words.Length == 2) {
        if (!Scene.Click(words[1])) Console.WriteLine("nothing visible is named " + words[1]);
    } else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], System.Globalization.CultureInfo.InvariantCulture, out var seconds)) {
        Scene.Wait(seconds);
    } else {
        Console.WriteLine("commands: tap, click NAME, wait SECONDS");
    }
    Console.Write(Scene.Screen());
}
