// The start: does the Unity player's part. It boots scene 0, runs the player loop in real time
// and reads the typed commands on standard input that stand in for the screen and touch.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            Scenes.Start(args);
            reader.Start();
            while (!PlayerLoopRunner.QuitRequested)
            {
                PlayerLoopRunner.RunRealtimeUntil(() => lines.Count > 0 || lines.IsCompleted);
                if (PlayerLoopRunner.QuitRequested)
                    break;
                if (!lines.TryTake(out var command))
                {
                    // Standard input has ended: quit as the player does when closed.
                    Application.Quit();
                    break;
                }
                if (command.Trim() == "quit")
                {
                    Application.Quit();
                    break;
                }
                Console.WriteLine("> " + command);
                string output;
                try
                {
                    output = Commands.Run(command, seconds => PlayerLoopRunner.RunRealtime(seconds));
                }
                catch (Exception e)
                {
                    // As in the player, an exception in a handler is logged and the program goes on.
                    Debug.LogException(e);
                    output = "";
                }
                if (output.Length > 0)
                    Console.Write(output.EndsWith("\n") ? output : output + "\n");
            }
            return PlayerLoopRunner.ExitCode;
        }
    }
}
