/*
 * Shows a window that lists the base stations in EBSDiscovery.DiscoveredList and refreshes it once
 * a second. A background thread posts UpdateList to the UI thread with BeginInvoke. _UpdateList
 * copies the list under a lock, clears every row's Tag, updates or adds one row per station keyed
 * by its MAC hex string, then removes the rows whose Tag is still null. MainForm_Load starts the
 * network controller, the refresh thread and discovery, and MainForm_FormClosing stops the thread
 * before disposing discovery. Double-clicking a row, or picking an entry from its right-click
 * menu, opens the station's address with Process.Start; the scheme, host and port depend on its
 * variant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using Mivanix.Service_Data;

namespace Mivanix.EslControl
{
    public class MainForm : Form
    {

        /// <summary>
        /// The sub-item loops in UpdateListViewRow and AddListViewRow walk these keys, and its
        /// Count sizes the sub-item array. A SortedList returns its keys in enum order, so those
        /// loops visit the columns from NAME to LAST_SEEN.
        /// </summary>
        public static readonly SortedList<EBS_COLUMN, string> ColumnProperty = new SortedList<EBS_COLUMN, string>
        {
            { EBS_COLUMN.NAME, nameof(BasestationInfo.Name) },
            { EBS_COLUMN.IP_ADDRESS, nameof(BasestationInfo.IpAddress) },
            { EBS_COLUMN.PORT, nameof(BasestationInfo.Port) },
            { EBS_COLUMN.MAC, nameof(BasestationInfo.MAC) },
            { EBS_COLUMN.MODEL, nameof(BasestationInfo.Variant) },
            { EBS_COLUMN.LAN_ID, nameof(BasestationInfo.LanId) },
            { EBS_COLUMN.PAN_ID, nameof(BasestationInfo.PanId) },
            { EBS_COLUMN.CHANNEL, nameof(BasestationInfo.Channel) },
            { EBS_COLUMN.VERSION, nameof(BasestationInfo.Version) },
            { EBS_COLUMN.SERIAL, nameof(BasestationInfo.Serial) },
            { EBS_COLUMN.LAST_SEEN, "Last seen" },
        };

        /// <summary>
        /// The numeric value of each member is used directly as a SubItems index and must follow
        /// the order of COLUMNS, so that text lands under the right header. For example, MAC is 3,
        /// so the MAC text goes to SubItems[3], under the fourth header "MAC".
        /// </summary>
        public enum EBS_COLUMN
        {
            NAME,
            IP_ADDRESS,
            PORT,
            MAC,
            MODEL,
            LAN_ID,
            PAN_ID,
            CHANNEL,
            VERSION,
            SERIAL,
            LAST_SEEN,
        }

        /// <summary>
        /// Holds one header's text, pixel width and alignment. InitListView adds one column per
        /// entry, and SetUIStrings reuses the same text.
        /// </summary>
        private class COLUMN_ITEM
        {
            readonly private string NameKey;
            public string Name
            {
                get { return this.NameKey; }
            }
            public int Width;
            public HorizontalAlignment Alignment;
            public bool Visible;
            public COLUMN_ITEM(string nameKey, int width, HorizontalAlignment alignment, bool visible)
            {
                this.NameKey = nameKey;
                this.Width = width;
                this.Alignment = alignment;
                this.Visible = visible;
            }

        }

        // Column to key order
        private static COLUMN_ITEM[] COLUMNS = new COLUMN_ITEM[]
        {
          new COLUMN_ITEM("Name", 140, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("IP Address", 90, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Port",40, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("MAC", 110, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Model", 60, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("LAN-ID", 50, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("PAN-ID", 50, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Channel", 60, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Version", 90, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Serial", 70, HorizontalAlignment.Center, true),
          new COLUMN_ITEM("Last seen", 80, HorizontalAlignment.Center, true),
        };
        /// <summary>
        /// Runs DoDiscover. It is created in the constructor and started in MainForm_Load.
        /// </summary>
        private Thread DiscoverThread;
        /// <summary>
        /// Declared volatile so the refresh thread reads the false written by MainForm_FormClosing
        /// on the UI thread instead of a cached value.
        /// </summary>
        private volatile bool running;
        public BasestationInfo SelectedItem;
        /// <summary>
        /// Set as the list view's ListViewItemSorter. Column clicks change its column and order
        /// before calling Sort.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter;
        private System.IO.Ports.SerialPort scannerPort;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private ListViewEx lvBaseStations;
        /// <summary>
        /// Parameterless signature used to marshal UpdateList and _UpdateList onto the UI thread
        /// through BeginInvoke.
        /// </summary>
        public delegate void UpdateListViewEventDelegate();
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button ReloadButton;
        private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Created on the first right-click over a row and reused afterwards. Its entries are
        /// rebuilt on every right-click.
        /// </summary>
        private System.Windows.Forms.ContextMenu RedirectContextMenu = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  CONSTRUCTOR
        /// </summary>
        public MainForm()
        {
            // Must run first, because InitListView and the sorter assignment below both use
            // lvBaseStations, which it creates.
            InitializeComponent();

            // Appends the description or file name from Program.AssemblyVersion in parentheses to
            // the title.
            this.Text += " (" + Program.AssemblyVersion + ")";
            InitListView();
            // The thread is only created here. MainForm_Load starts it once the window handle exists,
            // which BeginInvoke needs.
            DiscoverThread = new Thread(new ThreadStart(DoDiscover)) { Name = "DiscoverThread" };
            lvwColumnSorter = new ListViewColumnSorter();
            lvBaseStations.ListViewItemSorter = lvwColumnSorter;
        }


        /// <summary>
        ///  DoDiscover
        /// </summary>
        private void DoDiscover()
        {
            // running is set to true by InitListView and again in MainForm_Load, and cleared only
            // by MainForm_FormClosing.
            while (running)
            {
                try
                {
                    // BeginInvoke needs a window handle. If the form is disposed between this
                    // check and the call, the catch below only logs the exception.
                    if (IsHandleCreated && !IsDisposed)
                    {
                        // UpdateList posts _UpdateList once more, so each tick passes through two
                        // queued calls on the UI thread.
                        BeginInvoke(new UpdateListViewEventDelegate(UpdateList));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("DiscoverBox DoDiscover: " + ex.Message);
                }
                try
                {
                    // Sets the one-second refresh period. Interrupt from MainForm_FormClosing wakes
                    // it early so the loop can see running == false.
                    Thread.Sleep(1000);
                }
                catch (ThreadInterruptedException ex)
                {
                    // After an interrupt the loop checks running again, so a wake-up during
                    // shutdown ends the thread without waiting out the full second.
                    Trace.WriteLine("DiscoverBox DoDiscover thread interrupted: " + ex.Message);
                }
            }
        }


        /// <summary>
        ///  OnLoad
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Init is called before Start, and both happen before the refresh thread begins its
            // ticks.
            EslNetworkController.Init();
            EslNetworkController.Start();
            running = true;
            // Load is raised after the handle exists, so the first BeginInvoke in DoDiscover has a
            // window to post to.
            DiscoverThread.Start();

            // Resets discovery before starting it, so the first scan begins from a fresh state.
            EBSDiscovery.Reset();
            EBSDiscovery.Start();
        }

        /// <summary>
        ///  OnFormClosing
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Clears the flag first and then interrupts, so a thread woken from Sleep sees
                // running == false and leaves its loop.
                running = false;
                DiscoverThread.Interrupt();

                // This spin blocks the UI thread. DoDiscover only uses BeginInvoke, which does not
                // wait for the UI thread, so the refresh thread can still reach the end of its
                // loop.
                while (DiscoverThread.IsAlive)
                    Thread.Sleep(1);

                DiscoverThread.Abort();
                EBSDiscovery.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure during shutdown is only logged, and the form still closes.
                Trace.WriteLine(ex.Message);
            }
        }


        /// <summary>
        ///  InitListView
        /// </summary>
        public void InitListView()
        {
            this.lvBaseStations.View = System.Windows.Forms.View.Details;
            this.lvBaseStations.FullRowSelect = true;
            this.lvBaseStations.MultiSelect = false;
            // Replaces the CheckBoxes = true that InitializeComponent sets.
            this.lvBaseStations.CheckBoxes = false;
            this.lvBaseStations.HideSelection = false;

            // Adds the headers in array order, so header i lines up with EBS_COLUMN value i.
            foreach (COLUMN_ITEM colItem in COLUMNS)
            {
                if (colItem.Name != null)
                {
                    lvBaseStations.Columns.Add(colItem.Name, colItem.Width, colItem.Alignment);
                }
            }
            SetUIStrings();
            this.running = true;
        }

        /// <summary>
        ///  SetUIStrings
        /// </summary>
        public void SetUIStrings()
        {
            // Rewrites each header's text from COLUMNS by position, and only once at least 10
            // columns exist.
            if (this.lvBaseStations.Columns.Count >= 10)
            {
                for (int i = 0; i < COLUMNS.Length; i++)
                {
                    if (COLUMNS[i].Name != null)
                    { 
                        this.lvBaseStations.Columns[i].Text = COLUMNS[i].Name;
                    }
                }
            }
        }

        /// <summary>
        ///  SelectedBaseStation
        /// </summary>
        private BasestationInfo SelectedBaseStation()
        {
            // Stays null when nothing is selected, when the MAC is not in the discovered list, or
            // when parsing or lookup throws.
            BasestationInfo bsi = null;
            try
            {
                if (lvBaseStations.SelectedItems.Count > 0)
                {
                    ListViewItem sel = lvBaseStations.SelectedItems[0];
                    // The row's Name holds the MAC hex string set in AddListViewRow. Parsing it
                    // back gives the Int64 key used in DiscoveredList.
                    MAC_Address mac = new MAC_Address(sel.Name);
                    // Locks the same dictionary object that _UpdateList locks while copying.
                    lock (EBSDiscovery.DiscoveredList)
                    {
                        if (EBSDiscovery.DiscoveredList.ContainsKey(mac.Int64))
                            bsi = EBSDiscovery.DiscoveredList[mac.Int64];
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return bsi;
        }

        /// <summary>
        ///  BaseStationStatusToColor
        /// </summary>
        private Color BaseStationStatusToColor(BasestationInfo basestation)
        {
            // Orange for a station that is not connected, light green otherwise.
            if(!basestation.Connected) return Color.Orange;
            return Color.LightGreen;
        }


        /// <summary>
        ///  UpdateList
        /// </summary>
        private void UpdateList()
        {
            // Posts nothing while the form has no handle. A refresh skipped this way is retried on
            // the next tick or Reload click.
            if (IsHandleCreated)
            { 
                BeginInvoke(new UpdateListViewEventDelegate(_UpdateList));
            }
        }
        private void _UpdateList()
        {
            try
            {
                List<BasestationInfo> oldbslist;

                // Copies the values under the lock, so the loops below run without holding it
                // while the UI updates.
                lock (EBSDiscovery.DiscoveredList)
                {
                    oldbslist = new List<BasestationInfo>(EBSDiscovery.DiscoveredList.Values);
                }

                // A null Tag marks a row as not yet seen in this pass. UpdateListViewRow sets Tag
                // again for every station it handles.
                foreach (ListViewItem lvi in lvBaseStations.Items)
                {
                    lvi.Tag = null;
                }
                foreach (BasestationInfo bsi in oldbslist)
                {
                    UpdateListViewRow(bsi);
                }
                // Drops the rows no station claimed. The i-- makes sure the row that shifts into
                // slot i is checked next. Example: with rows A, B, C and B untagged, B is removed
                // at i=1, i falls back to 0 and then returns to 1, so C is checked.
                for (int i = 0; i < lvBaseStations.Items.Count; i++)
                {
                    ListViewItem lvi = lvBaseStations.Items[i];
                    if (lvi.Tag == null)
                    {
                        lvBaseStations.Items.RemoveAt(i);
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the rows stay as they are until the next tick.
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        ///  UpdateListViewRow
        /// </summary>
        private void UpdateListViewRow(BasestationInfo ebs)
        {
            // A station without an IP address is skipped. Its row keeps a null Tag and is removed
            // by _UpdateList.
            if(ebs.IpAddress == null)
                return;

            // The string indexer finds the item whose Name equals the key and returns null when no
            // item has that key.
            ListViewItem lvi = lvBaseStations.Items[ebs.MAC.ToHex48String()];
            // An unseen MAC gets a new row. AddListViewRow already sets its Tag.
            if (lvi == null)            
                lvi = AddListViewRow(ebs);
            if(lvi != null)
            { 
                try
                {
                    if (ebs.MAC == null) return;

                    // Fills the columns in enum order. Each column index selects the sub-item to
                    // write.
                    foreach (EBS_COLUMN col in ColumnProperty.Keys)
                    {
                        string str = null;

                        switch (col)
                        {
                            case EBS_COLUMN.IP_ADDRESS: str = ebs.IpAddress.ToString(); break;
                            case EBS_COLUMN.MAC: str = ebs.MAC.ToHex48String(); break;
                            // A channel of 0 shows as blank, and the LAN-ID and PAN-ID cells below
                            // are blanked as well in that case.
                            case EBS_COLUMN.CHANNEL: str = ebs.Channel == 0 ? "" : ebs.Channel.ToString(); break;
                            // Shows DataPort when it is nonzero, otherwise Port, otherwise blank.
                            // Example: DataPort 0 and Port 8080 give "8080".
                            case EBS_COLUMN.PORT: str = ebs.DataPort == 0 ? (ebs.Port == 0 ? "" : ebs.Port.ToString() ) : ebs.DataPort.ToString(); break;
                            case EBS_COLUMN.NAME: str = ebs.Name; break;
                            case EBS_COLUMN.SERIAL: str = ebs.Serial; break;
                            case EBS_COLUMN.LAN_ID: str = ebs.Channel == 0 ? "" : ebs.LanId; break;
                            case EBS_COLUMN.MODEL: str = ebs.Variant.ToString(); break;
                            case EBS_COLUMN.PAN_ID: str = ebs.Channel == 0 ? "" : ebs.PanId; break;
                            case EBS_COLUMN.VERSION: str = ebs.Version; break;
                            case EBS_COLUMN.LAST_SEEN: str = ebs.LastPoll.ToLongTimeString(); break;
                        }
                        // A null value leaves the cell's previous text in place.
                        if (str != null) lvi.SubItems[(int)col].Text = str;
                    }
                    
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("UpdateListViewRow: " + ex.Message);
                }
                finally
                {
                    // Runs in finally, so a row still counts as seen even when filling a cell
                    // threw, and _UpdateList keeps it.
                    lvi.Tag = ebs;
                }
            }
        }

        /// <summary>
        ///  AddListViewRow
        /// </summary>
        private ListViewItem AddListViewRow(BasestationInfo ebs)
        {
            // The item's own text is SubItems[0]. Because UpdateListViewRow writes
            // SubItems[(int)col], this cell, which starts as the IP, is overwritten with the NAME
            // value.
            ListViewItem newLvi = lvBaseStations.Items.Add(ebs.IpAddress.ToString());
            // Turned off so that each sub-item uses the font set on it below rather than the
            // item's style.
            newLvi.UseItemStyleForSubItems = false;
            // The Name is the MAC hex string, the key used both by the Items[...] lookup in
            // UpdateListViewRow and by SelectedBaseStation.
            newLvi.Name = ebs.MAC.ToHex48String();
            newLvi.Font = new System.Drawing.Font("Segoe UI", 8.5F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);

            ListViewItem.ListViewSubItem[] arr = new System.Windows.Forms.ListViewItem.ListViewSubItem[ColumnProperty.Count];
            foreach (EBS_COLUMN col in ColumnProperty.Keys)
            {
                arr[(int)col] = new System.Windows.Forms.ListViewItem.ListViewSubItem { Name = col.ToString() };
                arr[(int)col].Font = new System.Drawing.Font("Segoe UI", 8.5F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            }
            newLvi.SubItems.AddRange(arr);

            if (ebs.MAC != null) newLvi.SubItems[(int)EBS_COLUMN.MAC].Text = ebs.MAC.ToHex48String();
            // Tagged right away, so a row added in the middle of a refresh counts as seen in that
            // pass.
            newLvi.Tag = ebs;
            return newLvi;
        }

        /// <summary>
        ///  OnIndexChange
        /// </summary>
        private void lvSelectedIndexChanged(object sender, EventArgs e)
        {
            // The lookup's result is discarded.
            SelectedBaseStation();
        }

        /// <summary>
        ///  OnColumnClick
        /// </summary>
        private void lvBaseStations_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }
            // Reorders the rows through lvwColumnSorter using the column and order set above.
            lvBaseStations.Sort();
        }


        /// <summary>
        /// OnDoubleClick
        /// </summary>
        private void lvBaseStations_DoubleMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Does nothing without a selected row that is also in the discovered list.
            BasestationInfo bsi = SelectedBaseStation();
            if (bsi == null)
                return;
            string url;

            if (bsi.Variant == EslBaseStationVariant.BLE)
                url = "https://" + bsi.Name + ".local" + (bsi.Port == 443 ? "" : ":" + bsi.Port);
            else if (bsi.Variant == EslBaseStationVariant.EMULATOR)
                url = "https://" + bsi.IpAddress.ToString() + ":" + bsi.Port;
            else
                url = "http://" + bsi.IpAddress.ToString();

            try
            {
                // A Win32Exception with any error code other than the one tested below is
                // swallowed without a message.
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception win32Exception)
            {
                //if file was not found
                if (win32Exception.ErrorCode == -2147467259)
                    MessageBox.Show(win32Exception.Message, "Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }

        private void OnFormLoaded(object sender, EventArgs e)
        {
        }

        private void ReloadButton_Click(object sender, EventArgs e)
        {
            // Refreshes at once after resetting discovery, instead of waiting for the next tick.
            EBSDiscovery.Reset();
            UpdateList();
        }

        private void RedirectMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Each menu entry's text is the URL itself, so the clicked entry's text is opened
                // directly.
                string url = ((MenuItem)sender).Text;
                Process.Start(url);
            }
            catch (System.ComponentModel.Win32Exception win32Exception)
            {
                //if file was not found
                if (win32Exception.ErrorCode == -2147467259)
                    MessageBox.Show(win32Exception.Message, "Error");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }

        private void lvBaseStations_MouseClick(object sender, MouseEventArgs e)
        {
            // Only right-clicks build a menu, and only when they land on a row. Clicks on empty
            // space leave any earlier menu attached.
            if (e.Button == MouseButtons.Right)
            {
                ListViewItem item = lvBaseStations.GetItemAt(e.X, e.Y);
                if (item != null)
                {
                    if(RedirectContextMenu == null)
                    {
                        RedirectContextMenu = new ContextMenu();
                    }
                    // Clears the old entries, so the menu lists only the addresses of the current
                    // station.
                    RedirectContextMenu.MenuItems.Clear();


                    // The addresses come from the selected row, found through SelectedBaseStation,
                    // not from the item under the cursor.
                    BasestationInfo bsi = SelectedBaseStation();
                    if (bsi == null)
                        return;
                    string url = null;
                    string url1 = null;

                    if (bsi.Variant == EslBaseStationVariant.BLE)
                    {
                        // BLE stations get two entries, name.local and the IP. Both omit the port
                        // when it is 443 or EBSfinder.DiscoveryPort. Other variants get a single
                        // entry.
                        url1 = "https://" + bsi.Name + ".local" + (bsi.Port == 443 || bsi.Port == EBSfinder.EBSfinder.DiscoveryPort ? "" : ":" + bsi.Port);
                        url = "https://" + bsi.IpAddress.ToString() + (bsi.Port == 443 || bsi.Port == EBSfinder.EBSfinder.DiscoveryPort ? "" : ":" + bsi.Port);
                    }
                    else if (bsi.Variant == EslBaseStationVariant.EMULATOR)
                        url = "https://" + bsi.IpAddress.ToString() + ":" + bsi.Port;
                    else
                        url = "http://" + bsi.IpAddress.ToString();


                    if (url1 != null)
                    {
                        MenuItem mi = new MenuItem(url1, RedirectMenuItemClick);
                        RedirectContextMenu.MenuItems.Add(mi);
                    }
                    if (url != null)
                    {
                        MenuItem mi = new MenuItem(url, RedirectMenuItemClick);
                        RedirectContextMenu.MenuItems.Add(mi);
                    }

                   
                    // Attaches the rebuilt menu to the list view.
                    lvBaseStations.ContextMenu = RedirectContextMenu;
                }
            }
        }

        /// <summary>
        ///  Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that owns the components created with it in
            // InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///  InitializeComponent
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.scannerPort = new System.IO.Ports.SerialPort(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ReloadButton = new System.Windows.Forms.Button();
            this.lvBaseStations = new ListViewEx();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImage = global::EBSFinder.Properties.Resources.banner;
            this.pictureBox1.Location = new System.Drawing.Point(23, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(834, 61);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // ReloadButton
            // 
            this.ReloadButton.FlatAppearance.BorderSize = 0;
            this.ReloadButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.ReloadButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.ReloadButton.Image = ((System.Drawing.Image)(resources.GetObject("ReloadButton.Image")));
            this.ReloadButton.Location = new System.Drawing.Point(841, 38);
            this.ReloadButton.Name = "ReloadButton";
            this.ReloadButton.Size = new System.Drawing.Size(30, 30);
            this.ReloadButton.TabIndex = 18;
            this.toolTip1.SetToolTip(this.ReloadButton, "Refresh");
            this.ReloadButton.UseVisualStyleBackColor = true;
            this.ReloadButton.Click += new System.EventHandler(this.ReloadButton_Click);
            // 
            // lvBaseStations
            // 
            this.lvBaseStations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvBaseStations.CheckBoxes = true;
            this.lvBaseStations.Font = new System.Drawing.Font("Segoe UI", 8.5F);
            this.lvBaseStations.GridLines = true;
            this.lvBaseStations.HideSelection = false;
            this.lvBaseStations.Location = new System.Drawing.Point(8, 72);
            this.lvBaseStations.Name = "lvBaseStations";
            this.lvBaseStations.Size = new System.Drawing.Size(860, 263);
            this.lvBaseStations.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvBaseStations.TabIndex = 4;
            this.lvBaseStations.UseCompatibleStateImageBehavior = false;
            this.lvBaseStations.View = System.Windows.Forms.View.Details;
            this.lvBaseStations.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvBaseStations_ColumnClick);
            this.lvBaseStations.SelectedIndexChanged += new System.EventHandler(this.lvSelectedIndexChanged);
            this.lvBaseStations.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvBaseStations_MouseClick);
            this.lvBaseStations.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvBaseStations_DoubleMouseClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(880, 342);
            this.Controls.Add(this.ReloadButton);
            this.Controls.Add(this.lvBaseStations);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "EBSFinder";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
