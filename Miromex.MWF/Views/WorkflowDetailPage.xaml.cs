/*
 * Shows one workflow document's details and lets the user open its PDF, open its form data, add a
 * comment or take an action on it. Each constructor sets the resource texts and then starts the
 * async load of details for documentId. The load hides the form-data button, fetches the details
 * on a background thread, binds them to the detail stack, the documents list and the history list,
 * and shows the form-data button again only when form names came back. The click handlers read the
 * bound details, the documentId field, the hidden DocumentId label and the workflowManager set by
 * the load. A session-expired error from the load starts a log-off, which replaces this page with
 * the login page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WorkflowDetailPage : ContentPage
	{
		#region Instance Members

		/// <summary>
		/// Set only by the notification constructor, after the chained constructor has already
		/// started the load.
		/// </summary>
		private Dictionary<string, string> _notificationData;
		/// <summary>
		/// Assigned only when a load passes the connection check, and assigned again inside the
		/// fetch overload. The document and form-data handlers call into it and do not create their
		/// own.
		/// </summary>
		private WorkflowManager workflowManager;
		/// <summary>
		/// Replaced by LoadNewWorkflowDetail. Guards the form-data request and names the viewer
		/// pages.
		/// </summary>
		private string documentId = string.Empty;
		/// <summary>
		/// Starts empty and is replaced only when loaded details carry at least one form name; it
		/// is what the form-data request sends.
		/// </summary>
		private ElectronicFormNameList formNameList = new ElectronicFormNameList();
		/// <summary>
		/// Holds the last fetch result, which is null whenever the fetch failed;
		/// OnActionButtonClicked overwrites it from the binding context.
		/// </summary>
		private WorkFlowDetails workFlowDetails = new WorkFlowDetails();
		#endregion
		#region Constructors
		/// <summary>
		/// InitializeComponent must run before SetResourceText, because the labels it fills are
		/// created by the XAML. GetWorkflowDetails is async void, so the constructor returns before
		/// any data arrives and the page can appear while the load is still running.
		/// </summary>
		public WorkflowDetailPage(string documentIdParam)
		{
			InitializeComponent();
			SetResourceText();
			documentId = documentIdParam;
			GetWorkflowDetails();
		}

		/// <summary>
		/// Chains to the id constructor with the "documentId" entry, so a payload without that key
		/// throws before the page is built.
		/// </summary>
		public WorkflowDetailPage(Dictionary<string, string> notificationData):this(notificationData["documentId"])
		{
			_notificationData = notificationData;
		}
		
		/// <summary>
		/// Reuses an open page for another notification: it swaps the id and reruns the same load,
		/// which rebinds the views.
		/// </summary>
		public void LoadNewWorkflowDetail(Dictionary<string, string> notificationParams){
			documentId = notificationParams["documentId"];
			GetWorkflowDetails();
		}
		#endregion

		#region Instance Methods

		/// <summary>
		/// Hides the form-data button first, so it only comes back for details that have form
		/// names. With no connection, or when the fetch returns null, the previous bindings and
		/// list visibility stay as they were.
		/// </summary>
		private async void GetWorkflowDetails()
		{
			this.btnShowFormData.IsVisible = false;
			if (CheckConnection())
			{
				workflowManager = new WorkflowManager();
				// The string argument selects the Task-returning overload below, which shows any
				// error alert itself before returning null.
				workFlowDetails = await GetWorkflowDetails(documentId);
				if (workFlowDetails != null)
				{
					this.stkWorkFlowDetails.BindingContext = workFlowDetails;
					// Documents is tested with Count and TextAnnotations with Length. Each list is
					// hidden when it is empty, so no blank list shows.
					if (workFlowDetails.Documents != null && workFlowDetails.Documents.Count > 0)
					{
						this.listViewDocuments.ItemsSource = workFlowDetails.Documents;
						this.listViewDocuments.IsVisible = true;
					}
					else
					{
						this.listViewDocuments.IsVisible = false;
					}

					// The history frame is toggled together with its list, so an empty history
					// leaves no empty frame behind.
					if (workFlowDetails.TextAnnotations != null && workFlowDetails.TextAnnotations.Length > 0)
					{

						this.listViewHistory.ItemsSource = workFlowDetails.TextAnnotations;
						this.listViewHistory.IsVisible = true;
						this.frameHistory.IsVisible = true;
					}
					else
					{
						this.listViewHistory.IsVisible = false;
						frameHistory.IsVisible = false;
					}

					// The null-conditional covers a missing FormNameList as well as a missing
					// names field.
					if(workFlowDetails.FormNameList?.FormNamesField != null && workFlowDetails.FormNameList.FormNamesField.Length > 0){
						btnShowFormData.IsVisible = true; 
						formNameList = workFlowDetails.FormNameList;
					}
				}
			}
		}

		/// <summary>
		/// The override has an empty body, so loading happens only in the constructors and in
		/// LoadNewWorkflowDetail; coming back to this page does not reload it.
		/// </summary>
		protected override void OnAppearing()
		{
		}

		/// <summary>
		/// Resolves the platform INetworkConnection through DependencyService, calls its check and
		/// then returns its IsConnected flag.
		/// </summary>
		bool CheckConnection()
		{
			INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
			networkConnection.CheckNetworkConnection();
			return networkConnection.IsConnected;
		}

		/// <summary>
		/// Fills the labels and button captions from the "WorkFlowDetailPage" resource section, one
		/// key per control.
		/// </summary>
		void SetResourceText()
		{
			if (ResourceTextHelper.ResourceData["WorkFlowDetailPage"].Keys != null)
			{
				lblInvoice.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["Invoice"];
				lblVendor.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["Vendor"];
				lblDate.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["Date"];
				lblPurchaseAmount.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["PurchaseAmount"];
				lblCostCenter.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["CostCenter"];
				btnActionButton.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["TakeAction"];
				btnAddComment.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["AddComment"];
				btnShowFormData.Text = ResourceTextHelper.ResourceData["WorkFlowDetailPage"]["ViewFormData"];
			}
		}

		/// <summary>
		/// Shows a progress dialog, runs the blocking manager call through Task.Run and then maps
		/// the response. On success with details, a null PurchaseAmount becomes 0. On success
		/// without details, it returns null with no alert. On a session error, it shows an alert
		/// and starts LogOut. On any other error, it shows the server message. On a null response,
		/// it shows the communication error. Every failure path returns null.
		/// </summary>
		async Task<WorkFlowDetails> GetWorkflowDetails(string documentId)
		{
			bool IsServiceCallCompleted = false;
			IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
			progressIndicator.ShowDialog("Loading...");
			workflowManager = new WorkflowManager();
			WorkflowDetailsResponse workflowDetailsResponse = new WorkflowDetailsResponse();
			await Task.Run(() =>
			{
				workflowDetailsResponse = workflowManager.GetWorkflowDetails(documentId);
				IsServiceCallCompleted = true;
			});
			// The lambda sets the flag as its last step, so the flag is true whenever the await
			// returned normally.
			if (IsServiceCallCompleted)
			{
				progressIndicator.HideDialog();
			}
			if (workflowDetailsResponse != null && workflowDetailsResponse.ResponseStatus != ResponseStatus.Error)
			{
				if (workflowDetailsResponse.WorkFlowDetails != null)
				{
					// if purchase amount is null replace it by 0  for avoiding xaml errors
					if (workflowDetailsResponse.WorkFlowDetails.PurchaseAmount == null)
					{
						workflowDetailsResponse.WorkFlowDetails.PurchaseAmount = 0;
					}
					return workflowDetailsResponse.WorkFlowDetails;
				}
				else
				{
					return null;
				}
			}
			else if (workflowDetailsResponse != null && workflowDetailsResponse.ResponseStatus == ResponseStatus.Error && workflowDetailsResponse.ErrorMessage != null && workflowDetailsResponse.ErrorMessage.Contains(ResourceTextHelper.ResourceData["Common"]["SessionDoesNotExists"]))
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], workflowDetailsResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				// LogOut is async void and not awaited, so null is returned while the log-off is
				// still running.
				LogOut();
				return null;
			}
			else if (workflowDetailsResponse != null && workflowDetailsResponse.ResponseStatus == ResponseStatus.Error)
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], workflowDetailsResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				return null;
			}
			else
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
				return null;
			}
		}

		/// <summary>
		/// Returns the actions as enabled or disabled entries together with the ApLogic string, or
		/// null after showing an alert. For example, if the server returns the localized Approve
		/// text plus one other action and approval is refused, Approve comes back disabled and Gray
		/// while the other action is enabled and Black.
		/// </summary>
		async Task<Tuple<List<WorkActionNames>,string>> GetWorkflowActionNames(WorkFlowDetails workFlowDetails)
		{
			WorkflowManager workflowManager = new WorkflowManager();
			WorkflowActionNamesResponse workflowActionNamesResponse = new WorkflowActionNamesResponse();
			bool IsServiceCallCompleted = false;
			IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
			progressIndicator.ShowDialog("Loading...");
			await Task.Run(() =>
			{
				workflowActionNamesResponse = workflowManager.GetWorkflowActionNames();
				IsServiceCallCompleted = true;
			});
			if (IsServiceCallCompleted)
			{
				progressIndicator.HideDialog();
			}
			if (workflowActionNamesResponse != null && workflowActionNamesResponse.ResponseStatus != ResponseStatus.Error)
			{
				if (workflowActionNamesResponse.ActionNames != null)
				{
					// Called once, before the loop, and outside Task.Run, so a single check on the
					// calling thread decides the Approve entry.
					var IsApproveAllowed = CheckApproveAllowed(workFlowDetails);
					var workActionNameList = new List<WorkActionNames>();
					foreach (var action in workflowActionNamesResponse.ActionNames)
					{
						var workActionNames = new WorkActionNames
						{
							Action = action,
							IsEnabled = action == ResourceTextHelper.ResourceData["Common"]["Approve"] ? IsApproveAllowed : true,
							DisplayColor = action == ResourceTextHelper.ResourceData["Common"]["Approve"] ? IsApproveAllowed == true ? "Black" : "Gray" :"Black"
						};
						workActionNameList.Add(workActionNames);
					}
					// Item1 holds the action entries and Item2 holds the ApLogic string, which
					// OnActionButtonClicked copies into the request.
					return new Tuple<List<WorkActionNames>,string>(workActionNameList, workflowActionNamesResponse.ApLogic);
				}
				else
				{
					// A non-error status with no action names is still treated as a failure.
					await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], workflowActionNamesResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
					return null;
				}
			}
			else if (workflowActionNamesResponse != null && workflowActionNamesResponse.ResponseStatus == ResponseStatus.Error)
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], workflowActionNamesResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				return null;
			}
			else
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
				return null;
			}
		}

		/// <summary>
		/// Asks the manager whether approval is allowed for this document, amount and cost center.
		/// Refusal, an error and a null response all return false, which disables Approve. The
		/// alerts are not awaited, so false is returned while the alert is still shown.
		/// </summary>
		private bool CheckApproveAllowed(WorkFlowDetails workFlowDetails)
		{
			var documentId = workFlowDetails.DocumentId;
			// A null amount is sent as "0". Otherwise Convert.ToString formats the amount with the
			// current culture, so 1250.5 becomes "1250,5" in a culture that uses a decimal comma.
			var purchaseAmount = workFlowDetails.PurchaseAmount == null ? "0" : Convert.ToString(workFlowDetails.PurchaseAmount);
			var costCenter = workFlowDetails.CostCenter;
			WorkflowManager workflowManager = new WorkflowManager();
			ApproveAllowedResponse approveAllowedResponse = workflowManager.ApproveAllowed(documentId, purchaseAmount, costCenter);
			if (approveAllowedResponse != null && approveAllowedResponse.ResponseStatus != ResponseStatus.Error)
			{
				return approveAllowedResponse.IsAllowed;
			}
			else if (approveAllowedResponse != null && approveAllowedResponse.ResponseStatus == ResponseStatus.Error)
			{
				DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], approveAllowedResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				return false;
			}
			else
			{
				DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
				return false;
			}
		}

		/// <summary>
		/// Downloads the document as the localized "pdf" file type and pushes a viewer page built
		/// from the bytes and the documentId field. The tapped item is ignored. Awaiting Task.Run
		/// rethrows anything the download throws, and the catch below shows its message.
		/// </summary>
		protected async void OnDocumentClicked(object sender, ItemTappedEventArgs e)
		{
			try
			{
				byte[] documentContent = null;
				// The id comes from the hidden DocumentId label bound to the details, not from the
				// documentId field. When that label is empty, nothing is downloaded or opened.
				if (!string.IsNullOrEmpty(DocumentId.Text))
				{
					var serviceResponse = new Business.Services.ServiceResponse<string>();
					bool IsServiceCallCompleted = false;
					IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
					progressIndicator.ShowDialog("Loading...");
					await Task.Run(() =>
					{
						string fileType = ResourceTextHelper.ResourceData["Common"]["pdf"];
						serviceResponse = workflowManager.GetDocumentStream(DocumentId.Text, fileType);
						documentContent = serviceResponse.BinaryResponse;
						IsServiceCallCompleted = true;
					});
					if (IsServiceCallCompleted)
					{
						progressIndicator.HideDialog();
					}
					if (serviceResponse.ErrorCollection.Count > 0)
					{
						// Joins the error messages with no separator, so "A" and "B" become "AB".
						var errorCollection = serviceResponse.ErrorCollection.Aggregate("", (current, serviceError) => current + serviceError.ErrorMessage);
						await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], errorCollection, ResourceTextHelper.ResourceData["Common"]["OK"]);
						return;
					}
					if (documentContent == null || documentContent.Length == 0)
					{
						await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], "Document content lenght can not be zero", ResourceTextHelper.ResourceData["Common"]["OK"]);
						return;
					}
				}
				else
				{
					await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], "DocumentId can not be null", ResourceTextHelper.ResourceData["Common"]["OK"]);
					return;
				}
				WorkflowDocumentPage workflowDocumentPage = new WorkflowDocumentPage(documentContent, documentId);
				await Navigation.PushAsync(workflowDocumentPage);
			}
			catch (Exception ex)
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ex.Message, ResourceTextHelper.ResourceData["Common"]["OK"]);
			}
		}

		/// <summary>
		/// Passes the currently bound details to the comment popup. PushPopupAsync is not awaited,
		/// so the handler returns while the popup opens.
		/// </summary>
		protected void OnAddCommentButtonClicked(object sender, EventArgs e)
		{
			WorkFlowDetails workFlowDetails = (WorkFlowDetails)stkWorkFlowDetails.BindingContext;
			Navigation.PushPopupAsync(new AddCommentPage(workFlowDetails));
		}

		/// <summary>
		/// Gets the action names and the approve permission, then opens the approval popup with
		/// them and the bound details.
		/// </summary>
		protected async void OnActionButtonClicked(object sender, EventArgs e)
		{
			workFlowDetails = (WorkFlowDetails)stkWorkFlowDetails.BindingContext;
			// With no details loaded (still loading, or the load failed) there is nothing to act on.
			if (workFlowDetails == null)
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
				return;
			}
			var approvalWorkflow = await GetWorkflowActionNames(workFlowDetails);
			if (approvalWorkflow == null)
			{
				// A null here means GetWorkflowActionNames has already shown its alert.
				return;
			}

			TakeActionRequest takeActionRequest = new TakeActionRequest();
			takeActionRequest.WorkActionNames = approvalWorkflow.Item1;
			takeActionRequest.WorkFlowDetails = workFlowDetails;
			takeActionRequest.ApLogic = approvalWorkflow.Item2;
			await Navigation.PushPopupAsync(new ApprovalWorkflowPage(takeActionRequest));
		}

		/// <summary>
		/// Handles a workflow-processing error: a message containing the localized session text
		/// shows the alert and then logs off, and any other message only shows the alert.
		/// </summary>
		async void HandleServiceError(ProcessWorkflowResponse processWorkflowResponse)
		{
			if (processWorkflowResponse.ErrorMessage != null && processWorkflowResponse.ErrorMessage.Contains(ResourceTextHelper.ResourceData["Common"]["SessionDoesNotExists"]))
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], processWorkflowResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				LogOut();
			}
			else
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], processWorkflowResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
			}
		}

		/// <summary>
		/// Calls LogOff on a background thread. On a confirmed log-off it clears the logged-in flag
		/// and the token, then replaces this page with the login page; any other result goes to the
		/// LogOutResponse overload.
		/// </summary>
		async void LogOut()
		{
			bool IsServiceCallCompleted = false;
			LogOutResponse logOutResponse = new LogOutResponse();
			IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
			progressIndicator.ShowDialog("Loading...");
			await Task.Run(() =>
			{
				Business.Data.AuthenticateManager authenticateManager = new Business.Data.AuthenticateManager();
				logOutResponse = authenticateManager.LogOff();
				IsServiceCallCompleted = true;
			});
			if (IsServiceCallCompleted)
			{
				progressIndicator.HideDialog();
			}
			if (logOutResponse != null && logOutResponse.ResponseStatus != ResponseStatus.Error && logOutResponse.IsLogout == true)
			{
				App.IsUserLoggedIn = false;
				SessionHelper.BellatrixToken = string.Empty;
				// The login page is inserted below this page before the pop, so the pop reveals it
				// and Back cannot return to the details.
				Navigation.InsertPageBefore(new LoginPage(), this);
				await Navigation.PopAsync();
			}
			else
			{
				HandleServiceError(logOutResponse);
			}
		}

		/// <summary>
		/// A message containing the fixed English text "Session does not exist" is handled like a
		/// successful log-off. Any other message is shown in an alert, and a null response shows
		/// the communication error.
		/// </summary>
		void HandleServiceError(LogOutResponse logOutResponse)
		{
			if (logOutResponse != null && logOutResponse.ErrorMessage != null)
			{
				if (logOutResponse.ErrorMessage.Contains("Session does not exist"))
				{
					App.IsUserLoggedIn = false;
					SessionHelper.BellatrixToken = string.Empty;
					Navigation.InsertPageBefore(new LoginPage(), this);
					Navigation.PopAsync();
				}
				else
				{
					DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], logOutResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
				}
			}
			else
			{
				DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
			}
		}

		/// <summary>
		/// Requests the form-data PDF and opens it in the viewer under the document id plus
		/// "_form", so "123" becomes "123_form". The guard checks the documentId field, while the
		/// request sends the DocumentId label text together with formNameList.
		/// </summary>
		protected async void OnFormDataButtonClicked(object sender, EventArgs e)
		{
			try
			{
				ElectronicFormDataResponse serviceResponse = null;
				if (!string.IsNullOrEmpty(documentId))
				{
					bool IsServiceCallCompleted = false;
					IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
					progressIndicator.ShowDialog("Loading...");
					await Task.Run(() =>
					{
						serviceResponse = workflowManager.GetFormDataPdfStream(DocumentId.Text, formNameList);
						IsServiceCallCompleted = true;
					});
					if (IsServiceCallCompleted)
					{
						progressIndicator.HideDialog();
					}
					// A missing stream counts as empty, like a stream of length zero.
					if (!string.IsNullOrEmpty(serviceResponse.ErrorMessage) || serviceResponse.PdfStream == null || serviceResponse.PdfStream.Length == 0)
					{
						// Shows the server message when there is one; otherwise it shows the fixed
						// zero-length text.
						await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], string.IsNullOrEmpty(serviceResponse.ErrorMessage) == true ? "Content length of form data can not be zero": serviceResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
						return;
					}
					WorkflowDocumentPage workflowDocumentPage = new WorkflowDocumentPage(serviceResponse.PdfStream, documentId + "_form");
					await Navigation.PushAsync(workflowDocumentPage);
				}
				else
				{
					await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],"DocumentId can not be null", ResourceTextHelper.ResourceData["Common"]["OK"]);
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ex.Message, ResourceTextHelper.ResourceData["Common"]["OK"]);
			}
		}
		#endregion
	}
}
