// Starts the game: loads the scene as level 0 and plays it in real time on the console.
using System;
using UnityEngine;

GameManager.OnGameStateEnter += _state => Console.WriteLine("state: " + _state);
Player.Load(Scene.Build);
Player.Run();
