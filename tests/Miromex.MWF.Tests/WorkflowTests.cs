/*
 * Tests of one workflow through the app: its detail page, documents and form data opened as PDFs
 * in the viewer, comments, and the four actions, approve, approve above limit, wrong user and
 * reject. The app is driven with Do and checked on the screen text. Results are also checked on
 * the service through WorkflowManager, and the PDFs saved in the phone's files folder. Calls to
 * AuthenticateManager.LogOff end the session behind the app's back to test error paths. Home-list
 * items 1, 2 and 3 are workflows 1001, 1002 and 1003.
 */
using System.Net;
using System.Text;
using Miromex.MWF.Business.Data;
using Xunit;

namespace Miromex.MWF.Tests
{
    /// <summary>
    /// A workflow's detail, documents, form data, comments and actions, through the app on the
    /// stand-in phone, logged in as alice (limit 1000; 1002 = 2750 is over it).
    /// </summary>
    public class WorkflowTests
    {
        /// <summary>
        /// Message and OK button of the dialog shown after any successful action.
        /// </summary>
        const string Success = "\"Action completed successfully.\" [OK]";

        /// <summary>
        /// The viewer line the app renders for a saved PDF; the local path is URL-encoded into the
        /// pdf.js viewer's file parameter.
        /// </summary>
        static string Viewer(string file) => "CustomWebView CustomView: file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(file) + "\n";

        /// <summary>
        /// Latin1 maps each byte to one character, so the PDF's bytes can be searched as text.
        /// </summary>
        static string Pdf(AppSession app, string name) => Encoding.Latin1.GetString(File.ReadAllBytes(Path.Combine(app.Host.Phone.FilesFolder, name)));

        /// <summary>
        /// Reads the latest comment on a workflow straight from the service, to check what an
        /// action recorded.
        /// </summary>
        static string LastComment(string documentId) => new WorkflowManager().GetWorkflowDetails(documentId).WorkFlowDetails.TextAnnotations.Last().Text;

        [Fact]
        public void Detail_ShowsFieldsDocumentsAndHistory_AndFormDataOnlyWithFormNames()
        {
            using var app = new AppSession();
            app.Login();

            var screen = app.Do("item listView 1");
            Assert.Contains("page: WorkflowDetailPage \"Workflow Detail\"", screen);
            Assert.Contains("Label lblInvoice: \"Invoice:\"\n", screen);
            Assert.Contains("  Label: \"INV-2024-001\"\n  Label: \"Alder Paper Co\"\n  Label: \"2024-03-04\"\n  Label: \"450.00\"\n  Label: \"CC-100\"\n", screen);
            Assert.Contains("ListView listViewDocuments:\n    1: invoice.pdf\n", screen);
            // History rows show author, date in d-MM-yy form, and text.
            Assert.Contains("ListView listViewHistory:\n    1: Bob Baker | 5-03-24 | Goods received in full.\n", screen);
            Assert.Contains("Button btnShowFormData: \"View Form Data\"", screen);

            // 1003 has no documents, comments or form names.
            screen = app.Do("back", "item listView 3");
            Assert.Contains("  Label: \"INV-2024-023\"\n  Label: \"Cedar Office Supplies\"\n", screen);
            Assert.DoesNotContain("listViewDocuments", screen);
            Assert.DoesNotContain("listViewHistory", screen);
            Assert.DoesNotContain("btnShowFormData", screen);
            // The action button is shown even when the other sections are missing.
            Assert.Contains("Button btnActionButton: \"Take Action\"", screen);
        }

        [Fact]
        public void ViewDocument_SavesTheWorkflowsPdf_AndShowsItInTheViewer()
        {
            using var app = new AppSession();
            app.Login();

            // Opening the second document of 1002 saves it as 1002.pdf.
            var screen = app.Do("item listView 2", "item listViewDocuments 2");

            Assert.Contains("page: WorkflowDocumentPage \"Documents\"", screen);
            Assert.Contains(Viewer(Path.Combine(app.Host.Phone.FilesFolder, "1002.pdf")), screen);
            Assert.StartsWith("%PDF-", Pdf(app, "1002.pdf"));
            Assert.Contains("Invoice INV-2024-017", Pdf(app, "1002.pdf"));
            Assert.Contains("page: WorkflowDetailPage", app.Do("back"));
        }

