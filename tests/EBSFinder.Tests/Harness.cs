using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mivanix.EslControl;
using StationStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EBSFinder.Tests
{
    /// <summary>
    /// The base-station stand-in with the stations of stations.txt, in this process, and ways to
    /// wait on discovery and on the window. Run inside the project's network namespace.
    /// </summary>
    static class Harness
    {
        static Stations standIn;

        public static void StartStandIn()
        {
            if (standIn != null)
                return;
            standIn = new Stations(Path.Combine(Path.GetDirectoryName(new Uri(typeof(Harness).Assembly.CodeBase).LocalPath), "stations.txt"));
            standIn.Start();
        }

        public static void StopStandIn()
        {
            standIn.Dispose();
            standIn = null;
        }

        /// <summary>The stored record of a MAC once it meets the condition, else null.</summary>
        public static BasestationInfo WaitFor(string mac, Func<BasestationInfo, bool> condition = null, int seconds = 15)
        {
            ulong key = new Mivanix.Service_Data.MAC_Address(mac).Int64;
            BasestationInfo found = null;
            Until(() =>
            {
                lock (EBSDiscovery.DiscoveredList)
                    EBSDiscovery.DiscoveredList.TryGetValue(key, out found);
                return found != null && (condition == null || condition(found));
            }, seconds);
            return found;
        }

        /// <summary>Pumps the window's messages until the condition holds or the time is up.</summary>
        public static bool Until(Func<bool> condition, int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static object Call(Type type, object owner, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(owner, args);
        }

        public static MainForm OpenForm()
        {
            StartStandIn();
            MainForm form = new MainForm();
            form.Show();
            return form;
        }

        /// <summary>
        /// Closes the window, which disposes the discovery timer as the program does at its end; the
        /// next test starts a new one.
        /// </summary>
        public static void CloseForm(MainForm form)
        {
            form.Close();
            typeof(EBSDiscovery).GetField("ServiceBrowserCheck", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public static List<string> Column(ListView list, int column)
        {
            return list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToList();
        }
    }
}
