// Stand-in for one or more AGM units reached over TCP: one listener on 127.0.0.1 per unit.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AGMDevice
{
    /// <summary>
    /// Started as "AGMDevice.exe HM-0001:8888 HM-0002:8889": each argument is a unit's name and
    /// the port it listens on. Prints a line per connection and per line received or sent, and runs
    /// until killed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: AGMDevice.exe NAME:PORT [NAME:PORT ...]");
                return 1;
            }

            foreach (string arg in args)
            {
                int colon = arg.LastIndexOf(':');
                int port;
                if (colon < 1 || !int.TryParse(arg.Substring(colon + 1), out port))
                {
                    Console.WriteLine("Bad unit '" + arg + "': expected NAME:PORT");
                    return 1;
                }

                AGMUnit unit = new AGMUnit(arg.Substring(0, colon));
                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                }
                catch (SocketException ex)
                {
                    Console.WriteLine("Cannot listen on 127.0.0.1:" + port + ": " + ex.Message);
                    return 2;
                }
                Console.WriteLine("[" + unit.Name + "] listening on 127.0.0.1:" + port);

                Thread accept = new Thread(() => _Accept(listener, unit));
                accept.IsBackground = true;
                accept.Start();
            }

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void _Accept(TcpListener listener, AGMUnit unit)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread serve = new Thread(() => _Serve(client, unit));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        /// <summary>
        /// Reads lines (ended by CR, LF or both; empty lines skipped) and writes back each answer,
        /// every sentence ended by CR LF.
        /// </summary>
        private static void _Serve(TcpClient client, AGMUnit unit)
        {
            string peer = client.Client.RemoteEndPoint.ToString();
            Console.WriteLine("[" + unit.Name + "] connection from " + peer);
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StringBuilder line = new StringBuilder();
                    byte[] buffer = new byte[2048];
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        foreach (char c in Encoding.ASCII.GetString(buffer, 0, n))
                        {
                            if (c != '\r' && c != '\n')
                            {
                                line.Append(c);
                                continue;
                            }
                            if (line.Length == 0)
                                continue;

                            string text = line.ToString();
                            line.Length = 0;
                            List<string> replies;
                            lock (unit)
                            {
                                Console.WriteLine("[" + unit.Name + "] <- " + text);
                                replies = unit.Answer(text);
                            }
                            foreach (string reply in replies)
                            {
                                Console.WriteLine("[" + unit.Name + "] -> " + reply);
                                byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                                stream.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[" + unit.Name + "] connection error: " + ex.Message);
            }
            Console.WriteLine("[" + unit.Name + "] connection from " + peer + " closed");
        }
    }
}
