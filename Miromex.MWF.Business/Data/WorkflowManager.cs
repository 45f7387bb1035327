/*
 * Wraps each workflow operation of a remote service as one synchronous call. A method gathers its
 * arguments into named query values or a request body, hands them to a fresh ServiceHelper to
 * build and execute the request, and then checks the response's error collection. No state is kept
 * between calls, so the methods can be called in any order. Most methods return the typed response
 * on success and null when any error is reported. The document stream call returns the raw service
 * response, and the form PDF call folds errors into its own result object.
 */
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Business.Services;
using System.Collections.Generic;
using System.Linq;
namespace Miromex.MWF.Business.Data
{
    /// <summary>
    /// Holds no fields; every method builds its own ServiceHelper, so an instance carries nothing
    /// from one call to the next.
    /// </summary>
    public class WorkflowManager
    {
        /// <summary>
        /// Looks up workflows by customer name and order number, which are sent as the service's
        /// vendorName and invoiceNumber values. A null argument does not throw here: the
        /// null-conditional reads give null for both values, and a Dictionary accepts null values.
        /// Returns null when the service reports any error.
        /// </summary>
        public SearchWorkflowsResponse SearchData(WorkFlowBaseData workFlowDetails)
        {
            Dictionary<string, string> searchWorkflowsRequestParams = new Dictionary<string, string>();
            searchWorkflowsRequestParams.Add("vendorName", workFlowDetails?.CustomerName);
            searchWorkflowsRequestParams.Add("invoiceNumber", workFlowDetails?.OrderNumber);
            // The result count is fixed at ten per search, and callers have no way to change it.
            searchWorkflowsRequestParams.Add("documentLimit", "10");

            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            // The same dictionary is passed on as the request data for a GET call to the search
            // endpoint.
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.SearchWorkflowsApi, searchWorkflowsRequestParams);
            ServiceResponse<SearchWorkflowsResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, SearchWorkflowsResponse>(serviceRequest);

            // Any entry in the error collection, even one that comes with a response, makes the
            // method return null, so callers see failure only as a null result.
            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }

