/*
 * Tests of the article's commands, templates, links and drags, driven through the running program.
 * The Collection attribute puts them in the shared "Program" collection, so every test uses the
 * same AppFixture and the same application. Each test body runs on the UI thread through
 * OnNewPage, which removes its page afterwards and fails the test if any exception reached the
 * message loop. Options a test changes are saved first and put back in a finally block, since
 * later tests see the same application. Modal dialogs are answered through RunAnswering, and the
 * count of unused answers it returns is asserted to be zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinTabControl;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// The article's commands (its title buttons and menus), templates, links and drags.
	/// </summary>
	[Collection("Program")]
	public class ArticleTests
	{
		/// <summary>
		/// The fixture xUnit injects for the collection. State changed through it carries over to
		/// later tests unless a test restores it.
		/// </summary>
		private readonly AppFixture F;
		/// <summary>
		/// Full type name passed to the "NewControl" command.
		/// </summary>
		private const string Dummy = "Solvelin.Ace.UI.DummyIxnelixControl";

		public ArticleTests(AppFixture fixture)
		{
			F = fixture;
		}

		/// <summary>
		/// Builds the argument for "NewControl". With no caption it is the type name alone. With
		/// caption "א" it becomes "Solvelin.Ace.UI.DummyIxnelixControl,,'א,א'": two commas, then
		/// the caption twice inside quotes.
		/// </summary>
		private static IxnelixArticle Open(IxnelixSplitterPanel panel, string type, string caption = null)
		{
			panel.MenuClick("Main", "NewControl", caption == null ? type : type + ",,'" + caption + "," + caption + "'");
			return Ui.Article(panel);
		}

		/// <summary>
		/// DragSourceHelperEventArgs is built by reflection because the flags search only
		/// non-public instance constructors. The argument list must match that constructor's
		/// parameters, or CreateInstance throws at run time. The source control is passed twice,
		/// with all effects allowed.
		/// </summary>
		private static DragSourceHelperEventArgs DragStart(Control source, Point location)
		{
			return (DragSourceHelperEventArgs)Activator.CreateInstance(typeof(DragSourceHelperEventArgs),
				BindingFlags.Instance | BindingFlags.NonPublic, null,
				new object[] { source, source, location, DragDropEffects.All }, null);
		}

		/// <summary>
		/// SingleOrDefault gives null when the mesh has no frame and throws when it has more than
		/// one. Tests that call this therefore expect at most one frame on the page.
		/// </summary>
		private static IxnelixFrameWin Frame(IxnelixPageView page)
		{
			return page.IxnelixMesh.AceFrameWinCollection.Cast<IxnelixFrameWin>().SingleOrDefault();
		}

		/// <summary>Runs test on a new page of its own, removed afterwards.</summary>
		private void OnNewPage(Action<IxnelixPageView, List<IxnelixSplitterPanel>> test)
		{
			// The whole test body runs in one call on the UI thread. The finally block removes the
			// page even after a failed assertion.
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					test(page, Ui.EmptyPanels(page));
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			// Checked on the test thread after Run returns, so exceptions caught by the fixture's
			// ThreadException handler during the body fail the test here.
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void MaximiseInsideTheParentFloatsTheArticleOverTheMeshAndDocksItBack()
		{
			OnNewPage((page, panels) =>
			{
				// The test relies on the application's default mode being InsideParent. It asserts
				// that mode rather than setting it.
				Assert.Equal(MaximizeType.InsideParent, F.App.MaximizeMode);
				IxnelixArticle article = Open(panels[0], Dummy);
				IIxnelixControl c = Ui.Controls(article).Single();
				// The private click handler is called directly, with the title as sender.
				Ui.Call(article, "m_ArticleTitle_MaximizeButtonClick", article.ArticleTitle, EventArgs.Empty);
				IxnelixFrameWin frame = Frame(page);
				Assert.Same(article, Ui.Article(frame.IxnelixSplitterPanel));
				// While maximised, the frame is sized to the whole mesh.
				Assert.Equal(page.IxnelixMesh.Size, frame.Size);
				Assert.True(IxnelixGui.IsMaximized(c));
				Assert.True(article.IsMaximized);

				// pressed again (here through the title's double-click) it docks back where it was
				Ui.Call(article.ArticleTitle, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 100, 5, 0));
				// The second press leaves no frame, and the article is back in panel 0.
				Assert.Null(Frame(page));
				Assert.Same(article, Ui.Article(panels[0]));
				Assert.False(IxnelixGui.IsMaximized(c));
				Assert.False(article.IsMaximized);
			});
		}

		[Fact]
		public void MaximiseIntoANotebookLeavesAPlaceholderThatRestores()
		{
			// Saved here and restored in the finally block, because the application is shared.
			MaximizeType saved = F.App.MaximizeMode;
			try
			{
				// Both notebook modes go through the same steps, each on a new page.
				foreach (MaximizeType mode in new[] { MaximizeType.NewNotebookInCurrentScreen, MaximizeType.NewNotebookInOtherScreen })
				{
					OnNewPage((page, panels) =>
					{
						F.App.MaximizeMode = mode;
						IxnelixArticle article = Open(panels[0], Dummy, "א");
						Open(panels[0], Dummy, "ב");
						// Makes the first tab current, so the maximise acts on c, the control
						// taken at index 0 below.
						article.ControlViewCollection.SelectedIndex = 0;
						IIxnelixControl c = Ui.Controls(article)[0];
						// Window-view count before maximising, compared again by restored.
						int notebooks = F.App.ZoneCollection.SelectedZone.WindowViewCollection.Count;
						// The single maximised notebook view in the selected zone, or null when
						// there is none.
						Func<IxnelixNotebook> maximised = () => F.App.ZoneCollection.SelectedZone.WindowViewCollection
							.Cast<IxnelixNotebookView>().OfType<MaxIxnelixNotebookView>().Select(v => v.IxnelixNotebook).SingleOrDefault();
						// Checks shared by both restore paths: c is back at index 0, both controls
						// are present, no maximised notebook is left, and the window-view count is
						// as before.
						Action restored = () =>
						{
							Assert.Same(c, Ui.Controls(article)[0]);
							Assert.Equal(2, Ui.Controls(article).Count);
							Assert.Null(maximised());
							Assert.Equal(notebooks, F.App.ZoneCollection.SelectedZone.WindowViewCollection.Count);
						};

						// the title button; restored by the placeholder
						Ui.Call(article, "m_ArticleTitle_MaximizeButtonClick", article.ArticleTitle, EventArgs.Empty);
						// Visible is read straight away, so the test throws here if no maximised
						// notebook was made.
						IxnelixNotebook max = maximised();
						Assert.True(max.Visible);
						Assert.Same(max, IxnelixNotebook.GetWindow((Control)c));
						// While c is maximised, the article's first slot holds a placeholder in
						// its place.
						MaxPlaceHolderControl holder = Assert.IsType<MaxPlaceHolderControl>(Ui.Controls(article)[0]);
						Assert.Equal("החלון הוגדל למסך מלא. לחץ כאן להחזירו", ((Control)holder).Controls.OfType<Label>().Single().Text);
						// In both modes the maximised notebook sits at the top-left of the working
						// area of the screen found from Ui.Notebook(F).
						Assert.Equal(Screen.FromControl(Ui.Notebook(F)).WorkingArea.Location, max.Location);
						// Clicking the placeholder's label is the first restore path.
						Ui.Call(holder, "OnLabelClick");
						restored();

						// the "ViewMaximize" menu command; restored by closing the maximised notebook
						article.MenuClick("Title", "ViewMaximize", "");
						// Closing the maximised notebook directly is the second restore path.
						maximised().Close();
						restored();
					});
				}
			}
			finally
			{
				F.App.MaximizeMode = saved;
			}
		}

		[Fact]
		public void DockButtonFloatsTheArticleAndDocksItBackOrFlashesWhenNoPanelIsFree()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy);
				// The first press floats the article. The frame keeps panel 0's Id as its source,
				// and panel 0 is empty meanwhile.
				Ui.Call(article, "m_ArticleTitle_DockButtonClick", article.ArticleTitle, EventArgs.Empty);
				IxnelixFrameWin frame = Frame(page);
				Assert.Same(article, Ui.Article(frame.IxnelixSplitterPanel));
				Assert.Equal(panels[0].Id, frame.SourcePanelId);
				Assert.False(article.IsDocked);
				Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[0].Status);

				// The second press docks it back into the panel recorded as the source.
				Ui.Call(article, "m_ArticleTitle_DockButtonClick", article.ArticleTitle, EventArgs.Empty);
				Assert.Null(Frame(page));
				Assert.Same(article, Ui.Article(panels[0]));
				Assert.True(article.IsDocked);

				// floating again, with every panel taken: it stays floating and flashes
				Ui.Call(article, "m_ArticleTitle_DockButtonClick", article.ArticleTitle, EventArgs.Empty);
				// Every panel in the list is filled, so a dock has nowhere to go.
				foreach (IxnelixSplitterPanel panel in panels)
					Open(panel, Dummy);
				// One more open form after the failed dock is what the test takes as the flash.
				int forms = Application.OpenForms.Count;
				Ui.Call(article, "m_ArticleTitle_DockButtonClick", article.ArticleTitle, EventArgs.Empty);
				Assert.Same(article, Ui.Article(Frame(page).IxnelixSplitterPanel));
				Assert.Equal(forms + 1, Application.OpenForms.Count);
			});
		}

		[Fact]
		public void CloseButtonClosesTheTabOrTheWholeArticle()
		{
			// Saved and restored in the finally block, because the option is shared.
			bool saved = F.App.Options.ButtonClosesAllArticle;
			try
			{
				OnNewPage((page, panels) =>
				{
					F.App.Options.ButtonClosesAllArticle = false;
					IxnelixArticle article = Open(panels[0], Dummy, "א");
					Open(panels[0], Dummy, "ב");
					IIxnelixControl first = Ui.Controls(article)[0];
					// With the option off, two tabs and one press leave only the first control. A
					// second press empties the panel and disposes that control.
					Ui.Call(article, "HandleCloseButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Same(first, Ui.Controls(article).Single());
					Ui.Call(article, "HandleCloseButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[0].Status);
					Assert.True(((Control)first).IsDisposed);

					// With the option on, a single press empties the panel even though the article
					// has two controls.
					F.App.Options.ButtonClosesAllArticle = true;
					article = Open(panels[1], Dummy, "א");
					Open(panels[1], Dummy, "ב");
					Ui.Call(article, "HandleCloseButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[1].Status);

					// closing the last control of a floating article closes its frame
					F.App.Options.ButtonClosesAllArticle = false;
					// Makes the page's only frame, so Frame(page) finds it.
					panels[2].MenuClick("Main", "NewFloatingControl", Dummy);
					article = Ui.Article(Frame(page).IxnelixSplitterPanel);
					Ui.Call(article, "HandleCloseButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Null(Frame(page));
				});
			}
			finally
			{
				F.App.Options.ButtonClosesAllArticle = saved;
			}
		}

		[Fact]
		public void TabMenuRenamesAndRemovesTabs()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy, "א");
				Open(panels[0], Dummy, "ב");
				article.ControlViewCollection.SelectedIndex = 0;
				// The answer types "ראשון" into the dialog's first text box and clicks the button
				// named after "=>". A return of 0 shows the dialog opened and took the answer.
				Assert.Equal(0, F.RunAnswering(() => article.MenuClick("Tab", "RenameTab", ""), "ראשון=>אישור"));
				Assert.Equal("ראשון", article.CurrentControlView.Caption);
				UltraTabControl tabs = Ui.Get<StdTabControl>(article, "m_TabControl");
				Assert.Equal("ראשון", tabs.Tabs[0].Text);
				// The caption stays as before, so the button named in this answer leaves it
				// unchanged.
				Assert.Equal(0, F.RunAnswering(() => article.MenuClick("Tab", "RenameTab", ""), "אחר=>ביטול"));
				Assert.Equal("ראשון", article.CurrentControlView.Caption);

				// Removes the current, first tab. "ב" becomes current and its control is shown.
				article.MenuClick("Tab", "RemoveTab", "");
				Assert.Equal("ב", article.CurrentControlView.Caption);
				Assert.True(((Control)article.CurrentControlView.IxnelixControl).Visible);
				Assert.Single(Ui.Controls(article));
			});
		}

		[Fact]
		public void ChangeTitleSetsTheUserCaptionWithTheAccountSuffixRules()
		{
			Ui.Register();
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], typeof(TestDataControl).FullName);
				TestDataControl c = (TestDataControl)Ui.Controls(article).Single();

				// The article's Text starts with the new caption and may carry more after it.
				Assert.Equal(0, F.RunAnswering(() => article.MenuClick("Title", "ChangeTitle", ""), "כותרת=>אשר"));
				Assert.Equal("כותרת", c.UserCaption);
				Assert.StartsWith("כותרת", article.Text);

				// "!" at the end: no account title; the dialog shows the title without it
				c.UserCaption = "ישן!";
				string shown = null;
				// The callback reads the dialog's text and its AppendHierAccountTitle flag.
				Ui.RunClosing(F, () => article.MenuClick("Title", "ChangeTitle", ""), form =>
				{
					shown = ((ChangeTitleForm)form).Text;
					Assert.False(((ChangeTitleForm)form).AppendHierAccountTitle);
				});
				// Worked case: "ישן!" is shown as "ישן" with the flag off, and the stored caption
				// is unchanged until the dialog is confirmed.
				Assert.Equal("ישן", shown);
				Assert.Equal("ישן!", c.UserCaption);
				Assert.Equal(0, F.RunAnswering(() => article.MenuClick("Title", "ChangeTitle", ""), "חדש=>אשר"));
				// Confirming "חדש" stores "חדש!": the "!" follows the caption when the flag was
				// off.
				Assert.Equal("חדש!", c.UserCaption);

				// a typed "!" at the end is kept apart from the suffix by a space
				c.UserCaption = "ישן";
				Assert.Equal(0, F.RunAnswering(() => article.MenuClick("Title", "ChangeTitle", ""), "קריאה!=>אשר"));
				// Typed "קריאה!" is stored as "קריאה! ", with a trailing space after the "!".
				Assert.Equal("קריאה! ", c.UserCaption);
			});
		}

		[Fact]
		public void ViewCommandsShowOrHideToolbarsTitleAndTabs()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy);
				Assert.True(article.ShowTitle);
				article.MenuClick("Title", "ViewTitle", "");
				Assert.False(article.ShowTitle);
				// A hidden title also has zero height.
				Assert.Equal(0, article.ArticleTitle.Height);
				article.MenuClick("Title", "ViewTitle", "");
				Assert.True(article.ShowTitle);

				Assert.True(article.ShowTabs);
				article.MenuClick("Title", "ViewTabs", "");
				Assert.False(article.ShowTabs);
				article.MenuClick("Title", "ViewTabs", "");
				Assert.True(article.ShowTabs);

				// Toggled relative to its starting value rather than an assumed one. The article's
				// ToolsVisible follows the current view.
				bool tools = article.CurrentControlView.ToolsVisible;
				article.MenuClick("Title", "ViewToolBars", "");
				Assert.Equal(!tools, article.CurrentControlView.ToolsVisible);
				Assert.Equal(!tools, article.ToolsVisible);
				article.MenuClick("Title", "ViewToolBars", "");
				Assert.Equal(tools, article.CurrentControlView.ToolsVisible);
			});
		}

		[Fact]
		public void CopiedControlIsPastedDockedOrFloatingOnAPageWithNoDockedControl()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy);
				((DummyIxnelixControl)Ui.Controls(article).Single()).FillColor = Color.Green;
				// Puts plain text on the clipboard first, so CanPaste starts false whatever an
				// earlier test copied.
				Clipboard.SetData(DataFormats.Text, "not a control");
				Assert.False(IxnelixControlHelper.CanPaste());

				article.MenuClick("Title", "CopyControl", "");
				Assert.True(IxnelixControlHelper.CanPaste());
				panels[1].MenuClick("Main", "PasteControl", "");
				DummyIxnelixControl pasted = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[1])).Single();
				Assert.NotSame(Ui.Controls(article).Single(), pasted);
				// Colours are compared as ARGB because Color equality also compares names, so
				// named Green would not equal the same colour read back.
				Assert.Equal(Color.Green.ToArgb(), pasted.FillColor.ToArgb());

				// a page of one empty panel has no docked control: the paste floats
				IxnelixPageView single = Ui.Notebook(F).InternalAddPage(new IxnelixPage(), -1);
				try
				{
					Assert.Single(Ui.EmptyPanels(single));
					Ui.EmptyPanels(single)[0].MenuClick("Main", "PasteControl", "");
					// The panel stays empty, and the pasted control lives in the page's frame
					// instead.
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, Ui.EmptyPanels(single)[0].Status);
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(Frame(single).IxnelixSplitterPanel)).Single());
				}
				finally
				{
					Ui.RemovePage(single);
				}
			});
		}

		[Fact]
		public void ArticleTemplateIsWrittenAndReadBackWithNewIds()
		{
			string file = Path.Combine(Ui.TemplatesDir, "written7.template");
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy, "א");
				Open(panels[0], Dummy, "ב");
				((DummyIxnelixControl)Ui.Controls(article)[1]).FillColor = Color.Green;
				article.MenuClick("Title", "SaveAsTemplate", file);
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				Assert.Equal("IxnelixArticle", doc.DocumentElement.Name);
				// Counts DummyIxnelixControl elements under any child of LoadedControls: one per
				// tab, so two.
				Assert.Equal(2, doc.SelectNodes("IxnelixArticle/LoadedControls/*/Solvelin.Ace.UI.DummyIxnelixControl").Count);

				Assert.True(panels[1].LoadArticleFromFile(file, null));
				List<IIxnelixControl> read = Ui.Controls(Ui.Article(panels[1]));
				Assert.Equal(2, read.Count);
				Assert.Equal(Color.Green.ToArgb(), ((DummyIxnelixControl)read[1]).FillColor.ToArgb());
				// The read controls share no Id with the originals.
				Assert.Empty(read.Select(c => c.Id).Intersect(Ui.Controls(article).Select(c => c.Id)));
				// Tab captions are read back in their saved order.
				Assert.Equal(new[] { "א", "ב" }, Ui.Article(panels[1]).ControlViewCollection.Cast<IxnelixControlView>().Take(2).Select(v => v.Caption));
				// The test expects this exact TemplateFile on the second read control.
				Assert.Equal("written7__2.template!", read[1].TemplateFile);

				// read into a panel that has an article, the controls are added to it
				Assert.True(panels[1].LoadArticleFromFile(file, null));
				// Two controls from the first read plus two from this one make four.
				Assert.Equal(4, Ui.Controls(Ui.Article(panels[1])).Count);
				// A missing file returns false and leaves the panel empty.
				Assert.False(panels[2].LoadArticleFromFile(file + ".none", null));
				Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[2].Status);
			});
			File.Delete(file);
		}

		[Fact]
		public void ObjectTemplateIsWrittenInstantiatedAndDeleted()
		{
			string file = Path.Combine(Ui.TemplatesDir, "object7.template");
			OnNewPage((page, panels) =>
			{
				DummyIxnelixControl c = (DummyIxnelixControl)Ui.Controls(Open(panels[0], Dummy)).Single();
				c.FillColor = Color.Green;
				// Saved by name only; the test then loads it from TemplatesDir, so the file is
				// expected there.
				AceControlsManager.Instance.SaveAsTemplate(c, "object7.template", true);
				IxnelixObjectTemplate template = IxnelixObjectTemplate.Load(file);
				Assert.Equal("object7", template.Name);
				Assert.Equal(typeof(DummyIxnelixControl), template.ObjectType);
				// The instance takes the given Id and the template's saved FillColor. It is
				// disposed below because it is never placed in a panel.
				DummyIxnelixControl made = (DummyIxnelixControl)template.CreateInstance("made7");
				Assert.Equal("made7", made.Id);
				Assert.Equal(Color.Green.ToArgb(), made.FillColor.ToArgb());
				made.Dispose();

				// The template's command with this caption deletes its file, after which Load
				// returns null.
				template.GetCurrentCommands(null).Single(cmd => cmd.Caption == "מחק").Execute();
				Assert.False(File.Exists(file));
				Assert.Null(IxnelixObjectTemplate.Load(file));
			});
		}

		[Fact]
		public void PropertiesStylePrintAndImageCommandsReachTheirObject()
		{
			Ui.Register();
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], typeof(TestDataControl).FullName);
				TestDataControl c = (TestDataControl)Ui.Controls(article).Single();
				// Properties from the article's menu selects the article in the property grid.
				// From the control's own menu it selects the control.
				article.MenuClick("Title", "Properties", "");
				Assert.Same(article, F.App.ObjectBrowser.PropertyGrid.SelectedObject);
				c.MenuClick("Main", "Properties", "");
				Assert.Same(c, F.App.ObjectBrowser.PropertyGrid.SelectedObject);

				string title = null;
				Ui.RunClosing(F, () => article.MenuClick("Title", "Style", ""), form => title = form.Text);
				Assert.Equal("סגנון - מאמר", title);

				// Each of these article commands reaches the control, which records the command's
				// name.
				foreach (string command in new[] { "Print", "CopyAsImage", "SaveAsImage" })
				{
					article.MenuClick("Title", command, "");
					Assert.Equal(command, c.LastCommand);
				}
			});
		}

		[Fact]
		public void LinkOpensInTheSameArticleWithBackAndForwardOrInANewOne()
		{
			// Saved and restored in the finally block, because the option is shared.
			bool saved = F.App.Options.LinkOpensInNewArticle;
			try
			{
				OnNewPage((page, panels) =>
				{
					F.App.Options.LinkOpensInNewArticle = false;
					IxnelixArticle article = Open(panels[0], Dummy);
					DummyIxnelixControl source = (DummyIxnelixControl)Ui.Controls(article).Single();
					source.FillColor = Color.Green;
					IxnelixControlDescription target = AceControlsManager.Instance.GetIxnelixControlDescription(typeof(DummyIxnelixControl));
					// The property list names FillColor, and the linked copy is expected to come
					// out green.
					AceLinkCommand link = new AceLinkCommand(source, target, new List<string> { "FillColor" });
					// Kept before the link runs, because back and forward are checked on this
					// view.
					IxnelixControlView view = article.CurrentControlView;
					link.Execute();
					DummyIxnelixControl linked = (DummyIxnelixControl)Ui.Controls(article).Single();
					Assert.NotSame(source, linked);
					Assert.Equal(Color.Green.ToArgb(), linked.FillColor.ToArgb());
					Assert.True(((Control)linked).Visible && ((Control)linked).FindForm() == Ui.Notebook(F));

					Assert.True(view.CanGoBack);
					// Back returns the source undisposed and still in this article. Forward goes
					// to the linked control, and GoBack resets to the source for the next part.
					Ui.Call(article, "m_ArticleTitle_BackButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Same(source, Ui.Controls(article).Single());
					Assert.False(((Control)source).IsDisposed);
					Assert.Same(article, IxnelixArticle.GetArticle((Control)source));
					Assert.False(view.CanGoBack);
					Ui.Call(article, "m_ArticleTitle_ForwardButtonClick", article.ArticleTitle, EventArgs.Empty);
					Assert.Same(linked, Ui.Controls(article).Single());
					view.GoBack();

					// in a new article: the panel is cut and the control opens beside it
					F.App.Options.LinkOpensInNewArticle = true;
					link.Execute();
					Assert.Same(source, Ui.Controls(article).Single());
					// The control opened beside is taken as the last loaded dummy on this page
					// that is neither the source nor the first linked control.
					IxnelixSplitterPanel beside = IxnelixSplitterPanel.GetIxnelixSplitterPanel((Control)IxnelixGui.Application.AceControlsManager.LoadedControls
						.Cast<IIxnelixControl>().Last(x => x is DummyIxnelixControl && x != source && x != linked && IxnelixPage.GetPage((Control)x) == page.IxnelixPage));
					Assert.NotSame(IxnelixSplitterPanel.GetIxnelixSplitterPanel((Control)source), beside);

					// beside a floating control it opens floating
					panels[1].MenuClick("Main", "NewFloatingControl", Dummy);
					IIxnelixControl floating = Ui.Controls(Ui.Article(Frame(page).IxnelixSplitterPanel)).Single();
					new AceLinkCommand(floating, target, null).Execute();
					// The first floating frame plus the one the link opened; Frame(page) would
					// throw here.
					Assert.Equal(2, page.IxnelixMesh.AceFrameWinCollection.Count);
				});
			}
			finally
			{
				F.App.Options.LinkOpensInNewArticle = saved;
			}
		}

		[Fact]
		public void CaptionLinkClickAndDragAndTitleDropsReachTheControl()
		{
			Ui.Register();
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], typeof(TestDataControl).FullName);
				TestDataControl c = (TestDataControl)Ui.Controls(article).Single();
				// The title handlers are called directly. Each event is expected as the control's
				// most recent entry in c.Events.
				Ui.Call(article, "ArticleTitle_InCaptionClick", article.ArticleTitle, new TitleBarCaptionEventArgs("id7", "text7"));
				Assert.Equal("id7", ((TitleBarCaptionEventArgs)c.Events.Last().EventData).Id);
				Assert.Equal(AceApplicationEventType.TitleLinkClicked, c.Events.Last().EventType);
				Ui.Call(article, "ArticleTitle_InCaptionBeforeDrag", article.ArticleTitle, new TitleBarCaptionEventArgs("id8", "text8"));
				Assert.Equal(AceApplicationEventType.TitleLinkBeforeDrag, c.Events.Last().EventType);

				// a control that takes title drops gets them; one that does not leaves them to the article
				DataObject data = new DataObject("Cluster", "abc");
				DragEventArgs enter = Ui.Drop(data);
				Ui.Call(article.ArticleTitle, "OnDragEnter", enter);
				Assert.Equal(DragDropEffects.None, enter.Effect);
				c.TakesTitleDrops = true;
				enter = Ui.Drop(data);
				Ui.Call(article.ArticleTitle, "OnDragEnter", enter);
				Assert.Equal(DragDropEffects.Move, enter.Effect);
				Ui.Call(article.ArticleTitle, "OnDragDrop", Ui.Drop(data));
				Assert.Equal("abc", c.Dropped);
			});
		}

		[Fact]
		public void DraggedArticleMovesToAnEmptyPanelOrMergesIntoAnArticle()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy);
				// Drag begins at (10, 5) on the title; the handler is given a null sender.
				DragSourceHelperEventArgs start = DragStart(article.ArticleTitle, new Point(10, 5));
				Ui.Call(article, "m_DragSourceHelper_BeforeStartDrag", null, start);
				Assert.False(start.Cancel);
				Assert.Same(article, start.Data);
				// The article wrapped as drag data, used for all the drops below.
				DataObject data = new DataObject(article);

				DragEventArgs enter = Ui.Drop(data);
				Ui.Call(panels[1], "OnDragEnter", enter);
				Assert.Equal(DragDropEffects.Move, enter.Effect);
				// Dropped on an empty panel, the article moves there and panel 0 empties.
				Ui.Call(panels[1], "OnDragDrop", Ui.Drop(data));
				Assert.Same(article, Ui.Article(panels[1]));
				Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[0].Status);

				IxnelixArticle other = Open(panels[2], Dummy);
				// Dropped on another article, its control is merged in, giving two controls, and
				// panel 1 empties.
				Ui.Call(other, "OnDragDrop", Ui.Drop(data));
				Assert.Equal(2, Ui.Controls(other).Count);
				Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panels[1].Status);

				// no drag from a floating or a maximised article
				Ui.Call(other, "m_ArticleTitle_MaximizeButtonClick", other.ArticleTitle, EventArgs.Empty);
				start = DragStart(other.ArticleTitle, new Point(10, 5));
				Ui.Call(other, "m_DragSourceHelper_BeforeStartDrag", null, start);
				Assert.True(start.Cancel);
				// Restored from maximised, then floated by the dock button. Dragging is cancelled
				// again.
				IxnelixGui.RestoreMaximizedIxnelixControl();
				Ui.Call(other, "m_ArticleTitle_DockButtonClick", other.ArticleTitle, EventArgs.Empty);
				start = DragStart(other.ArticleTitle, new Point(10, 5));
				Ui.Call(other, "m_DragSourceHelper_BeforeStartDrag", null, start);
				Assert.True(start.Cancel);

				// no drop on a page of a single panel
				IxnelixPageView single = Ui.Notebook(F).InternalAddPage(new IxnelixPage(), -1);
				try
				{
					enter = Ui.Drop(data);
					Ui.Call(Ui.EmptyPanels(single)[0], "OnDragEnter", enter);
					Assert.Equal(DragDropEffects.None, enter.Effect);
				}
				finally
				{
					Ui.RemovePage(single);
				}
			});
		}

		[Fact]
		public void DraggedTabMovesItsControlToAnotherArticleOrPanelUnlessRefusedThere()
		{
			Ui.Register();
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy, "א");
				Open(panels[0], typeof(TestDataControl).FullName, "ב");
				TestDataControl refused = (TestDataControl)Ui.Controls(article)[1];
				UltraTabControl tabs = Ui.Get<StdTabControl>(article, "m_TabControl");
				// Rectangles of tab 0 and tab 2, the tab after the two controls. Points 3 pixels
				// inside each are the drag starts, and dragging from tab 2 is cancelled.
				Rectangle first = tabs.GetTabRect(0), plus = tabs.GetTabRect(2);
				DragSourceHelperEventArgs start = DragStart(tabs, new Point(first.X + 3, first.Y + 3));
				Ui.Call(article, "m_TabDragSourceHelper_BeforeStartDrag", null, start);
				// Dragging the first tab carries its control view, whose control is "א".
				IxnelixControlView view = Assert.IsType<IxnelixControlView>(start.Data);
				IIxnelixControl moved = view.IxnelixControl;
				start = DragStart(tabs, new Point(plus.X + 3, plus.Y + 3));
				Ui.Call(article, "m_TabDragSourceHelper_BeforeStartDrag", null, start);
				Assert.True(start.Cancel);

				// onto another article, before the tab under the cursor
				IxnelixArticle other = Open(panels[1], Dummy, "ג");
				UltraTabControl otherTabs = Ui.Get<StdTabControl>(other, "m_TabControl");
				// A screen point 3 pixels inside the other article's first tab, so the drop lands
				// before "ג" and the moved control becomes index 0.
				Point at = otherTabs.Parent.PointToScreen(new Point(otherTabs.GetTabRect(0).X + 3, otherTabs.GetTabRect(0).Y + 3));
				Ui.Call(other, "OnDragDrop", new DragEventArgs(new DataObject(view), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Move));
				Assert.Same(moved, Ui.Controls(other)[0]);
				// Only the refused control stays in the source article.
				Assert.Same(refused, Ui.Controls(article).Single());
				// undo moves the working control back, redo moves it again
				F.App.AceCommandManager.Undo();
				Assert.Same(moved, Ui.Controls(article)[0]);
				// After undo the moved control is back and not disposed.
				Assert.False(((Control)moved).IsDisposed);
				F.App.AceCommandManager.Redo();
				Assert.Same(moved, Ui.Controls(other)[0]);

				// onto an empty panel; a control not allowed in panels is refused there
				view = IxnelixControlView.GetIxnelixControlView(moved);
				Ui.Call(panels[2], "OnDragDrop", Ui.Drop(view));
				Assert.Same(moved, Ui.Controls(Ui.Article(panels[2])).Single());
				// With InSplitter off, drag-enter on an empty panel allows no effect.
				refused.InSplitter = false;
				DragEventArgs enter = Ui.Drop(IxnelixControlView.GetIxnelixControlView(refused));
				Ui.Call(panels[2], "OnDragEnter", enter);
				Assert.Equal(DragDropEffects.None, enter.Effect);
			});
		}

		[Fact]
		public void DroppedLinkOpensItsControlInAnArticleOrAnEmptyPanel()
		{
			OnNewPage((page, panels) =>
			{
				IxnelixArticle article = Open(panels[0], Dummy);
				IIxnelixControl source = Ui.Controls(article).Single();
				IxnelixControlDescription target = AceControlsManager.Instance.GetIxnelixControlDescription(typeof(DummyIxnelixControl));
				// A link built with no property list.
				IxnelixLink link = new AceLinkCommand(source, target, null).AceLink;

				// not onto its own article
				DragEventArgs enter = Ui.Drop(link);
				Ui.Call(article, "OnDragEnter", enter);
				// Only Move is ruled out when the link enters its own article.
				Assert.NotEqual(DragDropEffects.Move, enter.Effect);

				IxnelixArticle other = Open(panels[1], Dummy);
				// Dropped on another article, the link adds a second control there.
				Ui.Call(other, "OnDragDrop", Ui.Drop(link));
				Assert.Equal(2, Ui.Controls(other).Count);

				// Dropped on an empty panel, the link opens a dummy control in a new article
				// there.
				Ui.Call(panels[2], "OnDragDrop", Ui.Drop(link));
				Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(panels[2])).Single());
			});
		}
	}
}
