// The start: builds the game's scenes and runs them, one typed command a line (see README).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

Game.Setup();
SceneManager.LoadScene("Lobby");
Engine.Frame(Game.FrameTime);
Engine.Frame(Game.FrameTime);
Console.WriteLine("Lobby loaded. Commands: type NAME TEXT | click NAME | select NAME INDEX | toggle NAME on|off | press KEY | hold KEY | release KEY | wait SECONDS | show | quit");
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) Game.Run(line);
