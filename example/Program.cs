using System;

// The start: builds the scenes, then runs the commands read from standard input.
public static class Program
{
    public static void Main(string[] args)
    {
        Session.Start(args);
        string line;
        while (!Session.Quit && (line = Console.ReadLine()) != null)
        {
            string output = Session.Run(line);
            if (output.Length > 0) Console.WriteLine(output);
        }
    }
}
