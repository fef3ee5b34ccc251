using System.Drawing;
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
			tree.ImageList = new ImageList();
			tree.SelectedNode = tree.Nodes[0];
			Rectangle row = RowOf(tree, tree.Nodes[0]);
			int y = row.Y + row.Height / 2;
			Point label = new Point(row.X + row.Width - 2, y), image = new Point(row.X - 8, y), right = new Point(250, y);
			ListItemHighlightType[] types = { ListItemHighlightType.None, ListItemHighlightType.TextOnly, ListItemHighlightType.Partial, ListItemHighlightType.Full };
			bool[,] expected = { { false, false, false }, { true, false, false }, { true, true, false }, { true, true, true } };
			for (int i = 0; i < types.Length; i++)
			{
				tree.ItemHighlightType = types[i];
				Point[] points = { label, image, right };
				for (int j = 0; j < points.Length; j++)
				{
					Assert.Equal(expected[i, j], PixelAt(tree, points[j].X, points[j].Y).ToArgb() == SystemColors.Highlight.ToArgb());
				}
			}
		}
	}
}
