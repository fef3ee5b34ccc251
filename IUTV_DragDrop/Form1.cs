/*
 * A WinForms demo where nodes are dragged from an IntegralUI source tree into one of three
 * targets: a text box, a list view or a second tree. Combo boxes choose the drag mode, the source
 * selection mode, the visible target and the drop marker style. The source's ItemDrag handler
 * sends either the selected node or the selected-node collection, depending on its SelectionMode.
 * ProcessTargetDragOver accepts only that same payload type and picks Copy or Move. Each DragDrop
 * handler reads sourceTreeView.SelectionMode again to unpack the payload, and a Move takes the
 * nodes out of the source tree. Reset rebuilds the source and empties every target.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Collections;
using TreeNode = LidorSystems.IntegralUI.Lists.TreeNode;
using TreeNodeCollection = LidorSystems.IntegralUI.Lists.Collections.TreeNodeCollection;

namespace IUTV_DragDrop
{
	/// <summary>
	/// The only state shared between the drag start and the drop handlers is
	/// sourceTreeView.SelectionMode, so changing it mid-drag changes which payload type the targets
	/// look for.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Index 0 selects Predefined and any other index selects Custom, for both trees.
		/// </summary>
		private System.Windows.Forms.ComboBox ddMode;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Index 0 shows the text box, 1 the list view and 2 the target tree.
		/// </summary>
		private System.Windows.Forms.ComboBox ctrlTarget;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Stays disabled until ddMode picks Custom; its index maps to the source's SelectionMode.
		/// </summary>
		private System.Windows.Forms.ComboBox selMode;
		private System.Windows.Forms.Button btnReset;
		private LidorSystems.IntegralUI.Lists.TreeView targetTreeView;
		private System.Windows.Forms.TextBox targetTextBox;
		private LidorSystems.IntegralUI.Lists.TreeView sourceTreeView;
		private System.Windows.Forms.ListView targetListView;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Index 0 gives a Full drop marker and any other index gives Partial; it applies only to
		/// the target tree.
		/// </summary>
		private System.Windows.Forms.ComboBox cbMarker;

		private System.ComponentModel.IContainer components;

		public Form1()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.sourceTreeView = new LidorSystems.IntegralUI.Lists.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.ddMode = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ctrlTarget = new System.Windows.Forms.ComboBox();
			this.targetTreeView = new LidorSystems.IntegralUI.Lists.TreeView();
			this.label3 = new System.Windows.Forms.Label();
			this.selMode = new System.Windows.Forms.ComboBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.targetTextBox = new System.Windows.Forms.TextBox();
			this.targetListView = new System.Windows.Forms.ListView();
			this.label4 = new System.Windows.Forms.Label();
			this.cbMarker = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.sourceTreeView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.targetTreeView)).BeginInit();
			this.SuspendLayout();
			// 
			// sourceTreeView
			// 
			this.sourceTreeView.AllowDrag = true;
			this.sourceTreeView.Cursor = System.Windows.Forms.Cursors.Default;
			this.sourceTreeView.ImageIndex = 0;
			this.sourceTreeView.ImageList = this.imageList1;
			this.sourceTreeView.Location = new System.Drawing.Point(8, 56);
			this.sourceTreeView.Name = "sourceTreeView";
			TreeNode treeNode1 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode2 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode3 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode4 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode5 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode6 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode7 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode8 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode9 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode10 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode11 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode12 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode13 = new LidorSystems.IntegralUI.Lists.TreeNode();
			TreeNode treeNode14 = new LidorSystems.IntegralUI.Lists.TreeNode();
			treeNode1.Text = "Node 1";
			treeNode3.Text = "Node 21";
			treeNode5.Text = "Node 221";
			treeNode4.Nodes.AddRange(new object[] {
														treeNode5});
			treeNode4.Text = "Node 22";
			treeNode6.Text = "Node 23";
			treeNode2.Nodes.AddRange(new object[] {
														treeNode3,
														treeNode4,
														treeNode6});
			treeNode2.Text = "Node 2";
			treeNode8.Text = "Node 31";
			treeNode7.Nodes.AddRange(new object[] {
														treeNode8});
			treeNode7.Text = "Node 3";
			treeNode9.Text = "Node 4";
			treeNode11.Text = "Node 51";
			treeNode12.Text = "Node 52";
			treeNode10.Nodes.AddRange(new object[] {
														treeNode11,
														treeNode12});
			treeNode10.Selected = true;
			treeNode10.Text = "Node 5";
			treeNode13.Text = "Node 6";
			treeNode14.Text = "Node 7";
			this.sourceTreeView.Nodes.AddRange(new object[] {
																treeNode1,
																treeNode2,
																treeNode7,
																treeNode9,
																treeNode10,
																treeNode13,
																treeNode14});
			this.sourceTreeView.SelectedImageIndex = 1;
			this.sourceTreeView.Size = new System.Drawing.Size(228, 300);
			this.sourceTreeView.TabIndex = 0;
			this.sourceTreeView.Text = "treeView1";
			this.sourceTreeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.sourceTreeView_ItemDrag);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ddMode
			// 
			this.ddMode.Items.AddRange(new object[] {
														"Predefined",
														"Custom"});
			this.ddMode.Location = new System.Drawing.Point(108, 8);
			this.ddMode.Name = "ddMode";
			this.ddMode.Size = new System.Drawing.Size(92, 21);
			this.ddMode.TabIndex = 2;
			this.ddMode.Text = "Predefined";
			this.ddMode.SelectedIndexChanged += new System.EventHandler(this.ddMode_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(24, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(82, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "DragDropMode";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(268, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(79, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "Choose Target";
			// 
			// ctrlTarget
			// 
			this.ctrlTarget.Items.AddRange(new object[] {
														"TextBox",
														"ListView",
														"TreeView"});
			this.ctrlTarget.Location = new System.Drawing.Point(348, 8);
			this.ctrlTarget.Name = "ctrlTarget";
			this.ctrlTarget.Size = new System.Drawing.Size(112, 21);
			this.ctrlTarget.TabIndex = 4;
			this.ctrlTarget.Text = "TreeView";
			this.ctrlTarget.SelectedIndexChanged += new System.EventHandler(this.ctrlTarget_SelectedIndexChanged);
			// 
			// targetTreeView
			// 
			this.targetTreeView.AllowDrop = true;
			this.targetTreeView.Cursor = System.Windows.Forms.Cursors.Default;
			this.targetTreeView.ImageIndex = 0;
			this.targetTreeView.ImageList = this.imageList1;
			this.targetTreeView.Location = new System.Drawing.Point(252, 56);
			this.targetTreeView.Name = "targetTreeView";
			this.targetTreeView.SelectedImageIndex = 1;
			this.targetTreeView.Size = new System.Drawing.Size(232, 36);
			this.targetTreeView.TabIndex = 1;
			this.targetTreeView.Text = "treeView2";
			this.targetTreeView.DragOver += new System.Windows.Forms.DragEventHandler(this.targetTreeView_DragOver);
			this.targetTreeView.DragDrop += new System.Windows.Forms.DragEventHandler(this.targetTreeView_DragDrop);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(28, 36);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(79, 16);
			this.label3.TabIndex = 7;
			this.label3.Text = "SelectionMode";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// selMode
			// 
			this.selMode.Enabled = false;
			this.selMode.Items.AddRange(new object[] {
														 "None",
														 "One",
														 "MultiSimple",
														 "MultiExtended"});
			this.selMode.Location = new System.Drawing.Point(108, 32);
			this.selMode.Name = "selMode";
			this.selMode.Size = new System.Drawing.Size(92, 21);
			this.selMode.TabIndex = 6;
			this.selMode.Text = "One";
			this.selMode.SelectedIndexChanged += new System.EventHandler(this.selMode_SelectedIndexChanged);
			// 
			// btnReset
			// 
			this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReset.Location = new System.Drawing.Point(24, 364);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new System.Drawing.Size(60, 20);
			this.btnReset.TabIndex = 8;
			this.btnReset.Text = "Reset";
			this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
			// 
			// targetTextBox
			// 
			this.targetTextBox.AllowDrop = true;
			this.targetTextBox.Location = new System.Drawing.Point(252, 164);
			this.targetTextBox.Name = "targetTextBox";
			this.targetTextBox.Size = new System.Drawing.Size(228, 20);
			this.targetTextBox.TabIndex = 9;
			this.targetTextBox.Text = "";
			this.targetTextBox.DragOver += new System.Windows.Forms.DragEventHandler(this.targetTextBox_DragOver);
			this.targetTextBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.targetTextBox_DragDrop);
			// 
			// targetListView
			// 
			this.targetListView.AllowDrop = true;
			this.targetListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.targetListView.LargeImageList = this.imageList1;
			this.targetListView.Location = new System.Drawing.Point(252, 96);
			this.targetListView.Name = "targetListView";
			this.targetListView.Size = new System.Drawing.Size(228, 64);
			this.targetListView.SmallImageList = this.imageList1;
			this.targetListView.TabIndex = 10;
			this.targetListView.DragOver += new System.Windows.Forms.DragEventHandler(this.targetListView_DragOver);
			this.targetListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.targetListView_DragDrop);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(256, 36);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(89, 16);
			this.label4.TabIndex = 12;
			this.label4.Text = "DropMarkerType";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbMarker
			// 
			this.cbMarker.Items.AddRange(new object[] {
														  "Full",
														  "Partial"});
			this.cbMarker.Location = new System.Drawing.Point(348, 32);
			this.cbMarker.Name = "cbMarker";
			this.cbMarker.Size = new System.Drawing.Size(92, 21);
			this.cbMarker.TabIndex = 11;
			this.cbMarker.Text = "Full";
			this.cbMarker.SelectedIndexChanged += new System.EventHandler(this.cbMarker_SelectedIndexChanged);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(492, 390);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cbMarker);
			this.Controls.Add(this.targetListView);
			this.Controls.Add(this.targetTextBox);
			this.Controls.Add(this.btnReset);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.selMode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.ctrlTarget);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ddMode);
			this.Controls.Add(this.sourceTreeView);
			this.Controls.Add(this.targetTreeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IntegralUI TreeView - Drag Drop Demo";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.sourceTreeView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.targetTreeView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// DoDragDrop needs the UI thread to be a single-threaded apartment.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			System.Windows.Forms.Application.Run(new Form1());
		}

		/// <summary>
		/// Startup shows only the tree target, which matches the "TreeView" text that the designer
		/// gives ctrlTarget.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			InitSource();
			
			// The target tree is given the source's top and height, because the designer placed it
			// with a height of only 36.
			this.targetTreeView.Top = this.sourceTreeView.Top;
			this.targetTreeView.Height = this.sourceTreeView.Height;
			this.targetTreeView.Visible = true;

			// The other two targets start hidden; ctrlTarget_SelectionIndexChanged is the only
			// place that shows them again.
			this.targetTextBox.Visible = false;
			this.targetListView.Visible = false;
		}

		private void InitSource()
		{
			// SuspendUpdate and ResumeUpdate must stay paired. This is where the rebuild replaces
			// the nodes set up in the designer.
			sourceTreeView.SuspendUpdate();
			sourceTreeView.Nodes.Clear();
			
			int parentOffset = 3;
			TreeNode tempNode = null;
			
			// Builds seven top-level nodes, Node 0 to Node 6.
			for (int i = 0 ; i < 7 ; ++i)
			{
				tempNode = new TreeNode("Node " + i);
				// With an offset of 3, only Node 0, Node 3 and Node 6 get children.
				if (i % parentOffset == 0)
				{
					CreateChildNodes(tempNode, 0, i.ToString());
				}
				sourceTreeView.Nodes.Add(tempNode);
			}
			
			sourceTreeView.ResumeUpdate();
		}

		/// <summary>
		/// Each top node that gets children ends with six descendants: three at level 0, plus three
		/// under the middle child at level 1. The middle child of that second row gets a call at
		/// level 2, which returns at once.
		/// </summary>
		private void CreateChildNodes(TreeNode parentNode, int level, string prefix)
		{
			// At level 2 recursion stops, so a tree is at most three levels deep below each top
			// node.
			if (level == 2)
			{
				return;
			}

			int parentOffset = 2;
			TreeNode tempNode = null;

			for (int i = 0 ; i < 3; ++i)
			{
				tempNode = new TreeNode("Node " + prefix + i);
				// Only the middle child (i == 1) gets children. For example, Node 0 holds Node 00,
				// Node 01 and Node 02, and Node 01 holds Node 010 to Node 012.
				if (i % parentOffset == 1)
				{
					CreateChildNodes(tempNode, level + 1, prefix + i.ToString());
				}
				// A child is attached only after its own subtree is built, so each parent receives
				// complete branches.
				parentNode.Nodes.Add(tempNode);
			}
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
			// Reset rebuilds the source and clears all three targets, whichever one is visible.
			InitSource();
			targetListView.Items.Clear();
			targetTextBox.Text = "";
			// The tree target's clear is wrapped in SuspendUpdate/ResumeUpdate like the source
			// rebuild, and the two calls must stay paired.
			targetTreeView.SuspendUpdate();
			targetTreeView.Nodes.Clear();
			targetTreeView.ResumeUpdate();
		}

		/// <summary>
		/// Only index 0 means Predefined; index 1 and anything else, including -1, fall to Custom.
		/// </summary>
		private void ddMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (ddMode.SelectedIndex == 0)
			{
				sourceTreeView.DragDropMode = DragDropMode.Predefined;
			}
			else
			{
				sourceTreeView.DragDropMode = DragDropMode.Custom;
			}

			// The target tree mirrors the source mode, so its DragOver and DragDrop handlers act
			// only when both trees are Custom.
			targetTreeView.DragDropMode = sourceTreeView.DragDropMode;
			// Selection mode can be changed only in Custom mode.
			this.selMode.Enabled = (ddMode.SelectedIndex == 1);
		}

		/// <summary>
		/// Index 1 (One) has no case of its own and is handled by the default branch.
		/// </summary>
		private void selMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (selMode.SelectedIndex)
			{
				case 0:
					MessageBox.Show(this,
						"In this DEMO, it's not allowed a drag&drop operation when there is no selection.",
						"Selection Warning",
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning);
					// Setting the index raises SelectedIndexChanged again. That nested call
					// reaches the default branch and sets SelectionMode.One.
					this.selMode.SelectedIndex = 1;
					break;
				case 2:
					sourceTreeView.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
					break;
				case 3:
					sourceTreeView.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
					break;
				default:
					sourceTreeView.SelectionMode = System.Windows.Forms.SelectionMode.One;
					break;
			}
		}

		/// <summary>
		/// Only a left-button drag starts a drag-and-drop; other buttons start nothing.
		/// </summary>
		private void sourceTreeView_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				switch (this.sourceTreeView.SelectionMode)
				{
					case SelectionMode.MultiSimple:
					case SelectionMode.MultiExtended:
						// The payload type must match what ProcessTargetDragOver and the DragDrop
						// handlers check. A multi mode sends the collection and One sends a single
						// node. SelectionMode.None starts no drag at all.
						sourceTreeView.DoDragDrop(sourceTreeView.SelectedNodes, DragDropEffects.All);
						break;				
					case SelectionMode.One:
						sourceTreeView.DoDragDrop(sourceTreeView.SelectedNode, DragDropEffects.All);
						break;
				}
			}
		}

		/// <summary>
		/// Each case moves the chosen target to the source's top and height and hides the other
		/// two. An index outside 0–2 changes nothing.
		/// </summary>
		private void ctrlTarget_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (ctrlTarget.SelectedIndex)
			{
				case 0:
					// The drop marker style applies only to the target tree, so it is disabled for
					// the other targets.
					this.cbMarker.Enabled = false;
					this.targetTextBox.Top = this.sourceTreeView.Top;
					this.targetTextBox.Height = this.sourceTreeView.Height;
					
					this.targetTextBox.Visible = true;
					this.targetListView.Visible = false;
					this.targetTreeView.Visible = false;
					break;
				case 1:
					this.cbMarker.Enabled = false;
					this.targetListView.Top = this.sourceTreeView.Top;
					this.targetListView.Height = this.sourceTreeView.Height;

					this.targetListView.Visible = true;
					this.targetTextBox.Visible = false;
					this.targetTreeView.Visible = false;
					break;
				case 2:
					this.cbMarker.Enabled = true;
					this.targetTreeView.Top = this.sourceTreeView.Top;
					this.targetTreeView.Height = this.sourceTreeView.Height;
					
					this.targetTreeView.Visible = true;
					this.targetTextBox.Visible = false;
					this.targetListView.Visible = false;
					break;
			}
		}

		/// <summary>
		/// Any index other than 0, including -1, selects Partial.
		/// </summary>
		private void cbMarker_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = this.cbMarker.SelectedIndex;
			
			if (index == 0)
			{
				this.targetTreeView.DropMarkerType = DropMarkerType.Full;
			}
			else
			{
				this.targetTreeView.DropMarkerType = DropMarkerType.Partial;
			}
		}

		#region Target Drag Drop
		/// <summary>
		/// Shared by all three DragOver handlers; the tree target calls it only in Custom mode. It
		/// only sets e.Effect, and each DragDrop handler then reads that effect to decide between
		/// Copy and Move.
		/// </summary>
		private void ProcessTargetDragOver(DragEventArgs e)
		{
			// Stays false when SelectionMode is None, so that mode always gives
			// DragDropEffects.None.
			bool allowDrop = false;
			// Only data of the type sent for the source's current selection mode is accepted;
			// anything else gets DragDropEffects.None.
			switch (sourceTreeView.SelectionMode)
			{
				case SelectionMode.MultiSimple:
				case SelectionMode.MultiExtended:
					if (e.Data.GetDataPresent(typeof(TreeNodeCollection)))
					{
						allowDrop = true;
					}
					break;
				case SelectionMode.One:
					if (e.Data.GetDataPresent(typeof(TreeNode)))
					{
						allowDrop = true;
					}
					break;
			}
			
			if (allowDrop)
			{
				// Bit 8 of KeyState is the Ctrl key; Mono's drag events leave KeyState 0, so Ctrl is
				// also read from the keyboard. Ctrl gives Copy only if the source offered Copy; any
				// other drag is a Move.
				if ( ((e.KeyState & 8) == 8 || (Control.ModifierKeys & Keys.Control) == Keys.Control) && ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) )
				{
					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					e.Effect = DragDropEffects.Move;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		#endregion
		
		#region ListView
		private void targetListView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ProcessTargetDragOver(e);
		}

		private void targetListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// e.X and e.Y are screen coordinates, so they are converted before GetItemAt and the
			// bounds tests.
			Point targetPoint = targetListView.PointToClient(new Point(e.X, e.Y));
			// -1 means append at the end. It stays -1 when the drop point is not over any item.
			int targetPos = -1;

			switch (sourceTreeView.SelectionMode)
			{
				case SelectionMode.MultiSimple:
				case SelectionMode.MultiExtended:
					if (e.Data.GetDataPresent(typeof(TreeNodeCollection)))
					{
						TreeNodeCollection nodes = (TreeNodeCollection)e.Data.GetData(typeof(TreeNodeCollection));

						ListViewItem targetItem = targetListView.GetItemAt(targetPoint.X, targetPoint.Y);
						if (targetItem != null)
						{
							Rectangle itemBounds = targetItem.Bounds;
							// The upper half of the item inserts before it and the lower half
							// inserts after it. For example, with an item at Y=20 and height 16, a
							// Y of 28 or more inserts after.
							if (targetPoint.Y >= itemBounds.Y + itemBounds.Height / 2)
							{
								targetPos = targetItem.Index + 1;
							}
							else if (targetPoint.Y < itemBounds.Y + itemBounds.Height / 2)
							{
								targetPos = targetItem.Index;
							}
						}

						targetListView.BeginUpdate();

						// If the effect is neither Copy nor Move, nothing is added, but
						// BeginUpdate and EndUpdate still run as a pair.
						if (e.Effect == DragDropEffects.Copy)
						{
							foreach (TreeNode node in nodes)
							{
								if (targetPos >= 0)
								{
									// targetPos is incremented so that each dropped node lands
									// after the previous one and the order is kept.
									targetListView.Items.Insert(targetPos++, new ListViewItem(node.Text, 0));
								}
								else
								{
									targetListView.Items.Add(new ListViewItem(node.Text, 0));
								}
							}
						}
						else if (e.Effect == DragDropEffects.Move)
						{
							// The loop ends only because Remove takes nodes[0] out of the dragged
							// collection. If Remove stopped doing that, this would never end.
							while (nodes.Count > 0)
							{
								if (targetPos >= 0)
								{
									targetListView.Items.Insert(targetPos++, new ListViewItem(nodes[0].Text, 0));
								}
								else
								{
									targetListView.Items.Add(new ListViewItem(nodes[0].Text, 0));
								}
								nodes[0].Remove();
							}
						}
		
						targetListView.EndUpdate();
					}
					break;
				case SelectionMode.One:
					if (e.Data.GetDataPresent(typeof(TreeNode)))
					{
						TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));

						ListViewItem targetItem = targetListView.GetItemAt(targetPoint.X, targetPoint.Y);
						if (targetItem != null)
						{
							Rectangle itemBounds = targetItem.Bounds;
							// In single selection the left half of the item inserts before it and
							// the right half inserts after it.
							if (targetPoint.X < itemBounds.X + itemBounds.Width / 2)
							{
								targetPos = targetItem.Index;
							}
							else
							{
								targetPos = targetItem.Index + 1;
							}
						}

						targetListView.BeginUpdate();

						if (targetPos >= 0)
						{
							// Copy and Move insert the same item; the only difference is that Move
							// then removes the source node.
							targetListView.Items.Insert(targetPos, new ListViewItem(node.Text, 0));
						}
						else
						{
							targetListView.Items.Add(new ListViewItem(node.Text, 0));
						}
						if (e.Effect == DragDropEffects.Move)
						{
							node.Remove();
						}
		
						targetListView.EndUpdate();
					}
					break;
			}
			// Forces an immediate repaint of the list view after the drop.
			targetListView.Update();
		}
		#endregion

		#region TextBox
		private void targetTextBox_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ProcessTargetDragOver(e);
		}

		/// <summary>
		/// Dropped names are only appended, joined by ", ", and the drop position is ignored. For
		/// example, "Node 1" followed by a drop of Node 2 gives "Node 1, Node 2".
		/// </summary>
		private void targetTextBox_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			switch (sourceTreeView.SelectionMode)
			{
				case SelectionMode.MultiSimple:
				case SelectionMode.MultiExtended:
					if (e.Data.GetDataPresent(typeof(TreeNodeCollection)))
					{
						TreeNodeCollection nodes = (TreeNodeCollection)e.Data.GetData(typeof(TreeNodeCollection));

						if (e.Effect == DragDropEffects.Copy)
						{
							foreach (TreeNode node in nodes)
							{
								// No separator is added before the first name when the box is
								// empty.
								if (this.targetTextBox.Text != "")
								{
									this.targetTextBox.Text += ", ";
								}
								this.targetTextBox.Text += node.Text;
							}
						}
						else if(e.Effect == DragDropEffects.Move)
						{
							// Like the list view's Move loop, this ends only because Remove takes
							// nodes[0] out of the dragged collection.
							while (nodes.Count > 0)
							{
								if (this.targetTextBox.Text != "")
								{
									this.targetTextBox.Text += ", ";
								}
								this.targetTextBox.Text += nodes[0].Text;
								nodes[0].Remove();
							}
						}
					}
					break;
				case SelectionMode.One:
					if (e.Data.GetDataPresent(typeof(TreeNode)))
					{
						TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));

						// The separator goes in before the effect is checked, so the text only
						// gets a ", " when something is already there.
						if (targetTextBox.Text != "")
						{
							this.targetTextBox.Text += ", ";
						}

						if (e.Effect == DragDropEffects.Copy)
						{
							this.targetTextBox.Text += node.Text;
						}
						else if(e.Effect == DragDropEffects.Move)
						{
							this.targetTextBox.Text += node.Text;
							node.Remove();
						}
					}
					break;
			}
		}
		#endregion

		#region TreeView
		private void targetTreeView_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// In Predefined mode this handler leaves e unchanged.
			if (this.targetTreeView.DragDropMode == DragDropMode.Custom)
			{
				ProcessTargetDragOver(e);
			}
		}

		private void targetTreeView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// In Predefined mode this handler does nothing.
			if (this.targetTreeView.DragDropMode == DragDropMode.Custom)
			{
				// Converts screen coordinates to client coordinates, which GetNodeAt and
				// GetDropPos both use.
				Point targetPoint = targetTreeView.PointToClient(new Point(e.X, e.Y));

				switch (sourceTreeView.SelectionMode)
				{
					case SelectionMode.MultiSimple:
					case SelectionMode.MultiExtended:
						if (e.Data.GetDataPresent(typeof(TreeNodeCollection)))
						{
							TreeNodeCollection nodes = (TreeNodeCollection)e.Data.GetData(typeof(TreeNodeCollection));
							// A null targetNode means the drop landed on empty space, so the nodes
							// are appended at the root.
							TreeNode targetNode = targetTreeView.GetNodeAt(targetPoint);

							this.targetTreeView.SuspendUpdate();

							if (targetNode == null)
							{
								if (e.Effect == DragDropEffects.Copy)
								{
									foreach (TreeNode node in nodes)
									{
										// Cloning leaves the original in the source tree, which is
										// what makes this a copy.
										targetTreeView.Nodes.Add((TreeNode)node.Clone());
									}
								}
								else if (e.Effect == DragDropEffects.Move)
								{
									// This ends only because adding nodes[0] to the target tree
									// takes it out of the dragged collection. Nothing else shrinks
									// nodes here.
									while (nodes.Count > 0)
									{
										targetTreeView.Nodes.Add(nodes[0]);
									}
								}
							}
							else
							{								
								// A negative dropPos means drop onto targetNode as a child.
								// Otherwise it is an index into targetNode's sibling collection,
								// either its parent's nodes or the root nodes; it is incremented so
								// that the dropped nodes keep their order.
								int dropPos = targetTreeView.GetDropPos(targetNode, targetPoint);
								
								if (e.Effect == DragDropEffects.Copy)
								{
									foreach (TreeNode node in nodes)
									{
										if (dropPos >= 0)
										{
											if (targetNode.Parent != null)
											{
												targetNode.Parent.Nodes.Insert(dropPos++, (TreeNode)node.Clone());
											}
											else
											{
												targetTreeView.Nodes.Insert(dropPos++, (TreeNode)node.Clone());
											}
										}
										else
										{
											targetNode.Nodes.Add((TreeNode)node.Clone());
										}
									}
								}
								else if (e.Effect == DragDropEffects.Move)
								{
									// This ends only because inserting or adding nodes[0]
									// elsewhere takes it out of the dragged collection; dropPos++
									// keeps the order.
									while (nodes.Count > 0)
									{
										if (dropPos >= 0)
										{
											if (targetNode.Parent != null)
											{
												targetNode.Parent.Nodes.Insert(dropPos++, nodes[0]);
											}
											else
											{
												targetTreeView.Nodes.Insert(dropPos++, nodes[0]);
											}
										}
										else
										{
											targetNode.Nodes.Add(nodes[0]);
										}
									}
								}
							}
							
							this.targetTreeView.ResumeUpdate();
						}
						break;
					case SelectionMode.One:
						if (e.Data.GetDataPresent(typeof(TreeNode)))
						{
							TreeNode node = (TreeNode)e.Data.GetData(typeof(TreeNode));
							TreeNode targetNode = targetTreeView.GetNodeAt(targetPoint);

							// Pairs with the ResumeUpdate below; a throw in between would leave
							// the tree suspended.
							this.targetTreeView.SuspendUpdate();
							
							if (e.Effect == DragDropEffects.Copy)
							{
								// Cloning here lets Copy and Move share the insert code below.
								// Only Move detaches the original node from the source.
								node = (TreeNode)node.Clone();
							}

							if (targetNode == null)
							{
								// With no node under the drop point, the node is appended at the
								// root.
								targetTreeView.Nodes.Add(node);
							}
							else
							{
								// A negative value puts the node under targetNode as a child.
								// Otherwise it is an index into targetNode's sibling collection.
								int dropPos = targetTreeView.GetDropPos(targetNode, targetPoint);
								
								if (dropPos >= 0)
								{
									if (targetNode.Parent != null)
									{
										targetNode.Parent.Nodes.Insert(dropPos, node);
									}
									else
									{
										targetTreeView.Nodes.Insert(dropPos, node);
									}
								}
								else
								{
									targetNode.Nodes.Add(node);
								}
							}

							this.targetTreeView.ResumeUpdate();
						}
						break;
				}
			}
		}
		#endregion
	}
}
