/*
 * Exercises the component page through the whole rendered app against the in-process server:
 * listing and paging, the pager's disabled buttons, a case-insensitive filter, adding, a refused
 * save, choosing a customer component in the picker, and editing. The small helpers read the shown
 * total, the page label and the pager buttons by CSS selector. Every test signs in first and
 * starts from a fresh server, so the expected counts begin at twelve components.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using VelvoVel.Server;

namespace VelvoVel.Client.Tests
{
    public class ComponentenTests : AppTestContext
    {
        /// <summary>
        /// Text of the bold element in #componentColumn, read as the number of components left
        /// after filtering.
        /// </summary>
        private static string Count(IRenderedComponent<App> app) => app.Find("#componentColumn b").TextContent;
        private static string Page(IRenderedComponent<App> app) => app.Find("#pageColumnContent span").TextContent;
        /// <summary>
        /// The four pager buttons in the order first, previous, next, last, as the disabled
        /// patterns in the pager test show.
        /// </summary>
        private static IReadOnlyList<IElement> PageButtons(IRenderedComponent<App> app) => app.FindAll("#paginatorRow .pageButton");

        [Fact]
        public async Task List_ShowsAllComponentsWithSortableColumnsPageSizeAndPager()
        {
            var app = SignedInApp();

            // Twelve components at the default ten per page give ten edit buttons and 12/10
            // rounded up = 2 pages; there are eight sortable column headers.
            app.WaitForAssertion(() => Assert.Equal("12", Count(app)));
            Assert.Equal(10, app.FindAll("button:contains('Wijzig')").Count);
            Assert.Equal(8, app.FindAll("th button.col-title").Count);
            Assert.Equal("Pagina 1 van 2", Page(app));

            // At five per page the same twelve components need 12/5 rounded up = 3 pages, and the
            // first page shows five rows.
            await app.Find("select.comperppage").ChangeAsync(new() { Value = "5" });
            app.WaitForAssertion(() => Assert.Equal("Pagina 1 van 3", Page(app)));
            Assert.Equal(5, app.FindAll("button:contains('Wijzig')").Count);
        }

        [Fact]
        public async Task Pager_DisablesFirstAndPreviousOnTheFirstPageAndNextAndLastOnTheLast()
        {
            var app = SignedInApp();
            app.WaitForAssertion(() => Assert.Equal("Pagina 1 van 2", Page(app)));

            // On page 1, first and previous are disabled; index 3, last, then jumps to page 2.
            Assert.Equal([true, true, false, false], PageButtons(app).Select(b => b.HasAttribute("disabled")));
            await PageButtons(app)[3].ClickAsync(new());
            app.WaitForAssertion(() => Assert.Equal("Pagina 2 van 2", Page(app)));
            Assert.Equal([false, false, true, true], PageButtons(app).Select(b => b.HasAttribute("disabled")));
            // The last page holds the remaining 12 - 10 = 2 rows; index 1, previous, leads back to
            // page 1.
            Assert.Equal(2, app.FindAll("button:contains('Wijzig')").Count);
            await PageButtons(app)[1].ClickAsync(new());
            app.WaitForAssertion(() => Assert.Equal("Pagina 1 van 2", Page(app)));
        }

        [Fact]
        public async Task Filter_ByComponentNumberIgnoresCase()
        {
            var app = SignedInApp();
            app.WaitForAssertion(() => Assert.Equal("12", Count(app)));

            // The first column's options button opens its search box, and typing there filters the
            // list at once.
            await app.Find(".col-options-button").ClickAsync(new());
            await app.Find(".search-box input").InputAsync(new() { Value = "WTB-100" });

            // The filter is in upper case, yet the lower-case wtb-1003 stays in the table, so the
            // match ignores case; nine of the twelve numbers contain the text.
            app.WaitForAssertion(() => Assert.Equal("9", Count(app)));
            Assert.Contains("wtb-1003", app.Find("table").TextContent);
        }

        [Fact]
        public async Task Add_SendsTheComponentRefetchesTheListAndClosesThePopup()
        {
            var app = SignedInApp();
            await app.Find("button:contains('Toevoegen')").ClickAsync(new());
            Assert.Contains("Component toevoegen", app.Find(".popup-title").TextContent);

            // Only #componentnr and #industie are filled; the server refuses a save only when the
            // number is empty, so this one is accepted.
            await app.Find("#componentnr").ChangeAsync(new() { Value = "NIEUW-1" });
            await app.Find("#industie").ChangeAsync(new() { Value = "Zuivel" });
            await app.Find(".popup-footer button:contains('Toevoegen')").ClickAsync(new());

            // 13 = 12 + the new component, seen only after the list is fetched again; by then the
            // popup is gone.
            app.WaitForAssertion(() => Assert.Equal("13", Count(app)));
            Assert.Empty(app.FindAll(".popup"));
            // Read from the server's own store, so the record reached the back end and not only
            // the client's list.
            Assert.Contains(server.Services.GetRequiredService<ComponentStore>().All(), c => c.ComponentNo == "NIEUW-1" && c.Industrie == "Zuivel");
        }

        [Fact]
        public async Task RefusedSave_KeepsThePopupOpenWithTheErrorText()
        {
            var app = SignedInApp();
            await app.Find("button:contains('Toevoegen')").ClickAsync(new());

            // Saving the untouched form sends an empty component number, which the server answers
            // with error true.
            await app.Find(".popup-footer button:contains('Toevoegen')").ClickAsync(new());

            app.WaitForAssertion(() => Assert.Contains("Fout tijdens toevoegen van component!", app.Find(".popup").TextContent));
            // The popup stays open with the message, and the count is still twelve; only Sluiten
            // closes it.
            Assert.Equal("12", Count(app));
            await app.Find(".popup-footer button:contains('Sluiten')").ClickAsync(new());
            Assert.Empty(app.FindAll(".popup"));
        }

        [Fact]
        public async Task PickWTBComponent_FiltersCombineWithAndAndKiesFillsTheForm()
        {
            var app = SignedInApp();
            await app.Find("button:contains('Toevoegen')").ClickAsync(new());
            // The image button opens the grid of customer components inside the popup; its own
            // counter shows twelve.
            await app.Find("img.ci-button").ClickAsync(new());
            app.WaitForAssertion(() => Assert.Equal("12", app.Find(".popup #componentColumn b").TextContent));

            // Each row of the data file that misses one of these four still matches the other three.
            string[] filters = ["101", "L12", "K1", "Weide"];
            // Column i gets filter i and a row must match all four, so the single row left is
            // WTB-1013.
            for (int column = 0; column < filters.Length; column++)
            {
                await app.FindAll("#wtbGrid .col-options-button")[column].ClickAsync(new());
                await app.Find("#wtbGrid .search-box input").InputAsync(new() { Value = filters[column] });
            }

            app.WaitForAssertion(() => Assert.Single(app.FindAll("#wtbGrid button:contains('Kies')")));
            Assert.Contains("WTB-1013", app.Find("#wtbGrid tbody").TextContent);
            // Kies copies the chosen number into #componentnr and fills the customer box; the one
            // popup stays open for saving.
            await app.Find("#wtbGrid button:contains('Kies')").ClickAsync(new());
            Assert.Equal("WTB-1013", app.Find("#componentnr").GetAttribute("value"));
            Assert.Contains("Zuivelfabriek De Weide", app.Find(".wtbCompInfo").TextContent);
            Assert.Single(app.FindAll(".popup"));
        }

        [Fact]
        public async Task Edit_ShowsTheMatchingCustomerAndUpdatesTheRecordInsteadOfAddingOne()
        {
            var app = SignedInApp();
            var store = server.Services.GetRequiredService<ComponentStore>();
            // Kept as a value before the edit, to prove afterwards that the server stamped a newer
            // Geupdate.
            DateTime before = store.All().Single(c => c.Id == "c3").Geupdate;

            // The third edit button opens record c3, whose lower-case number wtb-1003 still gets
            // its customer box filled.
            await app.FindAll("button:contains('Wijzig')")[2].ClickAsync(new());
            Assert.Equal("wtb-1003", app.Find("#componentnr").GetAttribute("value"));
            Assert.Contains("Zuivelfabriek De Weide", app.Find(".wtbCompInfo").TextContent);
            await app.Find("#tappunt").ChangeAsync(new() { Value = "T-NIEUW" });
            // The save button keeps the Toevoegen label; the form keeps Id c3, so the store
            // replaces that record and the count stays twelve.
            await app.Find(".popup-footer button:contains('Toevoegen')").ClickAsync(new());

            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".popup")));
            Assert.Equal("12", Count(app));
            var saved = store.All().Single(c => c.Id == "c3");
            Assert.Equal("T-NIEUW", saved.Tappunt);
            Assert.True(saved.Geupdate > before);
        }
    }
}
