using System;

namespace Player
{
    /// <summary>
    /// The start: opens the game on the phone stand-in, then runs the commands read from standard
    /// input, one a line, printing the screen after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Phone phone = Phone.Start();
            Console.Write(ScreenPrinter.Print());

            string command;
            while ((command = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + command);
                }
                if (!phone.Run(command))
                {
                    return;
                }
                Console.Write(ScreenPrinter.Print());
            }
            phone.Run("quit");
        }
    }
}
