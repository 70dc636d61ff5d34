/*
 * These tests drive the running application's menu commands through IxnelixNotebook.MenuClick
 * inside F.Run, then check what the commands did: error console lines, opened forms, the config
 * file, options, skins and draw styles. All tests share the "Program" collection fixture, so each
 * one puts back in a finally block whatever it changed (config bytes, options, skin, styles, open
 * forms) for the tests that follow. ErrorAfter is the common path for commands that fail: it reads
 * the console's last line and then clears and closes the console.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lanralin;
using Solvelin.Ace.Util;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// The application's own menu commands (A22, A23), skins and skin images (K1, K4) and the
	/// style editor (K2).
	/// </summary>
	[Collection("Program")]
	public class AppCommandTests
	{
		/// <summary>
		/// The shared fixture. Every access to the application's objects and forms in these tests
		/// goes through F.Run.
		/// </summary>
		private readonly AppFixture F;

		public AppCommandTests(AppFixture fixture)
		{
			F = fixture;
		}

		private IxnelixNotebook Notebook
		{
			// Read afresh on each use: the notebook of the first window view in the selected zone.
			get { return F.Run(() => F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook); }
		}

		/// <summary>The error console's last line after the menu command, which closes it again.</summary>
		private string ErrorAfter(IxnelixNotebook notebook, string cmd, string parm)
		{
			try
			{
				return F.Run(() =>
				{
					notebook.MenuClick("AceButton", cmd, parm);
					// An open ErrorConsole form is preferred, and the application's own console is
					// used otherwise. SingleOrDefault throws if more than one console form is
					// open, which is why the finally block closes them all.
					ErrorConsole console = Application.OpenForms.OfType<ErrorConsole>().SingleOrDefault() ?? F.App.ErrorConsole;
					ListBox list = AppFixture.Find<ListBox>(console, l => true);
					// The result is null for an empty console; otherwise it is the list's last
					// item.
					return list.Items.Count == 0 ? null : (string)list.Items[list.Items.Count - 1];
				});
			}
			finally
			{
				// This runs even when the command or the lookup throws, so the next ErrorAfter
				// call starts with no console form open.
				F.Pump(200);
				F.Run(() =>
				{
					F.App.ErrorMessage(null);
					Application.OpenForms.OfType<ErrorConsole>().ToList().ForEach(c => c.Close());
				});
			}
		}

		[Fact]
		public void CommandsOfProgramsThatAreNotHereAndUnknownCommandsReportTheFailure()
		{
			IxnelixNotebook notebook = Notebook;
			Assert.EndsWith("אין חיבור לספק הנתונים: Connect (ProviderCommand)", ErrorAfter(notebook, "ProviderCommand", "Connect"));
			// The reload command's message names XDataLoad, not the command name it was given.
			Assert.EndsWith("אין חיבור לספק הנתונים: XDataLoad (ProviderCommand)", ErrorAfter(notebook, "ProviderCommandXDataReload", ""));
			Assert.Contains("לא נמצאה תוכנת גיליון אלקטרוני", ErrorAfter(notebook, "InstallExcelAddin", ""));
			Assert.Contains("פקודה לא מוכרת: NoSuchCommand(x)", ErrorAfter(notebook, "NoSuchCommand", "x"));
			// no desktop here to open folders with
			Assert.Contains(AceFile.Instance.UserAppData, ErrorAfter(notebook, "OpenApplicationDataFolder", ""));
			Assert.Contains(AceFile.Instance.RunDir, ErrorAfter(notebook, "OpenProgramFolder", ""));
		}

		[Fact]
		public void MaintenanceOpensTheSystemStatusControlListingTheLoadedAssemblies()
		{
			IxnelixNotebook notebook = Notebook;
			SysStatistic status = null;
			try
			{
				F.Run(() =>
				{
					notebook.MenuClick("AceButton", "ShowMaintenanceForm", "");
					// Single throws unless exactly one open form contains a SysStatistic, so a
					// status window left open from an earlier test would fail here.
					status = Application.OpenForms.Cast<Form>().Select(f => AppFixture.Find<SysStatistic>(f, c => true)).Single(c => c != null);
					ListBox list = AppFixture.Find<ListBox>(status, l => true);
					// The list is expected to hold an entry beginning "Ixnelix,", the way an
					// assembly's full name begins.
					Assert.Contains(list.Items.Cast<string>(), i => i.StartsWith("Ixnelix,"));
					Assert.True(status.Visible);
					Assert.NotNull(IxnelixFrameWin.GetAceFrameWin(status));
				});
			}
			finally
			{
				// Closes the frame window that hosts the status control, so no other test finds it
				// open.
				F.Run(() => IxnelixFrameWin.GetAceFrameWin(status).Close());
			}
			// Nothing may have reached the fixture's error list while the form opened and closed.
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ConnectionStringDialogEditsTheNamedConnectionStringInTheSettings()
		{
			IxnelixNotebook notebook = Notebook;
			string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			// The raw bytes are kept so the finally block restores the config exactly, since the
			// dialog writes this file.
			byte[] saved = File.ReadAllBytes(config);
			try
			{
				string shown = null;
				Assert.Equal(0, DialogTests.Answering<Form>(F, () =>
				{
					// The command runs twice and two answers are passed. Only forms whose title
					// contains "rss" record their text box, and the check after expects the value
					// "Data Source=news.db".
					notebook.MenuClick("AceButton", "OpenConnectionStringDialogRss", "");
					notebook.MenuClick("AceButton", "OpenConnectionStringDialogRss", "");
				}, form =>
				{
					if (form.Text.Contains("rss"))
						shown = AppFixture.Find<TextBox>(form, t => true).Text;
				}, "Data Source=news.db=>אישור", "ביטול"));
				Assert.Equal("Data Source=news.db", shown);
				// the rest of the settings is kept
				string text = File.ReadAllText(config);
				// The new string is on disk, and "<runtime>" still being there shows the rest of
				// the file was not overwritten.
				Assert.Contains("connectionString=\"Data Source=news.db\"", text);
				Assert.Contains("<runtime>", text);
			}
			finally
			{
				File.WriteAllBytes(config, saved);
			}
		}

		[Fact]
		public void AnnoyingWindowsShowsTheHiddenMessagesAgainAndFreeMemoryIsLogged()
		{
			IxnelixNotebook notebook = Notebook;
			// A new GUID makes the title unique, so a message hidden by an earlier run cannot
			// already be in AnnoyingMessages.
			string title = "בדיקה " + Guid.NewGuid();
			DialogTests.Answering<AceMessageBox>(F, () => AceMessageBox.ShowAnnoying(title, "מוסתרת"),
				box => AppFixture.Find<CheckBox>(box, c => true).Checked = true, "אשר");
			Assert.NotEmpty(F.Run(() => F.App.Options.AnnoyingMessages));
			// RunAnswering gives 1 here, while the message is hidden, and 0 at 1118, after
			// AnnoyingWindows has emptied the list.
			Assert.Equal(1, F.RunAnswering(() => AceMessageBox.ShowAnnoying(title, "מוסתרת"), "אשר"));

			Assert.Equal(0, F.RunAnswering(() => notebook.MenuClick("AceButton", "AnnoyingWindows", ""), "אשר"));
			Assert.Empty(F.Run(() => F.App.Options.AnnoyingMessages));
			Assert.Equal(0, F.RunAnswering(() => AceMessageBox.ShowAnnoying(title, "מוסתרת"), "אשר"));

			string log = Path.Combine(AceFile.Instance.UserAppData, "Ixnelix.log");
			// The log grows across runs, so the FreeMemory lines are counted before the command
			// and exactly one more is expected after it.
			int freed = File.ReadAllLines(log).Count(l => l.Contains("FreeMemory:"));
			F.Run(() => notebook.MenuClick("AceButton", "FreeMemory", ""));
			Assert.Equal(freed + 1, File.ReadAllLines(log).Count(l => l.Contains("FreeMemory:")));
		}

		[Fact]
		public void OptionsFromTheMenuApplyAtOnce()
		{
			IxnelixNotebook notebook = Notebook;
			try
			{
				F.Run(() =>
				{
					notebook.MenuClick("AceButton", "ShowAceOptions", "");
					Assert.True(F.App.ObjectBrowser.FindForm().Visible);
					Assert.Same(F.App.Options, F.App.ObjectBrowser.PropertyGrid.SelectedObject);

					// picking "thin" in the grid thins every splitter bar
					MultiSplitter splitter = notebook.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					// The bar width starts at 5. The finally block sets SplitterBarWidth back to
					// Thick for the tests that follow.
					Assert.Equal(5, splitter.BarWidth);
					GridItem row = DialogTests.Rows(F.App.ObjectBrowser.PropertyGrid.InternalGrid).Single(r => r.Label == "רוחב חוצץ");
					// The value goes through the row's own converter, as the grid would do with
					// typed text, and SetValue gets a null component. The option and the
					// splitter's width (3) must both change at once.
					row.PropertyDescriptor.SetValue(null, row.PropertyDescriptor.Converter.ConvertFrom("דק"));
					Assert.Equal(SplitterBarWidth.Thin, F.App.Options.SplitterBarWidth);
					Assert.Equal(3, splitter.BarWidth);
				});
			}
			finally
			{
				F.Run(() =>
				{
					F.App.Options.SplitterBarWidth = SplitterBarWidth.Thick;
					F.App.ObjectBrowser.FindForm().Close();
				});
			}
		}

		[Fact]
		public void SkinsAndSkinImagesSwitchFromTheMenuListsAndEveryPartRestyles()
		{
			IxnelixNotebook notebook = Notebook;
			// The current skin file is kept so that the finally block can restore it.
			string skin = F.Run(() => F.App.Options.SkinFileName);
			try
			{
				F.Run(() =>
				{
					AocAttribsList skins = notebook.GetSkinsMenu();
					List<string> names = skins.Cast<Dictionary<string, object>>().Select(i => (string)i["text"]).ToList();
					Assert.Contains("Teal", names);
					// The current skin is the menu item whose text plus ".skin" is the options'
					// file name, and its "checked" entry is the string "true".
					Assert.Equal("true", skins.Cast<Dictionary<string, object>>().Single(i => (string)i["text"] + ".skin" == skin)["checked"]);

					MultiSplitter splitter = notebook.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh.RootPanel;
					Color menu = notebook.MainMenuStrip.BackColor;
					Color border = splitter.BackColor;
					// The skinid parameter is the item's index in the skins menu list, as text.
					notebook.MenuClick("AceButton", "skinid", names.IndexOf("Teal").ToString());
					Assert.Equal("Teal.skin", F.App.Options.SkinFileName);
					Assert.NotEqual(menu, notebook.MainMenuStrip.BackColor);
					Assert.NotEqual(border, splitter.BackColor);
					// The splitter's colour must come from the SplitterPanelBorder draw style of
					// the new skin.
					Assert.Equal(F.App.GetDrawStyle("SplitterPanelBorder").BackColor, splitter.BackColor);

					// K4: the file name in the options
					F.App.Options.SkinFileName = skin;
					// Setting the option alone, without the menu, brings the first skin's menu
					// colour back.
					Assert.Equal(menu, notebook.MainMenuStrip.BackColor);

					// the skin images: new images come from the chosen set
					AocAttribsList sets = notebook.GetSkinImagesMenu();
					int teal = sets.Cast<Dictionary<string, object>>().Select(i => (string)i["text"]).ToList().IndexOf("Teal");
					notebook.MenuClick("AceButton", "skinimagesid", teal.ToString());
					// After choosing the Teal image set, a newly loaded image must show that set's
					// colour at its first pixel.
					Assert.Equal(Color.Teal.ToArgb(), ((Bitmap)ImageLoader.Load("page.png")).GetPixel(0, 0).ToArgb());
				});
			}
			finally
			{
				F.Run(() =>
				{
					// The chosen image folder is cleared before the skin is restored.
					ImageLoader.ImagesFolder = null;
					F.App.Options.SkinFileName = skin;
				});
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void StyleCommandsEditTheStyleTheElementReads()
		{
			IxnelixNotebook notebook = Notebook;
			// The search skips MultiSplitter, so the result is a panel that is not itself a
			// splitter.
			IxnelixSplitterPanel panel = F.Run(() => AppFixture.Find<IxnelixSplitterPanel>(notebook.PageViewCollection.SelectedPageView.IxnelixPage.IxnelixMesh, p => !(p is MultiSplitter)));
			// Both style colours are saved so the finally block can put them back.
			Color back = F.Run(() => F.App.GetDrawStyle("SplitterPanel").BackColor);
			Color box = F.Run(() => F.App.GetDrawStyle("MessageBox").BackColor);
			try
			{
				// the panel's "Style"
				Assert.Equal(0, DialogTests.Answering<Form>(F, () => panel.MenuClick("Main", "Style", null),
					form => ((DrawStyle)AppFixture.Find<PropertyGrid>(form, g => true).SelectedObject).BackColor = Color.Orange, "אישור"));
				Assert.Equal(Color.Orange, F.Run(() => panel.BackColor));

				// the message box's "סגנון"
				Assert.Equal(0, DialogTests.Answering<Form>(F, () => AceMessageBox.Show("בדיקה", "סגנון"), form =>
				{
					// the right-click menu's item, clicked once the box is up
					if (form is AceMessageBox)
						form.BeginInvoke((Action)(() => form.ContextMenuStrip.Items[0].PerformClick()));
					else
						((DrawStyle)AppFixture.Find<PropertyGrid>(form, g => true).SelectedObject).BackColor = Color.Khaki;
				}, "אישור", "אשר"));
				Assert.Equal(Color.Khaki, F.Run(() => F.App.GetDrawStyle("MessageBox").BackColor));

				// "StyleCR" and the property grid's style button choose a colour
				Assert.Equal(0, F.RunAnswering(() => notebook.MenuClick("AceButton", "StyleCR", ""), "Cancel"));
				F.Run(() => F.App.ShowPropertiesForObject(panel));
				ToolStripItem style = F.Run(() => F.App.ObjectBrowser.PropertyGrid.Toolbar.Items.Cast<ToolStripItem>().Single(i => i.ToolTipText == "סגנון"));
				// The property grid's style button is found by its tooltip, and its colour dialog
				// is confirmed. The panel is expected to stay Orange.
				Assert.Equal(0, F.RunAnswering(() => style.PerformClick(), "OK"));
				Assert.Equal(Color.Orange, F.Run(() => panel.BackColor));
			}
			finally
			{
				F.Run(() =>
				{
					F.App.GetDrawStyle("SplitterPanel").BackColor = back;
					F.App.GetDrawStyle("MessageBox").BackColor = box;
					if (F.App.ObjectBrowser.FindForm() != null)
						F.App.ObjectBrowser.FindForm().Close();
				});
				// After the styles are restored directly, the panel's Style dialog is opened and
				// confirmed once more. The last assert then checks that the panel shows the
				// restored colour.
				DialogTests.Answering<Form>(F, () => panel.MenuClick("Main", "Style", null), form => { }, "אישור");
			}
			Assert.Equal(back, F.Run(() => panel.BackColor));
		}
	}
}
