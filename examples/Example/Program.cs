using System;
using GardeVia.Core;

namespace Example
{
    static class Program
    {
        static void Main()
        {
            // GardeVia.Core: ask the update server (App.config's UpdateFileLocation) for the newest version
            Console.WriteLine("Applications: " + string.Join(", ", UpdateReader.GetUpdateableApplications()));
            Console.WriteLine("SeaDock latest: " + UpdateReader.GetLatestVersionFor("SeaDock"));
        }
    }
}
