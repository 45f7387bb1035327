/*
 * Drives the business library's WorkflowManager, AuthenticateManager and ServiceHelper calls over
 * HTTP against the workflow service behind the TestService field, which is disposed after each
 * test. TestService.Login leaves the token in the static SessionHelper, and every later call in
 * the test relies on that session. So each test logs in before it asks for workflows, and it can
 * switch user midway by logging in again. The helpers first read a workflow's details and feed its
 * record stamp, amount and cost centre back into the action calls, as the pages do. The last test
 * runs its own small server to check how ServiceHelper reports transport and parse failures.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Text;
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Business.Services;
using Xunit;

namespace Miromex.MWF.Tests
{
    /// <summary>
    /// The business library's calls, made as the app's pages make them, against a fresh
    /// workflow service stand-in per test. Users: alice (limit 1000), bob (5000), carol (25000).
    /// </summary>
    public class BusinessTests : IDisposable
    {
        /// <summary>
        /// Creator name that the service writes on notes alice adds by approving, rejecting,
        /// marking wrong user or posting feedback.
        /// </summary>
        const string Alice = "Alice Archer";
        readonly TestService service = new TestService();
        /// <summary>
        /// Shared by all calls of a test, so logging in as another user between calls changes whose
        /// queue the same manager sees.
        /// </summary>
        readonly WorkflowManager workflows = new WorkflowManager();

        /// <summary>
        /// xUnit disposes each test instance, so approvals, comments and new stamps made by one
        /// test never reach the next one.
        /// </summary>
        public void Dispose() => service.Dispose();

        /// <summary>
        /// Every seeded password is the user name followed by 123 (alice / alice123). A refused
        /// login fails here at once rather than later with "Session does not exist".
        /// </summary>
        static void LoginAs(string user) => Assert.True(TestService.Login(user, user + "123").Key);

        /// <summary>
        /// Drops the response status. On a failed call the payload is null, so use this only where
        /// the call must succeed.
        /// </summary>
        WorkFlowDetails Details(string documentId) => workflows.GetWorkflowDetails(documentId).WorkFlowDetails;

        /// <summary>
        /// A null filter leaves only the caller's queue. The ids come in invoice date order, oldest
        /// first. An empty queue gives an empty array, because a "No records found" answer still
        /// carries an empty list.
        /// </summary>
        string[] Queue() => workflows.SearchData(null).WorkFlows.Select(w => w.DocumentId).ToArray();

        /// <summary>
        /// Convert.ToString uses the current culture, so on a comma culture 2750.00 may become
        /// "2750,00". The service judges by its stored amount, so the format does not change any
        /// outcome.
        /// </summary>
        static string Amount(WorkFlowDetails d) => Convert.ToString(d.PurchaseAmount);

        /// <summary>
        /// Copies the stamp that was read with the details. The request goes stale as soon as
        /// another action has changed that workflow. The reason travels in the POST body, where the
        /// service reads a Reason field.
        /// </summary>
        static WorkFlowRequest Request(WorkFlowDetails d, string reason) => new WorkFlowRequest
        {
            documentId = d.DocumentId, costCenter = d.CostCenter, in_RecStamp = d.In_RecStamp,
            purchaseAmt = Amount(d), ReasonModel = new ReasonModel { Reason = reason }
        };

        /// <summary>
        /// Latin-1 maps each byte to one character, so the PDF reads back without decoding errors
        /// and its plain text lines can be found with Contains.
        /// </summary>
        static string Text(byte[] pdf) => Encoding.Latin1.GetString(pdf);

        [Fact]
        public void Login_StartsSession()
        {
            var result = TestService.Login("alice", "alice123");

            Assert.True(result.Key);
            Assert.NotEmpty(SessionHelper.BellatrixToken);
            Assert.Equal("alice", SessionHelper.LoggedInUserInfo.UserName);
            Assert.Null(SessionHelper.LoggedInUserInfo.Password);
        }

        [Fact]
        public void Login_WrongPassword_Fails()
        {
            var result = TestService.Login("alice", "wrong");

            Assert.False(result.Key);
            Assert.Equal(Constants.AuthenticationFailed, result.Value);
            Assert.Empty(SessionHelper.BellatrixToken);
        }

        [Fact]
        public void LogOff_EndsSession()
        {
            LoginAs("alice");

            var first = new AuthenticateManager().LogOff();
            // The first call ended the session on the service, so this one finds no live session
            // and is answered with the session error instead of a second logout.
            var again = new AuthenticateManager().LogOff();

            Assert.True(first.IsLogout);
            Assert.NotEqual(ResponseStatus.Error, first.ResponseStatus);
            Assert.False(again.IsLogout);
            Assert.Equal(ResponseStatus.Error, again.ResponseStatus);
            Assert.Equal("Session does not exist", again.ErrorMessage);
        }

        [Fact]
        public void CallsWithoutSession_AreRefused()
        {
            // No login here. The new service has no sessions at all, so any token SessionHelper
            // still holds from an earlier test is refused.
            var details = workflows.GetWorkflowDetails("1001");
            // The form call goes through the document route, which refuses with plain text and
            // status 401 rather than JSON. The manager still reports it as ErrorMessage.
            var form = workflows.GetFormDataPdfStream("1001", new ElectronicFormNameList { FormNamesField = new[] { "Purchase Order" } });

            Assert.Equal(ResponseStatus.Error, details.ResponseStatus);
            Assert.Equal("Session does not exist", details.ErrorMessage);
            Assert.Null(details.WorkFlowDetails);
            Assert.Equal("Session does not exist", form.ErrorMessage);
            Assert.Null(form.PdfStream);
        }

        [Fact]
        public void SearchAll_ListsCallersPendingWorkflows()
        {
            LoginAs("alice");

            var response = workflows.SearchData(null);

            Assert.NotEqual(ResponseStatus.Error, response.ResponseStatus);
            // The service maps Vendor and InvoiceNumber onto CustomerName and OrderNumber, which
            // are the fields the next asserts read.
            Assert.Equal(new[] { "1001", "1002", "1003", "1004" }, response.WorkFlows.Select(w => w.DocumentId));
            var first = response.WorkFlows[0];
            Assert.Equal("Alder Paper Co", first.CustomerName);
            Assert.Equal("INV-2024-001", first.OrderNumber);
            Assert.Equal(new DateTime(2024, 3, 4), first.Date);
            // The date is formatted as yyyy-MM-dd with the invariant culture, so the result does
            // not follow the machine's culture.
            Assert.Equal("2024-03-04", first.StringDate);
        }

        [Fact]
        public void SearchByVendor_MatchesContainedTextInAnyCase()
        {
            LoginAs("alice");

            // The match is a case-insensitive substring: "aLDer" is found in "Alder Paper Co",
            // which covers 1001 and 1002 and none of alice's other invoices.
            var several = workflows.SearchData(new WorkFlowBaseData { CustomerName = "aLDer" });
            var none = workflows.SearchData(new WorkFlowBaseData { CustomerName = "Nobody" });

            Assert.Equal(new[] { "1001", "1002" }, several.WorkFlows.Select(w => w.DocumentId));
            // When nothing matches, the service answers with an error status rather than an empty
            // success, and the manager still gives an empty list, not null.
            Assert.Equal(ResponseStatus.Error, none.ResponseStatus);
            Assert.Equal("No records found", none.ErrorMessage);
            Assert.Empty(none.WorkFlows);
        }

        [Fact]
        public void SearchByInvoice_FindsOne()
        {
            LoginAs("alice");

            // Among alice's invoices, "2024-017" is contained only in "INV-2024-017".
            var response = workflows.SearchData(new WorkFlowBaseData { OrderNumber = "2024-017" });

            var only = Assert.Single(response.WorkFlows);
            Assert.Equal("1002", only.DocumentId);
            Assert.Equal("INV-2024-017", only.OrderNumber);
        }

        [Fact]
        public void GetWorkflowDetails_GivesFieldsDocumentsCommentsFormsAndHigherApprovers()
        {
            LoginAs("alice");

            var response = workflows.GetWorkflowDetails("1002");

            Assert.NotEqual(ResponseStatus.Error, response.ResponseStatus);
            var d = response.WorkFlowDetails;
            Assert.Equal(("1002", "INV-2024-017", "Alder Paper Co", "2024-03-11"), (d.DocumentId, d.Invoice, d.Vendor, d.StringDate));
            Assert.Equal(2750.00m, d.PurchaseAmount);
            Assert.Equal("CC-200", d.CostCenter);
            // This is the seeded stamp, because nothing has acted on 1002 yet. Any successful
            // action replaces it with a new random 8-character value.
            Assert.Equal("a1f0c002", d.In_RecStamp);
            Assert.Equal(new[] { "invoice.pdf", "delivery-note.pdf" }, d.Documents.Select(x => x.FullFileName));
            // Comment ids are positions in stored order, counted from 1, so a newly added note
            // always takes the next number.
            Assert.Equal(new[] { 1, 2 }, d.TextAnnotations.Select(x => x.Id));
            Assert.Equal("Bob Baker", d.TextAnnotations[1].Creator);
            Assert.Equal("Quote was updated in February.", d.TextAnnotations[1].Text);
            Assert.Equal(new DateTime(2024, 3, 12, 14, 15, 0), d.TextAnnotations[1].Created);
            Assert.Equal(new[] { "Purchase Order" }, d.FormNameList.FormNamesField);
            // Approvers are the users whose limit is above the caller's, lowest first. With alice
            // at 1000 that gives bob (5000), then carol (25000). Each limit arrives as an
            // invariant-culture string.
            Assert.Equal(new[] { "Bob Baker:5000:bob", "Carol Clark:25000:carol" }, d.Approvers.Select(a => $"{a.DisplayName}:{a.Limit}:{a.UserName}"));
        }

        [Fact]
        public void GetWorkflowActionNames_GivesFourActionsAndApLogic()
        {
            LoginAs("alice");

            var response = workflows.GetWorkflowActionNames();

            Assert.Equal(new[] { "Approve", "Approve above limit", "Wrong user", "Reject" }, response.ActionNames);
            // ApLogic is passed through from the service data unchanged. The action names are a
            // fixed list.
            Assert.Equal("logic1", response.ApLogic);
        }

        [Fact]
        public void ApproveAllowed_OnlyWithinCallersLimit()
        {
            LoginAs("alice");
            var within = Details("1001");
            var over = Details("1002");

            // The service compares the stored amount with the caller's limit: 1001's amount is at
            // most 1000, while 1002 at 2750.00 is over it.
            Assert.True(workflows.ApproveAllowed(within.DocumentId, Amount(within), within.CostCenter).IsAllowed);
            Assert.False(workflows.ApproveAllowed(over.DocumentId, Amount(over), over.CostCenter).IsAllowed);
        }

        [Fact]
        public void Approve_ProcessesWithinLimit_AndRefusesOverLimit()
        {
            LoginAs("alice");
            var d = Details("1001");
            var over = Details("1002");

            // Both stamps were read before either call. Each workflow has its own stamp, so
            // approving 1001 does not make 1002's stale.
            var approved = workflows.ApproveWorkflow(d.DocumentId, d.In_RecStamp, Amount(d), d.CostCenter);
            var refused = workflows.ApproveWorkflow(over.DocumentId, over.In_RecStamp, Amount(over), over.CostCenter);

            Assert.True(approved.IsProcessed);
            Assert.NotEqual(ResponseStatus.Error, approved.ResponseStatus);
            var after = Details("1001");
            Assert.NotEqual(d.In_RecStamp, after.In_RecStamp);
            Assert.Equal((Alice, "Approved"), (after.TextAnnotations.Last().Creator, after.TextAnnotations.Last().Text));
            Assert.False(refused.IsProcessed);
            Assert.Equal(ResponseStatus.Error, refused.ResponseStatus);
            Assert.Contains("above your approval limit", refused.ErrorMessage);
            // Approving empties the assignee, so 1001 leaves the queue. The refused 1002 stays
            // where it was, unchanged.
            Assert.Equal(new[] { "1002", "1003", "1004" }, Queue());
        }

        [Fact]
        public void ApproveAboveLimit_PassesToChosenApprover()
        {
            LoginAs("alice");
            var d = Details("1004");
            string next = "Carol Clark";
            // Takes Carol's limit string from the offered approvers, as the page does. This is
            // null if she is not offered. The service itself finds her by display name among users
            // above alice's limit.
            string nextLimit = d.Approvers.Where(x => x.DisplayName.Equals(next)).Select(x => x.Limit).FirstOrDefault();

            var response = workflows.ApproveAboveLimit(d.DocumentId, d.In_RecStamp, Amount(d), d.CostCenter, next, nextLimit);

            Assert.True(response.IsProcessed);
            Assert.DoesNotContain("1004", Queue());
            // Logging in as carol makes the same manager see carol's queue, where the workflow now
            // sits.
            LoginAs("carol");
            Assert.Contains("1004", Queue());
            // Details are read by id, whoever holds the workflow, so alice's note is visible in
            // carol's session.
            Assert.Equal("Approved above limit, passed to Carol Clark", Details("1004").TextAnnotations.Last().Text);
        }

        [Fact]
        public void WrongCostCentre_TakesWorkflowOutOfQueue()
        {
            LoginAs("alice");
            var d = Details("1003");

            // The service writes the reason as the note. It would also write "Wrong user" if the
            // reason were blank.
            var response = workflows.WrongCostCentre(Request(d, "Wrong user"));

            Assert.True(response.IsProcessed);
            Assert.DoesNotContain("1003", Queue());
            var comment = Assert.Single(Details("1003").TextAnnotations);
            Assert.Equal((Alice, "Wrong user"), (comment.Creator, comment.Text));
        }

        [Fact]
        public void DocumentReject_NeedsReason()
        {
            LoginAs("alice");
            var d = Details("1003");

            // The empty reason is refused before anything changes. The stamp therefore stays
            // current, and the second call with the same stamp succeeds.
            var refused = workflows.DocumentReject(Request(d, ""));
            var rejected = workflows.DocumentReject(Request(d, "Duplicate invoice"));

            Assert.False(refused.IsProcessed);
            Assert.Equal(ResponseStatus.Error, refused.ResponseStatus);
            Assert.Equal("A reason is required to reject", refused.ErrorMessage);
            Assert.True(rejected.IsProcessed);
            Assert.DoesNotContain("1003", Queue());
            Assert.Equal("Rejected: Duplicate invoice", Assert.Single(Details("1003").TextAnnotations).Text);
        }

        [Fact]
        public void PostFeedback_AddsComment_AndRefusesEmptyText()
        {
            LoginAs("alice");
            // One second of slack on each side covers the service stamping the note with its own
            // clock and the round trip.
            var before = DateTime.Now.AddSeconds(-1);

            var posted = workflows.PostFeedback(new PostFeedbackRequest { documentId = "1003", PostFeedbackModel = new FeedbackModel { Feedback = "Please attach the delivery note" } });
            // Empty text is answered with a success status carrying IsSubmitted false and a
            // message, so only those two are checked.
            var empty = workflows.PostFeedback(new PostFeedbackRequest { documentId = "1003", PostFeedbackModel = new FeedbackModel { Feedback = "" } });

            Assert.True(posted.IsSubmitted);
            Assert.NotEqual(ResponseStatus.Error, posted.ResponseStatus);
            var comment = Assert.Single(Details("1003").TextAnnotations);
            Assert.Equal((Alice, "Please attach the delivery note"), (comment.Creator, comment.Text));
            Assert.InRange(comment.Created, before, DateTime.Now.AddSeconds(1));
            Assert.False(empty.IsSubmitted);
            Assert.Equal("The comment text is empty", empty.ErrorMessage);
        }

        [Fact]
        public void StaleRecordStamp_IsRefused()
        {
            LoginAs("alice");
            var d = Details("1002");
            // Alice passes 1002 to bob, which gives it a new stamp. Bob then tries to approve with
            // the stamp alice read.
            Assert.True(workflows.ApproveAboveLimit(d.DocumentId, d.In_RecStamp, Amount(d), d.CostCenter, "Bob Baker", "5000").IsProcessed);
            LoginAs("bob");

            // Bob's limit covers 2750, and the stamp is checked before the amount, so the refusal
            // comes from the stale stamp.
            var stale = workflows.ApproveWorkflow(d.DocumentId, d.In_RecStamp, Amount(d), d.CostCenter);

            Assert.False(stale.IsProcessed);
            Assert.Equal(ResponseStatus.Error, stale.ResponseStatus);
            Assert.Contains("changed since it was loaded", stale.ErrorMessage);
            // The refused call leaves 1002 in bob's queue.
            Assert.Contains("1002", Queue());
        }

        [Fact]
        public void GetDocumentStream_GivesPdf_OrKeepsServiceText()
        {
            LoginAs("alice");

            // Document calls return raw bytes. A failure comes back as plain text with a status
            // code, which ends up in ErrorCollection.
            var document = workflows.GetDocumentStream("1001", "pdf");
            var unknown = workflows.GetDocumentStream("9999", "pdf");

            Assert.Empty(document.ErrorCollection);
            Assert.StartsWith("%PDF-", Text(document.BinaryResponse));
            Assert.Contains("Invoice INV-2024-001", Text(document.BinaryResponse));
            Assert.Contains("Vendor: Alder Paper Co", Text(document.BinaryResponse));
            Assert.Null(unknown.BinaryResponse);
            // The service's 404 text is kept word for word as the error message.
            Assert.Equal("Document 9999 not found", Assert.Single(unknown.ErrorCollection).ErrorMessage);

            // The entity overload keeps the document flag as well.
            var helper = new ServiceHelper();
            // With IsDocument set, the bytes arrive in BinaryResponse and equal those of the
            // manager's call, even though the request entity is an unrelated ReasonModel.
            var request = helper.CreateServiceRequest(Constants.GET, Constants.GetDocumentStream + "?documentId=1001&extension=pdf", new ReasonModel(), IsDocument: true);
            var byEntity = helper.ExecuteServiceRequest<ReasonModel, string>(request);
            Assert.Empty(byEntity.ErrorCollection);
            Assert.Equal(document.BinaryResponse, byEntity.BinaryResponse);
        }

        [Fact]
        public void GetFormDataPdfStream_ListsBothNamedForms()
        {
            LoginAs("alice");
            var d = Details("1001");

            // The names come from the details, so both forms of 1001 are requested. The service
            // reads a comma-separated FormNames list and fails the whole call with 404 if any name
            // is unknown.
            var response = workflows.GetFormDataPdfStream(d.DocumentId, d.FormNameList);

            Assert.Equal(new[] { "Purchase Order", "Goods Receipt" }, d.FormNameList.FormNamesField);
            // On success the message is empty, not null.
            Assert.Empty(response.ErrorMessage);
            string pdf = Text(response.PdfStream);
            Assert.StartsWith("%PDF-", pdf);
            // Each field is written as "Key: Value" under its form's heading, so one field from
            // each form proves both forms were included.
            Assert.Contains("PO Number: PO-7781", pdf);
            Assert.Contains("Receipt Number: GR-3310", pdf);
        }

        [Fact]
        public async Task ServiceHelper_UsesAGivenBaseUrl_AndRecordsErrorsInsteadOfThrowing()
        {
            // This app has two routes that only this test uses, on a port that was free when it
            // was asked for.
            string url = $"http://127.0.0.1:{TestService.FreePort()}";
            await using var other = WebApplication.CreateBuilder(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" }).Build();
            other.MapGet("/api/forbidden", () => Results.StatusCode(403));
            other.MapGet("/api/notjson", () => Results.Text("<html>not json</html>"));
            await other.StartAsync();
            try
            {
                // A second free port has nothing listening on it, so the first call fails at
                // connection. Settings is static and moves the base URL for every later helper in
                // the process.
                ConfigurationHelper.Settings = new Settings { WebServiceUrl = $"http://127.0.0.1:{TestService.FreePort()}/" };
                var unreachable = Call(Constants.GetWorkflowActionNames);
                // An explicit base URL takes precedence over Settings, so this call reaches the
                // local app while Settings still points at the dead port.
                var givenUrl = Call("api/forbidden", new Uri(url + "/"));
                ConfigurationHelper.Settings = new Settings { WebServiceUrl = url + "/" };
                // A 403 is recorded with the fixed message and its status code rather than thrown.
                var forbidden = Call("api/forbidden");
                // A 200 answer with an HTML body fails JSON parsing. That is recorded as a single
                // error, and Response stays null.
                var notJson = Call("api/notjson");

                Assert.NotEmpty(Assert.Single(unreachable.ErrorCollection).ExceptionMessage);
                Assert.Contains(givenUrl.ErrorCollection, e => e.ErrorCode == 403);
                Assert.Contains(forbidden.ErrorCollection, e => e.ExceptionMessage == "Error while communicating with server." && e.ErrorCode == 403);
                Assert.NotEmpty(Assert.Single(notJson.ErrorCollection).ExceptionMessage);
                Assert.Null(notJson.Response);
            }
            finally
            {
                // Stopped in finally, so a failed assert does not leave the port bound for later
                // tests.
                await other.StopAsync();
            }
        }

        /// <summary>
        /// Sends a GET with an empty dictionary as entity and decodes whatever the path returns as
        /// WorkflowActionNamesResponse. Without baseUrl the helper uses
        /// ConfigurationHelper.Settings.
        /// </summary>
        static ServiceResponse<WorkflowActionNamesResponse> Call(string path, Uri baseUrl = null)
        {
            var helper = new ServiceHelper();
            var request = helper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, path, new Dictionary<string, string>(), apiBaseUrl: baseUrl);
            return helper.ExecuteServiceRequest<Dictionary<string, string>, WorkflowActionNamesResponse>(request);
        }
    }
}