        /// <summary>
        /// Fetches the details of one workflow document by its identifier, with the same
        /// null-on-error rule as the search.
        /// </summary>
        public WorkflowDetailsResponse GetWorkflowDetails(string documentId)
        {
            Dictionary<string, string> GetWorkflowDetailsParams = new Dictionary<string, string>();
            GetWorkflowDetailsParams.Add("documentId", documentId);

            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.GetWorkflowDetails, GetWorkflowDetailsParams);
            ServiceResponse<WorkflowDetailsResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, WorkflowDetailsResponse>(serviceRequest);

            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }

        /// <summary>
        /// Fetches a document's file in the given extension. Unlike the other lookups, it does not
        /// check the error collection and returns the whole ServiceResponse, so the caller must
        /// inspect its errors and content itself.
        /// </summary>
        public ServiceResponse<string> GetDocumentStream(string documentId, string documentExtension)
        {
            Dictionary<string, string> GetDocumentStreamParams = new Dictionary<string, string>();
            GetDocumentStreamParams.Add("documentId", documentId);
            GetDocumentStreamParams.Add("extension", documentExtension);

            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            // IsDocument asks the helper to treat the body as a stream rather than deserialising it.
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.GetDocumentStream, GetDocumentStreamParams, IsDocument: true);
            return serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, string>(serviceRequest);
            #endregion
        }

        /// <summary>
        /// Requests a PDF of the named electronic forms of a document. Errors never yield null
        /// here: they come back inside an ElectronicFormDataResponse with ErrorMessage set, while
        /// success fills PdfStream instead.
        /// </summary>
        public ElectronicFormDataResponse GetFormDataPdfStream(string documentId, ElectronicFormNameList formNameList)
        {
            // A null formNameList throws when its FormNamesField is read below.
            var getFormDataPdfStreamParams = new Dictionary<string, string>
            {
                {"documentId", documentId}
            };
            // Every form name goes in one query value, separated by commas.
            getFormDataPdfStreamParams.Add("FormNames", string.Join(",", formNameList.FormNamesField));


            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            // IsDocument is set as for the document stream, and the PDF bytes are then read from
            // BinaryResponse rather than from the typed Response.
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.GetFormDataPdfStream, getFormDataPdfStreamParams, IsDocument: true);
            ServiceResponse<string> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, string>(serviceRequest);

            if (serviceResponse.ErrorCollection.Count > 0)
            {
                // Messages are joined with no separator, so errors "A" and "B" give "AB".
                var errorMessage = serviceResponse.ErrorCollection.Aggregate("", (current, serviceError) => current + serviceError.ErrorMessage);
                return new ElectronicFormDataResponse { ErrorMessage = errorMessage };
            }

            return new ElectronicFormDataResponse { PdfStream = serviceResponse.BinaryResponse };
            #endregion
        }

        /// <summary>
        /// Lists the action names the workflow service offers; the request carries an empty
        /// parameter dictionary, and any error gives null.
        /// </summary>
        public WorkflowActionNamesResponse GetWorkflowActionNames()
        {
            Dictionary<string, string> GetWorkflowActionNamesParams = new Dictionary<string, string>();

            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.GetWorkflowActionNames, GetWorkflowActionNamesParams);
            ServiceResponse<WorkflowActionNamesResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, WorkflowActionNamesResponse>(serviceRequest);

            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }


        /// <summary>
        /// Asks the service whether the document may be approved for the given purchase amount and
        /// cost center. Amount and cost center are sent as the caller's strings, with no parsing or
        /// checking here.
        /// </summary>
        public ApproveAllowedResponse ApproveAllowed(string documentId, string purchaseAmt, string costCenter)
        {
            Dictionary<string, string> ApproveAllowedParams = new Dictionary<string, string>();
            ApproveAllowedParams.Add("documentId", documentId);
            ApproveAllowedParams.Add("purchaseAmt", purchaseAmt);
            ApproveAllowedParams.Add("costCenter", costCenter);
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.ApproveAllowed, ApproveAllowedParams);
            ServiceResponse<ApproveAllowedResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, ApproveAllowedResponse>(serviceRequest);

            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }

        /// <summary>
        /// Approves a document, sending in_RecStamp, the amount and the cost center alongside the
        /// document identifier; any reported error gives null.
        /// </summary>
        public ProcessWorkflowResponse ApproveWorkflow(string documentId, string in_RecStamp, string purchaseAmt, string costCenter)
        {
            Dictionary<string, string> ApproveWorkflowParams = new Dictionary<string, string>();
            ApproveWorkflowParams.Add("documentId", documentId);
            ApproveWorkflowParams.Add("in_RecStamp", in_RecStamp);
            ApproveWorkflowParams.Add("purchaseAmt", purchaseAmt);
            ApproveWorkflowParams.Add("costCenter", costCenter);
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.ApproveWorkflow, ApproveWorkflowParams);
            ServiceResponse<ProcessWorkflowResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, ProcessWorkflowResponse>(serviceRequest);
            
            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }

        /// <summary>
        /// Approves through the above-limit endpoint and names the next approver: approverName and
        /// approverLimit travel as nextApprover and nextApproverLimit, on top of the same four
        /// values that ApproveWorkflow sends.
        /// </summary>
        public ProcessWorkflowResponse ApproveAboveLimit(string documentId, string in_RecStamp, string purchaseAmt, string costCenter, string approverName, string approverLimit)
        {
            Dictionary<string, string> ApproveAboveLimitParams = new Dictionary<string, string>();
            ApproveAboveLimitParams.Add("documentId", documentId);
            ApproveAboveLimitParams.Add("in_RecStamp", in_RecStamp);
            ApproveAboveLimitParams.Add("purchaseAmt", purchaseAmt);
            ApproveAboveLimitParams.Add("costCenter", costCenter);
            ApproveAboveLimitParams.Add("nextApprover", approverName);
            ApproveAboveLimitParams.Add("nextApproverLimit", approverLimit);
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<Dictionary<string, string>> serviceRequest = serviceHelper.CreateServiceRequest<Dictionary<string, string>>(Constants.GET, Constants.ApproveAboveLimitWorkflow, ApproveAboveLimitParams);
            ServiceResponse<ProcessWorkflowResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<Dictionary<string, string>, ProcessWorkflowResponse>(serviceRequest);

            if (serviceResponse.ErrorCollection.Count > 0)
            {
                return null;
            }
            else
            {
                return serviceResponse.Response;
            }
            #endregion
        }

        /// <summary>
        /// Sends the document to the wrong-cost-centre endpoint as a POST whose body is the
        /// request's ReasonModel; the identifying values go in the query string instead.
        /// </summary>
        public ProcessWorkflowResponse WrongCostCentre(WorkFlowRequest workFlowRequest)
        {
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<ReasonModel> serviceRequest = serviceHelper.CreateServiceRequest(Constants.POST, Constants.WrongCostCentreWorkflow, workFlowRequest.ReasonModel);

            // Query values are added after the request is built and before it is executed, so they
            // are part of the call that gets sent; adding them after ExecuteServiceRequest would
            // not affect that call.
            serviceRequest.QueryStringParams.Add("documentId", workFlowRequest.documentId);
            serviceRequest.QueryStringParams.Add("in_RecStamp", workFlowRequest.in_RecStamp);
            serviceRequest.QueryStringParams.Add("purchaseAmt", workFlowRequest.purchaseAmt);
            serviceRequest.QueryStringParams.Add("costCenter", workFlowRequest.costCenter);

            ServiceResponse<ProcessWorkflowResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<ReasonModel, ProcessWorkflowResponse>(serviceRequest);

            // Same null-on-error rule as the GET methods.
            if (serviceResponse.ErrorCollection.Count > 0)
                return null;

            return serviceResponse.Response;
            #endregion
        }

        /// <summary>
        /// Rejects a document the same way as WrongCostCentre, with ReasonModel as the POST body
        /// and the same four query values; only the endpoint differs.
        /// </summary>
        public ProcessWorkflowResponse DocumentReject(WorkFlowRequest workFlowRequest)
        {
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<ReasonModel> serviceRequest = serviceHelper.CreateServiceRequest(Constants.POST, Constants.DocumentRejectWorkflow, workFlowRequest.ReasonModel);

            serviceRequest.QueryStringParams.Add("documentId", workFlowRequest.documentId);
            serviceRequest.QueryStringParams.Add("in_RecStamp", workFlowRequest.in_RecStamp);
            serviceRequest.QueryStringParams.Add("purchaseAmt", workFlowRequest.purchaseAmt);
            serviceRequest.QueryStringParams.Add("costCenter", workFlowRequest.costCenter);

            ServiceResponse<ProcessWorkflowResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<ReasonModel, ProcessWorkflowResponse>(serviceRequest);
            if (serviceResponse.ErrorCollection.Count > 0)
                return null;

            return serviceResponse.Response;
            #endregion
        }

        /// <summary>
        /// Posts feedback for a document: the FeedbackModel is the body and only documentId goes in
        /// the query string; any error gives null.
        /// </summary>
        public PostFeedbackResponse PostFeedback(PostFeedbackRequest postFeedbackRequest)
        {
            #region ServiceCode
            ServiceHelper serviceHelper = new ServiceHelper();
            ServiceRequest<FeedbackModel> serviceRequest = serviceHelper.CreateServiceRequest(Constants.POST, Constants.PostFeedbackWorkflow, postFeedbackRequest.PostFeedbackModel);

            serviceRequest.QueryStringParams.Add("documentId", postFeedbackRequest.documentId);

            ServiceResponse<PostFeedbackResponse> serviceResponse = serviceHelper.ExecuteServiceRequest<FeedbackModel, PostFeedbackResponse>(serviceRequest);
            if (serviceResponse.ErrorCollection.Count > 0)
                return null;

            return serviceResponse.Response;
            #endregion
        }

    }
}
