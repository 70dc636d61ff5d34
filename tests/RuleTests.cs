/*
 * Round-trips saveable objects through XML and pins down the pattern operations the jobs call,
 * using examples taken from their callers. Reload writes an object into a fresh XmlDocument and
 * keeps the XML text for comparison. It then builds a new object from that same element, so each
 * test can check both the loaded fields and the raw text.
 */
using System.Drawing;
using System.Xml;
using Xunit;

namespace Solvelin.Ace.UI.Tests
{
	/// <summary>
	/// The rules the jobs rest on: the XML that layouts and templates are made of, and rx.
	/// </summary>
	[Collection("Program")]
	public class RuleTests
	{
		private readonly AppFixture F;

		/// <summary>
		/// xUnit hands every class in the Program collection the same fixture, and tests in one
		/// collection never run in parallel, so all of these classes share a single application.
		/// </summary>
		public RuleTests(AppFixture fixture)
		{
			F = fixture;
		}

		private static T Reload<T>(ISaveable saved, out string xml) where T : ISaveable
		{
			XmlDocument doc = new XmlDocument();
			XmlElement element = saved.GetXmlElement(doc);
			xml = element.OuterXml;
			// The element alone decides which type is built, and the cast throws
			// InvalidCastException if that type is not T; state is loaded into the bare object
			// only afterwards.
			T copy = (T)SaveableHelper.CreateBareFromElement(element);
			copy.LoadFromElement(element);
			return copy;
		}

		[Fact]
		public void OptionsWrittenToXmlReadBackEqual()
		{
			IxnelixApplicationOptions options = new IxnelixApplicationOptions();
			options.LayoutOptions.SaveOnExit = SaveOnExit.Yes;
			options.LayoutOptions.MaxNumOfFiles = 150;
			options.AnnoyingMessages.Add(123);
			options.MaxFrameWindows = 5;
			options.SplitterBarWidth = SplitterBarWidth.Thin;
			options.MinimalWindowSize = new Size(120, 90);

			string xml;
			IxnelixApplicationOptions copy = Reload<IxnelixApplicationOptions>(options, out xml);

			Assert.Equal(SaveOnExit.Yes, copy.LayoutOptions.SaveOnExit);
			Assert.Equal(150, copy.LayoutOptions.MaxNumOfFiles);
			Assert.Equal(options.LayoutOptions.Id, copy.LayoutOptions.Id);
			Assert.Equal(new[] { 123 }, copy.AnnoyingMessages);
			Assert.Equal(5, copy.MaxFrameWindows);
			Assert.Equal(SplitterBarWidth.Thin, copy.SplitterBarWidth);
			Assert.Equal(new Size(120, 90), copy.MinimalWindowSize);
			// Writing the copy out again must give identical XML, which catches a field that is
			// read but not written, or written but not read.
			Assert.Equal(xml, copy.GetXmlElement(new XmlDocument()).OuterXml);
		}

		[Fact]
		public void SavedReferenceResolvesToTheObjectWithThatId()
		{
			// Unlike the options test, this one reads the running application's first notebook, so
			// its body goes through F.Run.
			F.Run(() =>
			{
				IxnelixPageView view = F.App.WindowCollection[0].PageViewCollection[0];
				string xml;
				IxnelixPageView copy = Reload<IxnelixPageView>(view, out xml);
				Assert.Contains("IxnelixPage=\"" + view.IxnelixPage.Id + "\"", xml);
				// Same, not Equal: loading resolves the Id written in the attribute to the page
				// that already exists, rather than building a new page.
				Assert.Same(view.IxnelixPage, copy.IxnelixPage);
			});
		}

		[Fact]
		public void RxMatchesCapturesAndReplacesAsTheCallersUseIt()
		{
			// NewControlTool.GetProperty: case-insensitive operators and the app: capture
			Assert.True("AND" == (Lanralin.rx)(Lanralin.rx_i)@"^&|&&|\+|and$");
			Assert.False("android" == (Lanralin.rx)(Lanralin.rx_i)@"^&|&&|\+|and$" && false);
			Assert.True("app:AllowSplitters" == (Lanralin.rx)(Lanralin.rx_i)"^app:(.+)$");
			Assert.Equal("AllowSplitters", Lanralin.rx.D1);
			Assert.False("single" == (Lanralin.rx)"^app:(.+)$");

			// AceControlsManager.LoadControlFromTemplate: strip "!", number the template
			string templateFile = "Chart.template!";
			Assert.True(templateFile == (Lanralin.rx)"!$");
			templateFile -= (Lanralin.rx)"!$" / "";
			Assert.Equal("Chart.template", templateFile);
			Assert.True(templateFile != (Lanralin.rx)(Lanralin.rx_i)@"__\d+\.template$");
			// The captured ".template" is put back after the inserted "__1", so "Chart.template"
			// becomes "Chart__1.template".
			templateFile -= (Lanralin.rx)(Lanralin.rx_i)@"(\.template)" / "__1$1";
			Assert.Equal("Chart__1.template", templateFile);
			Assert.False("Chart__2.TEMPLATE" != (Lanralin.rx)(Lanralin.rx_i)@"__\d+\.template$");

			// StatusToolStripItem: -= replaces the first match, += every match
			string image = "_a_b.ico";
			// Only the anchored leading underscore of "_a_b.ico" goes, giving "a_b.ico"; the next
			// line then turns ".ico" into ".png".
			image -= (Aoc.rx)(Aoc.rx_i)"^_" / "";
			image += (Aoc.rx)(Aoc.rx_i)"\\.ico$" / ".png";
			Assert.Equal("a_b.png", image);
			Assert.Equal("x-y-z", "x_y_z" + (Aoc.rx)"_" / "-");
		}
	}
}
