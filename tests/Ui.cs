using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using TreeNode = LidorSystems.IntegralUI.Lists.TreeNode;
using TreeView = LidorSystems.IntegralUI.Lists.TreeView;
using TreeNodeCollection = LidorSystems.IntegralUI.Lists.Collections.TreeNodeCollection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reaches the forms' private members and the tree's own handlers, as a user's input would.
/// </summary>
static class Ui
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, All).GetValue(target);
	}

	public static object Call(object target, string method, params object[] args)
	{
		for (Type type = target.GetType(); ; type = type.BaseType)
		{
			MethodInfo info = type.GetMethods(All).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
			if (info != null)
			{
				return info.Invoke(target, args);
			}
		}
	}

	public static string[] Texts(TreeNodeCollection nodes)
	{
		return nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
	}

	/// <summary>
	/// The text of the message box that the action shows, which is closed as it opens.
	/// </summary>
	public static string MessageBoxText(Action action)
	{
		string text = null;
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.Modal)
				{
					text = Get<string>(form, "msgbox_text");
					timer.Stop();
					form.Close();
					break;
				}
			}
		};
		timer.Start();
		action();
		timer.Dispose();
		return text;
	}

	/// <summary>
	/// The node's row: X is where the label starts, Width the label's width.
	/// </summary>
	public static Rectangle RowOf(TreeView tree, TreeNode node)
	{
		object row = Call(tree, "RowOf", node);
		Func<string, int> field = name => (int)row.GetType().GetField(name).GetValue(row);
		return new Rectangle(field("Label"), field("Top") + tree.AutoScrollPosition.Y, field("LabelWidth"), field("Height"));
	}

	public static void Press(Control control, string handler, int x, int y)
	{
		Call(control, handler, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
	}

	/// <summary>
	/// A left click at a point of the node's row, from the left of its label.
	/// </summary>
	public static void Click(TreeView tree, TreeNode node, int fromLabel = 2)
	{
		Rectangle row = RowOf(tree, node);
		Press(tree, "OnMouseDown", row.X + fromLabel, row.Y + row.Height / 2);
		Press(tree, "OnMouseUp", row.X + fromLabel, row.Y + row.Height / 2);
	}

	/// <summary>
	/// Drags data over a control and drops it at a client point, as Windows Forms raises it.
	/// </summary>
	public static DragDropEffects Drop(Control target, object data, Point point, bool ctrl = false)
	{
		Point screen = target.PointToScreen(point);
		DragEventArgs e = new DragEventArgs(new DataObject(data), ctrl ? 9 : 1, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
		Call(target, "OnDragOver", e);
		if (e.Effect != DragDropEffects.None)
		{
			Call(target, "OnDragDrop", e);
		}
		return e.Effect;
	}

	public static Color PixelAt(Control control, int x, int y)
	{
		using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
		{
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap.GetPixel(x, y);
		}
	}
}
