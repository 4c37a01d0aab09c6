// The start: the host's part (Host.cs), then one command per line of standard input until it ends.
using System;

Example.Host.Start();
while (Console.ReadLine() is { } line)
{
    Example.Host.Command(line);
}
