// The console start of the app on the stand-in phone: prints the screen, then takes one typed
// touch a line (see README) and prints the screen again.
using System;
using Android.StandIn;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new DeviceOptions();
            string data = "phone-data";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--no-network": options.NetworkOn = false; break;
                    case "--notifications-off": options.NotificationsEnabled = false; break;
                    case "--no-play-services": options.PlayServices = false; break;
                    case "--deny-storage": options.GrantStorage = false; break;
                    case "--no-app": options.NoAppFor.Add(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: AndroidHost [--data FOLDER] [--no-network] [--notifications-off] [--no-play-services] [--deny-storage] [--no-app ACTION|SCHEME|MIME]");
                        return 2;
                }
            }
            using (var host = new Host(data, options))
            {
                Console.Write(host.Launch());
                Console.WriteLine("--");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length == 0) continue;
                    Console.Write(host.Do(line));
                    Console.WriteLine("--");
                }
            }
            return 0;
        }
    }
}
