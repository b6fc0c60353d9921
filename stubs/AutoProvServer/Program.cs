// Stand-in for the phone system's auto-provisioning (the server side of 004's AutoProvService, not to be had here):
//   dotnet AutoProvServer.dll <server name>
// It joins the SIP multicast group (224.0.1.75, port 5060) and answers each "SUBSCRIBE sip:MAC%<mac>@..." for the
// event ua-profile with 200 OK and a NOTIFY whose body is the address of the phone's settings file, which it serves
// over HTTP on 127.0.0.1: <key>ServerName</key><value><server name></value>. Run it in a network namespace of its own
// (stubs/AutoProvServer/netns.sh), so that nothing is sent to or heard from another machine.
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

if (args.Length != 1)
{
    Console.Error.WriteLine("usage: AutoProvServer <server name>");
    return 2;
}

var serverName = args[0];
var group = IPAddress.Parse("224.0.1.75");
using var sip = new UdpClient(AddressFamily.InterNetwork);
sip.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
sip.Client.Bind(new IPEndPoint(IPAddress.Any, 5060));
sip.JoinMulticastGroup(group);

var http = new HttpListener();
var probe = new TcpListener(IPAddress.Loopback, 0);
probe.Start();
var baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
probe.Stop();
http.Prefixes.Add(baseUrl);
http.Start();
_ = Task.Run(async () =>
{
    while (http.IsListening)
    {
        var context = await http.GetContextAsync();
        using var response = context.Response;
        var mac = Regex.Match(context.Request.Url!.AbsolutePath, "^/provisioning/([0-9A-Fa-f]+)\\.xml$");
        if (!mac.Success)
        {
            response.StatusCode = 404;
            continue;
        }

        var settings = Encoding.UTF8.GetBytes(
            $"<settings device=\"{mac.Groups[1].Value}\">\n  <key order=\"1\">ServerName</key>\n  <value>{SecurityElement.Escape(serverName)}</value>\n</settings>\n");
        response.ContentType = "application/xml";
        await response.OutputStream.WriteAsync(settings);
        Console.WriteLine($"Settings sent to {mac.Groups[1].Value}");
    }
});

Console.WriteLine($"Auto-provisioning on {group}:5060, settings at {baseUrl}");
while (true)
{
    var received = await sip.ReceiveAsync();
    var request = Encoding.ASCII.GetString(received.Buffer);
    var subscribe = Regex.Match(request, @"^SUBSCRIBE (sip:MAC%([0-9A-Fa-f]+)@\S+) SIP/2\.0\r\n");
    if (!subscribe.Success || !Regex.IsMatch(request, @"\r\nEvent: ua-profile\b"))
    {
        continue;
    }

    Console.WriteLine($"Subscription of {subscribe.Groups[2].Value} from {received.RemoteEndPoint}");
    var headers = string.Join("\r\n", request.Split("\r\n")
        .Where(line => Regex.IsMatch(line, "^(Via|From|To|Call-ID|CSeq):")));
    await sip.SendAsync(Encoding.ASCII.GetBytes($"SIP/2.0 200 OK\r\n{headers}\r\nExpires: 0\r\nContent-Length: 0\r\n\r\n"), received.RemoteEndPoint);

    // The body is the settings file's address, and the message ends with it.
    var body = $"{baseUrl}provisioning/{subscribe.Groups[2].Value}.xml";
    var notify = $"NOTIFY {subscribe.Groups[1].Value} SIP/2.0\r\n{headers.Replace("CSeq: 1 SUBSCRIBE", "CSeq: 2 NOTIFY")}\r\n" +
                 $"Event: ua-profile\r\nSubscription-State: terminated\r\nContent-Type: application/url\r\nContent-Length: {body.Length}\r\n\r\n{body}";
    await sip.SendAsync(Encoding.ASCII.GetBytes(notify), received.RemoteEndPoint);
}
