using System;
using Mivanix.EslControl;
using Mivanix.Service_Data;
using Xunit;

namespace EBSFinder.Tests
{
    /// <summary>
    /// EBSDiscovery's ticks against the base-station stand-in (stations.txt).
    /// </summary>
    public class DiscoveryTests
    {
        /// <summary>
        /// The last two bytes give each station's serial. 0x0FA0 is 4000, and the IBU expects
        /// "004000" as it is. 0x03E8 is 1000, and the IBU5 expects it halved, "000500".
        /// </summary>
        const string ZeroconfOnly = "00:12:34:00:01:F4", Ibu5 = "00:12:34:00:03:E8", Ibu = "00:12:34:00:0F:A0",
            AppCard = "00:12:34:00:13:88", Merged = "00:12:34:00:17:70", IbmBehindRouter = "00:12:34:00:1B:58",
            BareModel = "00:12:34:00:1F:40";

        public DiscoveryTests()
        {
            Harness.StartStandIn();
            EBSDiscovery.ScanRange = null;
            EBSDiscovery.Reset();
            EBSDiscovery.Start();
        }

        [Fact]
        public void MacAddressRoundTripsThroughTheRowNameAndGivesTheSerialDigits()
        {
            MAC_Address mac = new MAC_Address("00:12:34:00:01:F4");
            Assert.Equal("0012340001F4", mac.ToHex48String());
            Assert.Equal(mac.Int64, new MAC_Address(mac.ToHex48String()).Int64);
            // ToString drops leading zeros and gives "12340001F4", so Substring(4) leaves the last
            // six digits, "0001F4".
            Assert.Equal("0001F4", mac.ToString().Substring(4));
        }

        [Fact]
        public void ZeroconfTxtRecordFollowsTheRules()
        {
            BasestationInfo station = Harness.WaitFor(ZeroconfOnly);
            Assert.Equal("zc-rules", station.Name);
            Assert.Equal("10.77.2.11", station.IpAddress.ToString());
            Assert.True(station.FromZeroConf);
            Assert.Equal("000250", station.Serial); // 0x1F4 = 500, halved
            Assert.Equal(EslBaseStationVariant.IBU5, station.Variant); // model "EBS-50 4.2"
            Assert.Equal("4.2", station.Version);
            Assert.Equal(0, station.Port); // "https" does not parse

            BasestationInfo bare = Harness.WaitFor(BareModel); // model "EBS-50" with no version after it
            Assert.Equal(EslBaseStationVariant.IBU5, bare.Variant);
            Assert.Equal("", bare.Version);
            // The last record's mac "zz" does not parse; later ticks still come.
            Assert.NotNull(Harness.WaitFor(ZeroconfOnly, b => b != station));
        }

        [Fact]
        public void EbsDiscoveryFollowsTheRulesAndMergesWithZeroconf()
        {
            BasestationInfo first = Harness.WaitFor(Ibu5);
            Assert.Equal(443, first.Port); // reported 1002, from first sight on
            Assert.Equal(1002, first.DataPort);
            Assert.Equal("000500", first.Serial); // 0x3E8 = 1000, halved for IBU5
            Assert.Equal("IBG5.0", first.Version);
            Assert.Equal("0001", first.LanId);
            // b != first waits until a later tick has stored a new record, which must keep the
            // same Port and DataPort.
            BasestationInfo next = Harness.WaitFor(Ibu5, b => b != first);
            Assert.Equal(443, next.Port);
            Assert.Equal(1002, next.DataPort);

            BasestationInfo ibu = Harness.WaitFor(Ibu);
            Assert.Equal("004000", ibu.Serial);
            Assert.Equal("IBU3.3", ibu.Version);
            BasestationInfo appCard = Harness.WaitFor(AppCard);
            Assert.Equal("", appCard.Serial);
            Assert.Equal("APP-1", appCard.Version);

            // The condition waits for the version from the EBS reply, so the record checked
            // carries both the EBS data and the Zeroconf name, flag and port.
            BasestationInfo merged = Harness.WaitFor(Merged, b => b.Version == "IBG1.4");
            Assert.Equal("merged", merged.Name);
            Assert.True(merged.FromZeroConf);
            Assert.Equal(8443, merged.Port);
        }

        [Fact]
        public void RangeScanFindsTheStationBehindTheRouter()
        {
            EBSDiscovery.ScanRange = "10.77.3.15-25";
            BasestationInfo ibm = Harness.WaitFor(IbmBehindRouter);
            Assert.Equal("10.77.3.20", ibm.IpAddress.ToString());
            Assert.Equal("IBM2.7", ibm.Version);
            Assert.Equal("007000", ibm.Serial);

            // A tick that read the old value ends within two seconds of the change.
            DateTime changed = DateTime.Now;
            EBSDiscovery.ScanRange = "10.77.3.20";
            // A LastPoll more than two seconds after the change can only come from a tick that
            // read the new value.
            Assert.NotNull(Harness.WaitFor(IbmBehindRouter, b => b.LastPoll > changed.AddSeconds(2)));

            changed = DateTime.Now;
            EBSDiscovery.ScanRange = "10.77.3.x";
            Assert.NotNull(Harness.WaitFor(Ibu5, b => b.LastPoll > changed.AddSeconds(2)));
            // seconds: 0 reads the stored record once without waiting. The test expects that no
            // tick under "10.77.3.x" has polled .20.
            ibm = Harness.WaitFor(IbmBehindRouter, seconds: 0);
            Assert.True(ibm.LastPoll < changed.AddSeconds(2));
        }
    }
}
