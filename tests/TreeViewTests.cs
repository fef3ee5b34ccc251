/*
 * Tests the tree control on its own, without a form: what the highlight covers, how clicks select
 * in each selection mode, how the selection follows nodes that leave the tree, and where drops
 * land. Tree builds a 300 by 200 tree of top-level nodes. The tests then drive its protected
 * handlers and its private ClickNode through the Ui helpers.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using Xunit;
using static Ui;
using TreeNode = LidorSystems.IntegralUI.Lists.TreeNode;
using TreeView = LidorSystems.IntegralUI.Lists.TreeView;

/// <summary>
/// The rules of the tree control stand-in that the forms' jobs rest on.
/// </summary>
public class TreeViewTests
{
	static TreeView Tree(params string[] texts)
	{
		TreeView tree = new TreeView();
		// The fixed width keeps the point at x = 250 inside the control, so the bitmap can be
		// sampled there.
		tree.Size = new Size(300, 200);
		foreach (string text in texts)
		{
			tree.Nodes.Add(new TreeNode(text));
		}
		return tree;
	}

	[Fact]
	public void TheHighlightCoversWhatItsTypeSays()
	{
		using (TreeView tree = Tree("Node 0"))
		{
			// An image list reserves an image slot left of the label, which the point 8 pixels
			// left of the label probes.
			tree.ImageList = new ImageList();
			tree.SelectedNode = tree.Nodes[0];
			Rectangle row = RowOf(tree, tree.Nodes[0]);
			int y = row.Y + row.Height / 2;
			Point label = new Point(row.X + row.Width - 2, y), image = new Point(row.X - 8, y), right = new Point(250, y);
			ListItemHighlightType[] types = { ListItemHighlightType.None, ListItemHighlightType.TextOnly, ListItemHighlightType.Partial, ListItemHighlightType.Full };
			// Rows follow the types, and columns are label, image and right; each wider type also
			// covers what the narrower ones cover.
			bool[,] expected = { { false, false, false }, { true, false, false }, { true, true, false }, { true, true, true } };
			for (int i = 0; i < types.Length; i++)
			{
				tree.ItemHighlightType = types[i];
				Point[] points = { label, image, right };
				for (int j = 0; j < points.Length; j++)
				{
					// Compares ARGB values, because Color equality also compares the known-color
					// name that a pixel read back lacks.
					Assert.Equal(expected[i, j], PixelAt(tree, points[j].X, points[j].Y).ToArgb() == SystemColors.Highlight.ToArgb());
				}
			}
		}
	}

	static void ClickNode(TreeView tree, TreeNode node, Keys keys)
	{
		// Goes through ClickNode because a mouse press cannot carry the Control or Shift keys.
		Call(tree, "ClickNode", node, keys);
	}

	[Fact]
	public void ClicksSelectAsTheModeSays()
	{
		using (TreeView tree = Tree("0", "1", "2", "3"))
		{
			tree.SelectionMode = SelectionMode.None;
			Click(tree, tree.Nodes[0]);
			Assert.Null(tree.SelectedNode);
			tree.SelectionMode = SelectionMode.One;
			Click(tree, tree.Nodes[0]);
			Click(tree, tree.Nodes[1]);
			Assert.Equal(new[] { "1" }, Texts(tree.SelectedNodes));
			tree.SelectionMode = SelectionMode.MultiSimple;
			Click(tree, tree.Nodes[3]);
			Click(tree, tree.Nodes[1]);
			// The click on 3 adds it to the 1 kept from One mode, giving 1 and 3, and the click on
			// 1 toggles it off, leaving 3.
			Assert.Equal(new[] { "3" }, Texts(tree.SelectedNodes));
			tree.SelectionMode = SelectionMode.MultiExtended;
			ClickNode(tree, tree.Nodes[1], Keys.None);
			ClickNode(tree, tree.Nodes[3], Keys.Control);
			Assert.Equal(new[] { "1", "3" }, Texts(tree.SelectedNodes));
			ClickNode(tree, tree.Nodes[1], Keys.Control);
			Assert.Same(tree.Nodes[3], tree.SelectedNode);
			// Shift selects the range from the last clicked node 1 to 0 and replaces the rest,
			// with 1 first.
			ClickNode(tree, tree.Nodes[0], Keys.Shift);
			Assert.Equal(new[] { "1", "0" }, Texts(tree.SelectedNodes));
			// A press on a selected node keeps the multi selection until the release.
			Rectangle row = RowOf(tree, tree.Nodes[1]);
			Press(tree, "OnMouseDown", row.X + 2, row.Y + 2);
			Assert.Equal(2, tree.SelectedNodes.Count);
			Press(tree, "OnMouseUp", row.X + 2, row.Y + 2);
			Assert.Equal(new[] { "1" }, Texts(tree.SelectedNodes));
		}
	}

	[Fact]
	public void ANodeThatLeavesTheTreeLeavesTheSelectionWithItsDescendants()
	{
		using (TreeView tree = Tree("0", "1", "2"), other = Tree())
		{
			tree.SelectionMode = SelectionMode.MultiSimple;
			tree.Nodes[0].Nodes.Add(new TreeNode("00"));
			foreach (TreeNode node in new[] { tree.Nodes[0], tree.Nodes[0].Nodes[0], tree.Nodes[1], tree.Nodes[2] })
			{
				node.Selected = true;
			}
			TreeNode zero = tree.Nodes[0];
			// Removing 0 takes both 0 and its selected child 00 out of the selection.
			zero.Remove();
			Assert.Equal(new[] { "1", "2" }, Texts(tree.SelectedNodes));
			Assert.Null(zero.Parent);
			// Adding the node to another tree moves it out of this tree and out of this tree's
			// selection.
			other.Nodes.Add(tree.Nodes[0]);
			Assert.Equal(new[] { "2" }, Texts(tree.SelectedNodes));
			Assert.Equal(new[] { "2" }, Texts(tree.Nodes));
			tree.Nodes.Clear();
			Assert.Null(tree.SelectedNode);
		}
	}

	[Fact]
	public void TheDropPositionIsBeforeIntoOrAfterByTheQuarterOfTheRow()
	{
		using (TreeView tree = Tree("0", "1"))
		{
			Rectangle row = RowOf(tree, tree.Nodes[1]);
			// With a height of 20, the quarter is 5. Offsets 0 and 4 give 1 (before), offsets 6
			// and 14 give -1 (into), and offsets 16 and 19 give 2 (after); the exact boundaries
			// are not probed.
			int quarter = row.Height / 4;
			int[] ys = { row.Y, row.Y + quarter - 1, row.Y + quarter + 1, row.Bottom - quarter - 1, row.Bottom - quarter + 1, row.Bottom - 1 };
			// Each value is the returned position minus the expected one, so every value must be
			// 0.
			foreach (int pos in new[] { 1, 1, -1, -1, 2, 2 }.Zip(ys, (pos, y) => tree.GetDropPos(tree.Nodes[1], new Point(0, y)) - pos))
			{
				Assert.Equal(0, pos);
			}
		}
	}

	[Fact]
	public void APredefinedDropKeepsOrderAndNeverGoesIntoADraggedNode()
	{
		using (TreeView tree = Tree("0", "1", "2", "3"))
		{
			tree.AllowDrop = true;
			tree.Nodes[0].Nodes.Add(new TreeNode("00"));
			TreeNode child = tree.Nodes[0].Nodes[0];
			child.EnsureVisible();
			// Dropping node 0 onto its own child is refused with None, and nothing moves.
			Assert.Equal(DragDropEffects.None, Drop(tree, tree.Nodes[0], new Point(30, RowOf(tree, child).Y + 4)));
			tree.SelectionMode = SelectionMode.MultiSimple;
			tree.Nodes[0].Selected = true;
			tree.Nodes[1].Selected = true;
			Rectangle row = RowOf(tree, tree.Nodes[3]);
			// A drop at the top of 3's row puts 0 and 1 before it in their order, and 00 moves
			// along with 0.
			Assert.Equal(DragDropEffects.Move, Drop(tree, tree.SelectedNodes, new Point(30, row.Y + 1)));
			Assert.Equal(new[] { "2", "0", "1", "3" }, Texts(tree.Nodes));
			Assert.Equal(new[] { "00" }, Texts(tree.Nodes[1].Nodes));
		}
	}
}
