using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivanix.EslControl;
using Xunit;

namespace EBSFinder.Tests
{
    /// <summary>
    /// The window with its station list, filled by discovery from the base-station stand-in.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        readonly MainForm form;
        readonly ListViewEx list;

        public MainFormTests()
        {
            EBSDiscovery.ScanRange = null;
            form = Harness.OpenForm();
            list = Harness.Field<ListViewEx>(form, "lvBaseStations");
        }

        public void Dispose()
        {
            Harness.CloseForm(form);
        }

        [Fact]
        public void OpensWithElevenHeadersAndClosingStopsRefreshAndDiscovery()
        {
            Assert.Equal("EBSFinder (EBSFinder)", form.Text);
            Assert.Equal(new[] { "Name", "IP Address", "Port", "MAC", "Model", "LAN-ID", "PAN-ID", "Channel", "Version", "Serial", "Last seen" },
                ((ListView)list).Columns.Cast<ColumnHeader>().Select(c => c.Text));
            Assert.Equal(11, list.Columns.Count);
            // DiscoverThread is the form's private refresh thread. The test expects it to be alive
            // while the form is open and to have ended by the time Close returns.
            Thread refresh = Harness.Field<Thread>(form, "DiscoverThread");
            Assert.True(refresh.IsAlive);

            form.Close();
            Assert.False(refresh.IsAlive);
            // After Close the discovery timer is disposed, so the test expects a new Start to
            // throw.
            Assert.Throws<ObjectDisposedException>(() => EBSDiscovery.Start());
        }

        [Fact]
        public void ListFollowsDiscoveredListAndRefreshEmptiesIt()
        {
            Assert.True(Harness.Until(() => list.Items.Count == 6));
            Harness.StopStandIn();
            // The condition is never true, so this pumps messages for the full three seconds and
            // lets a tick already under way finish before the record is removed.
            Harness.Until(() => false, 3); // a tick under way ends

            lock (EBSDiscovery.DiscoveredList)
                EBSDiscovery.DiscoveredList.Remove(new Mivanix.Service_Data.MAC_Address("001234001388").Int64);
            // Rows are named by the 12 hex digits of the MAC, so the indexer finds the row of the
            // removed record until the refresh drops it.
            Assert.True(Harness.Until(() => list.Items["001234001388"] == null));
            Assert.Equal(5, list.Items.Count);

            Harness.Field<Button>(form, "ReloadButton").PerformClick();
            Assert.True(Harness.Until(() => list.Items.Count == 0));

            Harness.StartStandIn();
            Assert.True(Harness.Until(() => list.Items.Count == 6));
        }

        [Fact]
        public void ColumnClickSortsAndASecondClickReverses()
        {
            Assert.True(Harness.Until(() => list.Items.Count == 6));
            // OnColumnClick is protected, so it is invoked by reflection on ListView to act as a
            // click on the Name header.
            Harness.Call(typeof(ListView), list, "OnColumnClick", new ColumnClickEventArgs(0));
            string[] names = Harness.Column(list, 0).ToArray();
            Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase), names);
            Harness.Call(typeof(ListView), list, "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(names.Reverse(), Harness.Column(list, 0));

            // A row with too few subitems compares equal, on either side.
            ListViewColumnSorter sorter = (ListViewColumnSorter)list.ListViewItemSorter;
            // Column 5 is LAN-ID. An item with one subitem lacks it, and the sorter must return 0
            // rather than fail.
            sorter.SortColumn = 5;
            Assert.Equal(0, sorter.Compare(new ListViewItem("short"), list.Items[0]));
            Assert.Equal(0, sorter.Compare(list.Items[0], new ListViewItem("short")));
        }

        [Fact]
        public void ColumnMenuHidesAndShowsAColumn()
        {
            Assert.Same(list.Columns.ContextMenu, list.ContextMenu);
            Menu.MenuItemCollection items = list.Columns.ContextMenu.MenuItems;
            Assert.Equal(11, items.Count);
            Assert.All(items.Cast<MenuItem>(), item => Assert.True(item.Checked));

            // Column 2 is Port. Unchecking its menu item sets its width to 0, and checking the
            // item again restores the width it had.
            ColumnHeader port = ((ListView)list).Columns[2];
            int width = port.Width;
            items[2].PerformClick();
            Assert.False(items[2].Checked);
            Assert.Equal(0, port.Width);
            items[2].PerformClick();
            Assert.True(items[2].Checked);
            Assert.Equal(width, port.Width);
        }

        [Fact]
        public void RightClickOnARowListsItsUrls()
        {
            Assert.True(Harness.Until(() => list.Items["001234001770"] != null && list.Items["001234000FA0"] != null));
            // The test expects the merged station to list its host name and its address, both with
            // port 8443, and the IBU to list only an http URL of its address.
            Assert.Equal(new[] { "https://merged.local:8443", "https://10.77.2.15:8443" }, RightClick("001234001770"));
            Assert.Equal(new[] { "http://10.77.2.13" }, RightClick("001234000FA0"));

            // Right after Reload, before the refresh sweeps the rows, a row's station is gone.
            lock (EBSDiscovery.DiscoveredList)
            {
                // The lock is held across Reload and both clicks, so any code that takes it on
                // another thread waits. The test expects no row menu for the cleared station and
                // expects a double-click on its stale row to pass without throwing.
                Harness.Field<Button>(form, "ReloadButton").PerformClick();
                Assert.Null(RightClick("001234000FA0"));
                Rectangle bounds = list.Items["001234000FA0"].Bounds;
                Harness.Call(typeof(Control), list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, bounds.X + 5, bounds.Y + 3, 0));
            }
        }

        /// <summary>
        /// Selects the row, raises a right click 5 by 3 pixels inside its bounds and returns the
        /// texts of the list's context menu at that point, or null when it has none.
        /// </summary>
        string[] RightClick(string row)
        {
            ListViewItem item = list.Items[row];
            item.Selected = true;
            Rectangle bounds = item.Bounds;
            Harness.Call(typeof(Control), list, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 5, bounds.Y + 3, 0));
            return list.ContextMenu?.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
        }
    }
}