        [Fact]
        public void ViewFormData_SavesTheFormPdf_AndShowsItInTheViewer()
        {
            using var app = new AppSession();
            app.Login();

            // Form data is saved under the workflow id with a "_form" suffix, here 1001_form.pdf.
            var screen = app.Do("item listView 1", "tap btnShowFormData");

            Assert.Contains("page: WorkflowDocumentPage", screen);
            Assert.Contains(Viewer(Path.Combine(app.Host.Phone.FilesFolder, "1001_form.pdf")), screen);
            Assert.Contains("PO Number: PO-7781", Pdf(app, "1001_form.pdf"));
            Assert.Contains("Receipt Number: GR-3310", Pdf(app, "1001_form.pdf"));
        }

        [Fact]
        public void ServiceRefusingDocuments_IsShown_AndNothingIsSaved()
        {
            using var app = new AppSession();
            app.Login();
            app.Do("item listView 1");
            // The session ends on the service while the detail page is still open.
            new AuthenticateManager().LogOff();

            // Both the document and the form-data requests are refused, and each shows the error.
            Assert.Contains("dialog: \"Error\" \"Session does not exist\" [OK]", app.Do("item listViewDocuments 1"));
            Assert.Contains("dialog: \"Error\" \"Session does not exist\" [OK]", app.Do("answer OK", "tap btnShowFormData"));
            Assert.Contains("page: WorkflowDetailPage", app.Do("answer OK"));
            // Neither refused request leaves a file in the files folder.
            Assert.False(File.Exists(Path.Combine(app.Host.Phone.FilesFolder, "1001.pdf")));
            Assert.False(File.Exists(Path.Combine(app.Host.Phone.FilesFolder, "1001_form.pdf")));
        }

        [Fact]
        public void AddComment_PostsTheText_AndShowsItInTheHistory_EmptyTextIsRefused()
        {
            using var app = new AppSession();
            app.Login();

            var screen = app.Do("item listView 3", "tap btnAddComment");
            Assert.Contains("popup: AddCommentPage", screen);
            screen = app.Do("type EntryFeedback Please attach the delivery note", "tap AddFeedBackButton");
            Assert.Contains("dialog: \"Add Comment\" \"Comment added successfully.\" [OK]", screen);
            screen = app.Do("answer OK");
            Assert.Contains("page: WorkflowDetailPage", screen);
            Assert.DoesNotContain("popup:", screen);
            // The new comment appears as the first history row, with today's date in d-MM-yy form.
            Assert.Contains("    1: Alice Archer | " + DateTime.Now.ToString("d-MM-yy") + " | Please attach the delivery note\n", screen);

            // Submitting the popup with empty text shows an error; answering it closes the popup
            // and adds no row.
            screen = app.Do("tap btnAddComment", "tap AddFeedBackButton");
            Assert.Contains("dialog: \"Error\" \"The comment text is empty\" [OK]", screen);
            screen = app.Do("answer OK");
            Assert.DoesNotContain("popup:", screen);
            Assert.DoesNotContain("    2: ", screen);
        }

        [Fact]
        public void TakeAction_Approve_ReturnsHome_WithoutTheWorkflow()
        {
            using var app = new AppSession();
            app.Login();

            var screen = app.Do("item listView 1", "tap btnActionButton");
            // The action popup lists all four actions in a fixed order.
            Assert.Contains("popup: ApprovalWorkflowPage\n  CustomListView listViewApproval:\n    1: Approve\n    2: Approve above limit\n    3: Wrong user\n    4: Reject\n", screen);
            // An action is chosen by its list item and then sent with BtnSubmitAction.
            Assert.Contains("dialog: \"Approve\" " + Success, app.Do("item listViewApproval 1", "tap BtnSubmitAction"));

            screen = app.Do("answer OK");
            Assert.Contains("page: HomePage", screen);
            Assert.DoesNotContain("popup:", screen);
            // Once approved, 1001 leaves the pending list and 1002 (INV-2024-017) stays.
            Assert.DoesNotContain("INV-2024-001", screen);
            Assert.Contains("INV-2024-017", screen);
            Assert.Equal("Approved", LastComment("1001"));
        }

