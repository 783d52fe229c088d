using System;
using Console = RalvoVio.Console;

Console.Write("What is your name? ");
var name = Console.ReadLine();
Console.ForegroundColor = ConsoleColor.Green;
Console.WriteLine("Hello, " + name + "!");
