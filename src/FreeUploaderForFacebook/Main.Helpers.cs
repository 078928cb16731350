/*
 * Wraps Windows Forms operations in static helpers that take plain object arguments, cast each one
 * to the concrete control, collection or dialog type, and forward a single property set, event
 * subscription or method call. A mismatched argument throws InvalidCastException at the cast,
 * before the underlying member runs. The nested layout adjuster records the title and description
 * text box positions, their widths and the first file-list column width once in Init. Adjust and
 * UpdateBackgroundImage later read those stored values, so Init must run first. The private
 * delegate types describe per-item progress, error and completion callbacks keyed by a ulong item
 * id.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.AppFxApi;
using DVDVideoSoft.DialogForms;
using DVDVideoSoft.Resources;
using DVDVideoSoft.Utils;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

#endregion

namespace FreeUploaderForFacebook
{
	/// <summary>
	///     Main class.
	/// </summary>
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Substring throws ArgumentOutOfRangeException when startIndex plus length runs past the
		/// end of the string. For example, "abc" with start 2 and length 2 throws.
		/// </summary>
		internal static object TakeSubstring(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}

		/// <summary>
		/// Returns the newly created ListViewItem, so the result can be passed straight to
		/// GetSubItems and then AddSubItem to fill further columns.
		/// </summary>
		internal static object AddListViewItem(object items, object text)
		{
			return ((ListView.ListViewItemCollection)items).Add((string)text);
		}

		internal static object GetSubItems(object item)
		{
			return ((ListViewItem)item).SubItems;
		}

		internal static object AddSubItem(object subItems, object text)
		{
			return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
		}

		/// <summary>
		/// Drops the directory and only the last extension: "C:\v\clip.part.mp4" becomes
		/// "clip.part".
		/// </summary>
		internal static object GetFileBaseName(object path)
		{
			return Path.GetFileNameWithoutExtension((string)path);
		}

		internal static void SetItemTag(object item, object tag)
		{
			((ListViewItem)item).Tag = tag;
		}

		/// <summary>
		/// Index is -1 while the item belongs to no ListView.
		/// </summary>
		internal static int GetItemIndex(object item)
		{
			return ((ListViewItem)item).Index;
		}

		/// <summary>
		/// AppendFormat returns the same builder, so calls can chain. Format "{0} of {1}" with
		/// arguments 3 and 7 appends "3 of 7".
		/// </summary>
		internal static object AppendFormattedText(object builder, object format, object arg0, object arg1)
		{
			return ((StringBuilder)builder).AppendFormat((string)format, arg0, arg1);
		}

		internal static bool IsControlEnabled(object control)
		{
			return ((Control)control).Enabled;
		}

		internal static void SetControlVisible(object control, bool visible)
		{
			((Control)control).Visible = visible;
		}

		internal static bool IsControlVisible(object control)
		{
			return ((Control)control).Visible;
		}

		internal static void SetTextBoxBorderStyle(object textBox, BorderStyle style)
		{
			((TextBoxBase)textBox).BorderStyle = style;
		}

		internal static void SetListViewBorderStyle(object listView, BorderStyle style)
		{
			((ListView)listView).BorderStyle = style;
		}

		internal static object GetChildControls(object control)
		{
			return ((Control)control).Controls;
		}

		/// <summary>
		/// Returns an enumerator over the arranged elements, not the collection itself.
		/// </summary>
		internal static object GetArrangedElements(object elements)
		{
			return ((System.Windows.Forms.Layout.ArrangedElementCollection)elements).GetEnumerator();
		}

		/// <summary>
		/// Each suspend must be balanced by ResumeControlLayout or ResumeLayoutSilently, or layout
		/// stays suspended on that control.
		/// </summary>
		internal static void SuspendControlLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		/// <summary>
		/// Does the same thing as SuspendControlLayout and needs the same matching resume call.
		/// </summary>
		internal static void PauseLayout(object control)
		{
			((Control)control).SuspendLayout();
		}

		internal static object GetToolStripItems(object toolStrip)
		{
			return ((ToolStrip)toolStrip).Items;
		}

		internal static void AddToolStripItems(object items, object newItems)
		{
			((ToolStripItemCollection)items).AddRange((ToolStripItem[])newItems);
		}

		internal static void SetControlName(object control, object name)
		{
			((Control)control).Name = (string)name;
		}

		internal static void ApplyComponentResources(object resources, object value, object objectName)
		{
			((System.ComponentModel.ComponentResourceManager)resources).ApplyResources(value, (string)objectName);
		}

		/// <summary>
		/// The handler must be a CancelEventHandler. Opening passes CancelEventArgs, and setting
		/// Cancel there keeps the drop-down closed.
		/// </summary>
		internal static void AddDropDownOpeningHandler(object dropDown, object handler)
		{
			((ToolStripDropDown)dropDown).Opening += (System.ComponentModel.CancelEventHandler)handler;
		}

		internal static void SetToolStripItemName(object item, object name)
		{
			((ToolStripItem)item).Name = (string)name;
		}

		internal static void AddToolStripItemClickHandler(object item, object handler)
		{
			((ToolStripItem)item).Click += (EventHandler)handler;
		}

		internal static void SetDialogDefaultExtension(object dialog, object extension)
		{
			((FileDialog)dialog).DefaultExt = (string)extension;
		}

		internal static void AddControlClickHandler(object control, object handler)
		{
			((Control)control).Click += (EventHandler)handler;
		}

		internal static void SetLabelBorderStyle(object label, BorderStyle style)
		{
			((Label)label).BorderStyle = style;
		}

		internal static void AddControlLeaveHandler(object control, object handler)
		{
			((Control)control).Leave += (EventHandler)handler;
		}

		internal static Color GetTransparentColor()
		{
			return Color.Transparent;
		}

		internal static void SetControlBackColor(object control, Color color)
		{
			((Control)control).BackColor = color;
		}

		internal static void AddTimerTickHandler(object timer, object handler)
		{
			((System.Windows.Forms.Timer)timer).Tick += (EventHandler)handler;
		}

		internal static void AddColumnHeaders(object columns, object headers)
		{
			((ListView.ColumnHeaderCollection)columns).AddRange((ColumnHeader[])headers);
		}

		internal static void SetControlContextMenu(object control, object menu)
		{
			((Control)control).ContextMenuStrip = (ContextMenuStrip)menu;
		}

		internal static void SetFullRowSelect(object listView, bool value)
		{
			((ListView)listView).FullRowSelect = value;
		}

		internal static void SetListViewHeaderStyle(object listView, ColumnHeaderStyle style)
		{
			((ListView)listView).HeaderStyle = style;
		}

		internal static void SetCompatibleStateImageBehavior(object listView, bool value)
		{
			((ListView)listView).UseCompatibleStateImageBehavior = value;
		}

		internal static void SetListViewView(object listView, View view)
		{
			((ListView)listView).View = view;
		}

		internal static void AddSelectedIndexChangedHandler(object listView, object handler)
		{
			((ListView)listView).SelectedIndexChanged += (EventHandler)handler;
		}

		internal static void AddControlEnterHandler(object control, object handler)
		{
			((Control)control).Enter += (EventHandler)handler;
		}

		internal static void SetAutoScaleMode(object container, AutoScaleMode mode)
		{
			((ContainerControl)container).AutoScaleMode = mode;
		}

		internal static Color GetControlColor()
		{
			return SystemColors.Control;
		}

		internal static void AddChildControl(object controls, object control)
		{
			((Control.ControlCollection)controls).Add((Control)control);
		}

		/// <summary>
		/// DoubleBuffered is protected on Control, so it can only be reached through a Main
		/// reference inside this class, which is why the cast is to Main.
		/// </summary>
		internal static void SetDoubleBuffered(object control, bool value)
		{
			((Main)control).DoubleBuffered = value;
		}

		internal static void SetFormBorderStyle(object form, FormBorderStyle style)
		{
			((Form)form).FormBorderStyle = style;
		}

		internal static void SetMaximizeBox(object form, bool value)
		{
			((Form)form).MaximizeBox = value;
		}

		internal static void SetElementName(object control, object name)
		{
			((Control)control).Name = (string)name;
		}

		internal static void AddFormActivatedHandler(object form, object handler)
		{
			((Form)form).Activated += (EventHandler)handler;
		}

		internal static void AddFormClosedHandler(object form, object handler)
		{
			((Form)form).FormClosed += (FormClosedEventHandler)handler;
		}

		internal static void AddFormLoadHandler(object form, object handler)
		{
			((Form)form).Load += (EventHandler)handler;
		}

		internal static void AddFormShownHandler(object form, object handler)
		{
			((Form)form).Shown += (EventHandler)handler;
		}

		internal static void AddHelpRequestedHandler(object control, object handler)
		{
			((Control)control).HelpRequested += (HelpEventHandler)handler;
		}

		/// <summary>
		/// Passing true runs any layout requests that were queued while layout was suspended
		/// immediately.
		/// </summary>
		internal static void ResumeControlLayout(object control, bool performLayout)
		{
			((Control)control).ResumeLayout(performLayout);
		}

		internal static void ResumeLayoutSilently(object control, bool performLayout)
		{
			((Control)control).ResumeLayout(performLayout);
		}

		internal static void PerformControlLayout(object control)
		{
			((Control)control).PerformLayout();
		}

		/// <summary>
		/// Keeps the title and description text boxes and the first file-list column in step with
		/// two layout states, working from sizes captured once rather than from the current ones.
		/// </summary>
		private sealed class ColumnLayoutAdjuster : LayoutAdjusterBase
		{
			/// <summary>
			/// Set in Init by an as-cast. If the form is not a Main, this is null and every later
			/// member throws NullReferenceException.
			/// </summary>
			private Main mainForm;
			/// <summary>
			/// Width of column 0 as first laid out. UpdateBackgroundImage narrows from this value
			/// and restores back to it.
			/// </summary>
			private int columnWidth;

			public override void Init(Form form)
			{
				base.Init(form);
				mainForm = form as Main;
				// Captured before any call to UpdateBackgroundImage changes the column, so it
				// holds the unnarrowed width.
				columnWidth = mainForm.fileListView.Columns[0].Width;
				// Both dictionaries are keyed by control Name, so the two text boxes must have
				// distinct names or the second entry overwrites the first.
				initialPositions[mainForm.titleTextBox.Name] = mainForm.titleTextBox.Location.X;
				initialDimensionsWidth[mainForm.titleTextBox.Name] = mainForm.titleTextBox.Width;
				initialPositions[mainForm.descriptionTextBox.Name] = mainForm.descriptionTextBox.Location.X;
				initialDimensionsWidth[mainForm.descriptionTextBox.Name] = mainForm.descriptionTextBox.Width;
			}

			/// <summary>
			/// Because positions come from the stored values and not from the current ones,
			/// repeated calls never drift. With useInitial false, a box at x 100 and width 200
			/// becomes x 97 and width 203. It grows 3 px to the left and its right edge stays at
			/// 300. Passing true restores x 100 and width 200.
			/// </summary>
			public override void Adjust(bool useInitial, bool flag)
			{
				string firstName = mainForm.titleTextBox.Name;
				mainForm.titleTextBox.Location = new Point(
					useInitial ? initialPositions[firstName] : initialPositions[firstName] - 3,
					mainForm.titleTextBox.Location.Y);
				mainForm.titleTextBox.Width = useInitial ? initialDimensionsWidth[firstName] : initialDimensionsWidth[firstName] + 3;

				string secondName = mainForm.descriptionTextBox.Name;
				mainForm.descriptionTextBox.Location = new Point(
					useInitial ? initialPositions[secondName] : initialPositions[secondName] - 3,
					mainForm.descriptionTextBox.Location.Y);
				mainForm.descriptionTextBox.Width = useInitial ? initialDimensionsWidth[secondName] : initialDimensionsWidth[secondName] + 3;
			}

			/// <summary>
			/// Estimates the total row height as the first row's height times the item count,
			/// assuming every row is as tall as the first.
			/// </summary>
			public void UpdateBackgroundImage()
			{
				int itemCount = mainForm.fileListView.Items.Count;
				// With no items the check short-circuits before Items[0] is read and goes to the
				// restore branch. For example, 12 rows of 20 px give 240, which exceeds a 200 px
				// list and takes the narrowing branch.
				if (itemCount > 0 && mainForm.fileListView.Items[0].Bounds.Height * itemCount > mainForm.fileListView.Height)
				{
					mainForm.fileListView.DrawBackgroundImage = false;
					// Narrows column 0 by 22 px from the width saved in Init, so calling this
					// repeatedly never shrinks it further.
					mainForm.fileListView.Columns[0].Width = columnWidth - 22;
				}
				else
				{
					// Restores the background image and the original column width. This also runs
					// when the rows fit exactly, because the check uses a strict greater-than.
					mainForm.fileListView.DrawBackgroundImage = true;
					mainForm.fileListView.Columns[0].Width = columnWidth;
				}
			}
		}

		/// <summary>
		/// The error signatures carry a system code and a separate custom code as unsigned values.
		/// The item delegates identify their target by a ulong id, and progress arrives as a float.
		/// </summary>
		private delegate void ItemErrorHandler(ulong itemId, uint systemErrorCode, uint customErrorCode);

		private delegate void ItemProgressHandler(ulong itemId, float progress);

		private delegate void CompletedHandler();

		private delegate void ItemDoneHandler(ulong itemId);

		private delegate void NotifyHandler();

		private delegate void ErrorHandler(uint systemErrorCode, uint customErrorCode);

		private delegate void FailureHandler(uint systemErrorCode, uint customErrorCode);

		private delegate void ItemHandler(ulong itemId);

		private delegate void RefreshAction();
	}
}
