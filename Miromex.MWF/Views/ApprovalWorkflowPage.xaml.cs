/*
 * Shows a popup where the user picks a workflow action for a document and submits it to the
 * workflow service. The constructor fills the page from a TakeActionRequest, binding the document
 * details, listing the actions and writing their texts into the shared "Common" resource entries.
 * OnActionSelected records the tapped action and shows the reason editor or next-approver picker
 * as needed. OnSubmitActionClicked matches the recorded action against those resource texts to
 * choose the service call. Failures go through HandleServiceError, which can start LogOut; success
 * and logout both leave through navigation that closes every popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using Miromex.MWF.Business.Data;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApprovalWorkflowPage : PopupPage
    {
        /// <summary>
        /// Display names of the request's approvers, filled in SetApprovalAction and copied into
        /// NextApproverPicker the first time an above-limit action is tapped in logic1 mode.
        /// </summary>
        public IList<string> NextApprovers { get; set; }
        /// <summary>
        /// Approval logic mode from the request; compared case-insensitively with "logic1" to
        /// decide whether the next-approver picker is shown and read.
        /// </summary>
        private string _apLogic = "";
        /// <summary>
        /// Lowercased text of the last enabled action tapped; empty means no action has been
        /// chosen, and submitting then only shows the SelectAction alert.
        /// </summary>
        string selectedAction = string.Empty;
        public ApprovalWorkflowPage(TakeActionRequest takeActionRequest)
        {
            InitializeComponent();
            SetApprovalAction(takeActionRequest);
        }
        /// <summary>
        /// With a null request nothing is bound and only an error alert appears, so selectedAction
        /// stays empty and the list has no items. A non-null request must carry WorkFlowDetails
        /// with a non-null Approvers list, or building NextApprovers throws.
        /// </summary>
        private void SetApprovalAction(TakeActionRequest takeActionRequest)
        {
            if (takeActionRequest != null)
            {
                stkWorkFlowDetails.BindingContext = takeActionRequest.WorkFlowDetails;
                var workActionNames = takeActionRequest.WorkActionNames;
                listViewApproval.ItemsSource = workActionNames;
                _apLogic = takeActionRequest.ApLogic;
                NextApprovers = takeActionRequest.WorkFlowDetails.Approvers.Select(x => x.DisplayName).ToList();
                // The action texts must be written into the resource entries before any tap,
                // because both OnActionSelected and OnSubmitActionClicked identify actions by
                // comparing with these entries.
                this.setAnswersAccordingToConfiguration(workActionNames);
            }
            else
            {
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                             ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"],
                             ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
        /// <summary>
        /// Overwrites four shared "Common" entries by list position, so every other screen that
        /// reads these keys sees the texts from this request afterwards. The list needs at least
        /// four items; with fewer, the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        void setAnswersAccordingToConfiguration(List<WorkActionNames> actionNames)
        {
            ResourceTextHelper.ResourceData["Common"]["Approve"] = actionNames[0].Action;
            ResourceTextHelper.ResourceData["Common"]["ApproveAbovelimit"] = actionNames[1].Action;
            ResourceTextHelper.ResourceData["Common"]["WrongUser"] = actionNames[2].Action;
            ResourceTextHelper.ResourceData["Common"]["Reject"] = actionNames[3].Action;
        }
        /// <summary>
        /// Puts the controls back in their start state each time the popup appears: the frame
        /// without a fixed height, the submit button small and transparent so
        /// OnAppearingAnimationEnd can grow it in, and the reason editor hidden until Reject is
        /// picked.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.FrameContainer.HeightRequest = -1;
            this.BtnSubmitAction.Scale = 0.3;
            this.BtnSubmitAction.Opacity = 0;
            this.StackEditorReason.IsVisible = false;
        }

        protected void OnActionSelected(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything other than a WorkActionNames item are ignored.
            if (e.Item is WorkActionNames action)
            {
                // A disabled action leaves selectedAction at its earlier value, so a previous
                // valid choice is still what a later submit sends.
                if (action.IsEnabled)
                {
                    selectedAction = action.Action.ToLower();
                    // The reason editor appears only for Reject; every other choice clears and
                    // hides it so a stale reason is not left on screen.
                    if (action.Action.ToLower() == ResourceTextHelper.ResourceData["Common"]["Reject"].ToLower())
                    {
                        this.EntryReason.Text = string.Empty;
                        this.EntryReason.Focus();
                        this.StackEditorReason.IsVisible = true;
                    }
                    else
                    {
                        this.EntryReason.Text = string.Empty;
                        this.StackEditorReason.IsVisible = false;
                    }
                    // The picker is shown only when the above-limit action is picked and the mode
                    // is logic1; in other modes the above-limit call is sent with an empty
                    // approver name and limit.
                    if (action.Action.ToLower() == ResourceTextHelper.ResourceData["Common"]["ApproveAbovelimit"].ToLower() && (_apLogic.ToLower() == "logic1"))
                    {
                        // The picker list is filled only once, so later taps keep the same items
                        // and the earlier selection.
                        if (this.NextApproverPicker.ItemsSource == null || NextApproverPicker.ItemsSource.Count == 0)
                        {
                            this.NextApproverPicker.ItemsSource = NextApprovers.ToList();
                        }
                        this.NextApproverPicker.IsVisible = true;
                        this.NextApproverPicker.Focus();
                    }
                    else
                    {
                        this.NextApproverPicker.IsVisible = false;
                    }
                }
                else
                {
                    this.EntryReason.Text = string.Empty;
                    this.StackEditorReason.IsVisible = false;
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Approve"],
                                 ResourceTextHelper.ResourceData["Common"]["ApproveNotAllowed"],
                                 ResourceTextHelper.ResourceData["Common"]["WrongUser"],
                                 ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
            }
        }
        /// <summary>
        /// Branches are tested in a fixed order (Approve, ApproveAbovelimit, WrongUser, Reject), so
        /// if two resource texts were equal the earlier branch wins. A selectedAction that matches
        /// none of them makes no call and shows nothing.
        /// </summary>
        protected async void OnSubmitActionClicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(selectedAction))
            {
                WorkflowManager workflowManager = new WorkflowManager();
                ProcessWorkflowResponse processWorkflowResponse = new ProcessWorkflowResponse();
                // The binding context set in SetApprovalAction is the source of the document
                // fields sent to the service.
                WorkFlowDetails workFlowDetails = (WorkFlowDetails)stkWorkFlowDetails.BindingContext;
                var documentId = workFlowDetails.DocumentId;
                // A missing amount is sent as "0"; otherwise Convert.ToString formats with the
                // current culture, e.g. 1250.5 becomes "1250.5" under an English culture.
                var purchaseAmount = !workFlowDetails.PurchaseAmount.HasValue ? "0" : Convert.ToString(workFlowDetails.PurchaseAmount);
                var in_RecStamp = workFlowDetails.In_RecStamp;
                var costCenter = workFlowDetails.CostCenter;
                if (selectedAction.ToLower() == ResourceTextHelper.ResourceData["Common"]["Approve"].ToLower())
                {
                    processWorkflowResponse = workflowManager.ApproveWorkflow(documentId, in_RecStamp, purchaseAmount, costCenter);
                    // Success needs all three conditions: a response, a ResponseStatus other than
                    // Error and IsProcessed. Anything else goes through HandleServiceError.
                    if (processWorkflowResponse != null && processWorkflowResponse.ResponseStatus != ResponseStatus.Error && processWorkflowResponse.IsProcessed)
                    {
                        await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Approve"],
                                     ResourceTextHelper.ResourceData["Common"]["ActioncompletedSuccessfully"],
                                     ResourceTextHelper.ResourceData["Common"]["OK"]);
                        OpenHomePage();
                    }
                    else
                    {
                        HandleServiceError(processWorkflowResponse);
                    }
                }
                else if (selectedAction.ToLower() == ResourceTextHelper.ResourceData["Common"]["ApproveAbovelimit"].ToLower())
                {
                    string approverName = "";
                    string nextApproverLimit = "";

                    if (_apLogic.ToLower() == "logic1")
                    {
                        // With no approver chosen the user is alerted, the popup is closed through
                        // OpenHomePage and no service call is made.
                        if (string.IsNullOrEmpty(NextApproverPicker.SelectedItem?.ToString()))
                        {
                            await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["ApproveAbovelimit"],
                                 "Please select next approver",
                                 ResourceTextHelper.ResourceData["Common"]["OK"]);
                            OpenHomePage();
                            return;
                        }
                        approverName = NextApproverPicker.SelectedItem.ToString();
                        // The limit of the first approver whose display name matches exactly; with
                        // no match FirstOrDefault gives null, which is then passed as the limit.
                        nextApproverLimit = workFlowDetails.Approvers.Where(x => x.DisplayName.Equals(approverName)).Select(x => x.Limit).FirstOrDefault();
                    }
                    processWorkflowResponse = workflowManager.ApproveAboveLimit(documentId, in_RecStamp, purchaseAmount, costCenter, approverName, nextApproverLimit);
                    if (processWorkflowResponse != null && processWorkflowResponse.ResponseStatus != ResponseStatus.Error && processWorkflowResponse.IsProcessed)
                    {
                        await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["ApproveAbovelimit"],
                                     ResourceTextHelper.ResourceData["Common"]["ActioncompletedSuccessfully"],
                                     ResourceTextHelper.ResourceData["Common"]["OK"]);
                        OpenHomePage();
                    }
                    else
                    {
                        HandleServiceError(processWorkflowResponse);
                    }
                }
                else if (selectedAction.ToLower() == ResourceTextHelper.ResourceData["Common"]["WrongUser"].ToLower())
                {
                    // WrongUser has no typed reason; the resource text for the action itself is
                    // sent as the reason.
                    WorkFlowRequest _workFlowRequest = new WorkFlowRequest()
                    {
                        documentId = documentId,
                        costCenter = costCenter,
                        in_RecStamp = in_RecStamp,
                        purchaseAmt = purchaseAmount,
                        ReasonModel = new ReasonModel() { Reason = ResourceTextHelper.ResourceData["Common"]["WrongUser"] }
                    };
                    processWorkflowResponse = workflowManager.WrongCostCentre(_workFlowRequest);
                    if (processWorkflowResponse != null && processWorkflowResponse.ResponseStatus != ResponseStatus.Error && processWorkflowResponse.IsProcessed)
                    {
                        await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["WrongUser"],
                                     ResourceTextHelper.ResourceData["Common"]["ActioncompletedSuccessfully"],
                                     ResourceTextHelper.ResourceData["Common"]["OK"]);
                        OpenHomePage();
                    }
                    else
                    {
                        HandleServiceError(processWorkflowResponse);
                    }
                }
                else if (selectedAction.ToLower() == ResourceTextHelper.ResourceData["Common"]["Reject"].ToLower())
                {
                    // The reason is whatever is in EntryReason, which OnActionSelected cleared
                    // when Reject was tapped, so an empty text is sent if nothing was typed.
                    WorkFlowRequest _workFlowRequest = new WorkFlowRequest()
                    {
                        documentId = documentId,
                        costCenter = costCenter,
                        in_RecStamp = in_RecStamp,
                        purchaseAmt = purchaseAmount,
                        ReasonModel = new ReasonModel() { Reason = EntryReason.Text }
                    };
                    processWorkflowResponse = workflowManager.DocumentReject(_workFlowRequest);
                    if (processWorkflowResponse != null && processWorkflowResponse.ResponseStatus != ResponseStatus.Error && processWorkflowResponse.IsProcessed)
                    {
                        await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Reject"],
                                     ResourceTextHelper.ResourceData["Common"]["ActioncompletedSuccessfully"],
                                     ResourceTextHelper.ResourceData["Common"]["OK"]);
                        OpenHomePage();
                    }
                    else
                    {
                        HandleServiceError(processWorkflowResponse);
                    }
                }
            }
            else
            {
                await DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Alert"],
                                   ResourceTextHelper.ResourceData["Common"]["SelectAction"],
                                   ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
        /// <summary>
        /// Checked in order: a message that contains the session-missing text shows the message and
        /// starts LogOut; any other message is shown as it is; a null response or null message gets
        /// the generic communication error.
        /// </summary>
        private void HandleServiceError(ProcessWorkflowResponse processWorkflowResponse)
        {
            if (processWorkflowResponse != null && processWorkflowResponse.ErrorMessage != null && processWorkflowResponse.ErrorMessage.Contains(ResourceTextHelper.ResourceData["Common"]["SessionDoesNotExists"]))
            {
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                             processWorkflowResponse.ErrorMessage,
                             ResourceTextHelper.ResourceData["Common"]["OK"]);
                // LogOut is async void and is not awaited, so the alert and the logout run at the
                // same time.
                LogOut();
            }
            else if (processWorkflowResponse != null && processWorkflowResponse.ErrorMessage != null)
            {
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                             processWorkflowResponse.ErrorMessage,
                             ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
            else
            {
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                             ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"],
                             ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
        /// <summary>
        /// Asks the platform service to refresh its state first, so IsConnected reflects the
        /// network at the time of the call.
        /// </summary>
        private bool CheckConnection()
        {
            var connectionService = DependencyService.Get<INetworkConnection>();
            connectionService.CheckNetworkConnection();
            return connectionService.IsConnected;
        }
        /// <summary>
        /// The first phase lasts as long as its slowest task: the 400 ms spring slide of the list,
        /// with the 250 ms fade and 200 ms delay running alongside. The submit button then scales
        /// from 0.3 to full size and fades in over 250 ms.
        /// </summary>
        protected override async void OnAppearingAnimationEnd()
        {
            uint animationDuration = 400;
            await Task.WhenAll
                 (
                      listViewApproval.TranslateTo(0, 0, animationDuration, Easing.SpringOut),
                      listViewApproval.FadeTo(1, 250),
                      new Func<Task>(async () => await Task.Delay(200)).Invoke());
            await Task.WhenAll(BtnSubmitAction.ScaleTo(1, 250), BtnSubmitAction.FadeTo(1, 250));
        }
        /// <summary>
        /// The list and button fade out first; the frame then shrinks from its current height to
        /// 170 over 250 ms at a 16 ms frame rate.
        /// </summary>
        protected override async void OnDisappearingAnimationBegin()
        {
            var taskSource = new TaskCompletionSource<bool>();
            var currentHeight = FrameContainer.Height;
            await Task.WhenAll(
                listViewApproval.FadeTo(0, 250),
                listViewApproval.FadeTo(0, 250),
                BtnSubmitAction.FadeTo(0, 250));
            // The finished callback waits a further 300 ms before completing taskSource, so the
            // total hide time is about 250 + 250 + 300 ms.
            FrameContainer.Animate("HideAnimation",
                d => FrameContainer.HeightRequest = d,
                currentHeight,
                170,
                16,
                250,
                null,
               async (d, b) =>
               {
                   await Task.Delay(300);
                   taskSource.TrySetResult(true);
               });
            // Awaiting the completion source keeps the method from finishing until the height
            // animation and its extra delay are over.
            await taskSource.Task;
        }

        /// <summary>
        /// HomePage is pushed onto the page navigation stack first, and then every popup, including
        /// this one, is removed from the popup stack.
        /// </summary>
        private async void OpenHomePage()
        {
            await Navigation.PushAsync(new HomePage());
            await Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Shows a progress dialog while LogOff runs on a thread pool thread; the flag is set only
        /// after LogOff returns, and the dialog is hidden only when the flag is set.
        /// </summary>
        private async void LogOut()
        {
            bool IsServiceCallCompleted = false;
            LogOutResponse logOutResponse = new LogOutResponse();
            IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
            progressIndicator.ShowDialog("Loading...");
            await Task.Run(() =>
            {
                AuthenticateManager authenticateManager = new AuthenticateManager();

                logOutResponse = authenticateManager.LogOff();
                IsServiceCallCompleted = true;
            });
            if (IsServiceCallCompleted)
            {
                progressIndicator.HideDialog();
            }
            // Logout counts as successful only with a response, a status other than Error and
            // IsLogout set; anything else goes to the LogOutResponse overload of
            // HandleServiceError.
            if (logOutResponse != null && logOutResponse.ResponseStatus != ResponseStatus.Error && logOutResponse.IsLogout)
            {
                App.IsUserLoggedIn = false;
                SessionHelper.BellatrixToken = string.Empty;
                // The login page is inserted beneath the page under this popup, that page is popped
                // and the popups closed, so back navigation cannot return to the approval screen.
                this.Navigation.InsertPageBefore(new LoginPage(), this.Navigation.NavigationStack.Last());
                await this.Navigation.PopAsync();
                await this.Navigation.PopAllPopupAsync();
            }
            else
            {
                HandleServiceError(logOutResponse);
            }
        }
        /// <summary>
        /// Chosen by overload resolution for LogOutResponse arguments. Unlike the workflow
        /// overload, it looks for the fixed text "Session does not exist" rather than a resource
        /// entry. On a match it clears the login state and navigates to the login page as LogOut
        /// does on success, but without awaiting the navigation calls.
        /// </summary>
        private void HandleServiceError(LogOutResponse logOutResponse)
        {
            if (logOutResponse != null && logOutResponse.ErrorMessage != null)
            {
                if (logOutResponse.ErrorMessage.Contains("Session does not exist"))
                {
                    App.IsUserLoggedIn = false;
                    SessionHelper.BellatrixToken = string.Empty;
                    this.Navigation.InsertPageBefore(new LoginPage(), this.Navigation.NavigationStack.Last());
                    this.Navigation.PopAsync();
                    this.Navigation.PopAllPopupAsync();
                }
                else
                {
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                                 logOutResponse.ErrorMessage,
                                 ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
            }
            else
            {
                // A null response or a null message gets the generic communication error.
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                             ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"],
                             ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
    }
}
