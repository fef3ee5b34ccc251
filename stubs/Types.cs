// Stand-in for the tree control library that both forms import, which can't be had: the enums,
// event arguments and style objects that the forms name, with the members that they call.
// VisualStyle, FadingEffect, FadingSpeed and WatermarkImage only keep the value set; nothing draws them.
using System;
using System.ComponentModel;
using System.Drawing.Text;

namespace LidorSystems.IntegralUI
{
	public enum DragDropMode { Predefined, Custom }

	public enum DropMarkerType { Full, Partial }

	public enum CheckMode { DoubleState, ThreeState }

	public enum FadingEffect { Default, Office2007 }

	public enum FadingSpeed { VerySlow, Slow, Normal, Fast, VeryFast }

	public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

	public delegate void ObjectCancelEventHandler(object sender, ObjectCancelEventArgs e);

	public class ObjectEventArgs : EventArgs
	{
		public ObjectEventArgs(object obj)
		{
			Object = obj;
		}

		public object Object { get; private set; }
	}

	public class ObjectCancelEventArgs : CancelEventArgs
	{
		public ObjectCancelEventArgs(object obj)
		{
			Object = obj;
		}

		public object Object { get; private set; }
	}
}

namespace LidorSystems.IntegralUI.Style
{
	public enum VisualStyle { Classic, XP, Vista }

	public class WatermarkImage
	{
	}
}

namespace LidorSystems.IntegralUI.Lists
{
	public enum ListItemHighlightType { None, TextOnly, Partial, Full }
}

namespace LidorSystems.IntegralUI.Lists.Style
{
	public class ListItemFormatStyle
	{
		System.Windows.Forms.Padding padding = new System.Windows.Forms.Padding(2, 1, 2, 1);
		TextRenderingHint textRendering = TextRenderingHint.SystemDefault;

		// Tells the tree that shows the nodes in this style to lay them out again.
		internal event EventHandler Changed;

		public System.Windows.Forms.Padding Padding
		{
			get { return padding; }
			set { padding = value; OnChanged(); }
		}

		public TextRenderingHint TextRendering
		{
			get { return textRendering; }
			set { textRendering = value; OnChanged(); }
		}

		void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}
}
