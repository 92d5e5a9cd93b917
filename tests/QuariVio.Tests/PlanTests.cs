/*
 * Tests the plan admin forms and the Stripe sign-up plan picker. CreatePlanComponent and
 * EditPlanComponent post a PlanModel as JSON to PlanAdmin and PapiAdmin endpoints. IsAzure chooses
 * SetAzurePlan over SetStripePlan, and the reply is shown through snackbars, with an unparseable
 * reply also sent to telemetry. SelectStripePlanComponent loads plans and writes the chosen price
 * into the StripeBillingRequest it is given. It passes the billing email and name to JavaScript
 * interop, and Subscribe stores the payment method and raises PaymentProcessed. The tests read the
 * posted body back from Backend.Requests to check what was sent.
 */
using System.Net;
using System.Text.Json;
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using QuariVio.Components;
using SSHManWeb.Shared.Models;

namespace QuariVio.Tests
{
    public class PlanTests : ComponentTestBase
    {
        /// <summary>
        /// Builds the reply body as a serialized APIResultModel, whose Success and Message decide
        /// which snackbar the components show.
        /// </summary>
        private static string Result(bool success, string message) => JsonSerializer.Serialize(new APIResultModel(success, message));

        [Fact]
        public async Task CreatePlan_PostsThePlanAndShowsTheServersMessage()
        {
            Backend.Answer("/api/PlanAdmin/SetStripePlan", Result(true, "Plan Gold saved"));
            var cut = Render<CreatePlanComponent>();
            await cut.Find("#planID").ChangeAsync(new ChangeEventArgs { Value = "price_gold" });
            await cut.Find("#name").ChangeAsync(new ChangeEventArgs { Value = "Gold" });
            var feature = cut.Find("input[placeholder='Enter Feature']");
            // A whitespace-only feature is added first to show that blank entries are dropped.
            // Only "Alerts" reaches the posted feature list.
            await feature.ChangeAsync(new ChangeEventArgs { Value = "   " });
            await ClickButtonAsync(cut, "Add Feature");
            await feature.ChangeAsync(new ChangeEventArgs { Value = "Alerts" });
            await ClickButtonAsync(cut, "Add Feature");
            // Prices are kept as entered, here "$5", and posted as strings.
            await cut.Find("input[placeholder='Enter Price']").ChangeAsync(new ChangeEventArgs { Value = "$5" });
            await ClickButtonAsync(cut, "Add Price");

            await ClickButtonAsync(cut, "Create Plan");

            // Single() also proves that exactly one request was made. Its body is the posted
            // PlanModel.
            var sent = JsonSerializer.Deserialize<PlanModel>(Backend.Requests.Single().Body);
            Assert.Equal(("price_gold", "Gold"), (sent.PlanID, sent.PlanName));
            Assert.Equal(new[] { "Alerts" }, sent.PlanFeatures);
            Assert.Equal(new[] { "$5" }, sent.PlanPrices);
            Assert.Equal(new[] { "Plan Gold saved" }, Snackbars);
        }

        [Fact]
        public async Task CreatePlan_AzureGoesToSetAzurePlan_AndABadReplyGoesToTelemetry()
        {
            // The reply body cannot be parsed as an APIResultModel, which sends the component down
            // its error path.
            Backend.Answer("/api/PlanAdmin/SetAzurePlan", "not json");
            var cut = Render<CreatePlanComponent>(ps => ps.Add(p => p.IsAzure, true));

            // No fields are filled, yet the post still goes out.
            await ClickButtonAsync(cut, "Create Plan");

            Assert.Equal("/api/PlanAdmin/SetAzurePlan", Backend.Requests.Single().Path);
            Assert.Equal(new[] { "Error contacting server." }, Snackbars);
            // The parse failure is recorded as a telemetry exception named "Error Updating plan",
            // while the user sees only the generic message.
            Assert.Equal("Error Updating plan", Telemetry.Single().Exception.Name);
        }

        [Fact]
        public async Task CreatePlan_AFailedPostShowsItsMessage()
        {
            // Status 500 with an empty body shows the status code and reason phrase instead of a
            // parsed message.
            Backend.Answer("/api/PlanAdmin/SetStripePlan", "", HttpStatusCode.InternalServerError);
            var cut = Render<CreatePlanComponent>();

            await ClickButtonAsync(cut, "Create Plan");

            Assert.Equal(new[] { "500 Internal Server Error" }, Snackbars);
        }

        [Fact]
        public async Task EditPlan_PostsToPapiAdminAndShowsAnInnerFailureAsAnError()
        {
            // Edits post to PapiAdmin, not PlanAdmin. Here the HTTP call succeeds but the result
            // inside it reports failure.
            Backend.Answer("/api/PapiAdmin/SetStripePlan", Result(false, "Unknown plan"));
            var plan = new PlanModel { PlanID = "price_basic", PlanName = "Basic", PlanFeatures = { "Alerts", "Reports" } };
            var cut = Render<EditPlanComponent>(ps => ps.Add(p => p.PlanToEdit, plan));

            // The first delete button in the features table removes "Alerts", so only "Reports" is
            // posted.
            await cut.FindAll("tbody button")[0].ClickAsync(new MouseEventArgs());
            await cut.Find("#description").ChangeAsync(new ChangeEventArgs { Value = "Small estates" });
            await ClickButtonAsync(cut, "Update Plan");

            var sent = JsonSerializer.Deserialize<PlanModel>(Backend.Requests.Single().Body);
            Assert.Equal(new[] { "Reports" }, sent.PlanFeatures);
            Assert.Equal("Small estates", sent.PlanDescription);
            // Severity is read from the MudBlazor snackbar service itself, because the Snackbars
            // helper compares messages only. A reply with Success false is shown at Error
            // severity.
            var snackbar = Services.GetService(typeof(MudBlazor.ISnackbar)) as MudBlazor.ISnackbar;
            Assert.Equal(MudBlazor.Severity.Error, snackbar.ShownSnackbars.Single().Severity);
            Assert.Equal("Unknown plan", snackbar.ShownSnackbars.Single().Message);
        }

