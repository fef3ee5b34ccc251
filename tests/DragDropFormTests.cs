using System.Drawing;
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
	public void D1_StartRebuildsTheSourceBesideATargetTreeAsTall()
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
	public void D2_BothTreesTakeTheModeAndOnlyCustomEnablesSelection()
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
	public void D4_TheChosenTargetStandsAtTheSourcesTopAndHeight()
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
	public void D10_ResetRebuildsTheSourceAndEmptiesEveryTarget()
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
}
