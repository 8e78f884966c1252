using System;

namespace Host
{
    /// <summary>The start: the engine's part. Reads commands from standard input, one a line, to its end.</summary>
    public static class Program
    {
        public static void Main()
        {
            using (var runner = new Runner())
            {
                string line;
                while ((line = Console.ReadLine()) != null) runner.Run(line);
            }
        }
    }
}
