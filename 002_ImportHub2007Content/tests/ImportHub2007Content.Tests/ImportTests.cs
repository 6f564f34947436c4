/*
 * Integration tests for the importer that check the results in the site copy's XML files. The
 * ImportTests class shares one ImportedHub through xUnit's class fixture, so a single import
 * answered Y serves every fact there, and those facts only read from it. RunTests builds its own
 * hubs because each of its tests runs the program again or expects a site that was never imported
 * into.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace ImportHub2007Content.Tests
{
    // One import of the example, answered Y, into a copy of the shipped site.
    public class ImportedHub : Hub
    {
        public ImportedHub()
        {
            Log = Run("Y", "-target " + TargetUrl);
        }

        public string Log { get; private set; }
    }

    public class ImportTests : IClassFixture<ImportedHub>
    {
        private ImportedHub _hub;

        public ImportTests(ImportedHub hub)
        {
            _hub = hub;
        }

        [Fact]
        public void ProductsAreAddedToTheListAndTheNavigation()
        {
            // IDs 1 to 3 show that the products were added in source order to an empty list, with
            // each new item taking the highest ID plus one.
            Assert.Equal(new[] { "1 Word", "2 Excel", "3 PowerPoint" },
                _hub.Items("Products").Select(i => i.Attribute("ID").Value + " " + i.Attribute("Title").Value));

            XElement heading = XDocument.Load(Path.Combine(_hub.Site, "Navigation.xml")).Root.Elements("Node").Single(n => (string)n.Attribute("Title") == "Products");
            // Each product becomes a child node of the Products heading and carries a
            // Product=<title> property.
            Assert.Equal(new[] { "Word Product=Word", "Excel Product=Excel", "PowerPoint Product=PowerPoint" },
                heading.Elements("Node").Select(n => n.Attribute("Title").Value + " " + n.Element("Property").Attribute("Value").Value));
            Assert.Contains("ImportProductList: Done importing Products list", _hub.Log);
        }

        [Fact]
        public void ForumThreadKeepsItsNestedRepliesUsersAndProducts()
        {
            XElement[] items = _hub.Items("Forums").ToArray();
            int alice = _hub.UserId(@"CONTOSO\alice");
            int bob = _hub.UserId(@"CONTOSO\bob");

            Assert.Equal(3, items.Length);
            Assert.Equal("Mail merge from an Excel sheet", (string)items[0].Attribute("Title"));
            // ParentItemID chains each reply to the item before it: the first post has no parent,
            // the second answers item 1 and the third answers item 2.
            Assert.Equal(new object[] { null, "1", "2" }, items.Select(i => (string)i.Attribute("ParentItemID")));
            Assert.Equal(new[] { alice, bob, alice }, items.Select(i => (int)i.Attribute("Author")));
            Assert.Equal(new[] { alice, bob, bob }, items.Select(i => (int)i.Attribute("Editor")));
            // Lookups are written as id;#title. Visio is not in the Products list, so its ID is
            // 999, the value IsProductValid gives for unknown titles.
            Assert.Equal(new[] { "1;#Word", "1;#Word", "999;#Visio" }, items.Select(i => (string)i.Attribute("Product")));
            Assert.Contains("ImportForums: Done importing Forums", _hub.Log);
        }

        [Fact]
        public void CoachesAreUsersWithTheirKnownProducts()
        {
            XElement[] items = _hub.Items("Coaches").ToArray();

            Assert.Equal(_hub.UserId(@"CONTOSO\bob") + @";#CONTOSO\bob", (string)items[0].Attribute("CoachName"));
            // A coach with several products gets one multi-value lookup, with its id and title
            // pairs joined by ;#.
            Assert.Equal("1;#Word;#2;#Excel", (string)items[0].Attribute("Product"));
            Assert.Equal("3;#PowerPoint", (string)items[1].Attribute("Product"));
            Assert.Contains("ImportCoaches: Done importing Coaches list", _hub.Log);
        }

        [Fact]
        public void DocumentsAreCopiedWithTheirMetadata()
        {
            XElement[] items = _hub.Items("Content Library").ToArray();
            foreach (string name in new[] { "MailMergeQuickReference.txt", "PivotTablesInFiveSteps.txt" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(_hub.WorkingFolder, "Hub2007Exported", "ContentLibrary", name)),
                    File.ReadAllBytes(Path.Combine(_hub.Site, "ContentLibrary", name)));
            }

            XElement pivot = items.Single(i => (string)i.Attribute("FileLeafRef") == "PivotTablesInFiveSteps.txt");
            Assert.Equal("Pivot tables in five steps", (string)pivot.Attribute("Title"));
            Assert.Equal("Summarise a sheet with a pivot table.", (string)pivot.Attribute("Abstract"));
            Assert.Equal("2;#Excel", (string)pivot.Attribute("Product"));
            // A document whose product is not in the target gets ID 999 with the title
            // ImportedProductNotFound.
            Assert.Equal("999;#ImportedProductNotFound", (string)items.Single(i => (string)i.Attribute("FileLeafRef") == "OrgChartsInVisio.txt").Attribute("Product"));
            Assert.Equal(new[] { "true", "true", "false" },
                new[] { "IsVideoContent", "AppearsInRotator", "IsFeaturedContent" }.Select(f => (string)pivot.Attribute(f)));
            Assert.Contains("ImportContentLibrary: Done importing content library", _hub.Log);
        }
    }

    public class RunTests
    {
        [Fact]
        public void SecondImportAddsNoProductTwiceAndKeepsDocumentsAnsweredN()
        {
            // This test builds a fresh hub instead of using the shared fixture, because it changes
            // the site.
            ImportedHub hub = new ImportedHub();
            string document = Path.Combine(hub.Site, "ContentLibrary", "MailMergeQuickReference.txt");
            File.WriteAllText(document, "edited in the target");

            // Y confirms the second import, and the N answers that follow are what the last
            // assertion relies on to find the edited document unchanged.
            hub.Run("YNNN", "-target " + Hub.TargetUrl);

            // The count stays at three because ImportProductList skips titles already in the
            // target, so neither the list nor the navigation gains duplicates.
            Assert.Equal(3, hub.Items("Products").Count);
            Assert.Equal(3, XDocument.Load(Path.Combine(hub.Site, "Navigation.xml")).Descendants("Node").Count(n => n.Element("Property") != null));
            Assert.Equal("edited in the target", File.ReadAllText(document));
        }

        [Fact]
        public void AnswerOtherThanYAbortsAndChangesNothing()
        {
            Hub hub = new Hub();

            string log = hub.Run("N", "-target " + Hub.TargetUrl);

            Assert.Contains("ImportHubContent was aborted by user.", log);
            // The shipped site starts with no products, so an empty list shows that nothing was
            // imported.
            Assert.Empty(hub.Items("Products"));
        }

        [Fact]
        public void TargetWithNoSiteIsLoggedAndNothingIsImported()
        {
            Hub hub = new Hub();

            string log = hub.Run("Y", "-target http://localhost/sites/none");

            // This message comes from the failed site lookup, and the run stops before it loads
            // the products file.
            Assert.Contains("http://localhost/sites/none could not be found", log);
            Assert.DoesNotContain("Loading products data from file...", log);
            Assert.Empty(hub.Items("Products"));
        }
    }
}
