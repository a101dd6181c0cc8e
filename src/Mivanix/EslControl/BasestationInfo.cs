/*
 * Holds what discovery learned about one base station: network address, ports, identity and radio
 * settings; Port starts at 443 and DataPort at 0 until discovery assigns them.
 */
using System;
using System.Net;
using Mivanix.Service_Data;

namespace Mivanix.EslControl
{
    public class BasestationInfo
    {
        public MAC_Address MAC;
        public bool Connected;
        public DateTime LastPoll;
        public IPAddress IpAddress;
        public UInt16 Port = 443;
        public UInt16 DataPort = 0;
        public string Serial;
        public string Name;
        public bool FromZeroConf = false;
        public EslBaseStationVariant Variant;
        public UInt16 Channel;
        public string LanId;
        public string PanId;
        public string Version;
    }
}
