/*
 * Drives the explorer form through its menus and through its tree's mouse and key handlers,
 * against a folder tree built on disk for each test, and checks what the tree shows. The
 * constructor builds the folders and moves the current directory into them. Dispose moves back and
 * deletes them, so every test starts from the same files. Open shows a new form, Node finds a
 * top-level node by its text, Click fires a named menu item, and ClickAt presses inside a node's
 * row. These reach the form's private fields through the shared Ui helpers, and some tests lower
 * file rights through libc to make folders unreadable.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using Xunit;
using static Ui;
using Form1 = IUTV_Explorer.Form1;
using TreeNode = LidorSystems.IntegralUI.Lists.TreeNode;
using TreeView = LidorSystems.IntegralUI.Lists.TreeView;

/// <summary>
/// Each test runs in a new working folder whose "C:\Program Files" holds the folders a (with a
/// subfolder s, which holds the file y.txt, and a 2000-byte file x.txt) and b, and the file
/// readme.txt.
/// </summary>
public class ExplorerFormTests : IDisposable
{
	/// <summary>
	/// Saved so Dispose can restore the process-wide current directory, which the next test would
	/// otherwise inherit.
	/// </summary>
	readonly string home = Environment.CurrentDirectory;
	/// <summary>
	/// A random name under the temp folder gives each test instance a fresh tree. CreateDirectory
	/// below creates it along with the subfolders.
	/// </summary>
	readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public ExplorerFormTests()
	{
		// Where the backslash is not a path separator, Path.Combine keeps this name as one
		// relative folder under work. The form is then found to list it relative to the current
		// directory set below.
		string root = Path.Combine(work, "C:\\Program Files");
		Directory.CreateDirectory(Path.Combine(root, "a", "s"));
		Directory.CreateDirectory(Path.Combine(root, "b"));
		File.WriteAllBytes(Path.Combine(root, "a", "x.txt"), new byte[2000]);
		File.WriteAllText(Path.Combine(root, "a", "s", "y.txt"), "");
		File.WriteAllText(Path.Combine(root, "readme.txt"), "");
		// Set only after every file exists, because opening a form reads the folder at once.
		Environment.CurrentDirectory = work;
	}

	public void Dispose()
	{
		Environment.CurrentDirectory = home;
		Directory.Delete(work, true);
	}

	static Form1 Open()
	{
		Form1 form = new Form1();
		// The tree is filled while the form is shown, as the missing-root test shows, so Open
		// shows the form before returning it.
		form.Show();
		return form;
	}

	static TreeNode Node(TreeView tree, string text)
	{
		// Searches only the top level, and Single throws if no node or more than one node has the
		// text.
		return tree.Nodes.Cast<TreeNode>().Single(node => node.Text == text);
	}

	static void Click(Form1 form, string menu)
	{
		Get<MenuItem>(form, menu).PerformClick();
	}

	[Fact]
	public void StartListsFoldersThenFilesAndSelectsTheFirst()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			// Only the folders' place ahead of the files is checked, so their order among
			// themselves is sorted away.
			Assert.Equal(new[] { "a", "b" }, Texts(tree.Nodes).Take(2).OrderBy(text => text));
			Assert.Equal("readme.txt", tree.Nodes[2].Text);
			Assert.Equal(1, Node(tree, "a").StateImageIndex);
			// a has contents, so it gets a single "Empty" placeholder child that makes it
			// expandable; the empty b gets none.
			Assert.Equal(new[] { "Empty" }, Texts(Node(tree, "a").Nodes));
			Assert.Equal(0, Node(tree, "b").Nodes.Count);
			Assert.Equal(2, tree.Nodes[2].ImageIndex);
			Assert.Same(tree.Nodes[0], tree.SelectedNode);
		}
	}

	[Fact]
	public void WithoutTheRootTheErrorBoxShows()
	{
		// The root is removed before the form is built, so loading fails on Show.
		Directory.Delete(Path.Combine(work, "C:\\Program Files"), true);
		Form1 form = new Form1();
		// Show raises a modal box that would block; MessageBoxText reads the box's text and closes
		// it.
		Assert.Equal("The specified directory doesn't exist", MessageBoxText(form.Show));
		Assert.Equal(0, Get<TreeView>(form, "treeView1").Nodes.Count);
		form.Dispose();
	}

	[Fact]
	public void LookMenusMoveTheirChecksAndSetTheTree()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			Click(form, "mnuClassic");
			Assert.Equal(LidorSystems.IntegralUI.Style.VisualStyle.Classic, tree.VisualStyle);
			Assert.True(Get<MenuItem>(form, "mnuClassic").Checked);
			Assert.False(Get<MenuItem>(form, "mnuVista").Checked);
			Click(form, "mnuThemed");
			Assert.False(tree.UseTheme);
			Assert.False(Get<MenuItem>(form, "mnuThemed").Checked);
			// Parallel arrays: clicking the item at i must set the highlight type at i and leave
			// only that item of the four checked.
			string[] items = { "menuItem3", "menuItem7", "menuItem5", "menuItem8" };
			ListItemHighlightType[] types = { ListItemHighlightType.None, ListItemHighlightType.TextOnly, ListItemHighlightType.Partial, ListItemHighlightType.Full };
			for (int i = 0; i < items.Length; i++)
			{
				Click(form, items[i]);
				Assert.Equal(types[i], tree.ItemHighlightType);
				Assert.Equal(new[] { i == 0, i == 1, i == 2, i == 3 }, items.Select(item => Get<MenuItem>(form, item).Checked));
			}
		}
	}

	[Fact]
	public void FadingMenusMoveTheirChecksAndSetTheTree()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			Click(form, "mnuFadingOffice2007");
			Assert.Equal(FadingEffect.Office2007, tree.FadingEffect);
			Assert.False(Get<MenuItem>(form, "mnuFadingDefault").Checked);
			// menuItem21 sets VeryFast and menuItem18 sets Normal, and their checks move like
			// radio items.
			Click(form, "menuItem21");
			Assert.Equal(FadingSpeed.VeryFast, tree.FadingSpeed);
			Click(form, "menuItem18");
			Assert.Equal(FadingSpeed.Normal, tree.FadingSpeed);
			Assert.True(Get<MenuItem>(form, "menuItem18").Checked);
			Assert.False(Get<MenuItem>(form, "menuItem21").Checked);
		}
	}

	[Fact]
	public void ShowEncodingRebuildsTwoLineNodesAndTurnsBack()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			// The one-line row height, kept to prove that toggling back restores it.
			int oneLine = RowOf(tree, tree.Nodes[0]).Height;
			Click(form, "mnuEncoding");
			Assert.Same(Get<ImageList>(form, "largeImages"), tree.ImageList);
			Assert.Equal(new Padding(2, 4, 2, 4), tree.NodeFormatStyle.Padding);
			// a holds one folder, s, and one file, x.txt, which gives "Folders 1, Files 1".
			Assert.Equal(new[] { "a - File Folder", "Folders 1, Files 1" }, Node(tree, "a").Lines);
			Assert.Equal(new[] { "readme.txt - File", "0 KB" }, Node(tree, "readme.txt").Lines);
			// Each of the two lines takes the font height plus the 4 + 4 vertical padding. With a
			// font height of 15, the row is 2 * (15 + 8) = 46.
			Assert.Equal(2 * (tree.Font.Height + 8), RowOf(tree, tree.Nodes[0]).Height);
			Click(form, "mnuEncoding");
			Assert.Same(Get<ImageList>(form, "smallImages"), tree.ImageList);
			Assert.Null(Node(tree, "a").Content);
			Assert.Equal(oneLine, RowOf(tree, tree.Nodes[0]).Height);
		}
	}

	[Fact]
	public void ExitClosesTheWindow()
	{
		Form1 form = Open();
		Click(form, "mnuExit");
		// No using block here, because the exit item already disposes the form.
		Assert.True(form.IsDisposed);
	}

	/// <summary>
	/// A press and release at x in the node's row: 6 is the expand mark, 20 the check box.
	/// </summary>
	static void ClickAt(TreeView tree, TreeNode node, int x)
	{
		// 4 pixels below the row's top stays inside the row whatever its height.
		int y = RowOf(tree, node).Y + 4;
		Press(tree, "OnMouseDown", x, y);
		Press(tree, "OnMouseUp", x, y);
	}

	[Fact]
	public void OpeningLoadsTheFolderFromDiskAndClosingDropsIt()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			TreeNode a = Node(tree, "a");
			// x = 6 hits the expand mark, so this press opens a.
			ClickAt(tree, a, 6);
			Assert.Equal(new[] { "s", "x.txt" }, Texts(a.Nodes));
			// s holds y.txt, so it gets its own placeholder instead of being loaded.
			Assert.Equal(new[] { "Empty" }, Texts(a.Nodes[0].Nodes));
			// A point just below a's row finds the first child, so the children are laid out under
			// a.
			Assert.Same(a.Nodes[0], tree.GetNodeAt(new Point(0, RowOf(tree, a).Bottom + 1)));
			// This folder is added while a is open, so it appears only after a reload.
			Directory.CreateDirectory(Path.Combine(work, "C:\\Program Files", "a", "t"));
			// A second press closes a, and its loaded children are replaced by the placeholder
			// again.
			ClickAt(tree, a, 6);
			Assert.Equal(new[] { "Empty" }, Texts(a.Nodes));
			// A double-click on the label reopens a and reads the disk again, so t now appears;
			// the order is not asserted.
			Call(tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, RowOf(tree, a).X + 2, RowOf(tree, a).Y + 4, 0));
			Assert.Equal(new[] { "s", "t", "x.txt" }, Texts(a.Nodes).OrderBy(text => text));
		}
	}

	[DllImport("libc")]
	static extern int chmod(string path, int mode);

	[DllImport("libc")]
	static extern int setfsuid(int fsuid);

	/// <summary>
	/// Runs the action with the file rights of the user nobody (65534), so that a folder with
	/// mode 0 can't be read even when the tests run as root.
	/// </summary>
	static void AsNobody(Action action)
	{
		// setfsuid changes only the uid used for file rights, so root's override no longer
		// applies. The finally block restores 0 even if the action throws.
		setfsuid(65534);
		try
		{
			action();
		}
		finally
		{
			setfsuid(0);
		}
	}

	[Fact]
	public void FoldersThatCannotBeReadAreSkippedOrOpenEmpty()
	{
		string root = Path.Combine(work, "C:\\Program Files"), a = Path.Combine(root, "a");
		string c = Path.Combine(root, "c"), d = Path.Combine(root, "d");
		Directory.CreateDirectory(c);
		Directory.CreateDirectory(d);
		File.WriteAllText(Path.Combine(d, "z.txt"), "");
		// With mode 0, c cannot be listed by nobody, and the form leaves it out of the top level.
		chmod(c, 0);
		chmod(Path.Combine(a, "s"), 0);
		Form1 form = null;
		// The form is opened as nobody so that the root listing meets the unreadable c.
		AsNobody(() => form = Open());
		using (form)
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			Assert.Equal(new[] { "a", "b", "d", "readme.txt" }, Texts(tree.Nodes).OrderBy(text => text));
			TreeNode node = Node(tree, "a");
			// Opened as nobody, a leaves out the unreadable s and shows only x.txt.
			AsNobody(() => ClickAt(tree, node, 6));
			Assert.Equal(new[] { "x.txt" }, Texts(node.Nodes));
			// This press runs as root and closes a again.
			ClickAt(tree, node, 6);
			// 493 is octal 755, which restores the rights before a is deleted.
			chmod(Path.Combine(a, "s"), 493);
			Directory.Delete(a, true);
			// a no longer exists on disk, so opening it gives no children instead of an error.
			ClickAt(tree, node, 6);
			Assert.Empty(node.Nodes);
			node = Node(tree, "d");
			// d was listed while readable; it becomes unreadable only now, so opening it as nobody
			// yields nothing.
			chmod(d, 0);
			AsNobody(() => ClickAt(tree, node, 6));
			Assert.Empty(node.Nodes);
		}
		chmod(c, 493);
		chmod(d, 493);
	}

	[Fact]
	public void CheckBoxesTakeTwoOrThreeStates()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			TreeNode b = Node(tree, "b");
			// x = 20 is the check box, but before check boxes are enabled the press leaves the
			// state unchanged.
			ClickAt(tree, b, 20);
			Assert.Equal(CheckState.Unchecked, b.checkState);
			Click(form, "mnuCheckBoxes");
			// Clicks three times and records the state after each click.
			Func<CheckState[]> threeClicks = () => Enumerable.Range(0, 3).Select(i => { ClickAt(tree, b, 20); return b.checkState; }).ToArray();
			Assert.Equal(new[] { CheckState.Checked, CheckState.Unchecked, CheckState.Checked }, threeClicks());
			Click(form, "mnuThreeState");
			Assert.Equal(CheckMode.ThreeState, tree.CheckMode);
			// Three-state mode cycles from Checked to Indeterminate, then Unchecked, then Checked.
			Assert.Equal(new[] { CheckState.Indeterminate, CheckState.Unchecked, CheckState.Checked }, threeClicks());
		}
	}

	[Fact]
	public void LabelEditSetsTheTextOnEnterAndKeepsItOnEscape()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			TreeNode b = Node(tree, "b");
			tree.SelectedNode = b;
			Call(tree, "OnKeyDown", new KeyEventArgs(Keys.F2));
			// Without the edit menu item, F2 opens no text box.
			Assert.Empty(tree.Controls);
			Click(form, "mnuAllowEdit");
			foreach (Keys key in new[] { Keys.Enter, Keys.Escape })
			{
				Call(tree, "OnKeyDown", new KeyEventArgs(Keys.F2));
				TextBox box = tree.Controls.OfType<TextBox>().Single();
				Assert.Equal("b", box.Text);
				box.Text = "c";
				// Enter commits "c", while Escape discards it and keeps "b"; either key removes
				// the box.
				Call(box, "OnKeyDown", new KeyEventArgs(key));
				Assert.Empty(tree.Controls);
				Assert.Equal(key == Keys.Enter ? "c" : "b", b.Text);
				// Resets the text so the Escape pass starts from "b" too.
				b.Text = "b";
			}
		}
	}

	[Fact]
	public void ADraggedNodeMovesOrIsCopiedWhereItIsDropped()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			TreeNode a = Node(tree, "a"), b = Node(tree, "b");
			Click(form, "mnuDragDrop");
			Assert.True(tree.AllowDrag && tree.AllowDrop);
			Rectangle row = RowOf(tree, b);
			// Half the row's height is past the first quarter and before the last one, so a drops
			// into b.
			Drop(tree, a, new Point(row.X, row.Y + row.Height / 2));
			Assert.Same(b, a.Parent);
			// Dropping below the last row with Ctrl adds a copy of a at the end of the top level,
			// while the original stays in b.
			Drop(tree, a, new Point(row.X, tree.Height - 4), true);
			Assert.Equal(new[] { "b", "readme.txt", "a" }, Texts(tree.Nodes));
			Assert.Same(b, a.Parent);
		}
	}

	[Fact]
	public void SelectionCheckChecksEverySelectedNode()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			Click(form, "mnuCheckBoxes");
			Click(form, "menuItem10");
			// Together with the first node, this selection lets the next check reach two nodes.
			tree.Nodes[1].Selected = true;
			Click(form, "mnuAllowSelCheck");
			Assert.True(tree.AllowSelectionCheck);
			// With selection check on, checking the first node checks every selected node, here
			// the first two, and leaves readme.txt unchecked.
			ClickAt(tree, tree.Nodes[0], 20);
			Assert.Equal(new[] { CheckState.Checked, CheckState.Checked, CheckState.Unchecked }, tree.Nodes.Cast<TreeNode>().Select(node => node.checkState).ToArray());
			Click(form, "mnuAllowSelCheck");
			// With it off, the click toggles only the first node back; the second node stays
			// checked.
			ClickAt(tree, tree.Nodes[0], 20);
			Assert.Equal(new[] { CheckState.Unchecked, CheckState.Checked, CheckState.Unchecked }, tree.Nodes.Cast<TreeNode>().Select(node => node.checkState).ToArray());
		}
	}

	[Fact]
	public void SelectionModesAndSelectAll()
	{
		using (Form1 form = Open())
		{
			TreeView tree = Get<TreeView>(form, "treeView1");
			MenuItem selectAll = Get<MenuItem>(form, "mnuSelectAll");
			Click(form, "menuItem6");
			Assert.Equal(SelectionMode.None, tree.SelectionMode);
			Assert.False(selectAll.Enabled);
			// In None mode, clicking readme.txt does not move the selection from the first node.
			Ui.Click(tree, tree.Nodes[2]);
			Assert.Same(tree.Nodes[0], tree.SelectedNode);
			Click(form, "menuItem12");
			Assert.Equal(SelectionMode.MultiExtended, tree.SelectionMode);
			Assert.True(selectAll.Enabled);
			selectAll.PerformClick();
			// The four nodes are a, its placeholder child, b and readme.txt, so select all also
			// reaches the child of the closed a.
			Assert.Equal(4, tree.SelectedNodes.Count);
			Assert.True(Node(tree, "a").Nodes[0].Selected && tree.Nodes[2].Selected);
		}
	}
}
