// The time server: a stand-in for the web site whose Date header sets the game clock (TimeManager.TimeServerUrl).
// It listens on loopback only and answers every request with this machine's current time in the Date header,
// in the form TimeManager parses ("ddd, dd MMM yyyy HH:mm:ss 'GMT'"). Usage: TimeServer [port] (default 8085).
using System;
using System.Net;

namespace TimeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = "http://127.0.0.1:" + (args.Length > 0 ? int.Parse(args[0]) : 8085) + "/";
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            Console.WriteLine("[TimeServer] " + url);
            while (true)
            {
                var context = http.GetContext();
                context.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
                context.Response.Close();
            }
        }
    }
}
