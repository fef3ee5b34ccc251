using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using TreeNode = LidorSystems.IntegralUI.Lists.TreeNode;
using TreeView = LidorSystems.IntegralUI.Lists.TreeView;
using Xunit;
using static Ui;
using Form1 = IUTV_DragDrop.Form1;

public class DragDropFormTests
{
	static Form1 Open()
	{
		Form1 form = new Form1();
		form.Show();
		return form;
	}

	[Fact]
	public void StartRebuildsTheSourceBesideATargetTreeAsTall()
	{
		using (Form1 form = Open())
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			TreeView target = Get<TreeView>(form, "targetTreeView");
			Assert.Equal(new[] { "Node 0", "Node 1", "Node 2", "Node 3", "Node 4", "Node 5", "Node 6" }, Texts(source.Nodes));
			foreach (int i in new[] { 0, 3, 6 })
			{
				Assert.Equal(new[] { "Node " + i + "0", "Node " + i + "1", "Node " + i + "2" }, Texts(source.Nodes[i].Nodes));
				Assert.Equal(new[] { "Node " + i + "10", "Node " + i + "11", "Node " + i + "12" }, Texts(source.Nodes[i].Nodes[1].Nodes));
				Assert.Equal(0, source.Nodes[i].Nodes[0].Nodes.Count);
			}
			Assert.Equal(0, source.Nodes[1].Nodes.Count);
			Assert.True(target.Visible);
			Assert.Equal(source.Top, target.Top);
			Assert.Equal(source.Height, target.Height);
			Assert.False(Get<TextBox>(form, "targetTextBox").Visible);
			Assert.False(Get<ListView>(form, "targetListView").Visible);
		}
	}

	[Fact]
	public void BothTreesTakeTheModeAndOnlyCustomEnablesSelection()
	{
		using (Form1 form = Open())
		{
			ComboBox mode = Get<ComboBox>(form, "ddMode");
			mode.SelectedIndex = 1;
			Assert.Equal(DragDropMode.Custom, Get<TreeView>(form, "sourceTreeView").DragDropMode);
			Assert.Equal(DragDropMode.Custom, Get<TreeView>(form, "targetTreeView").DragDropMode);
			Assert.True(Get<ComboBox>(form, "selMode").Enabled);
			mode.SelectedIndex = 0;
			Assert.Equal(DragDropMode.Predefined, Get<TreeView>(form, "sourceTreeView").DragDropMode);
			Assert.Equal(DragDropMode.Predefined, Get<TreeView>(form, "targetTreeView").DragDropMode);
			Assert.False(Get<ComboBox>(form, "selMode").Enabled);
		}
	}

	[Fact]
	public void TheChosenTargetStandsAtTheSourcesTopAndHeight()
	{
		using (Form1 form = Open())
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			ComboBox choose = Get<ComboBox>(form, "ctrlTarget");
			Control[] targets = { Get<TextBox>(form, "targetTextBox"), Get<ListView>(form, "targetListView"), Get<TreeView>(form, "targetTreeView") };
			for (int i = 0; i < 3; i++)
			{
				choose.SelectedIndex = i;
				for (int j = 0; j < 3; j++)
				{
					Assert.Equal(i == j, targets[j].Visible);
				}
				Assert.Equal(source.Top, targets[i].Top);
				if (i > 0)
				{
					// A one-line text box keeps the height of its font, as in Windows Forms.
					Assert.Equal(source.Height, targets[i].Height);
				}
				Assert.Equal(i == 2, Get<ComboBox>(form, "cbMarker").Enabled);
			}
		}
	}

	[Fact]
	public void ResetRebuildsTheSourceAndEmptiesEveryTarget()
	{
		using (Form1 form = Open())
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			TreeView target = Get<TreeView>(form, "targetTreeView");
			target.Nodes.Add(source.Nodes[0]);
			source.Nodes[0].Remove();
			Get<TextBox>(form, "targetTextBox").Text = "Node 1";
			Get<ListView>(form, "targetListView").Items.Add("Node 1");
			Get<Button>(form, "btnReset").PerformClick();
			Assert.Equal(7, source.Nodes.Count);
			Assert.Equal("Node 0", source.Nodes[0].Text);
			Assert.Equal(0, target.Nodes.Count);
			Assert.Equal("", Get<TextBox>(form, "targetTextBox").Text);
			Assert.Empty(Get<ListView>(form, "targetListView").Items);
		}
	}

	[Fact]
	public void NoneWarnsAndFallsBackToOneTheOthersChangeClicks()
	{
		using (Form1 form = Open())
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			ComboBox selection = Get<ComboBox>(form, "selMode");
			Get<ComboBox>(form, "ddMode").SelectedIndex = 1;
			Assert.StartsWith("In this DEMO", MessageBoxText(() => selection.SelectedIndex = 0));
			Assert.Equal(1, selection.SelectedIndex);
			Assert.Equal(SelectionMode.One, source.SelectionMode);
			selection.SelectedIndex = 2;
			Click(source, source.Nodes[1]);
			Click(source, source.Nodes[2]);
			Assert.Equal(new[] { "Node 1", "Node 2" }, Texts(source.SelectedNodes));
			selection.SelectedIndex = 3;
			Click(source, source.Nodes[4]);
			Assert.Equal(new[] { "Node 4" }, Texts(source.SelectedNodes));
		}
	}

	/// <summary>
	/// Opens the form with the chosen target shown, in Custom mode with MultiSimple selection
	/// where multi is set.
	/// </summary>
	static Form1 Open(int target, bool multi)
	{
		Form1 form = Open();
		Get<ComboBox>(form, "ctrlTarget").SelectedIndex = target;
		if (multi)
		{
			Get<ComboBox>(form, "ddMode").SelectedIndex = 1;
			Get<ComboBox>(form, "selMode").SelectedIndex = 2;
		}
		return form;
	}

	[Fact]
	public void TheMarkerIsFullWidthOrAsWideAsTheLabel()
	{
		foreach (int marker in new[] { 0, 1 })
		{
			using (Form1 form = Open(2, false))
			{
				TreeView source = Get<TreeView>(form, "sourceTreeView");
				TreeView target = Get<TreeView>(form, "targetTreeView");
				target.Nodes.Add(new TreeNode("Node x"));
				Get<ComboBox>(form, "cbMarker").SelectedIndex = marker;
				Assert.Equal(marker == 0 ? DropMarkerType.Full : DropMarkerType.Partial, target.DropMarkerType);
				Rectangle row = RowOf(target, target.Nodes[0]);
				Point point = new Point(row.X, row.Bottom - 1);
				Call(target, "OnDragOver", new DragEventArgs(new DataObject(source.Nodes[0]), 0, target.PointToScreen(point).X, target.PointToScreen(point).Y, DragDropEffects.All, DragDropEffects.None));
				int highlight = SystemColors.Highlight.ToArgb();
				Assert.Equal(highlight, PixelAt(target, row.X + 4, row.Bottom - 1).ToArgb());
				Assert.Equal(marker == 0, PixelAt(target, target.ClientSize.Width - 4, row.Bottom - 1).ToArgb() == highlight);
			}
		}
	}

	[Fact]
	public void TheTextBoxAppendsTextsMovingOrCopying()
	{
		using (Form1 form = Open(0, false))
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			TextBox box = Get<TextBox>(form, "targetTextBox");
			Drop(box, source.Nodes[1], Point.Empty);
			Drop(box, source.Nodes[1], Point.Empty, true);
			Assert.Equal("Node 1, Node 2", box.Text);
			Assert.Equal("Node 2", source.Nodes[1].Text);
		}
		using (Form1 form = Open(0, true))
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			TextBox box = Get<TextBox>(form, "targetTextBox");
			source.Nodes[3].Selected = true;
			source.Nodes[5].Selected = true;
			Assert.Equal(DragDropEffects.Copy, Drop(box, source.SelectedNodes, Point.Empty, true));
			Assert.Equal(DragDropEffects.None, Drop(box, source.Nodes[0], Point.Empty));
			Drop(box, source.SelectedNodes, Point.Empty);
			Assert.Equal("Node 3, Node 5, Node 3, Node 5", box.Text);
			Assert.Equal(new[] { "Node 0", "Node 1", "Node 2", "Node 4", "Node 6" }, Texts(source.Nodes));
		}
	}

	[Fact]
	public void TheListInsertsBeforeOrAfterTheItemOrAppends()
	{
		using (Form1 form = Open(1, false))
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			ListView list = Get<ListView>(form, "targetListView");
			Drop(list, source.Nodes[1], new Point(list.Width - 8, list.Height - 8));
			Rectangle item = list.Items[0].Bounds;
			Drop(list, source.Nodes[1], new Point(item.X + 2, item.Y + 2), true);
			Assert.Equal(new[] { "Node 2", "Node 1" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal("Node 2", source.Nodes[1].Text);
		}
		using (Form1 form = Open(1, true))
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			ListView list = Get<ListView>(form, "targetListView");
			list.Items.Add("x");
			source.Nodes[3].Selected = true;
			source.Nodes[5].Selected = true;
			Rectangle item = list.Items[0].Bounds;
			Drop(list, source.SelectedNodes, new Point(item.X + 2, item.Y + 1));
			Assert.Equal(new[] { "Node 3", "Node 5", "x" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			Assert.Equal(5, source.Nodes.Count);
		}
	}

	/// <summary>
	/// Drops Node 1 and Node 2 (one by one, or as a multi selection) on the target tree: on empty
	/// space, then above, below and into the first of them.
	/// </summary>
	static void DropOnTargetTree(bool multi)
	{
		using (Form1 form = Open(2, multi))
		{
			TreeView source = Get<TreeView>(form, "sourceTreeView");
			TreeView target = Get<TreeView>(form, "targetTreeView");
			Func<object> payload = () => multi ? (object)source.SelectedNodes : source.SelectedNode;
			source.Nodes[1].Selected = true;
			source.Nodes[2].Selected = true;
			Drop(target, payload(), new Point(20, target.Height - 8), true);
			Assert.Equal(multi ? new[] { "Node 1", "Node 2" } : new[] { "Node 2" }, Texts(target.Nodes));
			Assert.Equal(7, source.Nodes.Count);
			Rectangle row = RowOf(target, target.Nodes[0]);
			Drop(target, payload(), new Point(row.X, row.Y + 1));
			Assert.Equal(multi ? new[] { "Node 1", "Node 2", "Node 1", "Node 2" } : new[] { "Node 2", "Node 2" }, Texts(target.Nodes));
			Assert.DoesNotContain("Node 2", Texts(source.Nodes));
			source.Nodes[0].Selected = true;
			Drop(target, payload(), new Point(row.X, row.Bottom - 1), true);
			Assert.Equal("Node 0", target.Nodes[1].Text);
			Drop(target, payload(), new Point(row.X, row.Y + row.Height / 2));
			Assert.Equal("Node 0", target.Nodes[0].Nodes[0].Text);
			Assert.DoesNotContain("Node 0", Texts(source.Nodes));
		}
	}

	[Fact]
	public void InCustomModeTheFormPlacesTheNodes()
	{
		DropOnTargetTree(true);
	}

	[Fact]
	public void InPredefinedModeTheTreePlacesTheNodes()
	{
		DropOnTargetTree(false);
	}
}
