/*
 * Shared string constants. They hold the relative service paths that ServiceHelper joins to the
 * configured base address, the HTTP verb names, a resource file name, and the two messages
 * AuthenticateManager returns when login fails.
 */
namespace Miromex.MWF
{
    public static class Constants
    {
        /// <summary>
        /// These are relative paths with no leading slash, so HttpClient resolves them against the
        /// base address taken from the settings.
        /// </summary>
        public static string LoginApi = "api/Login";
        public static string LogOutApi = "api/Logout";
        public static string SearchWorkflowsApi = "api/SearchWorkflows";
        public static string GetWorkflowDetails = "api/GetWorkflowDetails";
        public static string ApproveAllowed = "api/ApproveAllowed";
        public static string ApproveWorkflow = "api/Approve";
        public static string ApproveAboveLimitWorkflow = "api/ApproveAboveLimit";
        public static string WrongCostCentreWorkflow = "api/WrongCostCentre";
        public static string DocumentRejectWorkflow = "api/DocumentReject";
        public static string PostFeedbackWorkflow = "api/PostFeedback";
        public static string GetWorkflowActionNames = "api/GetWorkflowActionNames";
        public static string GetDocumentStream = "api/GetDocumentStream";
        public static string GetFormDataPdfStream = "api/GetFormDataStream";
        /// <summary>
        /// ExecuteServiceRequest compares the upper-cased verb with the literal GET. POST and every
        /// other value go out as POST.
        /// </summary>
        public static string GET = "GET";
        public static string POST = "POST";
        public static string ResourceFile = "SynergizePageResources.json";
        /// <summary>
        /// Login returns this when transport or parsing fails, and AuthenticationFailed only when
        /// the server answers with an Error status.
        /// </summary>
        public static string ErrorCommunicating = "Error occured while communicating with the server";
        public static string AuthenticationFailed = "Authentication Failed! Username or Password is incorrect.";



    }
}
