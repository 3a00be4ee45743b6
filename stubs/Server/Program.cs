// Stand-in for the company server, which cannot be had here: the program that runs it.
// Usage: FENLEVIA.App.Server <port> <dataFolder>; it serves http://127.0.0.1:<port>/ until Ctrl+C.

using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace FENLEVIA.App.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out var port) || port > 65535)
            {
                Console.Error.WriteLine("usage: FENLEVIA.App.Server <port> <dataFolder>   (port 0 takes a free port)");
                return 2;
            }

            // Ctrl+C (SIGINT) and SIGTERM both end the wait below, so the listener is closed cleanly.
            var stopped = new ManualResetEventSlim();
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stopped.Set(); });
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.Set(); });

            using (var server = Servidor.Start(port, args[1]))
            {
                server.Log = Console.Out;
                Console.WriteLine($"serving {server.Host}/ from {server.Data.Root} (Ctrl+C stops)");
                stopped.Wait();
            }

            Console.WriteLine("stopped");
            return 0;
        }
    }
}
