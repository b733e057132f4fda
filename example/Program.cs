using System;

namespace Example
{
    class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("usage: Example.exe install|launch|firmcheck|mib|removehelp ...");
            return 1;
        }
    }
}
