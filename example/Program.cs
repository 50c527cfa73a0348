/*
 * Runs as a TCP remoting host or its client on 127.0.0.1. "server PORT" publishes one Server under
 * the URI "Server" until Enter is pressed. "PORT NAME" builds a Client on a proxy to that Server,
 * sends a MachineData addressed to the client's own guid, waits up to five seconds for the event,
 * then prints the names the server lists.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using NetLibrary;

// The host's part: "server PORT" publishes a Server; "PORT NAME" registers a client with it.
class Program
{
    static void Main(string[] args)
    {
        bool isServer = args[0] == "server";
        // Clients still listen, on port 0 so the system picks a free port, which lets the server
        // call back into this process.
        var properties = new Hashtable { { "port", isServer ? int.Parse(args[1]) : 0 }, { "bindTo", "127.0.0.1" } };
        var formatter = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
        ChannelServices.RegisterChannel(new TcpChannel(properties, null, formatter), false);
        if (isServer)
        {
            RemotingServices.Marshal(new Server(), "Server");
            Console.WriteLine("Server on 127.0.0.1:" + args[1] + ", Enter stops it.");
            Console.ReadLine();
            return;
        }

        var server = (Server)Activator.GetObject(typeof(Server), "tcp://127.0.0.1:" + args[0] + "/Server");
        var client = new Client(server, args[1], new DeadTime(9, 5), Guid.NewGuid());
        // The handler runs on a remoting thread, so Main blocks on this event.
        var received = new ManualResetEvent(false);
        client.RecieveMachineData += data =>
        {
            Console.WriteLine("Update: " + data.Name + (data.isDead ? " dead" : " alive") + ", TTL " + data.TTL);
            received.Set();
        };
        server.SendMachineData(new MachineData(args[1], false, client.guid, client.TTL));
        if (!received.WaitOne(5000))
            Console.WriteLine("No update received.");
        foreach (Client registered in server.GetAllClients())
            Console.WriteLine("Registered: " + registered.Name);
    }
}
