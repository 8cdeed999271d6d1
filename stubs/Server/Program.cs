// Stand-in for every server the app talks to, as a console program: `Server [PORT] [DATA_DIR]` serves
// on 127.0.0.1:PORT (0 or none: a free port), prints its base URL on one line and runs until killed.
// The app's config URL is BASE_URL/config/gp/v1.json (ScreenManager's ENDPOINT_URL).
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Server [PORT] [DATA_DIR]");
                return 2;
            }

            StubServer server = new StubServer(args.Length > 1 ? args[1] : null);
            server.Start(port);
            Console.WriteLine(server.BaseUrl);
            Console.Out.Flush();

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Action<PosixSignalContext> onSignal = context =>
            {
                context.Cancel = true;
                stop.Set();
            };
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
            {
                stop.Wait();
            }
            server.Stop();
            return 0;
        }
    }
}
