/*
 * Tests the two owner pickers through their rendered markup. OwnersComponent searches a directory
 * endpoint and adds the result that is clicked. DumbOwnersComponent adds an owner from a typed ID
 * and a dropdown type. Each test registers canned backend answers keyed by request path, drives
 * inputs and clicks, then checks both the owners table and the list passed in, which the
 * components change in place. The tests also cover a null list, a repeated ID in different case,
 * delete, the empty-list prompt and the read-only view.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using QuariVio.Components;
using SSHManWeb.Shared.Models;

namespace QuariVio.Tests
{
    public class OwnersTests : ComponentTestBase
    {
        /// <summary>
        /// The same three entries are returned for every search, so any narrowing seen in the tests
        /// is done by the component. A search for "ops" keeps "Ops Lead" and "DevOps Team" and
        /// drops "Security".
        /// </summary>
        private static readonly AADObjectModel[] Directory =
        {
            new AADObjectModel { ObjectId = "u1", ObjectType = "User", FriendlyName = "Ops Lead" },
            new AADObjectModel { ObjectId = "g1", ObjectType = "Group", FriendlyName = "DevOps Team" },
            new AADObjectModel { ObjectId = "g2", ObjectType = "Group", FriendlyName = "Security" }
        };

        /// <summary>
        /// MudBlazor popovers need a MudPopoverProvider in the render tree, so one is rendered
        /// before the component. Without it the search results would not appear as li items to
        /// click.
        /// </summary>
        private IRenderedComponent<OwnersComponent> RenderOwners(List<AADObjectModel> owners, bool isEdit = true, bool allObjects = false)
        {
            Render<MudBlazor.MudPopoverProvider>();
            return Render<OwnersComponent>(ps => ps.Add(p => p.Owners, owners).Add(p => p.IsEdit, isEdit).Add(p => p.AllObjects, allObjects).Add(p => p.TooltipText, "Who is told"));
        }

        [Fact]
        public async Task Owners_SearchNarrowsToMatchingNamesAndAPickAddsTheOwner()
        {
            // The answer is matched on the full path and query string, so the component must
            // request exactly the lowercase text typed.
            Backend.Answer("/api/Graph/SearchUsersAndGroups?search=ops", JsonSerializer.Serialize(Directory));
            var owners = new List<AADObjectModel>();
            var cut = RenderOwners(owners);

            // InputAsync raises the input event that starts the search. The results come back
            // asynchronously, which is why the next check is wrapped in WaitForAssertion.
            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "ops" });
            // Each result reads as the friendly name followed by the object ID in parentheses, in
            // the order the backend returned them.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Ops Lead (u1)", "DevOps Team (g1)" }, cut.FindAll("li").Select(l => l.TextContent.Trim())));
            // Index 1 is "DevOps Team (g1)".
            await cut.FindAll("li")[1].ClickAsync(new MouseEventArgs());

            cut.WaitForAssertion(() => Assert.Equal("DevOps Team", cut.Find("tbody td").TextContent));
            // The owner is added to the caller's own list object, so the caller sees it with no
            // callback.
            Assert.Equal("g1", owners.Single().ObjectId);
        }

        [Fact]
        public async Task Owners_TheFirstPickWorksWithNoListPassedIn()
        {
            Backend.Answer("/api/Graph/SearchUsersAndGroups?search=sec", JsonSerializer.Serialize(Directory));
            // With a null Owners parameter the first pick must still work, so the component has to
            // create a list of its own.
            var cut = RenderOwners(null);

            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "sec" });
            // The click sits inside WaitForAssertion so that it is retried until the search result
            // li exists.
            cut.WaitForAssertion(() => cut.Find("li").Click());

            cut.WaitForAssertion(() => Assert.Equal("Security", cut.Find("tbody td").TextContent));
        }

        [Fact]
        public async Task Owners_AllObjectsSearchesEverything()
        {
            var cut = RenderOwners(new List<AADObjectModel>(), allObjects: true);

            // The space is sent as %20 in the query. No answer is registered here, so only the
            // request path is checked.
            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "a b" });

            // AllObjects switches the endpoint from SearchUsersAndGroups to SearchAllObjects.
            cut.WaitForAssertion(() => Assert.Equal("/api/Graph/SearchAllObjects?search=a%20b", Backend.Requests.Single().Path));
        }

        [Fact]
        public async Task Owners_TheSameIdAgainWarnsAndDeleteRemoves()
        {
            Backend.Answer("/api/Graph/SearchUsersAndGroups?search=sec", JsonSerializer.Serialize(Directory));
            // The existing owner uses "G2" in uppercase. Picking "g2" therefore tests that the
            // duplicate check ignores case.
            var owners = new List<AADObjectModel> { new AADObjectModel { ObjectId = "G2", FriendlyName = "Security" } };
            var cut = RenderOwners(owners);

            await cut.Find("input").InputAsync(new ChangeEventArgs { Value = "sec" });
            cut.WaitForAssertion(() => cut.Find("li").Click());
            // The snackbar warning is the only one shown, and no second owner is added.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Owner already added" }, Snackbars));
            Assert.Single(owners);

            // The only button in the table body is the row's delete.
            await cut.Find("tbody button").ClickAsync(new MouseEventArgs());
            Assert.Empty(owners);
            // Removing the last owner brings back the prompt that asks for at least one.
            Assert.Equal("Please add at least one owner", cut.Find("h4").TextContent);
        }

        [Fact]
        public void Owners_ReadOnlyViewHasNoPickerOrDelete()
        {
            var cut = RenderOwners(new List<AADObjectModel> { new AADObjectModel { ObjectId = "u1", FriendlyName = "Ops Lead" } }, isEdit: false);

            // In read-only mode neither the search input nor any delete button is rendered.
            Assert.Empty(cut.FindAll("input"));
            Assert.Empty(cut.FindAll("button"));
            Assert.Equal(3, cut.FindAll("th").Count);
        }

        /// <summary>
        /// The dropdown offers "User" then "Group". The first add expects ObjectType "User" without
        /// any choice being made, so the first option is the default.
        /// </summary>
        private IRenderedComponent<DumbOwnersComponent> RenderDumbOwners(List<AADObjectModel> owners, bool isEdit = true)
        {
            Render<MudBlazor.MudPopoverProvider>();
            return Render<DumbOwnersComponent>(ps => ps.Add(p => p.Owners, owners).Add(p => p.IsEdit, isEdit)
                .Add(p => p.DropDownTitle, "Object type").Add(p => p.DropDownOptions, new List<string> { "User", "Group" }));
        }

        [Fact]
        public async Task DumbOwners_AddsByIdAndWarnsOnTheSameIdInAnyCase()
        {
            var owners = new List<AADObjectModel>();
            var cut = RenderDumbOwners(owners);
            Assert.Equal("Please add at least one owner", cut.Find("h4").TextContent);

            // #DomainID is the ID field. ChangeAsync raises the change event, which binds the
            // typed value before Add is clicked.
            await cut.Find("#DomainID").ChangeAsync(new ChangeEventArgs { Value = "AbC" });
            await ClickButtonAsync(cut, "Add");
            Assert.Equal(("AbC", "User"), (owners.Single().ObjectId, owners.Single().ObjectType));

            // The same ID in lowercase is refused. The list stays at one entry and a warning is
            // shown.
            await cut.Find("#DomainID").ChangeAsync(new ChangeEventArgs { Value = "abc" });
            await ClickButtonAsync(cut, "Add");
            Assert.Single(owners);
            Assert.Equal(new[] { "Owner already added" }, Snackbars);

            await cut.Find("tbody button").ClickAsync(new MouseEventArgs());
            Assert.Empty(owners);
        }

        [Fact]
        public async Task DumbOwners_TheFirstAddWorksWithNoListPassedIn()
        {
            var cut = RenderDumbOwners(null);

            await cut.Find("#DomainID").ChangeAsync(new ChangeEventArgs { Value = "AbC" });
            await ClickButtonAsync(cut, "Add");

            // The component's own list is read through Instance, since no caller list exists.
            Assert.Equal("AbC", cut.Instance.Owners.Single().ObjectId);
            // The ID is in the second cell of the row.
            Assert.Equal("AbC", cut.FindAll("tbody td")[1].TextContent);
        }

        [Fact]
        public void DumbOwners_ReadOnlyViewHasNoForm()
        {
            var cut = RenderDumbOwners(new List<AADObjectModel> { new AADObjectModel { ObjectId = "u1" } }, isEdit: false);

            Assert.Empty(cut.FindAll("input"));
            Assert.Empty(cut.FindAll("button"));
        }
    }
}
