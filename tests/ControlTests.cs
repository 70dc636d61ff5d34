/*
 * Tests for how the UI hosts controls: panels, articles, chooser strips, templates, floating
 * frames, drawn panels, jumpouts and multi-tab strips. The static Ui class gives each test a fresh
 * page and its empty panels, reflection access to non-public handlers and fields, built drop
 * arguments, and a timer that closes modal forms. Three test control types are handed to
 * AceControlsManager through Ui.Register, which a test calls before it asks for one of them by
 * type name. Most tests do their UI work inside F.Run, remove the page they made in a finally
 * block, and then assert that F.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// What the control and article tests share: a page of their own and the UI's own handlers.
	/// </summary>
	internal static class Ui
	{
		/// <summary>
		/// Every page helper goes through this path, so the tests always act on the notebook of the
		/// first window view in the zone that is selected at the time of the call.
		/// </summary>
		public static IxnelixNotebook Notebook(AppFixture f)
		{
			return f.App.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook;
		}

		/// <summary>A new page (three empty panels) in the first notebook, selected.</summary>
		public static IxnelixPageView NewPage(AppFixture f)
		{
			// Every test that makes a page this way removes it again through RemovePage in a
			// finally block, so pages do not pile up in the shared fixture.
			return Notebook(f).InternalAddPage(null, -1);
		}

		public static void RemovePage(IxnelixPageView view)
		{
			// Mono's tab control fails to take the focus back from a selected page removed while it
			// holds it: another page is selected first
			IxnelixNotebook notebook = view.IxnelixNotebook;
			// If the view being removed is itself page 0, this selection does not move away from
			// it.
			notebook.PageViewCollection.SelectedPageView = notebook.PageViewCollection[0];
			view.PerformRemove();
		}

		/// <summary>
		/// Drains the root panel's enumerator into a list, so the result is a snapshot taken at the
		/// call. A panel filled later stays in the list. Calling again after panel [0] got an
		/// article returns the first panel that is still empty, which is how the notebook-menu step
		/// picks its target.
		/// </summary>
		public static List<IxnelixSplitterPanel> EmptyPanels(IxnelixPageView view)
		{
			List<IxnelixSplitterPanel> panels = new List<IxnelixSplitterPanel>();
			IEnumerator<IxnelixSplitterPanel> e = view.IxnelixMesh.RootPanel.GetEmptyPanelsEnumerator();
			while (e.MoveNext())
				panels.Add(e.Current);
			return panels;
		}

		/// <summary>Calls a method of target, public or not, as the UI calls its handlers.</summary>
		public static object Call(object target, string method, params object[] args)
		{
			// Walks from the runtime type up through its base types. DeclaredOnly searches each
			// level only once, so the most derived matching declaration wins. A method matches on
			// name, on parameter count, and on every argument fitting its parameter. A null
			// argument fits any parameter, and a by-ref parameter is checked against its element
			// type, so ProcessCmdKey(ref Message, Keys) still matches a boxed Message. The
			// method's return value comes back boxed, or null for void.
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == method && mi.GetParameters().Length == args.Length
						&& mi.GetParameters().Select((p, i) => args[i] == null
							|| (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(args[i])).All(ok => ok))
						return mi.Invoke(target, args);
				}
			}
			// Reached only when no level declares a fitting method; the exception names the
			// runtime type, not the level where the search stopped.
			throw new MissingMethodException(target.GetType().Name, method);
		}

		/// <summary>
		/// Same base-type walk as Call, but for fields. The first level that declares the name
		/// wins, and a T that does not fit the stored value throws InvalidCastException on the
		/// cast.
		/// </summary>
		public static T Get<T>(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo fi = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (fi != null)
					return (T)fi.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A drop as the UI raises it, with data built here.</summary>
		public static DragEventArgs Drop(object data)
		{
			// An IDataObject is passed through unchanged; any other value is wrapped in a
			// DataObject. The arguments carry no key state, point (0,0), all effects allowed and
			// Effect None, so a handler that sets Effect can be seen afterwards.
			IDataObject d = data as IDataObject ?? new DataObject(data);
			return new DragEventArgs(d, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
		}

		public static IxnelixArticle Article(IxnelixSplitterPanel panel)
		{
			// Null when the panel holds no article, for example an empty panel.
			return panel.Control as IxnelixArticle;
		}

		/// <summary>The real controls (no "+" chooser) of an article.</summary>
		public static List<IIxnelixControl> Controls(IxnelixArticle article)
		{
			// Maps each control view to its control and keeps only those IsRealControl accepts. An
			// article with two opened controls plus the "+" tab gives a list of two. The list is a
			// copy, so later tab changes do not alter it.
			return article.ControlViewCollection.Cast<IxnelixControlView>().Select(v => v.IxnelixControl)
				.Where(IxnelixArticle.IsRealControl).ToList();
		}

		public static string TemplatesDir
		{
			// The OpenTemplate commands in these tests pass paths relative to this folder. The
			// template tests write their files here and delete them after Run returns.
			get { return Path.Combine(Lanralin.AceFile.Instance.UserAppData, "Templates"); }
		}

		/// <summary>
		/// -1 means not loaded yet. Any other value, even 0, is the count from the single LoadFrom
		/// call and stops later calls from loading again.
		/// </summary>
		private static int s_Registered = -1;

		/// <summary>
		/// The test assembly's control types, handed in the way the program hands in an assembly
		/// (LoadFrom), once; returns what that LoadFrom counted.
		/// </summary>
		public static int Register()
		{
			if (s_Registered < 0)
				s_Registered = AceControlsManager.Instance.LoadFrom(typeof(Ui).Assembly);
			return s_Registered;
		}

		/// <summary>Closes the modal forms that action opens, after check has looked at each.</summary>
		public static void RunClosing(AppFixture f, Action action, Action<Form> check)
		{
			// The timer is created inside Run and ticks every 100 ms through the message loop. It
			// can therefore fire while action is blocked in a modal loop and close the dialog that
			// action opened.
			f.Run(() =>
			{
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 100;
				timer.Tick += delegate
				{
					// OpenForms is copied first because closing a form changes that collection
					// during the loop.
					foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					{
						if (form.Modal && form.Visible)
						{
							check(form);
							form.Close();
						}
					}
				};
				timer.Start();
				try
				{
					action();
				}
				finally
				{
					// Disposed in finally so the timer stops ticking even when action throws.
					timer.Dispose();
				}
			});
		}
	}

	/// <summary>
	/// A control type handed in by the tests: it keeps the data, commands and events that reach it,
	/// accepts "Cluster" data on chooser buttons, and can refuse splitter panels or take title drops.
	/// </summary>
	[IxnelixControl("בדיקת נתונים", "Test control", "", IxnelixControlUsage.All, "בדיקה")]
	public class TestDataControl : DummyIxnelixControl, IIxnelixControl
	{
		/// <summary>
		/// Filled from the "Cluster" format both by OnDragDrop and by DropTheDrag, and null when
		/// the data lacks that format. The NewControl command's data argument ends up here too
		/// ("abc" in the command test).
		/// </summary>
		public object Dropped;
		public string LastCommand;
		/// <summary>
		/// Hides the base class's member of the same name; NotifyEvent appends each event here and
		/// does not call the base.
		/// </summary>
		public new List<AceApplicationEventArgs> Events = new List<AceApplicationEventArgs>();
		/// <summary>
		/// Starts true and is returned through the explicit IIxnelixControl.AllowInSplitter, so a
		/// test can set it to keep the control out of splitter panels.
		/// </summary>
		public bool InSplitter = true;
		public bool TakesTitleDrops;
		/// <summary>
		/// Starts empty, not null, so UserCaption never reads as null before a caption is set.
		/// </summary>
		private string m_UserCaption = "";

		public override string UserCaption
		{
			get { return m_UserCaption; }
			set
			{
				m_UserCaption = value;
				// Raises the caption change on every set, even when the value does not change.
				OnCaptionChanged();
			}
		}

		/// <summary>
		/// True only when the data carries the "Cluster" format; the value itself is not inspected.
		/// </summary>
		public static bool CanAcceptObjects(IDataObject data)
		{
			return data.GetDataPresent("Cluster");
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			Dropped = e.Data.GetData("Cluster");
			base.OnDragDrop(e);
		}

		public override void MenuClick(string component, string cmd, string parm)
		{
			// Recorded before the base call, so LastCommand holds the command even if the base
			// handling fails.
			LastCommand = cmd;
			base.MenuClick(component, cmd, parm);
		}

		public override void NotifyEvent(AceApplicationEventArgs args)
		{
			Events.Add(args);
		}

		public override List<ICommand> GetCurrentCommands(object caller)
		{
			// The single command targets this control's MenuClick with "Main", "Test" and "".
			// Clicking it from a menu leaves LastCommand as "Test", which the jumpout right-click
			// test checks.
			return new List<ICommand> { new AceSimpleCommand("בדיקה", (System.Drawing.Image)null, this, "MenuClick", "Main", "Test", "") };
		}

		bool IIxnelixControl.AllowInSplitter
		{
			get { return InSplitter; }
		}

		bool IIxnelixControl.CanAcceptDragDrop(IDataObject data)
		{
			// The data is not looked at: only the TakesTitleDrops flag decides.
			return TakesTitleDrops;
		}

		void IIxnelixControl.DropTheDrag(object sender, DragEventArgs drgevent)
		{
			// Does not call the base, so a title drop only records the "Cluster" value.
			Dropped = drgevent.Data.GetData("Cluster");
		}
	}

	/// <summary>A control type the registration test leaves out through the exclude list.</summary>
	[IxnelixControl("בדיקת החרמה", "Test excluded control", "", IxnelixControlUsage.All, "בדיקה")]
	public class TestExcludedControl : DummyIxnelixControl
	{
	}

	/// <summary>A control type with tabs of its own (IMultiTabIxnelixControl), handed in by the tests.</summary>
	[IxnelixControl("בדיקת לשוניות", "Test multi-tab control", "", IxnelixControlUsage.All)]
	public class TestMultiTabControl : DummyIxnelixControl, IMultiTabIxnelixControl
	{
		/// <summary>
		/// Holds both the tab data and the selected index that SelectedIndex reads and writes.
		/// </summary>
		private readonly IxnelixControlTabDataCollection m_Tabs = new IxnelixControlTabDataCollection();
		private MultiTabIxnelixControlOrientation m_Orientation = MultiTabIxnelixControlOrientation.BottomRight;
		private IxnelixControlTabData m_Copied;

		public TestMultiTabControl()
		{
			// The control starts with one selected tab, so TabCount is 1 right after construction.
			AddTab(true, null, "א");
		}

		public IxnelixControlTabDataCollection TabsData { get { return m_Tabs; } }
		public int TabCount { get { return m_Tabs.Count; } }

		public void AddTab(bool select, object list, string caption)
		{
			// A null caption becomes "לשונית" plus the new tab's 1-based position. With one tab
			// present, the next one gets "לשונית 2", as the multi-tab test expects.
			IxnelixControlTabData data = new IxnelixControlTabData(caption ?? "לשונית " + (m_Tabs.Count + 1), null);
			m_Tabs.Add(data);
			// TabAdded fires with the new last index before any selection change, so handlers see
			// the tab before it is selected.
			if (TabAdded != null)
				TabAdded(this, new TabChangeEventArgs(m_Tabs.Count - 1, data));
			if (select)
				SelectedIndex = m_Tabs.Count - 1;
		}

		public event TabChangeEventHandler TabAdded;

		public void RemoveTab(int index)
		{
			// The data is read before removal so the event can carry the tab that was removed. The
			// selected index is left as the collection keeps it.
			IxnelixControlTabData data = m_Tabs[index];
			m_Tabs.RemoveAt(index);
			if (TabRemoved != null)
				TabRemoved(this, new TabChangeEventArgs(index, data));
		}

		public event TabChangeEventHandler TabRemoved;

		public void CopyTab(int index)
		{
			// Keeps a reference to the tab data, not a copy; CanPasteTab reports whether one has
			// been kept.
			m_Copied = m_Tabs[index];
		}

		public void PasteTab(int index)
		{
			// Goes through AddTab, so TabAdded fires and the new tab, captioned like the copied
			// one, is selected.
			AddTab(true, null, m_Copied.Caption);
		}

		public bool CanPasteTab()
		{
			return m_Copied != null;
		}

		public event TabChangeEventHandler TabCaptionChanged { add { } remove { } }

		public int SelectedIndex
		{
			get { return m_Tabs.SelectedIndex; }
			set
			{
				// Setting the same index again raises no SelectedIndexChanged.
				if (m_Tabs.SelectedIndex == value)
					return;
				m_Tabs.SelectedIndex = value;
				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler SelectedIndexChanged;

		public MultiTabIxnelixControlOrientation Orientation
		{
			get { return m_Orientation; }
			set
			{
				// Unlike SelectedIndex, OrientationChanged fires on every set, including the
				// current value.
				m_Orientation = value;
				if (OrientationChanged != null)
					OrientationChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler OrientationChanged;
	}

	/// <summary>
	/// Tests in one xUnit collection run one after another and share the AppFixture instance that
	/// the collection supplies.
	/// </summary>
	[Collection("Program")]
	public class ControlTests
	{
		private readonly AppFixture F;

		public ControlTests(AppFixture fixture)
		{
			F = fixture;
		}

		/// <summary>
		/// Full type name that the NewControl, NewFloatingControl and OpenTemplate steps below pass
		/// as command text.
		/// </summary>
		private const string Dummy = "Solvelin.Ace.UI.DummyIxnelixControl";

		[Fact]
		public void ChooserButtonInAnEmptyPanelOpensTheControlAsATab()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					// Hovering an empty panel is what places the shared static chooser inside it,
					// so Parent is checked right after the call.
					Ui.Call(panel, "HandleMouseHover", null, EventArgs.Empty);
					NewControlsPanel chooser = IxnelixSplitterPanel.NewControlsPanel;
					Assert.Same(panel, chooser.Parent);
					ToolStrip tool = chooser.Controls.OfType<ToolStrip>().First(t => t.Items[0].Text == "חלון חדש");
					ToolStripSplitButton button = (ToolStripSplitButton)tool.Items[0];
					// The strip is found by the text of its first item, and the control is chosen
					// by the text of a drop-down item.
					button.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "חלון דמא לבדיקה").PerformClick();

					IxnelixArticle article = Ui.Article(panel);
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(article).Single());
					Assert.Contains("חלון דמא לבדיקה", article.Text);
					// Once the panel holds an article, the chooser has been detached from it.
					Assert.Null(chooser.Parent);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void NewControlCommandOpensDockedWithCaptionsAndDataOrFloating()
		{
			Ui.Register();
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					// The command text is the type name, then data, then a quoted pair of
					// captions. Here "abc" reaches Dropped, the first caption becomes UserCaption
					// and starts the article text, and the second becomes the tab caption.
					panel.MenuClick("Main", "NewControl", typeof(TestDataControl).FullName + ",abc,'כותרת,לשונית'");
					IxnelixArticle article = Ui.Article(panel);
					TestDataControl c = (TestDataControl)Ui.Controls(article).Single();
					Assert.Equal("כותרת", c.UserCaption);
					Assert.Equal("לשונית", article.CurrentControlView.Caption);
					Assert.Equal("abc", c.Dropped);
					Assert.Contains(c.Events, e => e.EventType == AceApplicationEventType.ControlCreatedByUser);
					Assert.StartsWith("כותרת", article.Text);

					// an unknown type opens nothing
					panel.MenuClick("Main", "NewControl", "Solvelin.Ace.UI.NoSuchControl");
					Assert.Single(Ui.Controls(article));

					// A floating control goes into a new frame of the page's mesh and leaves the
					// docked article with its single control.
					panel.MenuClick("Main", "NewFloatingControl", Dummy);
					IxnelixFrameWin frame = page.IxnelixMesh.AceFrameWinCollection.Cast<IxnelixFrameWin>().Single();
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(frame.IxnelixSplitterPanel)).Single());
					Assert.Single(Ui.Controls(article));

					// from the notebook's menu the control opens in the page's active panel, or floating when asked
					IxnelixSplitterPanel active = Ui.EmptyPanels(page)[0];
					page.IxnelixMesh.ActivePanel = active;
					Ui.Notebook(F).MenuClick("Main", "NewControl", Dummy);
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(active)).Single());
					Ui.Notebook(F).MenuClick("Main", "NewFloatingControl", Dummy);
					// The notebook's floating command adds a second frame to the one opened from
					// the panel.
					Assert.Equal(2, page.IxnelixMesh.AceFrameWinCollection.Count);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TemplatesFolderMenusOpenArticleAndObjectTemplatesDockedOrFloating()
		{
			string dir = Ui.TemplatesDir;
			// The "7" suffixes keep these names apart from anything else in the user's template
			// folder. The "_" folder checks that such folders stay out of the menu even with a
			// template inside.
			string sub = Path.Combine(dir, "בדיקה7");
			string hidden = Path.Combine(dir, "_hidden7");
			Directory.CreateDirectory(sub);
			Directory.CreateDirectory(hidden);
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					List<IxnelixSplitterPanel> panels = Ui.EmptyPanels(page);
					panels[0].MenuClick("Main", "NewControl", Dummy);
					IxnelixArticle source = Ui.Article(panels[0]);
					DummyIxnelixControl original = (DummyIxnelixControl)Ui.Controls(source).Single();
					// The red fill marks both templates, so copies built from them can be told
					// from a fresh control.
					original.FillColor = System.Drawing.Color.Red;
					source.MenuClick("Title", "SaveAsTemplate", Path.Combine(sub, "article7.template"));
					// The article template is copied into the "_" folder so that folder is not
					// empty when the menu leaves it out.
					File.Copy(Path.Combine(sub, "article7.template"), Path.Combine(hidden, "article7.template"), true);
					AceControlsManager.Instance.SaveAsTemplate(original, Path.Combine(sub, "object7.template"), true);

					// the menu lists the folder (not the "_" one) with its two templates
					Dictionary<string, object> folder = IxnelixSplitterPanel.GetUserTemplateMenus().Cast<Dictionary<string, object>>()
						.Single(d => (string)d["text"] == "בדיקה7");
					Assert.DoesNotContain(IxnelixSplitterPanel.GetUserTemplateMenus().Cast<Dictionary<string, object>>(), d => (string)d["text"] == "_hidden7");
					List<string> commands = ((System.Collections.IEnumerable)folder["items"]).Cast<Aoc.AocMenuInfo>().Select(m => m.Command).ToList();
					Assert.Contains(@"OpenTemplate(" + Path.Combine("בדיקה7", "article7.template") + ")", commands);
					Assert.Contains(@"OpenTemplate(" + Path.Combine("בדיקה7", "object7.template") + ")", commands);

					// an article template into an empty panel, then into the panel's article
					panels[1].MenuClick("Main", "OpenTemplate", Path.Combine("בדיקה7", "article7.template"));
					DummyIxnelixControl copy = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[1])).Single();
					Assert.NotSame(original, copy);
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), copy.FillColor.ToArgb());
					// Opened again on the same panel, the template adds to the existing article
					// instead of replacing it: two controls.
					panels[1].MenuClick("Main", "OpenTemplate", Path.Combine("בדיקה7", "article7.template"));
					Assert.Equal(2, Ui.Controls(Ui.Article(panels[1])).Count);

					// an object template into an empty panel
					panels[2].MenuClick("Main", "OpenTemplate", Path.Combine("בדיקה7", "object7.template"));
					DummyIxnelixControl fromObject = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[2])).Single();
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), fromObject.FillColor.ToArgb());
					Assert.Equal("object7.template!", fromObject.TemplateFile);

					// floating, from the panel and from the notebook
					panels[0].MenuClick("Main", "OpenFloatingTemplate", Path.Combine("בדיקה7", "article7.template"));
					Ui.Notebook(F).MenuClick("Main", "OpenFloatingTemplate", Path.Combine("בדיקה7", "object7.template"));
					// One frame comes from the panel's command and one from the notebook's, both
					// in this page's mesh.
					Assert.Equal(2, page.IxnelixMesh.AceFrameWinCollection.Count);

					// a missing template opens nothing
					panels[0].MenuClick("Main", "OpenTemplate", "none7.template");
					// The missing file leaves the source article untouched, and F.Errors is still
					// expected to be empty afterwards.
					Assert.Single(Ui.Controls(source));
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Directory.Delete(sub, true);
			Directory.Delete(hidden, true);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ChooserTemplatesButtonOpensAnArticleTemplateInTheEmptyPanel()
		{
			// Saved at the root of the templates folder, so the chooser lists it by file name
			// without extension: "chooser7".
			string file = Path.Combine(Ui.TemplatesDir, "chooser7.template");
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					List<IxnelixSplitterPanel> panels = Ui.EmptyPanels(page);
					panels[0].MenuClick("Main", "NewControl", Dummy);
					Ui.Article(panels[0]).MenuClick("Title", "SaveAsTemplate", file);

					// Hovering panels[1] moves the shared chooser there, so the template opens in
					// that panel and not in panels[0].
					Ui.Call(panels[1], "HandleMouseHover", null, EventArgs.Empty);
					ToolStrip tool = IxnelixSplitterPanel.NewControlsPanel.Controls.OfType<ToolStrip>().First(t => t.Items[0].Text == "תבניות");
					ToolStripSplitButton button = (ToolStripSplitButton)tool.Items[0];
					// The drop-down opening handler is called directly before searching the items;
					// the chooser7 item is looked for only after that call.
					Ui.Call(tool, "m_Button_DropDownOpening", button, EventArgs.Empty);
					button.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "chooser7").PerformClick();
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(panels[1])).Single());
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			File.Delete(file);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DataDroppedOnAChooserItemOpensAPrefilledControl()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					Ui.Call(panel, "HandleMouseHover", null, EventArgs.Empty);
					ToolStrip tool = IxnelixSplitterPanel.NewControlsPanel.Controls.OfType<ToolStrip>().First(t => t.Items[0].Text == "חלון חדש");
					ToolStripSplitButton button = (ToolStripSplitButton)tool.Items[0];
					// The drop-down is shown so the menu and its items have bounds. The drag point
					// is 5 pixels inside the item, in screen coordinates.
					button.ShowDropDown();
					ToolStripDropDownMenu menu = (ToolStripDropDownMenu)button.DropDown;
					ToolStripItem item = button.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "חלון דמא לבדיקה");
					System.Drawing.Point at = menu.PointToScreen(new System.Drawing.Point(item.Bounds.X + 5, item.Bounds.Y + 5));
					DataObject data = new DataObject("Cluster", "abc");

					// the dummy control takes no data: the drag is refused
					DragEventArgs over = new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Copy);
					Ui.Call(tool, "Menu_DragOver", menu, over);
					Assert.Equal(DragDropEffects.None, over.Effect);

					// The drop is sent even though the drag was refused; the control is still
					// opened in the panel under the chooser.
					Ui.Call(tool, "Menu_DragDrop", menu, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.Copy));
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(panel)).Single());
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DropOnAnEmptyPanelOpensTheDefaultControlOrNothingWhenItIsMissing()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				// Read before the try so the finally block can restore the option whatever the
				// assertions do.
				string saved = F.App.Options.NewPanelDefaultControl;
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					Ui.Call(panel, "HandleMouseHover", null, EventArgs.Empty);
					NewControlsPanel chooser = IxnelixSplitterPanel.NewControlsPanel;

					// the default, HtmlDetails, is not in this program: nothing opens
					Assert.Equal("Solvelin.Ace.UI.HtmlDetails", saved);
					Ui.Call(chooser, "OnDragDrop", Ui.Drop("text"));
					Assert.Equal(IxnelixSplitterPanel.PanelStatus.Empty, panel.Status);

					// With the dummy type as the default, the same text drop now opens that
					// control in the panel.
					F.App.Options.NewPanelDefaultControl = Dummy;
					Ui.Call(chooser, "OnDragDrop", Ui.Drop("text"));
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(Ui.Article(panel)).Single());
				}
				finally
				{
					F.App.Options.NewPanelDefaultControl = saved;
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void OpenToolShowsTheToolInADrawnPanelOnce()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					// The tool is named by its short type name. It opens in a drawn panel of the
					// page, and that drawn panel's status is Open.
					Ui.Notebook(F).MenuClick("Main", "OpenTool", "DummyIxnelixControl");
					DrawnPanel drawn = page.IxnelixPage.DrawnPanelCollection.Cast<DrawnPanel>().Single();
					Assert.IsType<DummyIxnelixControl>(Ui.Controls(drawn.AceArticle).Single());
					Assert.Equal(DrawnPanelStatus.Open, drawn.Status);

					// asked again, the same tool is shown
					IIxnelixControl again = IxnelixControlHelper.OpenTool(typeof(DummyIxnelixControl));
					Assert.Same(Ui.Controls(drawn.AceArticle).Single(), again);
					Assert.Single(page.IxnelixPage.DrawnPanelCollection);
					Assert.Same(again, IxnelixControlHelper.GetTool(again, AceControlsManager.Instance.GetIxnelixControlDescription(typeof(DummyIxnelixControl))));
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void OpenFloatingByCodeCascadesSizedFramesAndTemplates()
		{
			string file = Path.Combine(Ui.TemplatesDir, "float7.template");
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IIxnelixControl first = IxnelixControlHelper.OpenFloating(typeof(DummyIxnelixControl), new System.Drawing.Size(300, 200));
					// The same type is opened once by Type and once by its full name. The frames
					// are found from the controls, and the control keeps the requested size.
					IIxnelixControl second = IxnelixControlHelper.OpenFloating(Dummy, new System.Drawing.Size(300, 200));
					IxnelixFrameWin f1 = IxnelixFrameWin.GetAceFrameWin((Control)first);
					IxnelixFrameWin f2 = IxnelixFrameWin.GetAceFrameWin((Control)second);
					Assert.Same(page.IxnelixMesh, IxnelixMesh.GetMesh(f1));
					Assert.Equal(new System.Drawing.Size(300, 200), ((Control)first).Size);
					// The second frame sits XCascade pixels right of the first, taken from the
					// app's options.
					Assert.Equal(f1.Left + F.App.Options.XCascade, f2.Left);

					AceControlsManager.Instance.SaveAsTemplate(first, file, true);
					// A floating control can also be built from an object template. The frame
					// count reaches three, and a missing template file gives null instead of a
					// frame.
					IIxnelixControl third = IxnelixControlHelper.OpenFloatingFromTemplate(file, new System.Drawing.Size(200, 100));
					Assert.IsType<DummyIxnelixControl>(third);
					Assert.Equal(3, page.IxnelixMesh.AceFrameWinCollection.Count);
					Assert.Null(IxnelixControlHelper.OpenFloatingFromTemplate(file + ".none", new System.Drawing.Size(200, 100)));
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			File.Delete(file);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void TabsSwitchTheShownControlAndThePlusTabShowsTheChooser()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", Dummy + ",,'ראשון,ראשון'");
					panel.MenuClick("Main", "NewControl", Dummy + ",,'שני,שני'");
					IxnelixArticle article = Ui.Article(panel);
					// The tab control is read from the article's non-public field. The tabs are
					// the two captioned controls plus a trailing "+" tab.
					Infragistics.Win.UltraWinTabControl.UltraTabControl tabs = Ui.Get<StdTabControl>(article, "m_TabControl");
					Assert.Equal(new[] { "ראשון", "שני", "+" }, tabs.Tabs.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Select(t => t.Text));

					tabs.SelectedIndex = 0;
					Assert.Equal("ראשון", article.CurrentControlView.Caption);
					tabs.SelectedIndex = 2;
					// Selecting the "+" tab makes the shared NewControlsControl the current view's
					// control, and its panel points back to that same view.
					Assert.IsType<NewControlsControl>(article.CurrentControlView.IxnelixControl);
					Assert.Same(article.CurrentControlView, IxnelixControlPanel.GetIxnelixControlPanel(IxnelixArticle.NewControlsControl).IxnelixControlView);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		private static Infragistics.Win.UltraWinTabControl.UltraTab TabAt(UltraTabSelectionControl strip, int i)
		{
			return strip.Tabs[i];
		}

		[Fact]
		public void MultiTabControlTabsAreAddedRemovedAndMovedUnlessLocked()
		{
			Ui.Register();
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", typeof(TestMultiTabControl).FullName);
					TestMultiTabControl c = (TestMultiTabControl)Ui.Controls(Ui.Article(panel)).Single();
					// The tab strip is a sibling of the control in its parent. Its two tabs are
					// the control's single tab plus the trailing new-tab entry.
					UltraTabSelectionControl strip = ((Control)c).Parent.Controls.OfType<UltraTabSelectionControl>().Single();
					Assert.Equal(2, strip.Tabs.Count);

					// the last ("new") tab adds a tab
					strip.SelectedIndex = 1;
					Assert.Equal(2, c.TabCount);
					Assert.Equal(new[] { "א", "לשונית 2" }, strip.Tabs.Cast<Infragistics.Win.UltraWinTabControl.UltraTab>().Take(2).Select(t => t.Text));

					// dragging the selected tab onto the first one moves it there
					strip.SelectedIndex = 1;
					System.Drawing.Rectangle second = strip.GetTabRect(1), first = strip.GetTabRect(0);
					// Mouse down on the second tab and up on the first moves the second tab's data
					// to the front of TabsData.
					Ui.Call(strip, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, second.X + 3, second.Y + 3, 0));
					Ui.Call(strip, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, first.X + 3, first.Y + 3, 0));
					Assert.Equal(new[] { "לשונית 2", "א" }, c.TabsData.Cast<IxnelixControlTabData>().Select(t => t.Caption));

					// the right-click menu of a tab deletes it
					Cursor.Position = strip.PointToScreen(new System.Drawing.Point(first.X + 3, first.Y + 3));
					strip.ContextMenuStrip.Show(strip, new System.Drawing.Point(first.X + 3, first.Y + 3));
					Assert.True(strip.ContextMenuStrip.Visible);
					strip.ContextMenuStrip.Close();
					ToolStripItem delete = strip.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "מחק לשונית לשונית 2");
					Assert.True(delete.Enabled);
					delete.PerformClick();
					Assert.Equal(new[] { "א" }, c.TabsData.Cast<IxnelixControlTabData>().Select(t => t.Caption));
					// One tab is left in the control, and the strip still shows it plus the
					// new-tab entry.
					Assert.Equal(2, strip.Tabs.Count);

					// field lists dropped on the strip are refused
					DragEventArgs over = new DragEventArgs(new DataObject(new UltraTabSelectionControl.FieldList { "f" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.Move);
					Ui.Call(strip, "OnDragOver", over);
					Assert.Equal(DragDropEffects.None, over.Effect);

					// locked, the new tab adds nothing and the menu edits nothing
					c.Locked = true;
					strip.SelectedIndex = 1;
					Assert.Equal(1, c.TabCount);
					Assert.False(strip.AllowTabMoving);
					Ui.Call(strip, "ContextMenuStrip_Opening", strip.ContextMenuStrip, new System.ComponentModel.CancelEventArgs());
					strip.ContextMenuStrip.Close();
					Assert.False(strip.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "מחק לשונית א").Enabled);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void LockedControlRefusesDrops()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", Dummy);
					DummyIxnelixControl c = (DummyIxnelixControl)Ui.Controls(Ui.Article(panel)).Single();
					// AllowDrop follows Locked both ways, and LockedChanged fires when the lock is
					// set.
					Assert.True(c.AllowDrop);
					bool changed = false;
					c.LockedChanged += delegate { changed = true; };
					c.Locked = true;
					Assert.True(changed);
					Assert.False(c.AllowDrop);
					c.Locked = false;
					Assert.True(c.AllowDrop);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
		}

		[Fact]
		public void BusyIndicatorAnimatesTheTitleIconAndPutsItBack()
		{
			// Declared outside the Run calls because the check runs in a second Run, after
			// F.Pump(300) has run between them.
			IxnelixPageView page = null;
			IxnelixArticle article = null;
			System.Drawing.Image icon = null;
			F.Run(() =>
			{
				page = Ui.NewPage(F);
				IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
				panel.MenuClick("Main", "NewControl", Dummy);
				article = Ui.Article(panel);
				icon = article.ArticleTitle.Icon;
				article.BusyIndicator = true;
			});
			F.Pump(300);
			try
			{
				F.Run(() =>
				{
					Assert.True(article.BusyIndicator);
					// After the pump the title shows a different icon; turning the indicator off
					// puts back the very same image object.
					Assert.NotSame(icon, article.ArticleTitle.Icon);
					article.BusyIndicator = false;
					Assert.Same(icon, article.ArticleTitle.Icon);
				});
			}
			finally
			{
				F.Run(() => Ui.RemovePage(page));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ControlThatCannotBeBuiltIsShownAsAnErrorPlaceholderKeepingItsXml()
		{
			F.Run(() =>
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// An element naming a type that does not exist, with an Id, an extra attribute and
				// a child, is the case that cannot be built.
				doc.LoadXml("<Solvelin.Ace.UI.NoSuchControl Id=\"gone7\" Color=\"Red\"><Items/></Solvelin.Ace.UI.NoSuchControl>");
				IIxnelixControl c = IxnelixControlCollection.CreateControlFromElement(doc.DocumentElement);
				IxnelixErrorControl error = Assert.IsType<IxnelixErrorControl>(c);
				Label label = ((Control)error).Controls.OfType<Label>().Single();
				Assert.Contains("Solvelin.Ace.UI.NoSuchControl", label.Text);
				Assert.Contains("Problem:", label.Text);
				// The placeholder writes back the original element unchanged, attributes and child
				// included, and keeps its Id.
				Assert.Equal(doc.DocumentElement.OuterXml, error.GetXmlElement(new System.Xml.XmlDocument()).OuterXml);
				Assert.Equal("gone7", error.Id);
				// Disposed here because the placeholder was never placed on a page.
				error.Dispose();
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void DefaultsAndTemplatesApplyToControls()
		{
			string file = Path.Combine(Ui.TemplatesDir, "apply7.template");
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				AceControlsManager manager = AceControlsManager.Instance;
				List<IxnelixSplitterPanel> panels = Ui.EmptyPanels(page);
				panels[0].MenuClick("Main", "NewControl", Dummy);
				DummyIxnelixControl first = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[0])).Single();
				try
				{
					first.FillColor = System.Drawing.Color.Red;
					// A saved default applies to controls created afterwards, so the next dummy
					// control comes up red.
					manager.SaveAsDefault(first);
					panels[1].MenuClick("Main", "NewControl", Dummy);
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((DummyIxnelixControl)Ui.Controls(Ui.Article(panels[1])).Single()).FillColor.ToArgb());

					manager.ResetDefault(first);
					panels[2].MenuClick("Main", "NewControl", Dummy);
					DummyIxnelixControl second = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[2])).Single();
					// After ResetDefault a new dummy control has the blue fill the test expects
					// when no default is saved.
					Assert.Equal(System.Drawing.Color.Blue.ToArgb(), second.FillColor.ToArgb());

					manager.SaveAsTemplate(first, file, true);
					IxnelixObjectTemplate template = IxnelixObjectTemplate.Load(file);
					// ApplyTemplate reports true when it copies the saved red fill onto a control
					// of the template's type. It reports false for a control of another type.
					Assert.True(manager.ApplyTemplate(template, second));
					Assert.Equal(System.Drawing.Color.Red.ToArgb(), second.FillColor.ToArgb());
					SysStatistic other = new SysStatistic();
					Assert.False(manager.ApplyTemplate(template, other));
					other.Dispose();
				}
				finally
				{
					// The default is reset again in finally so a failing assertion does not leave
					// red as the default for later tests.
					manager.ResetDefault(first);
					Ui.RemovePage(page);
				}
			});
			File.Delete(file);
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void ControlTypesAreRegisteredFromAnAssemblyListedByCategoryAndExcluded()
		{
			// The test assembly declares three control types. A missing file and an assembly with
			// no control types both count 0.
			Assert.True(Ui.Register() >= 3);
			AceControlsManager manager = AceControlsManager.Instance;
			Assert.Equal(0, manager.LoadFrom(Path.Combine(Path.GetTempPath(), "none7.dll")));
			Assert.Equal(0, manager.LoadFrom(typeof(string).Assembly));
			Assert.Contains(manager.AvailableControlTypes.Cast<IxnelixControlDescription>(), d => d.Type == typeof(TestDataControl));
			Assert.Contains(manager.AvailableControlTypes.Cast<IxnelixControlDescription>(), d => d.Type == typeof(DummyIxnelixControl));
			// The category is the attribute's last argument. The two types that give "בדיקה" are
			// listed under it, and the multi-tab type, which gives none, is listed under the empty
			// string.
			Assert.Equal(new[] { typeof(TestDataControl), typeof(TestExcludedControl) },
				manager.ControlsByCategory["בדיקה"].Cast<IxnelixControlDescription>().Select(d => d.Type).OrderBy(t => t.Name));
			Assert.Contains(manager.ControlsByCategory[string.Empty].Cast<IxnelixControlDescription>(), d => d.Type == typeof(TestMultiTabControl));
			Assert.Equal("בדיקת נתונים", manager.GetIxnelixControlDescription(typeof(TestDataControl)).Name);
			try
			{
				// The list holds short type names separated by semicolons; a name with no matching
				// type does not stop the others from being excluded.
				manager.ExcludeList = "TestExcludedControl;NoSuchControl";
				Assert.DoesNotContain(manager.AvailableControlTypes.Cast<IxnelixControlDescription>(), d => d.Type == typeof(TestExcludedControl));
				Assert.Contains(manager.AvailableControlTypes.Cast<IxnelixControlDescription>(), d => d.Type == typeof(TestDataControl));
			}
			finally
			{
				// Emptied in finally so the excluded type comes back for other tests.
				manager.ExcludeList = "";
			}
			// An emptied exclude list lists the excluded type again.
			Assert.Contains(manager.AvailableControlTypes.Cast<IxnelixControlDescription>(), d => d.Type == typeof(TestExcludedControl));
		}

		[Fact]
		public void HelperFindsShowsActivatesCopiesAndFlashesControls()
		{
			IxnelixPageView page = null;
			// Set inside the first Run and compared in the second, after F.Pump(1200), to check
			// the flash form has gone.
			int forms = 0;
			F.Run(() =>
			{
				page = Ui.NewPage(F);
				List<IxnelixSplitterPanel> panels = Ui.EmptyPanels(page);
				panels[0].MenuClick("Main", "NewControl", Dummy);
				panels[1].MenuClick("Main", "NewControl", Dummy);
				DummyIxnelixControl c = (DummyIxnelixControl)Ui.Controls(Ui.Article(panels[0])).Single();
				c.FillColor = System.Drawing.Color.Green;

				List<IIxnelixControl> visible = IxnelixControlHelper.GetVisibleControls("DummyIxnelixControl");
				Assert.Contains(c, visible);
				// Only controls on this page are counted, so controls from other pages do not
				// change the expected two.
				Assert.Equal(2, visible.Count(v => IxnelixPage.GetPage((Control)v) == page.IxnelixPage));
				Assert.True(IxnelixControlHelper.IsShown(c));

				IxnelixControlHelper.SetActive(c);
				// SetActive makes the control's panel the mesh's active panel; ActivatePanel then
				// moves it to the other panel.
				Assert.Same(panels[0], page.IxnelixMesh.ActivePanel);
				IxnelixControlHelper.ActivatePanel(Ui.Controls(Ui.Article(panels[1])).Single());
				Assert.Same(panels[1], page.IxnelixMesh.ActivePanel);

				// The copy is a separate instance that keeps the green fill. It is disposed
				// because it was never placed anywhere.
				DummyIxnelixControl copy = (DummyIxnelixControl)IxnelixControlHelper.CopyControl(c);
				Assert.NotSame(c, copy);
				Assert.Equal(System.Drawing.Color.Green.ToArgb(), copy.FillColor.ToArgb());
				copy.Dispose();

				IxnelixControlHelper.SetToolStripVisible(c);
				forms = Application.OpenForms.Count;
				// Flashing the article opens exactly one more form.
				ControlFlasher.Flash(Ui.Article(panels[0]));
				Assert.Equal(forms + 1, Application.OpenForms.Count);

				// another tab selected: the control is no longer shown
				Ui.Article(panels[0]).ControlViewCollection.SelectedIndex = 1;
				Assert.False(IxnelixControlHelper.IsShown(c));
				Ui.Article(panels[0]).ControlViewCollection.SelectedIndex = 0;
			});
			F.Pump(1200);
			try
			{
				F.Run(() =>
				{
					Assert.Equal(forms, Application.OpenForms.Count);
				});
			}
			finally
			{
				F.Run(() => Ui.RemovePage(page));
			}
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void JumpedOutControlComesBackByPlaceholderEscTitleDoubleClickOrCloseAll()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", Dummy + ",,'א,א'");
					panel.MenuClick("Main", "NewControl", Dummy + ",,'ב,ב'");
					IxnelixArticle article = Ui.Article(panel);
					DummyIxnelixControl c = (DummyIxnelixControl)Ui.Controls(article)[0];

					// Selects the control's tab first, then jumps it out. The placeholder takes
					// its place at index 0 of the article and shows its label, and the jumpout
					// window is visible and top-most.
					Func<JumpoutArticle> jumpOut = () =>
					{
						article.ControlViewCollection.SelectedIndex = 0;
						JumpoutPlaceHolderControl holder = new JumpoutPlaceHolderControl();
						holder.JumpoutControl = c;
						IxnelixControlHelper.OpenJumpout(c, holder, System.Drawing.Rectangle.Empty);
						JumpoutArticle j = JumpoutArticle.GetJumpoutArticle(c);
						Assert.True(j.Visible);
						Assert.True(j.TopMost);
						Assert.Same(holder, Ui.Controls(article)[0]);
						Assert.Equal("החלון בחוץ. לחץ כאן להחזירו", ((Control)holder).Controls.OfType<Label>().Single().Text);
						return j;
					};
					// Coming back puts the control at index 0 again with both tabs present and
					// leaves no jumpout article for it.
					Action cameBack = () =>
					{
						Assert.Same(c, Ui.Controls(article)[0]);
						Assert.Equal(2, Ui.Controls(article).Count);
						Assert.Null(JumpoutArticle.GetJumpoutArticle(c));
					};

					JumpoutArticle jumpout = jumpOut();
					// Clicking the placeholder's label brings the control back.
					Ui.Call(Ui.Controls(article)[0], "OnLabelClick");
					cameBack();

					jumpout = jumpOut();
					// The message is handed through Call, whose by-ref matching lets it reach
					// ProcessCmdKey; the handler reports the key as handled.
					Message esc = Message.Create(jumpout.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
					Assert.True((bool)Ui.Call(jumpout, "ProcessCmdKey", esc, Keys.Escape));
					cameBack();

					jumpout = jumpOut();
					Message dbl = Message.Create(jumpout.Handle, 0xa3, IntPtr.Zero, IntPtr.Zero);
					// This message, sent straight to WndProc, also brings the control back.
					Ui.Call(jumpout, "WndProc", dbl);
					cameBack();

					// the placeholder's maximise button restores it too
					jumpout = jumpOut();
					// Called on the article that holds the placeholder, the maximise handler also
					// restores the control.
					Ui.Call(article, "m_ArticleTitle_MaximizeButtonClick", article.ArticleTitle, EventArgs.Empty);
					cameBack();

					jumpOut();
					// Closing all jumpouts at once brings the control back as well.
					IxnelixGui.CloseAllJumpouts();
					cameBack();

					// a control outside any article makes no jumpout, and a zone switch leaves that one be
					new JumpoutArticle(new JumpoutPlaceHolderControl(), new DummyIxnelixControl());
					ZoneTests.CloseZones(F, ZoneTests.OpenZone(F, 0));
				}
				finally
				{
					// Also run in finally so a failed assertion leaves no jumpout window open for
					// later tests.
					IxnelixGui.CloseAllJumpouts();
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void RightClickOnAJumpedOutControlShowsItsCommandsAndRunsThem()
		{
			Ui.Register();
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", typeof(TestDataControl).FullName);
					TestDataControl c = (TestDataControl)Ui.Controls(Ui.Article(panel))[0];
					JumpoutPlaceHolderControl holder = new JumpoutPlaceHolderControl();
					holder.JumpoutControl = c;
					IxnelixControlHelper.OpenJumpout(c, holder, System.Drawing.Rectangle.Empty);
					ContextMenuStrip menu = JumpoutArticle.GetJumpoutArticle(c).ContextMenuStrip;
					// A right mouse-up on the jumped-out control shows the jumpout's context menu,
					// filled from the control's current commands.
					Ui.Call(JumpoutArticle.GetJumpoutArticle(c), "HandleMouseUp", c, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
					Assert.True(menu.Visible);
					// The item carries TestDataControl's one command, so clicking it runs
					// MenuClick and records "Test".
					menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "בדיקה").PerformClick();
					Assert.Equal("Test", c.LastCommand);
					menu.Close();
				}
				finally
				{
					IxnelixGui.CloseAllJumpouts();
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}

		[Fact]
		public void SystemStatusControlListsTheLoadedAssemblies()
		{
			F.Run(() =>
			{
				IxnelixPageView page = Ui.NewPage(F);
				try
				{
					IxnelixSplitterPanel panel = Ui.EmptyPanels(page)[0];
					panel.MenuClick("Main", "NewControl", typeof(SysStatistic).FullName);
					SysStatistic status = (SysStatistic)Ui.Controls(Ui.Article(panel)).Single();
					ListBox list = ((Control)status).Controls.OfType<ListBox>().Single();
					// The status control lists entries that start with an assembly name and a
					// comma; at least one must be "Ixnelix,". The article takes the control's
					// fixed title.
					Assert.Contains(list.Items.Cast<string>(), i => i.StartsWith("Ixnelix,"));
					Assert.Equal("מצב מערכת", Ui.Article(panel).Text);
				}
				finally
				{
					Ui.RemovePage(page);
				}
			});
			Assert.Empty(F.Errors);
		}
	}
}
