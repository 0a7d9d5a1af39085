// The start. The scripts are loaded by an engine, so this does the engine's part for the menu and
// no more: it builds the menu scene, runs the frame loop, turns each line of standard input into a
// tap (a button's index, or a screen point "x y"), and prints what the scripts do.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    const float Frame = 0.02f;

    static void Main()
    {
        var ended = false;
        var immortal = Scenes.Immortal();
        Scenes.Fresh(name =>
        {
            if (name == "menu") Scenes.Menu(immortal);
            else
            {
                Console.WriteLine("the scene " + name + " is asked for; this start builds only the menu");
                ended = true;
            }
        });
        Host.report = Console.WriteLine;
        Host.LoadScene("menu");
        Host.Run(2f, Frame);
        string line;
        while (!ended && (line = Console.ReadLine()) != null)
        {
            var parts = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            var point = parts.Length == 1
                ? Scenes.ScreenPoint(int.Parse(parts[0]))
                : new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
            Console.WriteLine("tap " + point);
            Scenes.Tap(point, Frame);
            Host.Run(1f, Frame);
        }
        // What the last taps started (a fade, a scene change) runs on for a while.
        for (var t = 0f; !ended && t < 10; t += Frame) Host.Step(Frame);
    }
}
