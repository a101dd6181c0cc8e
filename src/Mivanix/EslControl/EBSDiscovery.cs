/*
 * Keeps a shared table of base stations keyed by each MAC's Int64 value, filled by a timer that
 * polls every five seconds. Each tick first resolves a Zeroconf service and stores one record per
 * TXT record. It then runs vendor discovery, plus an optional scan of a configured address range,
 * and merges those results into the same table. Because vendor results are written after the
 * Zeroconf pass, they replace Zeroconf entries for the same MAC. The table is only read or written
 * under a lock on the dictionary itself, and Start creates the timer that Stop and Dispose act on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mivanix.Service_Data;
using System.Collections.Specialized;
using System.Net;
using System.Diagnostics;
using System.Globalization;
using EBSfinder;
using Zeroconf;

namespace Mivanix.EslControl
{
    public class EBSDiscovery
    {
        /// <summary>
        /// Stays null until the first Start; later starts reuse this timer.
        /// </summary>
        static Timer ServiceBrowserCheck = null;
        /// <summary>
        /// Written from timer callbacks on pool threads, so every reader and writer locks on this
        /// dictionary object, as Reset and both discovery paths do.
        /// </summary>
        public static Dictionary<UInt64, BasestationInfo> DiscoveredList = new Dictionary<UInt64, BasestationInfo>();
        public static string ScanRange = null;

        /// <summary>
        /// Empties the table under the lock; entries come back as later ticks rediscover them.
        /// </summary>
        public static void Reset ()
        {
            lock(DiscoveredList)
            {
                DiscoveredList.Clear();
            }
        }

        /// <summary>
        /// The first tick fires one second after the call; calling Start again, including after
        /// Stop, re-arms the same timer instead of creating another.
        /// </summary>
        public static void Start ()
        {
            if (ServiceBrowserCheck == null)
                ServiceBrowserCheck = new Timer(new TimerCallback(ServiceBrowserCheckTimer), null, 1000, 5000);
            else ServiceBrowserCheck.Change(1000, 5000); // every five seconds to poll ebs discovery
        }

        /// <summary>
        /// Disarms the timer without disposing it so Start can resume it; before any Start it does
        /// nothing, and a tick already running carries on.
        /// </summary>
        public static void Stop ()
        {
            ServiceBrowserCheck?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Relies on Start having run, since that is where the timer is created.
        /// </summary>
        public static void Dispose()
        {
            ServiceBrowserCheck.Dispose();
        }

        /// <summary>
        /// Declared async void so the timer can call it; control returns to the timer at the first
        /// await, so a slow tick can overlap the next one, which is why the table is touched only
        /// under its lock. Each stage has its own try block, so a Zeroconf failure is logged and
        /// vendor discovery still runs.
        /// </summary>
        private static async void ServiceBrowserCheckTimer(object state)
        {
            //
            // Search for Zeroconf devices
            //
            try
            {
                // Asks for the service with a zero scan time and two retries two seconds apart;
                // hosts are handled in the order returned, and a later host with the same MAC
                // overwrites an earlier one.
                IReadOnlyList<IZeroconfHost> results = await ZeroconfResolver.ResolveAsync("_mivanix-ebs-service._tcp.local.", 
                    TimeSpan.Zero, 
                    retries: 2, 
                    retryDelayMilliseconds: 2000);

                if (results.Count > 0)
                {
                    foreach (IZeroconfHost host in results)
                    {
                        Service_Resolved(host);
                    }
                }
            } catch ( Exception e )
            {
                Trace.WriteLine(e.Message);
            }

            //
            // Search for EBS devices
            //
            try
            {
                // These results are the base list; the range scan below adds its findings to it
                // before the merge loop reads it.
                List<EBSboardInfo> EbsList = EBSfinder.EBSfinder.Discover();

                //
                // scan a list of ip addresses, the scan range could be 10.4.0.70-80 (range), or 10.4.0.70 (single ip address)
                //
                if (ScanRange != null)
                {
                    try
                    {
                        StringCollection ipAddrList = new StringCollection();
                        string[] splitString = ScanRange.Split('-');
                        // Only the text before the dash is parsed as the address; a malformed
                        // address or end number throws, is logged below, and the Discover results
                        // are still merged.
                        IPAddress baseaddress = IPAddress.Parse(splitString[0]);
                        byte[] addr = baseaddress.GetAddressBytes();

                        if (splitString.Length > 1)
                        {
                            int last = int.Parse(splitString[1]);
                            // Keeps the first three octets and counts up from the base's last
                            // octet to the end number; an end below that octet adds nothing, so
                            // Scan gets an empty list.
                            for (int i = addr[3]; i <= last; i++)
                            {
                                ipAddrList.Add((new IPAddress(new byte[] { addr[0], addr[1], addr[2], (byte)i })).ToString());
                            }
                        }
                        else
                        {
                            ipAddrList.Add(baseaddress.ToString());
                        }
                        // Passed by ref so whatever Scan reports ends up in EbsList for the merge
                        // loop.
                        EBSfinder.EBSfinder.Scan(ipAddrList, ref EbsList);
                    } catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }

                //
                // Paste any ebs devices into the list
                //

                foreach (EBSboardInfo ebs in EbsList)
                {
                    // Each device has its own try block, so an unparsable MAC string or other bad
                    // field drops only that device.
                    try
                    {
                        string serial;
                        // The serial is the MAC text after its first four characters read as
                        // hexadecimal, halved for IBU5 and padded to six digits: a tail of 0001F4
                        // is 500, giving 000250 for IBU5 and 000500 for other variants.
                        if (ebs.Variant == EslBaseStationVariant.IBU5)
                            serial = String.Format("{0:000000}", long.Parse(ebs.Mac.ToString().Substring(4), NumberStyles.HexNumber) / 2);
                        else if (ebs.Variant == EslBaseStationVariant.BGUnknown)
                            serial = ""; // app card
                        else serial = String.Format("{0:000000}", long.Parse(ebs.Mac.ToString().Substring(4), NumberStyles.HexNumber));

                        string version;

                        // The version gets a variant prefix, IBU, IBM, or IBG for any other
                        // variant, so version 2.0 from an IBM reads IBM2.0; BGUnknown keeps the
                        // bare version.
                        if (ebs.Variant == EslBaseStationVariant.BGUnknown)
                            version = ebs.Version;
                        else
                            version = ebs.Variant == EslBaseStationVariant.IBU ? "IBU" + ebs.Version : ebs.Variant == EslBaseStationVariant.IBM ? "IBM" + ebs.Version : "IBG" + ebs.Version;

                        // LanId and PanId become four uppercase hex digits, so an ID of 26 is
                        // stored as 001A.
                        BasestationInfo BaseStation = new BasestationInfo
                        {
                            Name = ebs.Name,
                            Serial = serial,
                            Variant = ebs.Variant,
                            MAC = ebs.Mac,
                            IpAddress = ebs.IpAddr,
                            Port = ebs.Port,
                            LanId = String.Format("{0:X04}", ebs.LanID),
                            PanId = String.Format("{0:X04}", ebs.PanID),
                            Channel = ebs.Channel,
                            Version = version,
                            LastPoll = DateTime.Now,
                            Connected = false,
                            FromZeroConf = false,
                        };

                        // The check of the existing entry and the write share one lock so a
                        // Zeroconf result from an overlapping tick cannot land between them.
                        lock (DiscoveredList)
                        {
                            if (DiscoveredList.ContainsKey(ebs.Mac.Int64) && DiscoveredList[ebs.Mac.Int64].FromZeroConf) // if the zeroconf discovery saw it first, gather some information from it since ebs discovery does not produce this information
                            {
                                BaseStation.FromZeroConf = true;
                                BaseStation.Name = DiscoveredList[ebs.Mac.Int64].Name;
                            }
                            // A reported port of 1002 or 0 is not used as the web port. The
                            // web port comes from the zeroconf record, or is 443 for IBU5 and
                            // 80 otherwise, and DataPort records 1002.
                            if (BaseStation.Port == EBSfinder.EBSfinder.DiscoveryPort)
                            {
                                if ( BaseStation.FromZeroConf )
                                    BaseStation.Port = DiscoveredList[ebs.Mac.Int64].Port;
                                else
                                    BaseStation.Port = (ushort)(BaseStation.Variant == EslBaseStationVariant.IBU5 ? 443 : 80);
                                BaseStation.DataPort = EBSfinder.EBSfinder.DiscoveryPort; // we want to use the ebsdiscovery port, just remember the ports
                            } else if ( BaseStation.Port == 0 )
                            {
                                if ( BaseStation.FromZeroConf)
                                    BaseStation.Port = DiscoveredList[ebs.Mac.Int64].Port;
                                else
                                    BaseStation.Port = (ushort)(BaseStation.Variant == EslBaseStationVariant.IBU5 ? 443 : 80);
                                BaseStation.DataPort = EBSfinder.EBSfinder.DiscoveryPort; // we want to use the ebsdiscovery port, just remember the ports
                            }
                            // Every tick adds or replaces the stored record, so LastPoll is refreshed
                            // and every field except Name and FromZeroConf comes from vendor
                            // discovery.
                            DiscoveredList[ebs.Mac.Int64] = BaseStation;
                        }

                    } catch (Exception e )
                    {
                        Trace.WriteLine(e.Message);
                    }
                }
            } catch ( Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        //
        // process a zeroconf service message, returned by zeroconfResolver
        //
        private static void Service_Resolved(IZeroconfHost zeroconfHost)
        {
            // A host whose address text does not parse is dropped; otherwise one record is built
            // for each TXT record of each service, so a host with several TXT records writes
            // several times and the last one for a MAC wins.
            if (!IPAddress.TryParse(zeroconfHost.IPAddress, out IPAddress ipv4))
                return;
            IDictionary<string, IService> serviceList = zeroconfHost.Services;

            foreach (KeyValuePair<string,IService> service in serviceList)
            {
                IReadOnlyList<IReadOnlyDictionary<string, string>> txtRecords = service.Value.Properties;
                foreach (IReadOnlyDictionary<string, string> txtRecord in txtRecords)
                {
                    // These defaults stand when a key is missing or empty: port 443, channel 0,
                    // variant 0, empty serial and IDs, null version and a default MAC.
                    MAC_Address mac = new MAC_Address();
                    string version = null;
                    string configuredserial = "", panid="", lanid = "";
                    EslBaseStationVariant variant = 0;
                    UInt16 channel = 0;
                    UInt16 port = 443;

                    foreach (string key in txtRecord.Keys)
                    {
                        string value;
                        if (!txtRecord.TryGetValue(key, out value))
                            continue;
                        if (value == null || value.Length == 0 )
                            continue;
                        // Keys match case-insensitively, and some keys overwrite what earlier keys
                        // set, so the order of keys in the record matters.
                        switch (key.ToLower())
                        {
                            case "serial":
                                // A serial containing six zeros in a row is ignored; the mac key
                                // also sets the serial, so whichever of the two comes later wins.
                                if ( !value.Contains("000000"))
                                    configuredserial = value;
                                break;
                            case "mac":
                                mac = new MAC_Address(value);
                                // Same derivation as the IBU5 serial in vendor discovery: the MAC
                                // text after four characters, read as hex and halved.
                                configuredserial = String.Format("{0:000000}", long.Parse(mac.ToString().Substring(4), NumberStyles.HexNumber) / 2);
                                break;
                            case "model":
                                // The version is the text seven characters past the start of
                                // EBS-50, skipping it and one separator: EBS-50 2.1 gives 2.1, and
                                // a value ending in EBS-50 gives an empty string because Math.Min
                                // clamps the start to the length. A version key seen earlier is
                                // kept, and one seen later replaces this.
                                if ( value.IndexOf("EBS-50") >= 0 )
                                {
                                    variant = EslBaseStationVariant.IBU5;
                                    if (version == null)
                                        version = value.Substring(Math.Min(value.Length, value.IndexOf("EBS-50") + 7));
                                }
                                else if ( value.IndexOf("EBS") >= 0 ) // ignore EBS-Finder model 2nd time around, we already have this information
                                {
                                    // Needs the whole value to name a variant; when parsing fails,
                                    // TryParse sets variant to 0.
                                    Enum.TryParse(value, out variant);
                                    
                                }
                                break;
                            case "panid":
                                panid = value.ToUpper();
                                break;
                            case "lanid":
                                lanid = value.ToUpper();
                                break;
                            case "channel":
                                // A value that fails to parse sets channel to 0, and a bad port
                                // value likewise sets port to 0 rather than keeping 443.
                                UInt16.TryParse(value, out channel); 
                                break;
                            case "port":
                                UInt16.TryParse(value, out port);
                                break;
                            case "version":
                                version = value;
                                break;
                            default:
                                break;
                        }
                    }
                    BasestationInfo BaseStation = new BasestationInfo
                    {
                        Name = zeroconfHost.DisplayName,
                        Serial = configuredserial,
                        Variant = variant,
                        MAC = mac,
                        IpAddress = ipv4,
                        Port = port,
                        LanId = lanid,
                        PanId = panid,
                        Channel = channel,
                        Version = version,
                        LastPoll = DateTime.Now,
                        Connected = false,
                        FromZeroConf = true,
                    };
                    // Adds or replaces under the lock, overwriting any earlier vendor record for
                    // this MAC until the next vendor pass replaces it again.
                    lock (DiscoveredList)
                    {
                        if (DiscoveredList.ContainsKey(mac.Int64))
                            DiscoveredList[mac.Int64] = BaseStation;
                        else
                            DiscoveredList.Add(mac.Int64, BaseStation);
                    }
                }
            }
        }

    }
}
