// The start: builds the Main scene and plays it on commands typed one a line on standard input.
using System;

public static class Program
{
    /// <summary>
    /// Flags: --gyro, the device has a gyroscope; --offline, there is no network.
    /// </summary>
    public static void Main(string[] p_args)
    {
        GameHost host = new GameHost(Array.IndexOf(p_args, "--gyro") >= 0, Array.IndexOf(p_args, "--offline") >= 0);
        string line;
        while (!host.quit && null != (line = Console.ReadLine()))
        {
            host.Execute(line);
        }
    }
}
