/*
 * Exercises the tray side of the running application: the main bar's status reaching the
 * notebook's status item, the clock and memory label on the strip owned by the first notebook,
 * tray items with their tooltips, and the dimmer over a notebook. Tests reach the UI through F.Run
 * and let time pass with F.Pump between steps, because icon turns, the strip and the dim form
 * change over time. Most changes are undone in finally blocks, so the next test in the shared
 * collection starts from the same status, display flag and dimmer state.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// The tray icon and the status item (G1), the clock and memory strip (G2, L4), tray items (G3)
	/// and the dimmer (G5).
	/// </summary>
	[Collection("Program")]
	public class TrayTests
	{
		private readonly AppFixture F;

		public TrayTests(AppFixture fixture)
		{
			F = fixture;
		}

		private IxnelixNotebook Notebook
		{
			// Each read goes through F.Run, so the property can be used from the test body outside
			// any F.Run block, as the dimmer test does.
			get { return F.Run(() => F.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook); }
		}

		[Fact]
		public void TrayStatusFeedsTheNotebookStatusItemAndSeveralIconsTakeTurns()
		{
			IxnelixMainForm bar = (IxnelixMainForm)F.Run(() => F.App.AceBar);
			// Single throws unless the notebook's menu holds exactly one status item.
			StatusToolStripItem item = F.Run(() => Notebook.MainMenuStrip.Items.OfType<StatusToolStripItem>().Single());
			string startText = F.Run(() => bar.StatusText);
			string startIcon = F.Run(() => bar.StatusIconName);
			// Before anything changes, the item's tooltip must already mirror the bar's status
			// text.
			Assert.Equal(startText, F.Run(() => item.ToolTipText));
			try
			{
				// Two names are given so there is something to rotate through; the later check
				// only requires that the current name is one of these two.
				string[] icons = { "disconnect1.ico", "Solvelin.Ace.UI.Resources.disconnect1.ico;Ixnelix" };
				F.Run(() => bar.SetTrayInfo(icons, "מתחבר"));
				F.Pump(300);
				Assert.Equal("מתחבר", F.Run(() => item.ToolTipText));
				Assert.NotNull(F.Run(() => item.Image));
				string first = F.Run(() => bar.StatusIconName);
				// the icons take turns every half second
				DateTime until = DateTime.Now.AddSeconds(5);
				while (F.Run(() => bar.StatusIconName) == first && DateTime.Now < until)
					F.Pump(100);
				Assert.NotEqual(first, F.Run(() => bar.StatusIconName));
				Assert.Contains(F.Run(() => bar.StatusIconName), icons);
				F.Run(() => bar.SetTrayBalloon("בדיקה", "הודעה", 100));
			}
			finally
			{
				// Restores the starting icon and text even when an assertion fails, because later
				// tests read the same bar.
				F.Run(() => bar.SetTrayInfo(startIcon, startText));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ClockStripRidesOnTheFirstNotebookAndDoubleClickShowsMemoryThatAClickFrees()
		{
			F.Pump(1200);
			F.Run(() =>
			{
				IxnelixNotebook notebook = F.App.WindowCollection[0];
				// Single also asserts that the first notebook owns exactly one tray form.
				IxnelixTrayForm strip = notebook.OwnedForms.OfType<IxnelixTrayForm>().Single();
				// The predicate accepts any label, so this takes the first Label that Find returns
				// inside the tray.
				Label label = AppFixture.Find<Label>(strip.IxnelixTray, l => true);
				// OnDoubleClick is protected on Control, so it is raised through reflection, as a
				// real double-click would raise it.
				MethodInfo raise = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
				try
				{
					Assert.True(strip.Visible);
					Assert.True(notebook.Bounds.Contains(strip.Location));
					Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d$"), label.Text);
					raise.Invoke(label, new object[] { EventArgs.Empty });
					Assert.True(F.App.Options.DisplayMemStatInTray);
					// A double-click switches the label from a HH:MM:SS time to a number made of
					// digits, separators and spaces; here 12,345 or 1 234.5 would pass.
					Assert.Matches(new Regex(@"^[\d,.\s]+$"), label.Text);
					typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
					// A single click while the memory figure shows must leave the label showing a
					// number, not switch it back to the clock.
					Assert.Matches(new Regex(@"^[\d,.\s]+$"), label.Text);
					raise.Invoke(label, new object[] { EventArgs.Empty });
					Assert.Matches(new Regex(@"^\d\d:\d\d:\d\d$"), label.Text);

					// shown again over a focused notebook, the strip leaves the keys with it
					notebook.Focus();
					strip.Hide();
					strip.ShowDelayed(10);
				}
				finally
				{
					// The double-click set DisplayMemStatInTray on the shared options, so it is
					// cleared here for the tests that follow.
					F.App.Options.DisplayMemStatInTray = false;
				}
			});
			F.Pump(300);
			// OwnedForms.Single assumes the strip is still the notebook's only owned form; after
			// the delayed show, the notebook must still hold the focus.
			F.Run(() => Assert.True(F.App.WindowCollection[0].OwnedForms.Single().Visible && F.App.WindowCollection[0].ContainsFocus));
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TrayItemsStandForObjectsWithTheirToolTips()
		{
			IxnelixTray tray = F.Run(() => F.App.WindowCollection[0].OwnedForms.OfType<IxnelixTrayForm>().Single().IxnelixTray);
			object thing = new IxnelixApplicationOptions();
			F.Run(() =>
			{
				// The tooltip component is the private field m_ToolTip, read through reflection so
				// the test can see the text the tray set.
				ToolTip tips = (ToolTip)typeof(IxnelixTray).GetField("m_ToolTip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray);
				IxnelixTrayItem item = tray.AddItem(thing);
				// Adding the same object a second time returns the existing item rather than a
				// duplicate.
				Assert.Same(item, tray.AddItem(thing));
				Assert.Same(item, tray.GetTrayItem(thing));
				Assert.Contains(item, tray.Controls.Cast<Control>());
				Assert.Equal(thing.ToString(), tips.GetToolTip(item));

				// from another thread too
				Thread other = new Thread(() => tray.SetToolTip(item, "מצב חדש"));
				other.Start();
				other.Join();
				// Join waits for the worker, and DoEvents then processes pending messages, so an
				// update passed to the UI thread lands before the tooltip is read.
				Application.DoEvents();
				Assert.Equal("מצב חדש", tips.GetToolTip(item));

				tray.RemoveItem(item);
				// After removal the tray no longer maps the object to an item, and the control is
				// gone from its children.
				Assert.Null(tray.GetTrayItem(thing));
				Assert.DoesNotContain(item, tray.Controls.Cast<Control>());
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DimmerGreysOverTheControlUntilStopped()
		{
			// The notebook is read before the try block so that the finally block only has to stop
			// the dimmer.
			IxnelixNotebook notebook = Notebook;
			try
			{
				F.Run(() => Dimmer.Start(notebook));
				F.Pump(200);
				F.Run(() =>
				{
					Form dim = Dimmer.DimForm;
					Assert.True(dim.Visible);
					Assert.Equal(notebook.Bounds, dim.Bounds);
					Bitmap image = (Bitmap)dim.BackgroundImage;
					// the menu bar, in the colour of its style, turned grey
					Point menu = notebook.PointToScreen(new Point(notebook.ClientSize.Width - 20, notebook.MainMenuStrip.Top + 5));
					Color c = image.GetPixel(menu.X - dim.Left, menu.Y - dim.Top);
					Color style = F.App.GetMenuDrawStyle("Main/").BackColor;
					// A style colour whose red equals its blue would shrink the range below to one
					// value, so a non-neutral colour is required first.
					Assert.NotEqual(style.R, style.B);
					Assert.True(Math.Abs(c.R - c.G) <= 1 && Math.Abs(c.G - c.B) <= 1);
					// Grey means the three channels differ by at most 1, at a level between the
					// style's red and blue; for a style of (200, 150, 100), a pixel of (150, 150,
					// 151) passes.
					Assert.InRange(c.R, Math.Min(style.R, style.B), Math.Max(style.R, style.B));
				});
			}
			finally
			{
				F.Run(() => Dimmer.Stop());
			}
			// Stop leaves DimForm null.
			Assert.Null(F.Run(() => Dimmer.DimForm));
		}
	}
}
