/*
 * Drives the main window's file list by calling its private handlers on the UI thread, as clicks
 * and the refresh timer would. Each row's Tag holds an UploadInfo whose Title starts as the file
 * name without its extension. The helpers read those titles back as one comma-separated string,
 * with a star on each selected row. Selecting rows calls refreshTimer_Tick at once, so the text
 * boxes and buttons follow the new selection without waiting for the timer. Dialogs are answered
 * through Ui.Answer, queued before the handler that opens them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DVDVideoSoft.Utils.UploadTypes;
using FreeUploaderForFacebook;
using Xunit;

namespace Tests
{
    /// <summary>The file list, through Main as the program builds it.</summary>
    public class ListTests : IDisposable
    {
        private readonly Main main;
        private readonly ListView list;

        public ListTests()
        {
            main = Ui.ShowMain();
            // The list is a private field, reached by its name.
            list = (ListView)Ui.Get(main, "fileListView");
        }

        public void Dispose()
        {
            // Closing on the UI thread ends this window, so the next test starts with a new Main.
            Ui.Run(() => main.Close());
        }

        private void Add(params string[] paths)
        {
            // All paths go in within one UI call, so the list is complete before the next step
            // reads it.
            Ui.Run(() => { foreach (string path in paths) Ui.Call(main, "AddItemToList", path); });
        }

        private void Handle(string handler)
        {
            // Suits any handler that takes a sender and EventArgs, whether it belongs to a button
            // or a menu item.
            Ui.Run(() => Ui.Call(main, handler, main, EventArgs.Empty));
        }

        private void Select(params int[] rows)
        {
            // Rows not in the set are deselected, so Select() with no arguments clears the
            // selection.
            Ui.Run(() => { foreach (ListViewItem item in list.Items) item.Selected = rows.Contains(item.Index); Ui.Call(main, "refreshTimer_Tick", null, null); });
        }

        private string Rows()
        {
            // For example, rows one and two with only the second selected read "one,two*".
            return Ui.Run(() => string.Join(",", list.Items.Cast<ListViewItem>().Select(i => ((UploadInfo)i.Tag).Title + (i.Selected ? "*" : ""))));
        }

        private Control Control(string name)
        {
            return (Control)Ui.Get(main, name);
        }

        [Fact]
        public void AddTakesSeveralFilesFromTheDialogAndCancelAddsNothing()
        {
            string party = Ui.NewFile("party.mp4", 1);
            // Both paths are typed into the dialog at once, so one Open adds two rows in the given
            // order.
            Ui.Answer(dialog => Ui.ChooseFiles(dialog, Ui.NewFile("beach.jpg", 1), party));
            Handle("AddFiles");
            Assert.Equal("beach,party", Rows());
            // The row keeps the full chosen path, not just the title.
            Assert.Equal(party, Ui.Run(() => ((UploadInfo)list.Items[1].Tag).FileName));
            // Closing the dialog without choosing anything counts as a cancel.
            Ui.Answer(dialog => dialog.Close());
            Handle("AddFiles");
            Assert.Equal("beach,party", Rows());
        }

        [Fact]
        public void BoxesShowTheOneSelectedRowAndLeavingThemStoresTheText()
        {
            Add("/a/one.jpg", "/a/two.jpg");
            Select(1);
            Assert.Equal("two", Control("titleTextBox").Text);
            // The text is stored only when the changed handler runs, as it would on leaving the
            // box.
            Ui.Run(() => { Control("titleTextBox").Text = "Second"; Ui.Call(main, "OnTitleChanged", Control("titleTextBox"), EventArgs.Empty); });
            Ui.Run(() => { Control("descriptionTextBox").Text = "At noon"; Ui.Call(main, "OnDescriptionChanged", Control("descriptionTextBox"), EventArgs.Empty); });
            Select(0);
            Assert.Equal("one", Control("titleTextBox").Text);
            Select(1);
            Assert.Equal("Second", Control("titleTextBox").Text);
            Assert.Equal("At noon", Control("descriptionTextBox").Text);

            // With two rows selected, the title box is cleared and disabled, and text put into it
            // afterwards reaches neither row.
            Select(0, 1);
            Assert.Equal("", Control("titleTextBox").Text);
            Assert.False(Control("titleTextBox").Enabled);
            Ui.Run(() => { Control("titleTextBox").Text = "Lost"; Ui.Call(main, "OnTitleChanged", Control("titleTextBox"), EventArgs.Empty); });
            Assert.Equal("one*,Second*", Rows());
        }

        [Fact]
        public void RemoveTakesEverySelectedRowAndTheButtonsFollowTheSelection()
        {
            Add("/a/1.jpg", "/a/2.jpg", "/a/3.jpg", "/a/4.jpg");
            // With nothing selected, Remove is disabled.
            Select();
            Assert.False(Control("removeButton").Enabled);
            Select(0, 2);
            // A selection with a gap still enables moving both ways; the edges are checked in the
            // move test.
            Assert.True(Control("removeButton").Enabled && Control("moveUpButton").Enabled && Control("moveDownButton").Enabled);
            Handle("RemoveSelectedItems");
            // Rows 1 and 3 go, and row 4, which followed the last removed row, is selected
            // afterwards.
            Assert.Equal("2,4*", Rows());
            Handle("ClearList");
            Assert.Equal("", Rows());
            // An empty list leaves nothing to upload, so Upload is disabled.
            Assert.False(Control("uploadButton").Enabled);

            // From the button, as a click leaves the focus: the first of three rows goes and the last is focused.
            Add("/a/1.jpg", "/a/2.jpg", "/a/3.jpg");
            // Focusing the button first, as a click does, takes the focus off the list before the
            // removal.
            Ui.Run(() => Control("removeButton").Focus());
            Select(0);
            Handle("RemoveSelectedItems");
            Assert.Equal("2,3*", Rows());
            Assert.Same(Ui.Run(() => list.Items[1]), Ui.Run(() => list.FocusedItem));
        }

        [Fact]
        public void UpAndDownMoveTheSelectedRowsWithTheirTagsAndStopAtTheEdges()
        {
            Add("/a/1.jpg", "/a/2.jpg", "/a/3.jpg", "/a/4.jpg");
            Select(1, 2);
            // Rows 2 and 3 each move up past row 1: 1,2*,3*,4 becomes 2*,3*,1,4.
            Handle("MoveSelectedItemsUp");
            Assert.Equal("2*,3*,1,4", Rows());
            // A selected row is already at the top, so the whole move is refused and no row moves.
            Handle("MoveSelectedItemsUp");
            Assert.Equal("2*,3*,1,4", Rows());
            // A refused move leaves the list drawing: a row added next shows.
            Add("/a/5.jpg");
            // A nonzero height shows the list still draws rows after the refused move.
            Assert.True(Ui.Run(() => list.Items[4].Bounds.Height > 0));
            Handle("MoveSelectedItemsDown");
            // The menu item moves the rows just as the handler does: 2*,3*,1,4,5 passes through
            // 1,2*,3*,4,5 and 1,4,2*,3*,5 to reach the result checked next.
            Handle("moveDownMenuItem_Click");
            Handle("MoveSelectedItemsDown");
            Assert.Equal("1,4,5,2*,3*", Rows());
            // A selected row is now at the bottom, so moving down is refused.
            Handle("MoveSelectedItemsDown");
            Assert.Equal("1,4,5,2*,3*", Rows());
            Add("/a/6.jpg");
            Assert.True(Ui.Run(() => list.Items[5].Bounds.Height > 0));
        }

        [Fact]
        public void MenuItemsFollowTheListAndTheColumnNarrowsWhileTheListScrolls()
        {
            ToolStripItem remove = (ToolStripItem)Ui.Get(main, "removeMenuItem"), export = (ToolStripItem)Ui.Get(main, "exportMenuItem");
            int width = Ui.Run(() => list.Columns[0].Width);
            // The arguments match a menu-opening handler; with an empty list, Remove and Export
            // are disabled.
            Ui.Call(main, "UpdateMenuState", null, new CancelEventArgs());
            Assert.False(remove.Enabled || export.Enabled);
            // Forty rows are enough to make the list scroll.
            Add(Enumerable.Range(0, 40).Select(i => "/a/" + i + ".jpg").ToArray());
            Select(3);
            Ui.Run(() => Ui.Call(main, "UpdateMenuState", null, new CancelEventArgs()));
            Assert.True(remove.Enabled && export.Enabled && ((ToolStripItem)Ui.Get(main, "clearMenuItem")).Enabled);
            // While the list scrolls, the first column is 22 pixels narrower; clearing the list
            // gives the width back.
            Assert.Equal(width - 22, Ui.Run(() => list.Columns[0].Width));
            Handle("ClearList");
            Assert.Equal(width, Ui.Run(() => list.Columns[0].Width));
        }

        [Fact]
        public void ImportReplacesTheListUpToABlankLineAndCancelKeepsIt()
        {
            string file = Path.Combine(Ui.Profile, "list.txt");
            // The blank third line ends the list, so /b/z.jpg after it is never read.
            File.WriteAllText(file, "/b/x.jpg\n/b/y.mp4\n\n/b/z.jpg\n");
            Add("/a/old.jpg");
            Ui.Answer(dialog => dialog.Close());
            Handle("ImportListFromFile");
            // A cancelled import leaves the old rows in place.
            Assert.Equal("old", Rows());
            Ui.Answer(dialog => Ui.ChooseFiles(dialog, file));
            Handle("ImportListFromFile");
            // A completed import replaces the old row rather than adding to it.
            Assert.Equal("x,y", Rows());
        }

        [Fact]
        public void ExportWritesTheHiddenFormatOnceForEachRow()
        {
            // A new name on each run keeps a file from an earlier run from being read back.
            string file = Path.Combine(Ui.Profile, "export-" + Guid.NewGuid().ToString("N") + ".txt");
            Add("/a/1.jpg", "/a/2.jpg");
            Ui.Answer(dialog => Ui.ChooseFiles(dialog, file));
            Handle("ExportListToFile");
            // Two rows give the same four characters twice, one piece of text per row.
            Assert.Equal("25682568", File.ReadAllText(file));
        }
    }
}
