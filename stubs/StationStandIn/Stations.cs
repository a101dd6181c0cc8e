// Stand-in for the ESL base stations, which are devices. It reads a stations file (see
// stubs/stations.txt) and answers as those stations would: mDNS PTR queries for the EBS service
// type with PTR, SRV, TXT and A records, and EBS discovery requests on UDP port 1002, broadcast
// and unicast, with one "key=value" reply a station, sent from the station's own address.
// A station behind a router answers only EBS requests sent to its own address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;

namespace StationStandIn
{
    public class Stations : IDisposable
    {
        const string ServiceType = "_mivanix-ebs-service._tcp.local";
        const int DiscoveryPort = 1002;
        static readonly IPAddress MdnsGroup = IPAddress.Parse("224.0.0.251");

        class Station
        {
            public string MdnsName, EbsName, Mac, Model, Port, LanId, PanId, Channel, Version, Serial;
            public IPAddress Ip;
            public bool BehindRouter;
            public UdpClient Socket;
        }

        readonly List<Station> stations = new List<Station>();
        readonly List<UdpClient> sockets = new List<UdpClient>();
        UdpClient mdns;

        /// <summary>
        /// One station a line, fields split by ';', an empty field not given:
        /// mDNS name; EBS name; MAC; model; IP; port; LAN-ID; PAN-ID; channel; version; serial; router.
        /// A station answers mDNS when it has an mDNS name and EBS discovery when it has an EBS name.
        /// </summary>
        public Stations(string file)
        {
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] f = line.Split(';').Select(s => s.Trim()).Concat(Enumerable.Repeat("", 12)).ToArray();
                stations.Add(new Station
                {
                    MdnsName = f[0], EbsName = f[1], Mac = f[2], Model = f[3], Ip = IPAddress.Parse(f[4]), Port = f[5],
                    LanId = f[6], PanId = f[7], Channel = f[8], Version = f[9], Serial = f[10], BehindRouter = f[11] == "router",
                });
            }
        }

        public void Start()
        {
            mdns = new UdpClient();
            mdns.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            mdns.Client.Bind(new IPEndPoint(IPAddress.Any, 5353));
            mdns.JoinMulticastGroup(MdnsGroup);
            Listen(mdns, AnswerMdns);

            // Broadcasts reach a socket bound to the broadcast address; each station's own
            // socket gets the requests sent to its address.
            Listen(new UdpClient(new IPEndPoint(IPAddress.Broadcast, DiscoveryPort)), (request, from) =>
            {
                foreach (Station s in stations.Where(s => s.Socket != null && !s.BehindRouter))
                    AnswerEbs(s, request, from);
            });
            foreach (Station s in stations.Where(s => s.EbsName.Length > 0))
            {
                s.Socket = new UdpClient(new IPEndPoint(s.Ip, DiscoveryPort));
                Listen(s.Socket, (request, from) => AnswerEbs(s, request, from));
            }
        }

        void Listen(UdpClient socket, Action<byte[], IPEndPoint> answer)
        {
            sockets.Add(socket);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        byte[] request = socket.Receive(ref from);
                        try { answer(request, from); } catch (Exception e) { Console.Error.WriteLine(e.Message); }
                    }
                }
                catch (Exception) { } // closed
            }) { IsBackground = true }.Start();
        }

        void AnswerEbs(Station s, byte[] request, IPEndPoint from)
        {
            if (Encoding.ASCII.GetString(request) != "EBS-DISCOVER")
                return;
            string reply = "name=" + s.EbsName + "\nmac=" + s.Mac + "\nvariant=" + s.Model + "\nport=" + Or(s.Port, "0")
                + "\nlanid=" + Or(s.LanId, "0") + "\npanid=" + Or(s.PanId, "0") + "\nchannel=" + Or(s.Channel, "0")
                + "\nversion=" + s.Version + "\n";
            byte[] data = Encoding.UTF8.GetBytes(reply);
            s.Socket.Send(data, data.Length, from);
        }

        static string Or(string value, string otherwise)
        {
            return value.Length > 0 ? value : otherwise;
        }

        void AnswerMdns(byte[] data, IPEndPoint from)
        {
            Request query;
            try { query = Request.FromArray(data); } catch (Exception) { return; } // not a query
            if (!query.Questions.Any(q => q.Type == RecordType.PTR && string.Equals(q.Name.ToString(), ServiceType, StringComparison.OrdinalIgnoreCase)))
                return;

            Response response = new Response { Id = query.Id, AuthorativeServer = true };
            TimeSpan ttl = TimeSpan.FromSeconds(120);
            foreach (Station s in stations.Where(s => s.MdnsName.Length > 0))
            {
                Domain instance = new Domain(s.MdnsName + "." + ServiceType);
                Domain target = new Domain(s.MdnsName + ".local");
                response.AnswerRecords.Add(new ResourceRecord(new Domain(ServiceType), instance.ToArray(), RecordType.PTR, RecordClass.IN, ttl));
                response.AdditionalRecords.Add(new ServiceResourceRecord(instance, 0, 0, ushort.TryParse(s.Port, out ushort port) ? port : (ushort)443, target, ttl));
                string[] txt = new[] { "serial", "mac", "model", "panid", "lanid", "channel", "port", "version" }
                    .Zip(new[] { s.Serial, s.Mac, s.Model, s.PanId, s.LanId, s.Channel, s.Port, s.Version }, (key, value) => value.Length > 0 ? key + "=" + value : null)
                    .Where(kv => kv != null).ToArray();
                response.AdditionalRecords.Add(new TextResourceRecord(instance, txt.Select(kv => new CharacterString(kv)).ToList(), ttl));
                response.AdditionalRecords.Add(new IPAddressResourceRecord(target, s.Ip, ttl));
            }
            byte[] answer = response.ToArray();
            mdns.Send(answer, answer.Length, from);
        }

        public void Dispose()
        {
            foreach (UdpClient socket in sockets)
                socket.Close();
            sockets.Clear();
        }

        static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : "stations.txt";
            new Stations(file).Start();
            Console.WriteLine("Answering for the stations in " + file);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