        [Fact]
        public async Task EditPlan_AzurePostsToSetAzurePlan()
        {
            Backend.Answer("/api/PapiAdmin/SetAzurePlan", Result(true, "saved"));
            // Only PlanName is set. The test checks routing only, so the plan may lack an ID.
            var cut = Render<EditPlanComponent>(ps => ps.Add(p => p.PlanToEdit, new PlanModel { PlanName = "Basic" }).Add(p => p.IsAzure, true));

            await ClickButtonAsync(cut, "Update Plan");

            Assert.Equal("/api/PapiAdmin/SetAzurePlan", Backend.Requests.Single().Path);
        }

        /// <summary>
        /// Signs in a user, because the signed-out view shows only a log-in link. The price and
        /// billing panels are opened through their parameters, and PaymentProcessed defaults to a
        /// callback that does nothing.
        /// </summary>
        private IRenderedComponent<SelectStripePlanComponent> RenderSignUp(StripeBillingRequest request, Action<bool> paid = null)
        {
            AddAuthorization().SetAuthorized("user@example.com");
            return Render<SelectStripePlanComponent>(ps => ps
                .Add(p => p._showPrices, true)
                .Add(p => p._showBilling, true)
                .Add(p => p._subRequest, request)
                .Add(p => p.PaymentProcessed, paid ?? (_ => { })));
        }

        [Fact]
        public async Task SelectPlanAndPay_SelectedPlanGoesIntoThePriceAndThePageIsAskedForThePayment()
        {
            Backend.Answer("/api/SignUp/GetStripePlans", JsonSerializer.Serialize(new[]
            {
                new PlanModel { PlanID = "price_basic", PlanName = "Basic" },
                new PlanModel { PlanID = "price_pro", PlanName = "Professional" }
            }));
            var request = new StripeBillingRequest();
            var paid = false;
            var cut = RenderSignUp(request, p => paid = p);

            // Plans load asynchronously, so the test waits until both Select Plan buttons exist.
            cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("button").Count(b => b.TextContent == "Select Plan")));
            // The last button belongs to "Professional", so its PlanID "price_pro" becomes the
            // request's price.
            await cut.FindAll("button").Where(b => b.TextContent == "Select Plan").Last().ClickAsync(new MouseEventArgs());
            Assert.Equal("price_pro", request.Price);
            // The selected plan's button text changes to show "Selected Plan".
            Assert.Contains("Selected Plan", cut.FindAll("button").Last().TextContent);
            // Choosing a plan calls the "Initiate" JavaScript function.
            JSInterop.VerifyInvoke("Initiate");

            await cut.Find("#CardholderName").ChangeAsync(new ChangeEventArgs { Value = "Ana Lee" });
            await cut.Find("#billing-email").ChangeAsync(new ChangeEventArgs { Value = "ana@example.com" });
            // ProcessPaymentAsync runs through InvokeAsync so that it executes on the renderer's
            // dispatcher.
            await cut.InvokeAsync(cut.Instance.ProcessPaymentAsync);
            var invocation = JSInterop.VerifyInvoke("createPaymentMethodServer");
            // The first argument is skipped. The remaining arguments are the email, then the
            // cardholder name, in that order.
            Assert.Equal(new object[] { "ana@example.com", "Ana Lee" }, invocation.Arguments.Skip(1));

            // Calling Subscribe stores the payment method ID on the shared request and raises
            // PaymentProcessed with true.
            await cut.InvokeAsync(() => cut.Instance.Subscribe("pm_123"));
            Assert.Equal("pm_123", request.PaymentMethod);
            Assert.True(paid);
        }

        [Fact]
        public async Task SelectPlan_BillingFormChecksNameAndEmail()
        {
            Backend.Answer("/api/SignUp/GetStripePlans", "[]");
            var cut = RenderSignUp(new StripeBillingRequest());

            await cut.Find("#billing-email").ChangeAsync(new ChangeEventArgs { Value = "not an email" });
            await cut.Find("#CardholderName").ChangeAsync(new ChangeEventArgs { Value = "" });

            // An invalid email and an empty name each produce one validation message.
            Assert.Equal(2, cut.FindAll(".validation-message").Count);
        }

        [Fact]
        public async Task SelectPlan_NoPlansOrAFailedCallShowTheErrorAndRetry()
        {
            // An empty plan list is shown as an error, not as an empty page.
            Backend.Answer("/api/SignUp/GetStripePlans", "[]");
            var cut = RenderSignUp(new StripeBillingRequest());
            cut.WaitForAssertion(() => Assert.Equal("Error getting available plans please try again.", cut.Find("h3").TextContent));

            // With no answers registered the retry call fails, which switches the heading to the
            // server-contact message.
            Backend.Answers.Clear();
            await ClickButtonAsync(cut, "Retry");
            cut.WaitForAssertion(() => Assert.Equal("Error contacting server please try again.", cut.Find("h3").TextContent));
        }

        [Fact]
        public void SelectPlan_SignedOutShowsOnlyLogIn()
        {
            // AddAuthorization without SetAuthorized leaves the user signed out.
            AddAuthorization();
            var cut = Render<SelectStripePlanComponent>(ps => ps.Add(p => p._showPrices, true).Add(p => p._showBilling, true));

            Assert.Equal("Log in", cut.Find("a").TextContent);
            Assert.Empty(cut.FindAll("button"));
        }
    }
}
