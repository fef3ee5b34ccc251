/*
 * A window that browses the folders and files under C:\Program Files in a tree view, loading each
 * folder's children only when it is expanded. Every folder node with contents gets one placeholder
 * child so the control draws an expand mark. BeforeExpand swaps that placeholder for real child
 * nodes, and AfterCollapse drops them and puts the placeholder back. Menu handlers mirror their
 * own Checked state onto control options. Radio-style submenus map the clicked item's Index to a
 * setting. The "Show Encoding" toggle changes images and padding, then rebuilds the whole tree,
 * because node markup is built only when a node is created.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Style;
using LidorSystems.IntegralUI.Style;
using System.Text;
using System.Drawing.Imaging;

namespace IUTV_Explorer
{
	/// <summary>
	/// IntegralUI TreeView example
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		#region Windows Form Data

		private LidorSystems.IntegralUI.Lists.TreeView treeView1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem mnuVisualStyle;
		private System.Windows.Forms.MenuItem mnuClassic;
		private System.Windows.Forms.MenuItem mnuXP;
		private System.Windows.Forms.MenuItem mnuVista;
		private System.Windows.Forms.MenuItem mnuThemed;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuDragDrop;
		private System.Windows.Forms.ImageList smallImages;
		private System.Windows.Forms.ImageList treeNodeImages;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem mnuFading;
		private System.Windows.Forms.MenuItem mnuFadingDefault;
		private System.Windows.Forms.MenuItem mnuFadingOffice2007;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem mnuSelection;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem mnuSelectAll;
		private System.Windows.Forms.ImageList stateImages;
		private System.Windows.Forms.MenuItem mnuCheckBoxes;
		private System.Windows.Forms.MenuItem menuItem31;
		/// <summary>
		/// Its Checked state is the flag read by InitializeTreeView and both Load methods to decide
		/// whether each new node gets formatted Content markup.
		/// </summary>
		private System.Windows.Forms.MenuItem mnuEncoding;
		private System.Windows.Forms.MenuItem mnuAppearance;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.ImageList largeImages;
		private System.Windows.Forms.MenuItem mnuAllowSelCheck;
		private System.Windows.Forms.MenuItem mnuAllowEdit;
		private System.Windows.Forms.MenuItem mnuThreeState;
		/// <summary>
		/// Holds the image lists and main menu created with it, so disposing it releases them along
		/// with the form.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion Windows Form Data

		#region Constructor / Destructor

		/// <summary>
		/// The default constructor
		/// </summary>
		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose; a finalizer call passes
			// false and skips them.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion Constructor / Destructor

		#region IUTV Specific Methods

		/// <summary>
		/// Gets an attributre string from the specified attributes.
		/// </summary>
		/// <returns>The attribute string</returns>
		private String GetAttributeString(System.IO.FileAttributes attributes)
		{
			string strAttribute = "";
			if ((attributes & System.IO.FileAttributes.ReadOnly) > 0)
			{
				strAttribute += "R";
			}
			if ((attributes & System.IO.FileAttributes.System) > 0)
			{
				strAttribute += "S";
			}
			if ((attributes & System.IO.FileAttributes.Hidden) > 0)
			{
				strAttribute += "H";
			}
			if ((attributes & System.IO.FileAttributes.Archive) > 0)
			{
				strAttribute += "A";
			}
			if ((attributes & System.IO.FileAttributes.Compressed) > 0)
			{
				strAttribute += "C";
			}
			return strAttribute;
		}

		/// <summary>
		/// Gets the size of the specified file.
		/// </summary>
		/// <param name="fi">The file info object</param>
		/// <returns>The size in KB</returns>
		private int GetFileSize(System.IO.FileInfo fi)
		{
			int size = (int)(fi.Length/ 1024);
			if ((fi.Length %1024) != 0)
			{
				size += 1;
			}
			return size;
		}

		/// <summary>
		/// Gets the correct state image index based on the specified attributes.
		/// </summary>
		/// <param name="attributes">The file attributes</param>
		/// <returns>The index to the correct image</returns>
		private int GetStateImageIndex(System.IO.FileAttributes attributes)
		{
			// The switch compares the whole attribute value, not single bits, so any extra flag
			// falls to default. For example, Directory gives 1 and ReadOnly|Directory gives 2, but
			// Directory|NotContentIndexed gives -1.
			switch (attributes)
			{
				case System.IO.FileAttributes.Archive:
					return 0;
				case System.IO.FileAttributes.Directory:
					return 1;
				case System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.Directory:
					return 2;
				case System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System | System.IO.FileAttributes.Directory:
					return 4;
				case System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.Hidden | System.IO.FileAttributes.Directory:
					return 5;
				case System.IO.FileAttributes.Hidden | System.IO.FileAttributes.Directory:
				case System.IO.FileAttributes.System | System.IO.FileAttributes.Directory:
				case System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.System | System.IO.FileAttributes.Directory:
					return -1;
				default:
					return -1;
			}

		}

		#endregion IUTV Specific Methods

		#region Main

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread for things such as
		/// drag-drop, which this form can turn on.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		#endregion Main

		#region Events

		/// <summary>
		/// Population waits for Load, so the BeforeExpand and AfterCollapse handlers wired in
		/// InitializeComponent are already attached when nodes appear.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Initialize the TreeView with data
			InitializeTreeView();
		}

		/// <summary>
		/// The menu item's Checked flag is the only stored copy of this option: it is flipped first
		/// and then copied to the control.
		/// </summary>
		private void mnuCheckBoxes_Click(object sender, System.EventArgs e)
		{
			// Check mode state changed, update the tag
			mnuCheckBoxes.Checked = !mnuCheckBoxes.Checked;
			
			// Apply changes
			treeView1.CheckBoxes = mnuCheckBoxes.Checked;
			
		}

		/// <summary>
		/// Checked selects ThreeState and unchecked selects DoubleState; the control is never left
		/// in any other mode from here.
		/// </summary>
		private void mnuThreeState_Click(object sender, System.EventArgs e)
		{
			// Check mode state changed, update the tag
			mnuThreeState.Checked = !mnuThreeState.Checked;
			
			// Apply changes
			if (mnuThreeState.Checked == true)
			{
				treeView1.CheckMode = LidorSystems.IntegralUI.CheckMode.ThreeState;
			}
			else
			{
				treeView1.CheckMode = LidorSystems.IntegralUI.CheckMode.DoubleState;
			}
		}

		/// <summary>
		/// The mapping depends on the item order set in the designer: index 0 None, 1 TextOnly, 3
		/// Full. Index 2 ("Partial") reaches the default. Reordering the submenu changes which
		/// style each entry applies.
		/// </summary>
		private void mnuHighlight_Click(object sender, System.EventArgs e)
		{
			if (sender is MenuItem)
			{
				MenuItem mi = (MenuItem) sender;
				
				// Apply rendering change
				switch (mi.Index)
				{
					case (0):
						// None
						treeView1.ItemHighlightType = LidorSystems.IntegralUI.Lists.ListItemHighlightType.None;
						break;
					case (1):
						// TextOnly
						treeView1.ItemHighlightType = LidorSystems.IntegralUI.Lists.ListItemHighlightType.TextOnly;
						break;
					case (3):
						// Full
						treeView1.ItemHighlightType = LidorSystems.IntegralUI.Lists.ListItemHighlightType.Full;
						break;
					default:
						// Partial
						treeView1.ItemHighlightType = LidorSystems.IntegralUI.Lists.ListItemHighlightType.Partial;
						break;
				}

				// Uncheck all items
				for (int index = 0; index < mi.Parent.MenuItems.Count;index++)
				{
					mi.Parent.MenuItems[index].Checked = false;
				}
				// Check this item
				mi.Checked = true;
			}
		}

		/// <summary>
		/// Index 0 gives Classic and 1 gives XP; index 2 ("Vista") and any later item fall to
		/// Vista.
		/// </summary>
		private void OnVisualStyleClick(object sender, System.EventArgs e)
		{
			if (sender is MenuItem)
			{
				// Get a reference to the MenuItem that was clicked
				MenuItem mi = (MenuItem) sender;

				// Apply Visual Style
				switch (mi.Index)
				{
					case (0):
						// Classic
						this.treeView1.VisualStyle = LidorSystems.IntegralUI.Style.VisualStyle.Classic;
						break;
					case (1):
						// XP
						this.treeView1.VisualStyle = LidorSystems.IntegralUI.Style.VisualStyle.XP;
						break;
					default:
						// Vista
						this.treeView1.VisualStyle = LidorSystems.IntegralUI.Style.VisualStyle.Vista;
						break;
				}

				// Uncheck all items
				for (int index = 0; index < mi.Parent.MenuItems.Count;index++)
				{
					mi.Parent.MenuItems[index].Checked = false;
				}
				// Check this item
				mi.Checked = true;
			}
		}

		private void mnuThemed_Click(object sender, System.EventArgs e)
		{
			// State changed, update the tag
			this.mnuThemed.Checked = !this.mnuThemed.Checked;
			
			// Apply changes
			this.treeView1.UseTheme = this.mnuThemed.Checked;
		}

		private void mnuAllowEdit_Click(object sender, System.EventArgs e)
		{
			// State changed, update the tag
			this.mnuAllowEdit.Checked = !this.mnuAllowEdit.Checked;
			
			// Apply changes
			this.treeView1.LabelEdit = this.mnuAllowEdit.Checked;
			
		}

		/// <summary>
		/// A single menu flag drives both AllowDrag and AllowDrop, so nodes can only be dragged
		/// when they can also be dropped within the control.
		/// </summary>
		private void mnuDragDrop_Click(object sender, System.EventArgs e)
		{
			// State changed, update the tag
			this.mnuDragDrop.Checked = !this.mnuDragDrop.Checked;
			
			// Apply changes
			this.treeView1.AllowDrag = this.mnuDragDrop.Checked;
			this.treeView1.AllowDrop = this.mnuDragDrop.Checked;
		}

		private void mnuAllowSelCheck_Click(object sender, System.EventArgs e)
		{
			// State changed, update the tag
			this.mnuAllowSelCheck.Checked = !this.mnuAllowSelCheck.Checked;
			
			// Apply changes
			this.treeView1.AllowSelectionCheck = this.mnuAllowSelCheck.Checked;
		}

		/// <summary>
		/// Index 1 ("One") falls to the default case. Select All is enabled only for the two
		/// multi-selection modes, matching its disabled start state in the designer, where "One" is
		/// checked.
		/// </summary>
		private void mnuSelectionClick(object sender, System.EventArgs e)
		{
			if (sender is MenuItem)
			{
				// Get a reference to the MenuItem that was clicked
				MenuItem mi = (MenuItem) sender;

				// Uncheck all items
				for (int index = 0; index < mi.Parent.MenuItems.Count;index++)
				{
					mi.Parent.MenuItems[index].Checked = false;
				}

				// Check this item
				mi.Checked = true;

				// Apply Selection state
				SelectionMode selection = SelectionMode.One;
				switch (mi.Index)
				{
					case (0):
						selection = SelectionMode.None;
						this.mnuSelectAll.Enabled = false;
						break;
					case (2):
						selection = SelectionMode.MultiSimple;
						this.mnuSelectAll.Enabled = true;
						break;
					case (3):
						selection = SelectionMode.MultiExtended;
						this.mnuSelectAll.Enabled = true;
						break;

					default:
						selection = SelectionMode.One;
						this.mnuSelectAll.Enabled = false;
						break;
				}
				this.treeView1.SelectionMode = selection;
			}
		}

		/// <summary>
		/// Suspending paint around the walk avoids a redraw per node. Only nodes already in the
		/// tree are reached. Beneath a collapsed folder, its placeholder child is the node that
		/// gets selected.
		/// </summary>
		private void mnuSelectAll_Click(object sender, System.EventArgs e)
		{
			// Disable update for the control to speed the updating procedure
			this.treeView1.SuspendPaint();
			
			// Select all items going recursive into each node
			foreach (LidorSystems.IntegralUI.Lists.TreeNode node in this.treeView1.Nodes)
			{
				 SelectAllNodes(node);
			}
			
			// Resume update for the control
			this.treeView1.ResumePaint();
		}

		/// <summary>
		/// Depth-first, parent before children; recursion depth equals the depth of the loaded
		/// tree.
		/// </summary>
		private void SelectAllNodes(LidorSystems.IntegralUI.Lists.TreeNode parentNode)
		{
			// Select the node
			parentNode.Selected = true;

			// Go recursive throught the nodes
			foreach (LidorSystems.IntegralUI.Lists.TreeNode node in parentNode.Nodes)
			{
				 SelectAllNodes(node);
			}
		}

		/// <summary>
		/// Index 0 picks Default, and any other index picks Office2007.
		/// </summary>
		private void mnuFadingEffectClick(object sender, System.EventArgs e)
		{
			if (sender is MenuItem)
			{
				// Get a reference to the MenuItem that was clicked
				MenuItem mi = (MenuItem) sender;

				// Uncheck all items
				for (int index = 0; index < mi.Parent.MenuItems.Count;index++)
				{
					mi.Parent.MenuItems[index].Checked = false;
				}

				// Check this item
				mi.Checked = true;

				// Apply fading element
				if (mi.Index == 0)
				{
					// Default
					this.treeView1.FadingEffect = LidorSystems.IntegralUI.FadingEffect.Default;
				}
				else
				{
					// Office 2007
					this.treeView1.FadingEffect = LidorSystems.IntegralUI.FadingEffect.Office2007;
				}
			}
		}

		private void mnuFadingSpeedClick(object sender, System.EventArgs e)
		{
			if (sender is MenuItem)
			{
				// Get a reference to the MenuItem that was clicked
				MenuItem mi = (MenuItem) sender;

				// Uncheck all items
				for (int index = 0; index < mi.Parent.MenuItems.Count;index++)
				{
					mi.Parent.MenuItems[index].Checked = false;
				}

				// Check this item
				mi.Checked = true;

				// Apply fading element
				LidorSystems.IntegralUI.FadingSpeed speed = LidorSystems.IntegralUI.FadingSpeed.Normal;
				switch (mi.Index)
				{
					case (0):
						speed = LidorSystems.IntegralUI.FadingSpeed.VerySlow;
						break;
					case (1):
						speed = LidorSystems.IntegralUI.FadingSpeed.Slow;
						break;
					case (3):
						speed = LidorSystems.IntegralUI.FadingSpeed.Fast;
						break;
					case (4):
						speed = LidorSystems.IntegralUI.FadingSpeed.VeryFast;
						break;
				}
				this.treeView1.FadingSpeed = speed;
			}
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Closing the form passed to Application.Run ends the message loop and the program.
			this.Close();
		}

		private void mnuEncoding_Click(object sender, System.EventArgs e)
		{
			// The flag must be flipped before rebuilding, because InitializeTreeView reads it
			// through the Load methods. The rebuild clears all nodes, so expanded folders and the
			// selection are lost.
			this.mnuEncoding.Checked = !this.mnuEncoding.Checked;
			
			// Disable paint procedures
			this.treeView1.SuspendUpdate();

			// Update the images and style appropriate for the node state
			if (this.mnuEncoding.Checked == true)
			{
				// Use the large images for nodes & populate with content
				this.treeView1.ImageList = this.largeImages;
				// Taller vertical padding of 4 leaves room for the large images and the
				// two-paragraph Content. The off branch restores the designer's 2,1,2,1.
				this.treeView1.NodeFormatStyle.Padding = new System.Windows.Forms.Padding(2, 4, 2, 4);
				this.treeView1.NodeFormatStyle.TextRendering = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}
			else
			{
				// Use the small images for nodes & remove content
				this.treeView1.ImageList = this.smallImages;
				this.treeView1.NodeFormatStyle.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
				this.treeView1.NodeFormatStyle.TextRendering = System.Drawing.Text.TextRenderingHint.SystemDefault;
			}

			// Redraw all content
			InitializeTreeView();

			// Update with the new changes
			this.treeView1.ResumeUpdate();
		}

		#endregion Events

		#region Initialization

		/// <summary>
		/// Initializes the control
		/// </summary>
		private void InitializeTreeView()
		{
			// The root path is fixed. When it is missing, a message box is shown and the current
			// nodes are left untouched.
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo("C:\\Program Files");
			
			if ((di != null) & di.Exists)
			{
				// The control is empty at start up so gain a little 
				// speed by disabling temporary the paint procedures
				this.treeView1.SuspendUpdate();

				// Make sure the nodes collection is empty to avoid duplication
				this.treeView1.Nodes.Clear();

				// Add the folders from C:\Program Files
				foreach (System.IO.DirectoryInfo tempDi in di.GetDirectories())
				{
					// It would throw an exception if tried to access "System Volume Information" 
					// folder, so simply skip it
					if (tempDi.Name != "System Volume Information")
					{
						// A null parent makes the Load methods add the node at the top level of
						// the control.
						LoadDirectoryInTreeView(null, tempDi);
					}
				}

				// Add the files from C:\Program Files
				foreach (System.IO.FileInfo fi in di.GetFiles())
				{
					LoadFileInTreeView(null, fi);
				}

				// Resume update for the control
				this.treeView1.ResumeUpdate();

				// Select first item
				if (this.treeView1.Nodes.Count > 0)
				{
					// Runs after ResumeUpdate, so EnsureVisible scrolls using the finished layout.
					this.treeView1.SelectedNode = this.treeView1.Nodes[0];
					this.treeView1.SelectedNode.EnsureVisible();
				}
			}
			else
			{
				MessageBox.Show("The specified directory doesn't exist",
								"IntegralUI Lists Demo",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Loads the specified directory into the treeview
		/// </summary>
		/// <param name="parentNode">The parent node reference</param>
		/// <param name="di">The directory info object</param>
		private void LoadDirectoryInTreeView(LidorSystems.IntegralUI.Lists.TreeNode parentNode, System.IO.DirectoryInfo di)
		{
			// Create a new node
			LidorSystems.IntegralUI.Lists.TreeNode node = new LidorSystems.IntegralUI.Lists.TreeNode(di.Name);
			
			// Set the directory object as tag for the node
			node.Tag = di;

			// Set the checkbox visible
			node.CheckBoxVisible = true;

			// Set the state images index, based on the attributes
			node.StateImageIndex = this.GetStateImageIndex(di.Attributes);
			// Every read of the folder's contents is inside the try. If access is refused, the
			// method returns before the add step, so the folder never appears in the tree.
			try
			{
				if (this.mnuEncoding.Checked == true)
				{
					// With encoding on, the folder is listed three times: once for subfolders,
					// once for files and once for the placeholder test. For a folder with 3
					// subfolders and 5 files, the second paragraph reads "Folders 3, Files 5".
					node.Content = @"<div><p><b><font color=""#006E12"">" + di.Name + @"</font></b> - ";
					node.Content += @"<font color=""#0066CC"">File Folder</font></p>";
					node.Content += @"<p style=""textcolor:Gray"">Folders <font color=""Black"">" + di.GetDirectories().Length.ToString() + "</font>, ";
					node.Content += @"Files <font color=""Black"">" + di.GetFiles().Length.ToString() + @"</font></p></div>";
				}
				// Add a dummy node, if the directory contains other directories or files
				// to force the expand mark (+) to be added
				if (di.GetFileSystemInfos().Length > 0)
				{
					node.Nodes.Add(new LidorSystems.IntegralUI.Lists.TreeNode("Empty"));
				}
			}
			catch (System.UnauthorizedAccessException)
			{
				// A folder the user may not read is skipped, as "System Volume Information" is
				return;
			}

			// Add the new node to the treeview or any parent node
			if (parentNode != null)
			{
				parentNode.Nodes.Add(node);
			}
			else
			{
				this.treeView1.Nodes.Add(node);
			}
		}
		
		/// <summary>
		/// Loads the specified file into the treeview
		/// </summary>
		/// <param name="parentNode">The parent node reference</param>
		/// <param name="fi">The file info object</param>
		private void LoadFileInTreeView(LidorSystems.IntegralUI.Lists.TreeNode parentNode, System.IO.FileInfo fi)
		{
			// Create a new node
			LidorSystems.IntegralUI.Lists.TreeNode node = new LidorSystems.IntegralUI.Lists.TreeNode(fi.Name);

			// Set the file object as tag for the node
			node.Tag = fi;

			// Set the checkbox visible
			node.CheckBoxVisible = true;

			// Set the normal images index
			node.ImageIndex = 2;
			node.SelectedImageIndex = 2;

			// Get the state image index, based on the attributes
			node.StateImageIndex = this.GetStateImageIndex(fi.Attributes);

			//
			// Update the node depending on its state
			//
			if (this.mnuEncoding.Checked == true)
			{
				// The size comes from GetFileSize, which rounds up: 1500 bytes is 1 KB with 476
				// left over, so it shows "2 KB", while an empty file shows "0 KB".
				node.Content = @"<div><p fontsize=""10""><font color=""#E17600"">" + fi.Name + "</font> - ";
				node.Content += @"<font color=""#0066CC"">File</font></p>";
				node.Content += @"<p style=""textcolor:Gray"">" + GetFileSize(fi).ToString() + " KB</p></div>";
			}

			// Add the new node to the treeview or any parent node
			if (parentNode != null)
			{
				parentNode.Nodes.Add(node);
			}
			else
			{
				this.treeView1.Nodes.Add(node);
			}
		}

		#endregion Initialization

		#region TreeView Events

		/// <summary>
		/// Children are re-read from disk on each expand, so the view reflects the folder as it is
		/// at that moment.
		/// </summary>
		private void treeView1_BeforeExpand(object sender, LidorSystems.IntegralUI.ObjectCancelEventArgs e)
		{
			if (e.Object is LidorSystems.IntegralUI.Lists.TreeNode)
			{
				// Temporarily disable paint to speed the load procedure
				this.treeView1.SuspendUpdate();

				// Remove the dummy node
				LidorSystems.IntegralUI.Lists.TreeNode node = (LidorSystems.IntegralUI.Lists.TreeNode) e.Object;
				// The placeholder is removed first, so a failure below leaves the node with no
				// children rather than with the "Empty" node.
				node.Nodes.Clear();

				try
				{
					// Only folder nodes carry a DirectoryInfo tag. File nodes never get a
					// placeholder, so they show no expand mark.
					if (node.Tag is System.IO.DirectoryInfo)
					{
						System.IO.DirectoryInfo di = (System.IO.DirectoryInfo) node.Tag;
						// Subfolders are added before files, giving the same folder-first order as
						// the root.
						foreach (System.IO.DirectoryInfo tempDi in di.GetDirectories())
						{
							LoadDirectoryInTreeView(node, tempDi);
						}

						// Add the files from the directory
						foreach (System.IO.FileInfo fi in di.GetFiles())
						{
							LoadFileInTreeView(node, fi);
						}
					}
				}
				catch (System.UnauthorizedAccessException)
				{
					// A folder the user may not read opens empty
				}
				catch (System.IO.DirectoryNotFoundException)
				{
					// So does a folder deleted since it was listed
				}

				// Resume paint to show the new information
				this.treeView1.ResumeUpdate();
			}
		}

		/// <summary>
		/// Dropping the loaded children frees them and makes the next expand reload them. The
		/// placeholder is re-added unconditionally, so every collapsed node keeps its expand mark.
		/// </summary>
		private void treeView1_AfterCollapse(object sender, LidorSystems.IntegralUI.ObjectEventArgs e)
		{
			if (e.Object is LidorSystems.IntegralUI.Lists.TreeNode)
			{
				// Temporarily disable paint to speed the load procedure
				this.treeView1.SuspendUpdate();

				// Clear all the child nodes
				LidorSystems.IntegralUI.Lists.TreeNode node = (LidorSystems.IntegralUI.Lists.TreeNode) e.Object;
				node.Nodes.Clear();

				// Add the dummy node
				node.Nodes.Add(new LidorSystems.IntegralUI.Lists.TreeNode("Empty"));

				// Resume paint to show the new information
				this.treeView1.ResumeUpdate();
			}
		}
		
		#endregion TreeView Events

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			LidorSystems.IntegralUI.Lists.Style.ListItemFormatStyle listItemFormatStyle1 = new LidorSystems.IntegralUI.Lists.Style.ListItemFormatStyle();
			LidorSystems.IntegralUI.Style.WatermarkImage watermarkImage1 = new LidorSystems.IntegralUI.Style.WatermarkImage();
			this.smallImages = new System.Windows.Forms.ImageList(this.components);
			this.stateImages = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.mnuAppearance = new System.Windows.Forms.MenuItem();
			this.mnuCheckBoxes = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.mnuVisualStyle = new System.Windows.Forms.MenuItem();
			this.mnuClassic = new System.Windows.Forms.MenuItem();
			this.mnuXP = new System.Windows.Forms.MenuItem();
			this.mnuVista = new System.Windows.Forms.MenuItem();
			this.mnuThemed = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuAllowEdit = new System.Windows.Forms.MenuItem();
			this.mnuDragDrop = new System.Windows.Forms.MenuItem();
			this.menuItem31 = new System.Windows.Forms.MenuItem();
			this.mnuAllowSelCheck = new System.Windows.Forms.MenuItem();
			this.mnuSelection = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.mnuSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.mnuFading = new System.Windows.Forms.MenuItem();
			this.mnuFadingDefault = new System.Windows.Forms.MenuItem();
			this.mnuFadingOffice2007 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.mnuEncoding = new System.Windows.Forms.MenuItem();
			this.treeNodeImages = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.largeImages = new System.Windows.Forms.ImageList(this.components);
			this.treeView1 = new LidorSystems.IntegralUI.Lists.TreeView();
			this.mnuThreeState = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.treeView1)).BeginInit();
			this.SuspendLayout();
			// 
			// smallImages
			// 
			this.smallImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImages.ImageStream")));
			this.smallImages.TransparentColor = System.Drawing.Color.Transparent;
			this.smallImages.Images.SetKeyName(0, "");
			this.smallImages.Images.SetKeyName(1, "");
			this.smallImages.Images.SetKeyName(2, "");
			this.smallImages.Images.SetKeyName(3, "");
			this.smallImages.Images.SetKeyName(4, "");
			this.smallImages.Images.SetKeyName(5, "");
			// 
			// stateImages
			// 
			this.stateImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("stateImages.ImageStream")));
			this.stateImages.TransparentColor = System.Drawing.Color.Transparent;
			this.stateImages.Images.SetKeyName(0, "");
			this.stateImages.Images.SetKeyName(1, "");
			this.stateImages.Images.SetKeyName(2, "");
			this.stateImages.Images.SetKeyName(3, "");
			this.stateImages.Images.SetKeyName(4, "");
			this.stateImages.Images.SetKeyName(5, "");
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem1,
			this.mnuAppearance,
			this.menuItem4,
			this.menuItem13,
			this.menuItem23});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuExit});
			this.menuItem1.Text = "File";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 0;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuAppearance
			// 
			this.mnuAppearance.Index = 1;
			this.mnuAppearance.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuCheckBoxes,
			this.mnuThreeState,
			this.menuItem15,
			this.mnuVisualStyle,
			this.mnuThemed,
			this.menuItem2});
			this.mnuAppearance.Text = "Appearance";
			// 
			// mnuCheckBoxes
			// 
			this.mnuCheckBoxes.Index = 0;
			this.mnuCheckBoxes.Text = "Check boxes";
			this.mnuCheckBoxes.Click += new System.EventHandler(this.mnuCheckBoxes_Click);
			// 
			// menuItem15
			// 
			this.menuItem15.Index = 2;
			this.menuItem15.Text = "-";
			// 
			// mnuVisualStyle
			// 
			this.mnuVisualStyle.Index = 3;
			this.mnuVisualStyle.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuClassic,
			this.mnuXP,
			this.mnuVista});
			this.mnuVisualStyle.Text = "Visual Style";
			// 
			// mnuClassic
			// 
			this.mnuClassic.Index = 0;
			this.mnuClassic.Text = "Classic";
			this.mnuClassic.Click += new System.EventHandler(this.OnVisualStyleClick);
			// 
			// mnuXP
			// 
			this.mnuXP.Index = 1;
			this.mnuXP.Text = "XP";
			this.mnuXP.Click += new System.EventHandler(this.OnVisualStyleClick);
			// 
			// mnuVista
			// 
			this.mnuVista.Checked = true;
			this.mnuVista.Index = 2;
			this.mnuVista.Text = "Vista";
			this.mnuVista.Click += new System.EventHandler(this.OnVisualStyleClick);
			// 
			// mnuThemed
			// 
			this.mnuThemed.Checked = true;
			this.mnuThemed.Index = 4;
			this.mnuThemed.Text = "Themed";
			this.mnuThemed.Click += new System.EventHandler(this.mnuThemed_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem3,
			this.menuItem7,
			this.menuItem5,
			this.menuItem8});
			this.menuItem2.Text = "HighlightType";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 0;
			this.menuItem3.RadioCheck = true;
			this.menuItem3.Text = "None";
			this.menuItem3.Click += new System.EventHandler(this.mnuHighlight_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			this.menuItem7.RadioCheck = true;
			this.menuItem7.Text = "TextOnly";
			this.menuItem7.Click += new System.EventHandler(this.mnuHighlight_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Checked = true;
			this.menuItem5.Index = 2;
			this.menuItem5.RadioCheck = true;
			this.menuItem5.Text = "Partial";
			this.menuItem5.Click += new System.EventHandler(this.mnuHighlight_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 3;
			this.menuItem8.RadioCheck = true;
			this.menuItem8.Text = "Full";
			this.menuItem8.Click += new System.EventHandler(this.mnuHighlight_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuAllowEdit,
			this.mnuDragDrop,
			this.menuItem31,
			this.mnuAllowSelCheck,
			this.mnuSelection,
			this.mnuSelectAll});
			this.menuItem4.Text = "Behavior";
			// 
			// mnuAllowEdit
			// 
			this.mnuAllowEdit.Index = 0;
			this.mnuAllowEdit.Text = "Allow Label Edit";
			this.mnuAllowEdit.Click += new System.EventHandler(this.mnuAllowEdit_Click);
			// 
			// mnuDragDrop
			// 
			this.mnuDragDrop.Index = 1;
			this.mnuDragDrop.Text = "Allow Drag-Drop";
			this.mnuDragDrop.Click += new System.EventHandler(this.mnuDragDrop_Click);
			// 
			// menuItem31
			// 
			this.menuItem31.Index = 2;
			this.menuItem31.Text = "-";
			// 
			// mnuAllowSelCheck
			// 
			this.mnuAllowSelCheck.Index = 3;
			this.mnuAllowSelCheck.Text = "Allow Selection Check";
			this.mnuAllowSelCheck.Click += new System.EventHandler(this.mnuAllowSelCheck_Click);
			// 
			// mnuSelection
			// 
			this.mnuSelection.Index = 4;
			this.mnuSelection.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem6,
			this.menuItem9,
			this.menuItem10,
			this.menuItem12});
			this.mnuSelection.Text = "Selection";
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 0;
			this.menuItem6.RadioCheck = true;
			this.menuItem6.Text = "None";
			this.menuItem6.Click += new System.EventHandler(this.mnuSelectionClick);
			// 
			// menuItem9
			// 
			this.menuItem9.Checked = true;
			this.menuItem9.Index = 1;
			this.menuItem9.RadioCheck = true;
			this.menuItem9.Text = "One";
			this.menuItem9.Click += new System.EventHandler(this.mnuSelectionClick);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 2;
			this.menuItem10.RadioCheck = true;
			this.menuItem10.Text = "Multi Simple";
			this.menuItem10.Click += new System.EventHandler(this.mnuSelectionClick);
			// 
			// menuItem12
			// 
			this.menuItem12.Index = 3;
			this.menuItem12.RadioCheck = true;
			this.menuItem12.Text = "Multi Extended";
			this.menuItem12.Click += new System.EventHandler(this.mnuSelectionClick);
			// 
			// mnuSelectAll
			// 
			this.mnuSelectAll.Enabled = false;
			this.mnuSelectAll.Index = 5;
			this.mnuSelectAll.Text = "Select All";
			this.mnuSelectAll.Click += new System.EventHandler(this.mnuSelectAll_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 3;
			this.menuItem13.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuFading,
			this.menuItem14});
			this.menuItem13.Text = "Fading";
			// 
			// mnuFading
			// 
			this.mnuFading.Index = 0;
			this.mnuFading.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuFadingDefault,
			this.mnuFadingOffice2007});
			this.mnuFading.Text = "Effect";
			// 
			// mnuFadingDefault
			// 
			this.mnuFadingDefault.Checked = true;
			this.mnuFadingDefault.Index = 0;
			this.mnuFadingDefault.RadioCheck = true;
			this.mnuFadingDefault.Text = "Default";
			this.mnuFadingDefault.Click += new System.EventHandler(this.mnuFadingEffectClick);
			// 
			// mnuFadingOffice2007
			// 
			this.mnuFadingOffice2007.Index = 1;
			this.mnuFadingOffice2007.RadioCheck = true;
			this.mnuFadingOffice2007.Text = "Office 2007";
			this.mnuFadingOffice2007.Click += new System.EventHandler(this.mnuFadingEffectClick);
			// 
			// menuItem14
			// 
			this.menuItem14.Index = 1;
			this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem16,
			this.menuItem17,
			this.menuItem18,
			this.menuItem19,
			this.menuItem21});
			this.menuItem14.Text = "Speed";
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 0;
			this.menuItem16.RadioCheck = true;
			this.menuItem16.Text = "Very Slow";
			this.menuItem16.Click += new System.EventHandler(this.mnuFadingSpeedClick);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 1;
			this.menuItem17.RadioCheck = true;
			this.menuItem17.Text = "Slow";
			this.menuItem17.Click += new System.EventHandler(this.mnuFadingSpeedClick);
			// 
			// menuItem18
			// 
			this.menuItem18.Checked = true;
			this.menuItem18.Index = 2;
			this.menuItem18.RadioCheck = true;
			this.menuItem18.Text = "Normal";
			this.menuItem18.Click += new System.EventHandler(this.mnuFadingSpeedClick);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 3;
			this.menuItem19.RadioCheck = true;
			this.menuItem19.Text = "Fast";
			this.menuItem19.Click += new System.EventHandler(this.mnuFadingSpeedClick);
			// 
			// menuItem21
			// 
			this.menuItem21.Index = 4;
			this.menuItem21.RadioCheck = true;
			this.menuItem21.Text = "Very Fast";
			this.menuItem21.Click += new System.EventHandler(this.mnuFadingSpeedClick);
			// 
			// menuItem23
			// 
			this.menuItem23.Index = 4;
			this.menuItem23.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.mnuEncoding});
			this.menuItem23.Text = "XML Encoding";
			// 
			// mnuEncoding
			// 
			this.mnuEncoding.Index = 0;
			this.mnuEncoding.Text = "Show Encoding";
			this.mnuEncoding.Click += new System.EventHandler(this.mnuEncoding_Click);
			// 
			// treeNodeImages
			// 
			this.treeNodeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeNodeImages.ImageStream")));
			this.treeNodeImages.TransparentColor = System.Drawing.Color.Transparent;
			this.treeNodeImages.Images.SetKeyName(0, "");
			this.treeNodeImages.Images.SetKeyName(1, "");
			this.treeNodeImages.Images.SetKeyName(2, "");
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(2, 311);
			this.panel1.TabIndex = 3;
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(468, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(2, 311);
			this.panel2.TabIndex = 5;
			// 
			// panel3
			// 
			this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel3.Location = new System.Drawing.Point(2, 309);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(466, 2);
			this.panel3.TabIndex = 7;
			// 
			// largeImages
			// 
			this.largeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("largeImages.ImageStream")));
			this.largeImages.TransparentColor = System.Drawing.Color.Transparent;
			this.largeImages.Images.SetKeyName(0, "");
			this.largeImages.Images.SetKeyName(1, "");
			this.largeImages.Images.SetKeyName(2, "");
			// 
			// treeView1
			// 
			this.treeView1.ContentPanel.BackColor = System.Drawing.Color.Transparent;
			this.treeView1.ContentPanel.Location = new System.Drawing.Point(3, 3);
			this.treeView1.ContentPanel.Name = "";
			this.treeView1.ContentPanel.Size = new System.Drawing.Size(460, 303);
			this.treeView1.ContentPanel.TabIndex = 3;
			this.treeView1.ContentPanel.TabStop = false;
			this.treeView1.Cursor = System.Windows.Forms.Cursors.Default;
			this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView1.ImageIndex = 0;
			this.treeView1.ImageList = this.smallImages;
			this.treeView1.ItemHighlightType = LidorSystems.IntegralUI.Lists.ListItemHighlightType.Partial;
			this.treeView1.Location = new System.Drawing.Point(2, 0);
			this.treeView1.Name = "treeView1";
			listItemFormatStyle1.Padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
			this.treeView1.NodeFormatStyle = listItemFormatStyle1;
			this.treeView1.SelectedImageIndex = 1;
			this.treeView1.Size = new System.Drawing.Size(466, 309);
			this.treeView1.StateImageList = this.stateImages;
			this.treeView1.TabIndex = 0;
			this.treeView1.Text = "treeView1";
			this.treeView1.UseTheme = true;
			this.treeView1.WatermarkImage = watermarkImage1;
			this.treeView1.BeforeExpand += new LidorSystems.IntegralUI.ObjectCancelEventHandler(this.treeView1_BeforeExpand);
			this.treeView1.AfterCollapse += new LidorSystems.IntegralUI.ObjectEventHandler(this.treeView1_AfterCollapse);
			// 
			// mnuThreeState
			// 
			this.mnuThreeState.Index = 1;
			this.mnuThreeState.Text = "CheckBox ThreeState";
			this.mnuThreeState.Click += new System.EventHandler(this.mnuThreeState_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(470, 311);
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "IntegralUI TreeView Explorer";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.treeView1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

	}
}
