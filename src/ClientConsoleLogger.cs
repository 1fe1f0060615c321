/*
 * Writes both normal and error messages to standard output with Console.WriteLine, without marking
 * which is which.
 */
using System;

namespace Platform.Sdk
{
    public class ClientConsoleLogger : IClientLogger
    {
        public void Log(string message)
        {
            Console.WriteLine(message);
        }

        public void Error(string message)
        {
            Console.WriteLine(message);
        }
    }
}
