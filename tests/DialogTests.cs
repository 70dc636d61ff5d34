/*
 * Drives the application's dialogs through the shared AppFixture and checks what they show and
 * what they return. Modal dialogs are answered with the fixture's RunAnswering, or with Answering,
 * which adds a 20 ms timer that hands each newly shown modal form of one type to a look callback
 * while it waits for its answer. Rows walks a PropertyGrid's item tree from its root for the
 * property-grid tests. Tests that change options or open forms restore or close them in finally
 * blocks, because the Program collection shares one fixture and its application across tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// The dialogs (H1-H9): About, the message box, the rename and change-title dialogs, the error
	/// console, printing, the property grid and the "Properties" commands.
	/// </summary>
	[Collection("Program")]
	public class DialogTests
	{
		/// <summary>
		/// The collection fixture, which xUnit hands to each new instance; the tests reach the
		/// application and its forms through its Run calls.
		/// </summary>
		private readonly AppFixture F;

		public DialogTests(AppFixture fixture)
		{
			F = fixture;
		}

		/// <summary>
		/// F.RunAnswering, handing each modal window of type T that opens to look before it is answered.
		/// </summary>
		internal static int Answering<T>(AppFixture f, Action action, Action<T> look, params string[] answers) where T : Form
		{
			// Started before RunAnswering's own timer, so it comes first when both are due.
			Timer timer = f.Run(() =>
			{
				// Forms already handed to look, so a dialog that stays open over several ticks is
				// looked at only once.
				List<T> seen = new List<T>();
				Timer t = new Timer();
				// Polls every 20 ms, and a form is taken only once it is both modal and visible.
				t.Interval = 20;
				t.Tick += delegate
				{
					// ToList copies the open forms first, so the loop is unaffected if look opens
					// or closes forms while it runs.
					foreach (T form in Application.OpenForms.OfType<T>().ToList())
					{
						if (form.Modal && form.Visible && !seen.Contains(form))
						{
							seen.Add(form);
							look(form);
						}
					}
				};
				t.Start();
				// The timer is returned out of F.Run so that the finally block can dispose of it,
				// also through F.Run.
				return t;
			});
			try
			{
				// While action's dialogs are open, the timer calls look on them; RunAnswering's
				// return value is passed straight back.
				return f.RunAnswering(action, answers);
			}
			finally
			{
				// Disposed even when action or an assertion throws, so later tests' dialogs never
				// reach this look callback.
				f.Run(() => timer.Dispose());
			}
		}

		/// <summary>Every row of the grid's items.</summary>
		internal static IEnumerable<GridItem> Rows(PropertyGrid grid)
		{
			// Climbs from the selected item to the root so the walk covers the whole grid
			// whichever row is selected; with no selection there are no rows.
			GridItem root = grid.SelectedGridItem;
			while (root != null && root.Parent != null)
				root = root.Parent;
			return root == null ? new GridItem[0] : Rows(root);
		}

		/// <summary>
		/// Depth-first and lazy: an item comes before its children, and each child's whole subtree
		/// before the next child.
		/// </summary>
		private static IEnumerable<GridItem> Rows(GridItem item)
		{
			yield return item;
			foreach (GridItem child in item.GridItems)
			{
				foreach (GridItem row in Rows(child))
					yield return row;
			}
		}

		private IxnelixNotebook Notebook
		{
			// The first window view's notebook in the selected zone, read again through F.Run each
			// time the property is used.
			get { return F.Run(() => F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook); }
		}

		[Fact]
		public void AboutFromTheMenuAndFromTheStatusItemListsTheAssembliesUnderTheProgramsCaption()
		{
			IxnelixNotebook notebook = Notebook;
			List<string> captions = new List<string>();
			int rows = 0;
			// One callback serves both ways of opening About, collecting the caption label and the
			// assembly list's row count each time.
			Action<About> look = about =>
			{
				captions.Add(AppFixture.Find<Label>(about, l => l.Text.StartsWith("אודות")).Text);
				rows = AppFixture.Find<ListView>(about, l => true).Items.Count;
			};

			// The two ways in are the notebook's menu command and the status item on the main menu
			// strip, which must be the only one of its type.
			Assert.Equal(0, Answering(F, () => notebook.MenuClick("AceButton", "ShowAboutForm", ""), look, "המשך"));
			Assert.Equal(0, Answering(F, () => notebook.MainMenuStrip.Items.OfType<StatusToolStripItem>().Single().PerformClick(), look, "המשך"));

			string expected = "אודות " + F.Run(() => F.App.Caption);
			// Both openings must show the same caption, made from the label's prefix and the
			// application's Caption.
			Assert.Equal(new[] { expected, expected }, captions);
			// Asks only for more than three assembly rows, not for an exact count.
			Assert.True(rows > 3);
			// Once both are answered, no About form may remain open.
			Assert.Empty(F.Run(() => Application.OpenForms.OfType<About>().ToList()));
		}

		[Fact]
		public void MessageBoxShowsEachButtonSetAndAnswersWithTheButtonClicked()
		{
			// Each tuple is a button set, the texts it must show in order, and the result of
			// clicking the last of them; YesNo, for example, is answered with its second text and
			// expects No.
			var sets = new[]
			{
				Tuple.Create(AceMessageBoxButtons.Ok, new[] { "אשר" }, AceMessageBoxResult.Ok),
				Tuple.Create(AceMessageBoxButtons.OkSample, new[] { "אשר", "דוגמא" }, AceMessageBoxResult.Sample),
				Tuple.Create(AceMessageBoxButtons.OkShow, new[] { "אשר", "הצג" }, AceMessageBoxResult.Show),
				Tuple.Create(AceMessageBoxButtons.OkCancel, new[] { "אשר", "בטל" }, AceMessageBoxResult.Cancel),
				Tuple.Create(AceMessageBoxButtons.YesNo, new[] { "כן", "לא" }, AceMessageBoxResult.No),
				Tuple.Create(AceMessageBoxButtons.YesNoCancel, new[] { "כן", "לא", "בטל" }, AceMessageBoxResult.Cancel),
			};
			foreach (var set in sets)
			{
				string[] shown = null;
				string message = null;
				AceMessageBoxResult result = AceMessageBoxResult.Ok;
				// The default result Ok and the format argument 7 stay the same for every set, so
				// the label must read the format with 7 filled in.
				Answering<AceMessageBox>(F, () => result = AceMessageBox.Show(set.Item1, AceMessageBoxResult.Ok, "בדיקה", "הודעה {0}", 7),
					box =>
					{
						// The buttons are read from the panel holding them and reversed, so each
						// expected list is in the reverse of the panel's control order.
						shown = AppFixture.Find<Panel>(box, p => p.Controls.OfType<AceMessageBoxButton>().Any()).Controls.OfType<AceMessageBoxButton>().Select(b => b.Text).Reverse().ToArray();
						message = AppFixture.Find<Label>(box, l => l.Text.StartsWith("הודעה")).Text;
					}, set.Item2.Last());
				Assert.Equal(set.Item2, shown);
				Assert.Equal("הודעה 7", message);
				Assert.Equal(set.Item3, result);
			}

			// custom button texts
			AceMessageBoxResult custom = AceMessageBoxResult.Ok;
			// With custom texts the answer names a custom text, and the second of three texts in a
			// YesNoCancel box gives No.
			Assert.Equal(0, F.RunAnswering(() => custom = AceMessageBox.Show(null, AceMessageBoxButtons.YesNoCancel, new[] { "שמור", "זרוק", "חזור" },
				AceMessageBoxResult.Yes, "בדיקה", "לשמור?"), "זרוק"));
			Assert.Equal(AceMessageBoxResult.No, custom);
		}

		[Fact]
		public void DontShowAgainIsRememberedInTheOptionsAndTheDefaultResultAnswersInstead()
		{
			// The remembered messages before the test, so that the finally block drops only the
			// entries this test adds.
			List<int> before = F.Run(() => F.App.Options.AnnoyingMessages.ToList());
			string title = "בדיקה " + Guid.NewGuid();
			// Each starting value differs from what its assert expects, so a result that is never
			// assigned fails.
			AceMessageBoxResult first = AceMessageBoxResult.Cancel, second = AceMessageBoxResult.Ok, third = AceMessageBoxResult.Ok;
			try
			{
				// not ticked: asked again
				Answering<AceMessageBox>(F, () => first = AceMessageBox.ShowAnnoying(AceMessageBoxButtons.YesNo, AceMessageBoxResult.No, title, "שוב?"),
					box => Assert.True(AppFixture.Find<CheckBox>(box, c => true).Visible), "כן");
				Assert.Equal(AceMessageBoxResult.Yes, first);
				// Left unticked, the box leaves the remembered list at its old size.
				Assert.Equal(before.Count, F.Run(() => F.App.Options.AnnoyingMessages.Count));

				// ticked: remembered, and the default result answers from then on
				Answering<AceMessageBox>(F, () => second = AceMessageBox.ShowAnnoying(AceMessageBoxButtons.YesNo, AceMessageBoxResult.No, title, "שוב?"),
					box => AppFixture.Find<CheckBox>(box, c => true).Checked = true, "כן");
				Assert.Equal(AceMessageBoxResult.Yes, second);
				// Ticking the box adds exactly one entry.
				Assert.Equal(before.Count + 1, F.Run(() => F.App.Options.AnnoyingMessages.Count));
				// This time RunAnswering returns 1 rather than 0, and the result is the default No
				// passed to ShowAnnoying rather than the Yes answer.
				Assert.Equal(1, F.RunAnswering(() => third = AceMessageBox.ShowAnnoying(AceMessageBoxButtons.YesNo, AceMessageBoxResult.No, title, "שוב?"), "כן"));
				Assert.Equal(AceMessageBoxResult.No, third);
			}
			finally
			{
				// Removes only the entries that were not there before, keeping any already
				// remembered.
				F.Run(() => F.App.Options.AnnoyingMessages.RemoveAll(h => !before.Contains(h)));
			}
		}

		[Fact]
		public void RenameDialogGivesTheTrimmedTextOrNullOnCancel()
		{
			// cancelled starts non-null so that Assert.Null proves the cancel path assigned it.
			string typed = null, cancelled = "";
			// The two dialogs take the answers in order: the first types text with leading spaces
			// and then confirms, the second cancels.
			Assert.Equal(0, F.RunAnswering(() =>
			{
				typed = IxnelixGui.RenameDialogBox("שם חדש", "ישן");
				cancelled = IxnelixGui.RenameDialogBox("שם חדש", "ישן");
			}, "  חדש =>אישור", "ביטול"));
			// The leading spaces typed are gone from the result.
			Assert.Equal("חדש", typed);
			Assert.Null(cancelled);
		}

		[Fact]
		public void ChangeTitleDialogKeepsTheAccountSuffixConvention()
		{
			string[] results = new string[4];
			List<Tuple<string, bool>> shown = new List<Tuple<string, bool>>();
			// Answered in order: the first confirms unchanged, the second and third type a new
			// title and confirm, and the fourth types and then cancels.
			Answering<ChangeTitleForm>(F, () =>
			{
				results[0] = IxnelixGui.ChangeTitleDialog("כותרת", "$!");
				results[1] = IxnelixGui.ChangeTitleDialog("כותרת", "ישן");
				results[2] = IxnelixGui.ChangeTitleDialog("כותרת", "ישן");
				results[3] = IxnelixGui.ChangeTitleDialog("כותרת", "ישן");
			}, form => shown.Add(Tuple.Create(form.Text, form.AppendHierAccountTitle)), "אשר", "חדש=>אשר", "קריאה!=>אשר", "זה לא=>בטל");

			// "$!" opens as "$" without the account and comes back as it was
			Assert.Equal(Tuple.Create("$", false), shown[0]);
			Assert.Equal("$!", results[0]);
			// A plain title opens as it is, with the account suffix option on.
			Assert.Equal(Tuple.Create("ישן", true), shown[1]);
			Assert.Equal("חדש", results[1]);
			// a typed "!" at the end is kept apart from the no-account mark
			Assert.Equal("קריאה! ", results[2]);
			// A cancelled dialog returns the title it was given, not the typed text.
			Assert.Equal("ישן", results[3]);
		}

		[Fact]
		public void ErrorMessageOpensTheConsoleWithTimeStampedLinesAndItsButtonClearsIt()
		{
			try
			{
				F.Run(() =>
				{
					// Two messages, the second with a source and a subject, which the console
					// shows as subject, colon, message, then source in brackets.
					F.App.ErrorMessage("שגיאה ראשונה");
					F.App.ErrorMessage("שגיאה שנייה", "בודק", "נושא");
				});
				// The pause lets the console open before it is looked for; Single also requires it
				// to be the only one.
				F.Pump(600);
				F.Run(() =>
				{
					ErrorConsole console = Application.OpenForms.OfType<ErrorConsole>().Single();
					Assert.True(console.Visible);
					ListBox list = AppFixture.Find<ListBox>(console, l => true);
					// The whole line must be a stamp of two-digit date and time fields, then " ::
					// " and the message; only the last two lines are checked, so earlier entries
					// don't matter.
					Assert.Matches(new Regex(@"^\d\d-\d\d-\d\d \d\d:\d\d:\d\d :: שגיאה ראשונה$"), (string)list.Items[list.Items.Count - 2]);
					Assert.EndsWith(":: נושא: שגיאה שנייה (בודק)", (string)list.Items[list.Items.Count - 1]);
					// The newest line is the selected one.
					Assert.Equal(list.Items.Count - 1, list.SelectedIndex);

					ToolStripButton clear = AppFixture.Find<ToolStrip>(console, t => true).Items.OfType<ToolStripButton>().Single(b => b.Text == "מחק הכל");
					// Clearing empties the list and disables the button itself, since nothing is
					// left to clear.
					clear.PerformClick();
					Assert.Empty(list.Items);
					Assert.False(clear.Enabled);
				});
			}
			finally
			{
				// Closes every console even when an assert fails, so that the next test starts
				// without one.
				F.Run(() => Application.OpenForms.OfType<ErrorConsole>().ToList().ForEach(c => c.Close()));
			}
		}

		[Fact]
		public void PrintPreviewPageSetupAndPrinterChoiceOpenAndCancel()
		{
			AcePrint print = F.Run(() => new AcePrint());
			DialogResult printer = DialogResult.OK;
			int previews = 0;
			// Only the preview form is looked at; the first answer closes it and the second
			// cancels the printer choice.
			Answering<PrintPreviewDialog>(F, () =>
			{
				print.Print(Notebook);
				printer = print.SetPrinter();
			}, preview => previews++, "Close", "Cancel");
			// Exactly one preview opens for the one Print call.
			Assert.Equal(1, previews);
			Assert.Equal(DialogResult.Cancel, printer);
		}

		[Fact]
		public void PropertyGridFollowsLinksToSubObjectsWithHistoryAndSelectsAndResetsValues()
		{
			IxnelixApplicationOptions options = F.Run(() => F.App.Options);
			// Saved so that the finally block can undo both the 7 set below and the reset.
			int files = F.Run(() => options.LayoutOptions.MaxNumOfFiles);
			try
			{
				F.Run(() =>
				{
					AceSPG grid = F.App.ObjectBrowser.PropertyGrid;
					F.App.ShowPropertiesForObject(options);
					Assert.True(F.App.ObjectBrowser.FindForm().Visible);
					// Showing an object opens the browser form and makes it the grid's selected
					// object.
					Assert.Same(options, grid.SelectedObject);

					// the complex property is a link to its own page
					GridItem link = Rows(grid.InternalGrid).Single(r => r.Label == "אפשרויות פרישה");
					((UITypeEditor)link.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue(null, null, null);
					// EditValue on the link, called with null context, provider and value, moved
					// the grid onto the sub-object instead of editing a value.
					Assert.Same(options.LayoutOptions, grid.SelectedObject);
					Assert.Contains(Rows(grid.InternalGrid), r => r.Label == "מספר קבצי גיבוי מירבי");

					// The history buttons are found by their tooltips.
					ToolStripItem back = grid.Toolbar.Items.Cast<ToolStripItem>().Single(i => i.ToolTipText == "הקודם");
					ToolStripItem forward = grid.Toolbar.Items.Cast<ToolStripItem>().Single(i => i.ToolTipText == "הבא");
					// After one step into a sub-object, back is possible and forward is not.
					Assert.True(back.Enabled);
					Assert.False(forward.Enabled);
					back.PerformClick();
					Assert.Same(options, grid.SelectedObject);
					Assert.True(forward.Enabled);
					forward.PerformClick();
					Assert.Same(options.LayoutOptions, grid.SelectedObject);
					// an object shown after going back drops the way forward
					back.PerformClick();
					F.App.ShowPropertiesForObject(F.App.ZoneCollection.SelectedZone);
					// Back from the zone lands on options, because the layout entry that used to
					// follow options was dropped.
					back.PerformClick();
					Assert.Same(options, grid.SelectedObject);

					// select a property, and reset it to its default
					options.LayoutOptions.MaxNumOfFiles = 7;
					// Selects the row by the property's PropertyInfo; the grid labels it with its
					// display name.
					F.App.ShowPropertyForObject(options.LayoutOptions, typeof(LayoutOptions).GetProperty("MaxNumOfFiles"));
					Assert.Equal("מספר קבצי גיבוי מירבי", grid.InternalGrid.SelectedGridItem.Label);
					// The test checks only that the reset moved the value off 7, not what the
					// default is.
					grid.ResetToDefaultValue();
					Assert.NotEqual(7, options.LayoutOptions.MaxNumOfFiles);
				});
			}
			finally
			{
				F.Run(() =>
				{
					// Restores the saved value and closes the browser form, whatever the test left
					// behind.
					options.LayoutOptions.MaxNumOfFiles = files;
					F.App.ObjectBrowser.FindForm().Close();
				});
			}
		}

		[Fact]
		public void PropertiesCommandsShowTheirObjectAndATrayShowsItsPropertyPage()
		{
			IxnelixNotebook notebook = Notebook;
			try
			{
				F.Run(() =>
				{
					AceSPG grid = F.App.ObjectBrowser.PropertyGrid;
					Form browser = null;

					// Each Properties command retargets the same grid inside the same browser
					// form.
					notebook.MenuClick("AceButton", "Properties", "");
					browser = F.App.ObjectBrowser.FindForm();
					Assert.True(browser.Visible);
					Assert.Same(notebook, grid.SelectedObject);

					notebook.MenuClick("AceButton", "zone:Properties", "");
					Assert.Same(F.App.ZoneCollection.SelectedZone, grid.SelectedObject);

					IxnelixPageView pageView = notebook.PageViewCollection.SelectedPageView;
					pageView.MenuClick("Main", "Properties", null);
					Assert.Same(pageView, grid.SelectedObject);

					// Any splitter panel in the page's mesh will do.
					IxnelixSplitterPanel panel = AppFixture.Find<IxnelixSplitterPanel>(pageView.IxnelixPage.IxnelixMesh, p => true);
					panel.MenuClick("Main", "Properties", null);
					Assert.Same(panel, grid.SelectedObject);
					// A splitter panel brings no custom property page into the browser.
					Assert.Null(AppFixture.Find<AcePropertyPage>(browser, p => true));

					// the tray of the clock strip names its own property page
					IxnelixTray tray = F.App.WindowCollection[0].OwnedForms.OfType<IxnelixTrayForm>().Single().IxnelixTray;
					F.App.ShowPropertiesForObject(tray);
					// A tray brings its own property page into the browser.
					AceTrayPropertyPage page = AppFixture.Find<AceTrayPropertyPage>(browser, p => true);
					Assert.True(page.Visible);
					CheckBox seconds = AppFixture.Find<CheckBox>(page, c => c.Text == "הצג שניות");
					// Seconds are expected to be shown at the start.
					Assert.True(seconds.Checked);
					// Unticking updates the tray at once, and its label then holds only two
					// two-digit fields.
					seconds.Checked = false;
					Assert.False(tray.ShowSeconds);
					Assert.Matches(new Regex(@"^\d\d:\d\d$"), AppFixture.Find<Label>(tray, l => true).Text);
					seconds.Checked = true;
					Assert.True(tray.ShowSeconds);

					// Showing a splitter panel again takes the tray's page out of the browser.
					panel.MenuClick("Main", "Properties", null);
					Assert.Null(AppFixture.Find<AcePropertyPage>(browser, p => true));
				});
			}
			finally
			{
				// Closes the browser even when an assert fails, before errors are checked.
				F.Run(() => F.App.ObjectBrowser.FindForm().Close());
			}
			// No errors may have been reported while the test ran.
			Assert.Empty(F.Errors);
		}
	}
}
