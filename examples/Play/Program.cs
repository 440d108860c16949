using System;
using System.Collections.Generic;
using System.Linq;
using CapybaraServicePrototype;
using UnityEngine;
using UnityEngine.InputSystem;

// The host's part that Unity plays in the game: it starts CSLevelManager, gives the stand-in engine
// a keyboard and runs frames of 1/60 s from key steps read on standard input, one a line:
// "KEYS [FRAMES]" holds the keys (joined by +) down for FRAMES frames, then lets them up for a
// frame; "wait FRAMES" holds nothing; "#" starts a comment. It prints the HUD whenever it changes
// and each sound as it plays.
StandIn.Reset();
new GameObject("CSLevelManager").AddComponent<CSLevelManager>();
Keyboard keyboard = new Keyboard();
Keyboard.current = keyboard;

int frame = 0;
int soundsShown = 0;
List<string> hud = new List<string>();

void Run(int frames)
{
    for (int i = 0; i < frames && !Application.quitRequested; i++)
    {
        StandIn.RunFrame(1f / 60f);
        frame++;
        for (; soundsShown < AudioSource.played.Count; soundsShown++) Console.WriteLine(frame.ToString().PadLeft(6) + "  sound " + AudioSource.played[soundsShown].name);
        if (GUI.labels.SequenceEqual(hud)) continue;
        hud = new List<string>(GUI.labels);
        Console.WriteLine(frame.ToString().PadLeft(6) + "  hud   " + string.Join(" | ", hud));
    }
}

string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
    int comment = line.IndexOf('#');
    string[] parts = (comment >= 0 ? line.Substring(0, comment) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0) continue;
    int frames = parts.Length > 1 ? int.Parse(parts[1]) : 1;
    if (parts[0] == "wait")
    {
        Run(frames);
        continue;
    }
    foreach (string name in parts[0].Split('+'))
    {
        Key key;
        if (!Enum.TryParse(name, true, out key) && !Enum.TryParse(name + "Arrow", true, out key)) throw new ArgumentException("unknown key: " + name);
        keyboard.Press(key);
    }
    Run(frames);
    keyboard.ReleaseAll();
    Run(1);
}
Console.WriteLine(frame.ToString().PadLeft(6) + (Application.quitRequested ? "  quit" : "  end of input"));
