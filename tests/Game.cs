using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game through the start program on a fresh data folder.
static class Game
{
    public static string Boot()
    {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Host.Boot(folder);
        return folder;
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            string output = Host.Run(command);
            Assert.False(output.StartsWith("error"), command + ": " + output);
        }
    }
}
