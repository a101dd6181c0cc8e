// Stand-in for the Zeroconf package, which is not served here: the members that EBSFinder calls,
// doing real mDNS. The DNS package encodes the PTR query and decodes the answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;

namespace Zeroconf
{
    public interface IService
    {
        /// <summary>One dictionary a TXT record.</summary>
        IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; }
    }

    public interface IZeroconfHost
    {
        string IPAddress { get; }
        string DisplayName { get; }
        IDictionary<string, IService> Services { get; }
    }

    class Service : IService
    {
        public IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; set; }
    }

    class ZeroconfHost : IZeroconfHost
    {
        public string IPAddress { get; set; }
        public string DisplayName { get; set; }
        public IDictionary<string, IService> Services { get; } = new Dictionary<string, IService>();
    }

    public static class ZeroconfResolver
    {
        static readonly IPEndPoint MdnsGroup = new IPEndPoint(IPAddress.Parse("224.0.0.251"), 5353);

        /// <summary>
        /// Asks for the service type by multicast and returns one host a service instance that
        /// answered within scanTime (zero: one second). Nobody answering gives an empty list; a
        /// socket error is tried again up to retries times, retryDelayMilliseconds apart.
        /// </summary>
        public static async Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime = default(TimeSpan),
            int retries = 2, int retryDelayMilliseconds = 2000)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    // Unlike the Zeroconf package, whose ResolveAsync also takes a callback and a
                    // cancellation token, this stub has neither, so hosts are seen only in the
                    // list it returns once the scan time is over.
                    return await Task.Run(() => Resolve(protocol.TrimEnd('.'), scanTime == TimeSpan.Zero ? TimeSpan.FromSeconds(1) : scanTime));
                }
                catch (SocketException) when (attempt < retries)
                {
                    await Task.Delay(retryDelayMilliseconds);
                }
            }
        }

        static IReadOnlyList<IZeroconfHost> Resolve(string protocol, TimeSpan scanTime)
        {
            List<IResourceRecord> records = new List<IResourceRecord>();
            using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                Request query = new Request();
                query.Questions.Add(new Question(new Domain(protocol), RecordType.PTR));
                byte[] data = query.ToArray();
                client.Send(data, data.Length, MdnsGroup);

                DateTime end = DateTime.Now + scanTime;
                for (TimeSpan left = scanTime; left > TimeSpan.Zero; left = end - DateTime.Now)
                {
                    client.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                    IPEndPoint from = null;
                    try
                    {
                        data = client.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        break; // the time is up
                    }
                    try
                    {
                        Response response = Response.FromArray(data);
                        records.AddRange(response.AnswerRecords.Concat(response.AdditionalRecords));
                    }
                    catch (Exception)
                    {
                        // not a DNS message
                    }
                }
            }

            Dictionary<string, IZeroconfHost> hosts = new Dictionary<string, IZeroconfHost>(StringComparer.OrdinalIgnoreCase);
            foreach (PointerResourceRecord ptr in records.OfType<PointerResourceRecord>().Where(r => Same(r.Name, protocol)))
            {
                string instance = ptr.PointerDomainName.ToString();
                ServiceResourceRecord srv = records.OfType<ServiceResourceRecord>().FirstOrDefault(r => Same(r.Name, instance));
                IPAddressResourceRecord a = srv == null ? null : records.OfType<IPAddressResourceRecord>()
                    .FirstOrDefault(r => Same(r.Name, srv.Target.ToString()) && r.IPAddress.AddressFamily == AddressFamily.InterNetwork);
                if (a == null || hosts.ContainsKey(instance))
                    continue;
                ZeroconfHost host = new ZeroconfHost { IPAddress = a.IPAddress.ToString(), DisplayName = instance.Split('.')[0] };
                host.Services[instance] = new Service
                {
                    Properties = records.OfType<TextResourceRecord>().Where(r => Same(r.Name, instance))
                        .Select(t => (IReadOnlyDictionary<string, string>)t.TextData.Select(s => s.ToString().Split(new[] { '=' }, 2))
                            .GroupBy(kv => kv[0]).ToDictionary(g => g.Key, g => g.First().Length > 1 ? g.First()[1] : ""))
                        .ToList()
                };
                hosts[instance] = host;
            }
            return hosts.Values.ToList();
        }

        static bool Same(Domain name, string text)
        {
            return string.Equals(name.ToString(), text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
