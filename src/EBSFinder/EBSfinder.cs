using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Mivanix.Service_Data;

namespace EBSfinder
{
    /// <summary>
    /// One base station's answer to the EBS discovery request. IpAddr is the address the answer
    /// came from.
    /// </summary>
    public class EBSboardInfo
    {
        public string Name;
        public MAC_Address Mac;
        public EslBaseStationVariant Variant;
        public string Version;
        public IPAddress IpAddr;
        public UInt16 Port;
        public UInt16 LanID;
        public UInt16 PanID;
        public UInt16 Channel;
    }

    /// <summary>
    /// The EBS discovery protocol: a request datagram to UDP port 1002, by broadcast or to one
    /// address, and one reply datagram a station of "key=value" lines (name, mac, variant, port,
    /// lanid and panid in hex, channel, version).
    /// </summary>
    public static class EBSfinder
    {
        public const int DiscoveryPort = 1002;
        const string Request = "EBS-DISCOVER";
        const int AnswerTime = 1000;

        /// <summary>
        /// Broadcasts the request and returns the stations that answer within a second.
        /// </summary>
        public static List<EBSboardInfo> Discover()
        {
            List<EBSboardInfo> list = new List<EBSboardInfo>();
            Ask(new[] { IPAddress.Broadcast.ToString() }, list);
            return list;
        }

        /// <summary>
        /// Sends the request to each listed address and appends the answers to the list.
        /// </summary>
        public static void Scan(StringCollection ipAddrList, ref List<EBSboardInfo> list)
        {
            string[] addresses = new string[ipAddrList.Count];
            ipAddrList.CopyTo(addresses, 0);
            Ask(addresses, list);
        }

        static void Ask(string[] addresses, List<EBSboardInfo> list)
        {
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, 0)) { EnableBroadcast = true })
            {
                byte[] request = Encoding.ASCII.GetBytes(Request);
                try
                {
                    foreach (string address in addresses)
                        client.Send(request, request.Length, new IPEndPoint(IPAddress.Parse(address), DiscoveryPort));
                }
                catch (SocketException)
                {
                    return; // the network is unreachable
                }

                DateTime end = DateTime.Now.AddMilliseconds(AnswerTime);
                for (TimeSpan left = end - DateTime.Now; left > TimeSpan.Zero; left = end - DateTime.Now)
                {
                    client.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                    IPEndPoint from = null;
                    byte[] reply;
                    try
                    {
                        reply = client.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break; // the time is up
                    }
                    EBSboardInfo info = Parse(Encoding.UTF8.GetString(reply), from.Address);
                    if (info != null)
                        list.Add(info);
                }
            }
        }

        /// <summary>
        /// Reads one reply; null when it is not one (the request itself, say).
        /// </summary>
        static EBSboardInfo Parse(string reply, IPAddress from)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in reply.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            try
            {
                return new EBSboardInfo
                {
                    Name = values["name"],
                    Mac = new MAC_Address(values["mac"]),
                    Variant = (EslBaseStationVariant)Enum.Parse(typeof(EslBaseStationVariant), values["variant"], true),
                    Version = values["version"],
                    IpAddr = from,
                    Port = UInt16.Parse(values["port"]),
                    LanID = UInt16.Parse(values["lanid"], NumberStyles.HexNumber),
                    PanID = UInt16.Parse(values["panid"], NumberStyles.HexNumber),
                    Channel = UInt16.Parse(values["channel"]),
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
