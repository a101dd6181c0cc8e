/*
 * A details-view list control whose columns can be hidden and shown from a context menu that holds
 * one checked item per column. ColumnHeaderCollectionEx forwards each change to the control's own
 * column collection, and also keeps each column in a list sorted by ColumnID and its item in the
 * shared menu. Toggling a menu item hides a ColumnHeaderEx by setting its width to zero, and shows
 * it again by restoring the width it was created with. Right-clicking a row takes the column menu
 * off the control until the pointer leaves, and background erase messages are dropped to suit
 * double-buffered painting.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace Mivanix.EslControl
{
    public class ListViewEx : ListView
    {
        /// <summary>
        /// Hides the base Columns only for code holding a ListViewEx reference; through a plain
        /// ListView reference callers reach the base collection, which bypasses the menu and the ID
        /// list.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ColumnHeaderCollectionEx Columns { get; } = null;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ListViewEx()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            // The collection has to exist before the next line, which takes its menu as this
            // control's context menu.
            Columns = new ColumnHeaderCollectionEx(this);
            ContextMenu = Columns.ContextMenu;

            ContextMenu.Popup += new EventHandler(ContextMenuPopup);
            MouseClick += new MouseEventHandler(OnMouseClick);
            View = View.Details;
            MouseLeave += ListViewEx_MouseLeave;
        }

        private void ListViewEx_MouseLeave(object sender, EventArgs e)
        {
            ContextMenu = Columns.ContextMenu;
        }

        private void ContextMenuPopup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When a row is under a right-click the menu is cleared, keeping the column menu off rows;
        /// the MouseLeave handler puts it back.
        /// </summary>
        private void OnMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ListViewItem item = GetItemAt(e.X, e.Y);
                if (item != null)
                {
                    ContextMenu = null;
                }
            }
        }

        /// <summary>
        /// With all painting done in WM_PAINT into a double buffer, erasing the background first
        /// would only cause flicker.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            //Filter out the WM_ERASEBKGND message
            if (m.Msg != 0x14)
            {
                base.WndProc(ref m);
            }
        }
    }

    public class ColumnHeaderCollectionEx : ListView.ColumnHeaderCollection
    {
        /// <summary>
        /// Positions run in ascending ColumnID order, which is creation order rather than display
        /// order; an index out of range throws from the SortedList.
        /// </summary>
        new public ColumnHeaderEx this[int index]
        {
            get { return (ColumnHeaderEx)columnList.GetByIndex(index); }
        }
        /// <summary>
        /// Keyed by ColumnID, so it cannot hold two columns with the same ID.
        /// </summary>
        private readonly SortedList columnList = new SortedList();
        // The ListView's own columns, the ones it lays out and draws. Under Mono the base
        // collection keeps a list of its own, so every change goes to the owner's.
        private readonly ListView owner;

        /// <summary>
        /// Counts the owner's columns, which also includes any added through a plain ListView
        /// reference that the indexer cannot reach.
        /// </summary>
        new public int Count
        {
            get { return owner.Columns.Count; }
        }

        public override ColumnHeader this[string key]
        {
            get { return owner.Columns[key]; }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ContextMenu ContextMenu { get; } = null;


        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ColumnHeaderCollectionEx(ListView owner)
        : base(owner)
        {
            ContextMenu = new ContextMenu();
            this.owner = owner;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public override ColumnHeader Add(string text, int width, System.Windows.Forms.HorizontalAlignment textAlign)
        {
            ColumnHeaderEx column = new ColumnHeaderEx(text, width, textAlign);
            Add(column);

            return column;
        }

        /// <summary>
        /// The header passed in is not itself added: a new ColumnHeaderEx copies its text, width
        /// and alignment, and the result is that copy's index in the owner.
        /// </summary>
        public override int Add(ColumnHeader value)
        {
            return Add(new ColumnHeaderEx(value));
        }

        public int Add(ColumnHeaderEx column)
        {
            // owner is typed ListView, so this reaches the base collection rather than this class
            // and does not recurse.
            int result = owner.Columns.Add(column);
            // Adding the same ColumnHeaderEx twice throws here because of the duplicate ColumnID,
            // after the ListView has already accepted it.
            columnList.Add(column.ColumnID, column);
            ContextMenu.MenuItems.Add(column.ColumnMenuItem);
            return result;
        }

        public override void AddRange(ColumnHeader[] values)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                Add(new ColumnHeaderEx(values[i]));
            }
        }

        /// <summary>
        /// column must be a ColumnHeaderEx; the three removals keep the owner, the ID list and the
        /// menu in step.
        /// </summary>
        public void Remove(ColumnHeader column)
        {
            owner.Columns.Remove(column);
            columnList.Remove(((ColumnHeaderEx)column).ColumnID);
            ContextMenu.MenuItems.Remove(((ColumnHeaderEx)column).ColumnMenuItem);
        }

        public void RemoveAt(int index)
        {
            // index is a position in ColumnID order, looked up through the indexer above.
            ColumnHeader column = this[index];
            Remove(column);
        }
        
        public void Clear()
        {
            owner.Columns.Clear();
            columnList.Clear();
            ContextMenu.MenuItems.Clear();
        }

        /// <summary>
        /// Walks back through ColumnID order, skipping hidden columns: with IDs 3, 5 and 8 and
        /// column 5 hidden, asking for 8 returns 3. When nothing visible lies before the column, it
        /// returns null.
        /// </summary>
        private ColumnHeaderEx FindPreviousVisibleColumn(ColumnHeaderEx column)
        {
            int columnIndex = columnList.IndexOfKey(column.ColumnID);
            if (columnIndex > 0)
            {
                ColumnHeaderEx previousColumn = (ColumnHeaderEx)columnList.GetByIndex(columnIndex - 1);
                if (previousColumn != null && !previousColumn.Visible)
                    previousColumn = FindPreviousVisibleColumn(previousColumn);
                return previousColumn;
            }
            return null;
        }
    }
    [SuppressMessage("Microsoft.Design", "CA1015:MarkAssembliesWithClsCompliant"),
    SuppressMessage("Microsoft.Design", "CA1038:EnumeratorsShouldBeStronglyTyped")]
    public class ColumnHeaderEx : ColumnHeader
    {
        public delegate void MenuItemClickedDelegate(object sender);
        /// <summary>
        /// Shared by all ColumnHeaderEx instances; each new header takes the current value and
        /// increments it, so the first three get 0, 1 and 2. Setting it back can yield an ID
        /// already in use, which the collection's Add rejects.
        /// </summary>
        public static int AutoColumnID { get; set; } = 0;
        public int ColumnID { get; private set; } = 0;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public MenuItem ColumnMenuItem { get; private set; } = null;

        private bool ColumnVisible = true;
        /// <summary>
        /// Captured once at construction, so showing a column restores this width, not one set
        /// later.
        /// </summary>
        private int OriginalWidth = 0;

        public bool Visible
        {
            get { return ColumnVisible; }
            set { ShowColumn(value); }
        }

        /// <summary>
        /// Hides base Text so the menu item's caption follows the header; ColumnMenuItem does not
        /// exist yet during Initialize, which is why Initialize writes base.Text directly.
        /// </summary>
        new public string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                ColumnMenuItem.Text = value;
            }
        }

        /// <summary>
        /// Returns null when the header is in no list, and throws InvalidCastException when it sits
        /// in a plain ListView.
        /// </summary>
        new public ListViewEx ListView
        {
            get { return (ListViewEx)base.ListView; }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ColumnHeaderEx() { Initialize("", 0, HorizontalAlignment.Left); }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ColumnHeaderEx(string str, int width, HorizontalAlignment textAlign) { Initialize(str, width, textAlign); }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public ColumnHeaderEx(ColumnHeader column) { Initialize(column.Text, column.Width, column.TextAlign); }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private void Initialize(string str, int width, HorizontalAlignment textAlign)
        {
            base.Text = str;
            Width = width;
            TextAlign = textAlign;
            ColumnID = AutoColumnID++;
            OriginalWidth = Width;
            ColumnMenuItem = new MenuItem(Text, new EventHandler(MenuItemClick)) { Checked = true };
        }

        /// <summary>
        /// Returns early when the state is unchanged, so hiding twice does not lose OriginalWidth;
        /// the check mark and the width always change together.
        /// </summary>
        private void ShowColumn(bool visible)
        {
            if (ColumnVisible == visible)
                return;
            ColumnVisible = visible;
            ColumnMenuItem.Checked = visible;
            Width = visible ? OriginalWidth : 0;
        }

        private void MenuItemClick(object sender, System.EventArgs e)
        {
            // Checked mirrors visibility, so negating it toggles the column; subscribers then
            // receive the menu item, not the header, as sender.
            MenuItem item = (MenuItem)sender;
            ShowColumn(!item.Checked);

            MenuItemClickedEvent?.Invoke(sender);
        }

        public event MenuItemClickedDelegate MenuItemClickedEvent;
    }
}