        [Fact]
        public void TakeAction_OverLimit_ApproveIsRefused_AboveLimitNeedsTheNextApprover()
        {
            using var app = new AppSession();
            app.Login();
            app.Do("item listView 2", "tap btnActionButton");

            // Submitting with no action chosen shows an alert.
            Assert.Contains("dialog: \"Alert\" \"Please select an action.\" [OK]", app.Do("tap BtnSubmitAction"));
            // 1002 is 2750, over alice's limit of 1000, so choosing Approve is refused at once;
            // the dialog offers Wrong user, but after OK the choice is cleared.
            Assert.Contains("dialog: \"Approve\" \"You are not allowed to approve this workflow.\" [Wrong user] [OK]", app.Do("answer OK", "item listViewApproval 1"));
            Assert.Contains("dialog: \"Alert\" \"Please select an action.\" [OK]", app.Do("answer OK", "tap BtnSubmitAction"));

            var screen = app.Do("answer OK", "item listViewApproval 2");
            // "Approve above limit" shows a picker of next approvers with nothing selected.
            Assert.Contains("Picker NextApproverPicker: \"Please select the next approver\" items [Bob Baker, Carol Clark] selected \n", screen);
            // Submitting without an approver shows an error and, after OK, returns home with 1002
            // still pending.
            Assert.Contains("dialog: \"Approve above limit\" \"Please select next approver\" [OK]", app.Do("tap BtnSubmitAction"));
            screen = app.Do("answer OK");
            Assert.Contains("page: HomePage", screen);
            Assert.Contains("2: INVOICE | INV-2024-017", screen);

            // "pick NextApproverPicker 1" chooses Bob Baker, the name recorded in the comment.
            app.Do("item listView 2", "tap btnActionButton", "item listViewApproval 2", "pick NextApproverPicker 1");
            Assert.Contains("dialog: \"Approve above limit\" " + Success, app.Do("tap BtnSubmitAction"));
            screen = app.Do("answer OK");
            Assert.Contains("page: HomePage", screen);
            Assert.DoesNotContain("INV-2024-017", screen);
            // The comment records the action together with the chosen approver.
            Assert.Equal("Approved above limit, passed to Bob Baker", LastComment("1002"));
        }

        [Fact]
        public void TakeAction_WrongUserAndReject_TakeTheWorkflowOut_RejectNeedsAReason()
        {
            using var app = new AppSession();
            app.Login();

            app.Do("item listView 3", "tap btnActionButton", "item listViewApproval 3");
            // Wrong user succeeds with no extra input and takes 1003 out of the list.
            Assert.Contains("dialog: \"Wrong user\" " + Success, app.Do("tap BtnSubmitAction"));
            Assert.DoesNotContain("INV-2024-023", app.Do("answer OK"));
            Assert.Equal("Wrong user", LastComment("1003"));

            var screen = app.Do("item listView 1", "tap btnActionButton", "item listViewApproval 4");
            // Choosing Reject shows an empty reason editor.
            Assert.Contains("Editor EntryReason: \"\"", screen);
            Assert.Contains("dialog: \"Error\" \"A reason is required to reject\" [OK]", app.Do("tap BtnSubmitAction"));
            // An empty reason is refused and the action popup stays open.
            Assert.Contains("popup: ApprovalWorkflowPage", app.Do("answer OK"));
            Assert.Contains("dialog: \"Reject\" " + Success, app.Do("type EntryReason Duplicate invoice", "tap BtnSubmitAction"));
            screen = app.Do("answer OK");
            Assert.Contains("page: HomePage", screen);
            Assert.DoesNotContain("INV-2024-001", screen);
            // The reason is saved after a "Rejected: " prefix.
            Assert.Equal("Rejected: Duplicate invoice", LastComment("1001"));
        }

        [Fact]
        public void TakeAction_WithoutDetailsIsAnError_ExpiredSessionEndsOnLoginPage()
        {
            using var app = new AppSession();
            app.Login();

            // With no network the details are not loaded, so there is nothing to act on.
            app.Do("network off", "answer Cancel", "item listView 1");
            var screen = app.Do("tap btnActionButton");
            // Acting on a workflow with no details shows a server error dialog, not a crash.
            Assert.Contains("dialog: \"Error\" \"Error communicating with the server. Please try again.\" [OK]", screen);
            Assert.DoesNotContain("crash:", screen);
            app.Do("answer OK", "network on", "back");
            // With the network back, the details load and Approve is chosen.
            app.Do("item listView 1", "tap btnActionButton", "item listViewApproval 1");
            new AuthenticateManager().LogOff();

            // With the session ended, submitting shows the service's error, and answering it
            // closes the popup and ends on LoginPage.
            screen = app.Do("tap BtnSubmitAction");
            Assert.Contains("dialog: \"Error\" \"Session does not exist\" [OK]", screen);
            Assert.DoesNotContain("crash:", screen);
            screen = app.Do("answer OK");
            Assert.Contains("page: LoginPage", screen);
            Assert.DoesNotContain("popup:", screen);
        }
    }
}
