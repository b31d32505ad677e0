// Stand-in for the game's code, which main loads from base64 and starts: it prints what it was handed and quits.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Game
{
    public static void StartGame(object[] args)
    {
        Debug.Log("Game.StartGame: " + string.Join(", ", args.Select(a => a is Dictionary<string, string> d
            ? "{" + string.Join(", ", d.Select(p => p.Key + "=" + p.Value)) + "}" : a is Object o ? o.name : a)));
        Application.Quit();
    }
}
