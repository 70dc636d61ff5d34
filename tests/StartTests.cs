/*
 * Checks the state right after start. The fixture's application must be the one IxnelixGui
 * exposes, a zone must be selected, and that zone's first notebook must be visible with a page
 * split into at least three panels. Its menu bar must open with a non-empty application menu and
 * carry an item with the given caption.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	[Collection("Program")]
	public class StartTests
	{
		private readonly AppFixture F;

		public StartTests(AppFixture fixture)
		{
			F = fixture;
		}

		[Fact]
		public void StartShowsOneNotebookWithASplitPageAndTheApplicationMenu()
		{
			F.Run(() =>
			{
				IxnelixApplication app = F.App;
				Assert.Same(app, IxnelixGui.Application);
				Assert.NotNull(app.ZoneCollection.SelectedZone);
				IxnelixNotebook notebook = app.ZoneCollection.SelectedZone.WindowViewCollection[0].IxnelixNotebook;
				Assert.True(notebook.Visible);
				IxnelixPage page = notebook.PageViewCollection.SelectedPageView.IxnelixPage;
				Assert.True(page.IxnelixMesh.RootPanel.IxnelixPanelCollection.Count >= 3);
				MenuStrip menu = notebook.MainMenuStrip;
				ToolStripMenuItem appMenu = (ToolStripMenuItem)menu.Items[0];
				Assert.NotEmpty(appMenu.DropDownItems);
				Assert.Contains(menu.Items.OfType<ToolStripMenuItem>(), i => i.Text == "אזורים");
			});
			// F.Errors is checked after F.Run returns, so the test fails on a collected error even
			// when every assertion passed.
			Assert.Empty(F.Errors);
		}
	}
}
