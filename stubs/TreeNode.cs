// Stand-in for the tree control library that both forms import, which can't be had: a tree node
// and the node collection, with the members that the forms call. Adding a node to a collection
// first takes it out of the one that held it; a node that leaves a tree leaves its selection.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists.Collections;
using TreeNodeCollection = LidorSystems.IntegralUI.Lists.Collections.TreeNodeCollection;

namespace LidorSystems.IntegralUI.Lists
{
	public class TreeNode
	{
		string text = "";
		string content;
		int imageIndex = -1;
		int selectedImageIndex = -1;
		int stateImageIndex = -1;
		bool checkBoxVisible = true;
		readonly TreeNodeCollection nodes;

		internal TreeNodeCollection owner;
		internal bool expanded;
		internal CheckState checkState;

		public TreeNode()
		{
			nodes = new TreeNodeCollection(this);
		}

		public TreeNode(string text) : this()
		{
			this.text = text;
		}

		public string Text
		{
			get { return text; }
			set { text = value; Changed(); }
		}

		/// <summary>
		/// Formatted label: each &lt;p&gt;…&lt;/p&gt; is one line, the other tags are dropped.
		/// </summary>
		public string Content
		{
			get { return content; }
			set { content = value; Changed(); }
		}

		public object Tag { get; set; }

		public bool CheckBoxVisible
		{
			get { return checkBoxVisible; }
			set { checkBoxVisible = value; Changed(); }
		}

		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; Changed(); }
		}

		public int SelectedImageIndex
		{
			get { return selectedImageIndex; }
			set { selectedImageIndex = value; Changed(); }
		}

		public int StateImageIndex
		{
			get { return stateImageIndex; }
			set { stateImageIndex = value; Changed(); }
		}

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		public TreeNode Parent
		{
			get { return owner == null ? null : owner.ownerNode; }
		}

		public bool Selected
		{
			get { return TreeView != null && TreeView.SelectedNodes.list.Contains(this); }
			set
			{
				if (TreeView != null)
				{
					TreeView.Select(this, value);
				}
			}
		}

		internal TreeView TreeView
		{
			get { return owner == null ? null : owner.TreeView; }
		}

		internal int Index
		{
			get { return owner.list.IndexOf(this); }
		}

		internal string[] Lines
		{
			get
			{
				if (string.IsNullOrEmpty(content))
				{
					return new string[] { text };
				}
				MatchCollection paragraphs = Regex.Matches(content, "<p[^>]*>(.*?)</p>", RegexOptions.Singleline);
				if (paragraphs.Count == 0)
				{
					return new string[] { Regex.Replace(content, "<[^>]*>", "") };
				}
				string[] lines = new string[paragraphs.Count];
				for (int i = 0; i < lines.Length; i++)
				{
					lines[i] = Regex.Replace(paragraphs[i].Groups[1].Value, "<[^>]*>", "");
				}
				return lines;
			}
		}

		/// <summary>
		/// True for this node and every node below it.
		/// </summary>
		internal bool IsInside(TreeNode ancestor)
		{
			for (TreeNode node = this; node != null; node = node.Parent)
			{
				if (node == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		public void Remove()
		{
			if (owner != null)
			{
				TreeView tree = TreeView;
				owner.list.Remove(this);
				owner = null;
				if (tree != null)
				{
					tree.NodeRemoved(this);
				}
			}
		}

		/// <summary>
		/// A deep copy, children included, that belongs to no tree and is not selected.
		/// </summary>
		public object Clone()
		{
			TreeNode copy = new TreeNode(text);
			copy.content = content;
			copy.Tag = Tag;
			copy.checkBoxVisible = checkBoxVisible;
			copy.imageIndex = imageIndex;
			copy.selectedImageIndex = selectedImageIndex;
			copy.stateImageIndex = stateImageIndex;
			copy.checkState = checkState;
			foreach (TreeNode child in nodes)
			{
				copy.nodes.Add((TreeNode)child.Clone());
			}
			return copy;
		}

		public void EnsureVisible()
		{
			for (TreeNode node = Parent; node != null; node = node.Parent)
			{
				node.expanded = true;
			}
			if (TreeView != null)
			{
				TreeView.ScrollIntoView(this);
			}
		}

		internal void Changed()
		{
			if (TreeView != null)
			{
				TreeView.Changed();
			}
		}
	}
}

namespace LidorSystems.IntegralUI.Lists.Collections
{
	/// <summary>
	/// The children of a node, the root nodes of a tree, or a tree's selected nodes. Only the
	/// first two own their nodes: adding to the selection moves no node.
	/// </summary>
	public class TreeNodeCollection : IEnumerable
	{
		internal readonly List<TreeNode> list = new List<TreeNode>();
		internal readonly TreeNode ownerNode;
		readonly TreeView tree;
		readonly bool selection;

		internal TreeNodeCollection(TreeNode ownerNode)
		{
			this.ownerNode = ownerNode;
		}

		internal TreeNodeCollection(TreeView tree, bool selection)
		{
			this.tree = tree;
			this.selection = selection;
		}

		internal TreeView TreeView
		{
			get { return ownerNode != null ? ownerNode.TreeView : tree; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public TreeNode this[int index]
		{
			get { return list[index]; }
		}

		public void Add(TreeNode node)
		{
			Insert(list.Count, node);
		}

		public void Insert(int index, TreeNode node)
		{
			if (selection)
			{
				if (!list.Contains(node))
				{
					list.Insert(index, node);
				}
			}
			else
			{
				node.Remove();
				list.Insert(index, node);
				node.owner = this;
			}
			if (TreeView != null)
			{
				TreeView.Changed();
			}
		}

		public void AddRange(object[] nodes)
		{
			foreach (TreeNode node in nodes)
			{
				Add(node);
			}
		}

		public void Clear()
		{
			if (selection)
			{
				list.Clear();
				tree.Changed();
				return;
			}
			while (list.Count > 0)
			{
				list[list.Count - 1].Remove();
			}
		}

		public IEnumerator GetEnumerator()
		{
			// A copy, so that the nodes can be moved while they are listed.
			return list.ToArray().GetEnumerator();
		}
	}
}
