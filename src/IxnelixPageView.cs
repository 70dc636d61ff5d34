/*
 * Wraps a notebook page for the GUI: it forwards caption, image, panels, mesh and the command-bar
 * flag to the wrapped IxnelixPage and supplies defaults when no page is set. A context menu shown
 * through LanralinMenuManager sends each chosen command string back to MenuClick, which dispatches
 * it to rename, duplicate, remove, tab orientation, image, style or properties actions. Removal
 * goes through the application's undo list, while PerformRemove takes the view out of its
 * notebook's page collection. Duplication clones the page, gives it a unique copy caption and
 * appends it to the same notebook.
 */
using System;
using System.Drawing;
using System.IO;
using Solvelin.Ace;
using Solvelin.Ace.Commands;
using Solvelin.Ace.Util;
using Infragistics.Win.UltraWinTabs;
using Lanralin;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solvelin.Ace.UI
{
	[AceView("AcePage")]
	public class IxnelixPageView : IxnelixObject, IIxnelixGuiObject
	{
		private IxnelixPage m_IxnelixPage;
		/// <summary>
		/// Next number for copy captions; it starts at 2 and only grows, and it belongs to this
		/// view instance.
		/// </summary>
		private int m_copyPage = 2;

		public IxnelixPageView() : base()
		{
		}

		public override string ToString()
		{
			// Without a page the text comes from the locale table instead of a caption.
			return m_IxnelixPage == null ? Locale.GetString("ריק") : m_IxnelixPage.Caption;
		}

		[Saveable]
		public IxnelixPage IxnelixPage
		{
			get
			{
				return m_IxnelixPage;
			}
			// The page can be set once: null and the current value are ignored, and any later
			// different value is logged and dropped.
			set
			{
				if (value == null || value == m_IxnelixPage)
					return;

				if (m_IxnelixPage != null)
				{
					Logger.WriteInfo("It is not allowed to change the AcePage property after it was set");
					return;
				}
				m_IxnelixPage = value;
			}
		}

		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("כותרת")]
		public override string Caption
		{
			get
			{
				if (IxnelixPage == null)
					return string.Empty;
				return IxnelixPage.Caption;
			}
			// Empty text, a missing page or an unchanged caption return early, so
			// OnPropertyChanged only fires on a real change.
			set
			{
				if (string.IsNullOrEmpty(value))
					return;
				if (IxnelixPage == null)
					return;
				if (IxnelixPage.Caption == value)
					return;
				IxnelixPage.Caption = value;
				OnPropertyChanged();
			}
		}

		[GlobalizedDisplayName("תמונה")]
		[GlobalizedCategory("Properties")]
		public Image Image
		{
			// Falls back to the loader's default image when no page is set; a null value on set is
			// ignored.
			get
			{
				if (IxnelixPage == null)
					return ImageLoader.DefaultImage;
				return IxnelixPage.Image;
			}
			set
			{
				if (value == null)
					return;
				if (IxnelixPage == null)
					return;
				IxnelixPage.Image = value;
				OnPropertyChanged();
			}
		}

		[AceObject]
		public DrawnPanelCollection DrawnPanelCollection
		{
			get
			{
				if (IxnelixPage == null)
					return null;
				return IxnelixPage.DrawnPanelCollection;
			}
		}

		public IxnelixNotebook IxnelixNotebook
		{
			get
			{
				// Looked up from the page on every access, so callers that read this several times
				// do several lookups.
				IxnelixNotebook aceNotebook = IxnelixNotebook.GetWindow(IxnelixPage);
				return aceNotebook;
			}
		}

		/// <summary>
		/// Adds a RemovePageCommand to the undo list and marks the application dirty.
		/// </summary>
		public void Remove()
		{
			RemovePageCommand command = new RemovePageCommand(this);
			IApplication application = IxnelixGui.Application;
			application.AceCommandManager.AddToUndoList(command, true);
			application.Dirty = true;
		}

		public void PerformRemove()
		{
			// A view whose page belongs to no notebook is left alone.
			if (IxnelixNotebook == null)
				return;

			IxnelixNotebook.PageViewCollection.Remove(this);
		}

		public override List<ICommand> GetCurrentCommands(object caller)
		{
			// A new empty list on every call, so this view adds no commands of its own.
			List<ICommand> list = new List<ICommand>();
			return list;
		}

		public void ShowProperties()
		{
			IxnelixGui.Application.ShowPropertiesForObject(this);
		}

		[AceObject]
		public IxnelixMesh IxnelixMesh
		{
			get
			{
				if (IxnelixPage == null)
					return null;
				return IxnelixPage.IxnelixMesh;
			}
		}

		[GlobalizedCategory("Properties")]
		[DefaultValue(true)]
		[Saveable]
		[GlobalizedDisplayName("הראה לוח פקודות")]
		public bool ShowCommands
		{
			// Without a page the getter reports true, matching the DefaultValue attribute, and the
			// setter does nothing.
			get
			{
				if (IxnelixPage == null)
					return true;
				return IxnelixPage.ShowCommands;
			}
			set
			{
				if (IxnelixPage == null)
					return;
				IxnelixPage.ShowCommands = value;
			}
		}

		private void SetTabOrientation(TabOrientation orientation)
		{
			IxnelixNotebook.TabOrientation = orientation;
		}

		public IxnelixPageView Clone()
		{
			IxnelixPageView duplicate = new IxnelixPageView();
			duplicate.Caption = Caption;
			duplicate.Image = Image;
			if (IxnelixPage != null)
				duplicate.IxnelixPage = IxnelixPage.Clone();
			return duplicate;
		}

		/// <summary>
		/// Builds the caption from a copy prefix and this view's caption, then checks each existing
		/// page once in collection order. Example: for caption A, if a page already carries the
		/// unnumbered copy caption, the text becomes the numbered form using 2 and m_copyPage
		/// becomes 3.
		/// </summary>
		private void AddPage(IxnelixPageView acePageView)
		{
			IxnelixPageViewCollection aceNoteBookPageCollection = IxnelixNotebook.PageViewCollection;
			string str = String.Format("{0} {1}", "עותק של ", Caption);
			foreach (IxnelixPageView aceNotebookPage in aceNoteBookPageCollection)
			{
				if (aceNotebookPage.Caption == str)
				{
					str = String.Format("{0} {1} {2} {3}", "עותק ", m_copyPage++, "של ", Caption);
				}
			}
			acePageView.IxnelixPage.Caption = str;
			// Index -1 is passed for the position of the new page.
			IxnelixNotebook.AddPage(acePageView.IxnelixPage, -1);
		}

		public void Duplicate()
		{
			// The clone must be made before AddPage, which renames the cloned page and inserts it.
			IxnelixPageView duplicatePage = Clone();
			AddPage(duplicatePage);
		}

		private bool AllowDelete
		{
			get
			{
				IxnelixPageViewCollection aceNoteBookPageCollection = IxnelixNotebook.PageViewCollection;
				return aceNoteBookPageCollection.Count > 1;
			}
		}

		private bool ActiveStatus
		{
			get
			{
				return IxnelixPage.ActiveStatus;
			}
		}

		public void ShowMenu(Control c, Point at)
		{
			// Shows the "Main" menu component with this view as the object, routing clicks back to
			// MenuClick.
			ShowMenu(c, this, "Main", at);
		}

		public void MenuClick(string component, string cmd, string parm)
		{
			// Command strings that match no case are ignored.
			switch (cmd)
			{
				case "Remove":
					Remove();
					break;
				case "Rename":
				{
					// An empty or null result from the dialog leaves the caption unchanged.
					string newCaption = IxnelixGui.RenameDialogBox("שנה שם דף", Caption);
					if (!string.IsNullOrEmpty(newCaption))
						Caption = newCaption;
				}
				break;
                case "Duplicate":
                case "Copy":
                    Duplicate();
					break;
				case "Add":
					if (IxnelixNotebook != null)
						IxnelixNotebook.MenuClick(null, "NewPage", null);
					break;
				case "BottomRight":
					SetTabOrientation(TabOrientation.BottomRight);
					break;
				case "BottomLeft":
					SetTabOrientation(TabOrientation.BottomLeft);
					break;
				case "LeftBottom":
					SetTabOrientation(TabOrientation.LeftBottom);
					break;
				case "LeftTop":
					SetTabOrientation(TabOrientation.LeftTop);
					break;
				case "RightBottom":
					SetTabOrientation(TabOrientation.RightBottom);
					break;
				case "RightTop":
					SetTabOrientation(TabOrientation.RightTop);
					break;
				case "TopLeft":
					SetTabOrientation(TabOrientation.TopLeft);
					break;
				case "TopRight":
					SetTabOrientation(TabOrientation.TopRight);
					break;
				case "ChangeImage":
				{
					// The file dialog starts in the Image folder under the run directory;
					// cancelling returns null and keeps the current image.
					var image = IxnelixGui.ChangeImageFileDialog(Path.Combine(AceFile.Instance.RunDir, "Image"));
					if (image != null)
						Image = image;
				}
				break;
				case "StyleBorder":
					IxnelixGui.Application.ShowStyleDialog(IxnelixPage);
					break;
				case "StyleTab":
					IxnelixGui.Application.ShowStyleDialog(IxnelixNotebook);
					break;
				case "Properties":
					IxnelixGui.Application.ShowPropertiesForObject(this);
					break;
			}
		}

		#region IIxnelixGuiObject Members

		public void ShowMenu(string component, Point at)
		{
			LanralinMenuManager.Instance.ShowMenu(this, component, at, new LanralinMenuManager.MenuClickDelegate(this.MenuClick));
		}

		public void ShowMenu(Control c, object obj, string component, Point at)
		{
			LanralinMenuManager.Instance.ShowMenu(c, obj, component, at, new LanralinMenuManager.MenuClickDelegate(this.MenuClick));
		}
		#endregion
	}
}
