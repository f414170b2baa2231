// The host's start: registers the scenes, opens the first one, then reads commands from standard input.
using System;

namespace GameHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Commands.Start(args.Length > 0 ? args[0] : "Login_" + MainController.Project);
            Console.WriteLine(Commands.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(Commands.Do(line));
            }
        }
    }
}
