/*
 * Shows a list of workflows fetched from a workflow service: either all pending items for the home
 * screen, or the results of a search passed in from the search page. The mode is fixed at
 * construction, where each constructor stores a resource label in previousPage through
 * SetResourceText. GetWorkflowInvoiceList, SetListViewDisplay and OnBackButtonPressed all compare
 * against that label. Each time the page appears it checks the network, runs the search on a
 * background task behind a progress dialog, then fills the list or shows an error. Session errors
 * and the logout button both lead to LogOut, which replaces this page with the login page.
 */
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        #region Global variables & Constructors
        /// <summary>
        /// Search criteria, left as an empty instance for the home screen and replaced by the
        /// caller's criteria in the search-result constructor.
        /// </summary>
        readonly WorkFlowBaseData workFlowBaseData = new WorkFlowBaseData();
        readonly WorkflowManager workflowManager = new WorkflowManager();
        /// <summary>
        /// Holds the resource text for the mode this page was opened in; it is read by the load and
        /// back-button logic, so a constructor sets it before the page first appears.
        /// </summary>
        string previousPage = string.Empty;
        /// <summary>
        /// Home-screen mode: the Homepage label makes later loads call SearchData with null, and no
        /// back button is shown on this page.
        /// </summary>
        public HomePage()
        {
            InitializeComponent();
            SetResourceText(ResourceTextHelper.ResourceData["Common"]["Homepage"]);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// Get the selected workflow item from selecting search 
        /// </summary>
        /// <param name="workFlowBaseDataParam">Search criteria</param>
        public HomePage(WorkFlowBaseData workFlowBaseDataParam)
        {
            InitializeComponent();
            SetResourceText(ResourceTextHelper.ResourceData["Common"]["Searchpage"]);
            workFlowBaseData = workFlowBaseDataParam;
        }
        #endregion

        #region Events
        /// <summary>
        /// Runs each time the page becomes visible, including after returning from a detail page,
        /// so the list is reloaded on every appearance; when offline nothing is fetched and the
        /// list keeps its earlier contents.
        /// </summary>
        protected override void OnAppearing()
        {
            if (CheckConnection())
                GetWorkflowInvoiceList();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method used to get all pending invoice
        /// </summary>
        private async void GetWorkflowInvoiceList()
        {
            bool IsServiceCallCompleted = false;
            IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
            progressIndicator.ShowDialog("Loading...");
            SearchWorkflowsResponse workFlowResponse = new SearchWorkflowsResponse();
            string pageName;

            // The mode label chosen in the constructor decides between a criteria search and a
            // null search, and pageName carries the same choice on to SetListViewDisplay.
            if (previousPage == ResourceTextHelper.ResourceData["Common"]["Searchpage"])
            {
                // The service call runs off the UI thread; its result is written to the captured
                // local and read after the await resumes.
                await Task.Run(() =>
                {
                    workFlowResponse = workflowManager.SearchData(workFlowBaseData);
                    IsServiceCallCompleted = true;
                });
                pageName = ResourceTextHelper.ResourceData["Common"]["Searchpage"];
            }
            else
            {
                await Task.Run(() =>
                {
                    workFlowResponse = workflowManager.SearchData(null);
                    IsServiceCallCompleted = true;
                });
                pageName = ResourceTextHelper.ResourceData["Common"]["Homepage"];
            }
            // IsServiceCallCompleted is set only inside the task, so if SearchData throws, the
            // await rethrows before this line and the loading dialog stays open; the exception
            // then escapes an async void method. The dialog is hidden before the results are
            // shown, since an expired session's logout shows its own dialog on the same indicator.
            if (IsServiceCallCompleted)
                progressIndicator.HideDialog();
            SetListViewDisplay(workFlowResponse, pageName);
        }

        /// <summary>
        /// Method used to check connection
        /// </summary>
        private bool CheckConnection()
        {
            INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
            // IsConnected is read only after this check has run, so the order of these two calls
            // matters.
            networkConnection.CheckNetworkConnection();
            return networkConnection.IsConnected;
        }

        /// <summary>
        /// Set resource text only
        /// </summary>
        /// <param name="PageName">Name of the page that opened this one</param>
        private void SetResourceText(string PageName)
        {
            // Stores the mode label; the remaining lines only set control texts from the resource
            // table.
            previousPage = PageName;
            TbrSearch.Text = ResourceTextHelper.ResourceData["HomePage"]["Search"];
            lblNoDataFound.Text = ResourceTextHelper.ResourceData["Common"]["NoDataFound"];
            btnLogOut.Text = ResourceTextHelper.ResourceData["Common"]["LogOut"];
        }

        /// <summary>
        /// Method used to assign item source of workflow list view
        /// </summary>
        /// <param name="workFlowResponse">Response of the workflow search</param>
        private void SetListViewDisplay(SearchWorkflowsResponse workFlowResponse, string pageName)
        {
            // Search results hide the logout button, while the home screen keeps it.
            if (pageName == ResourceTextHelper.ResourceData["Common"]["Searchpage"])
                LogoutButton.IsVisible = false;

            // Branch order matters: success is tested first, then a session-expired message, then
            // any other error, and a null response falls to the final communication-error alert.
            if (workFlowResponse != null && workFlowResponse.ResponseStatus != ResponseStatus.Error)
            {
                // On success, an empty or null WorkFlows list shows the no-data label instead of
                // an empty list.
                if ((workFlowResponse.WorkFlows != null) && (workFlowResponse.WorkFlows.Count > 0))
                {
                    listView.ItemsSource = workFlowResponse.WorkFlows;
                    listView.IsVisible = true;
                    NoDataFound.IsVisible = false;
                }
                else
                {
                    listView.IsVisible = false;
                    NoDataFound.IsVisible = true;
                }
            }
            else if ((workFlowResponse != null) && workFlowResponse.ResponseStatus == ResponseStatus.Error && workFlowResponse.ErrorMessage != null && workFlowResponse.ErrorMessage.Contains(ResourceTextHelper.ResourceData["Common"]["SessionDoesNotExists"]))
            {
                // The alert is not awaited, so LogOut starts while it is still on screen.
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                    workFlowResponse.ErrorMessage,
                    ResourceTextHelper.ResourceData["Common"]["OK"]);

                LogOut();
            }
            else if ((workFlowResponse != null) && workFlowResponse.ResponseStatus == ResponseStatus.Error)
            {
                // Search results report every error, while the home screen stays silent on a "No
                // records found" message; in both cases the list and no-data label keep their
                // previous visibility. For example, an Error response with message "No records
                // found" on the home screen changes nothing on screen.
                if (pageName == ResourceTextHelper.ResourceData["Common"]["Searchpage"])
                {
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                        workFlowResponse.ErrorMessage,
                        ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
                else
                {
                    if (workFlowResponse.ErrorMessage == null || !workFlowResponse.ErrorMessage.Contains("No records found"))
                    {
                        DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                                    workFlowResponse.ErrorMessage,
                                    ResourceTextHelper.ResourceData["Common"]["OK"]);
                    }
                }
            }
            else
            {
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                                ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"],
                                ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
        #endregion

        #region Control Events

        /// <summary>
        /// Event fire on scroll to pulling data and reserve don't have data 
        /// </summary>
        protected void OnRefresh(object sender, EventArgs e)
        {
            var list = (ListView)sender;
            // GetWorkflowInvoiceList is async void, so this call returns at its first await and
            // the refresh spinner is cleared before the new data arrives; the loading dialog
            // covers the rest of the load.
            GetWorkflowInvoiceList();
            //make sure to end the refresh state
            list.IsRefreshing = false;
        }
        /// <summary>
        /// Event fire on selecting item of list
        /// </summary>
        protected void OnItemSelected(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast to WorkFlowBaseData, and its DocumentId picks the workflow
            // shown on the detail page.
            var workflow = e.Item as WorkFlowBaseData;
            var detailPage = new WorkflowDetailPage(workflow.DocumentId);
            Navigation.PushAsync(detailPage);
        }

        /// <summary>
        /// Search button click event
        /// </summary>
        protected async void OnSearchWorkFlowsButtonClicked(object sender, EventArgs e)
        {
            // A new search page instance is created on every click.
            await Navigation.PushAsync(new WorkflowSearchPage());
        }

        /// <summary>
        /// Logout button click event
        /// </summary>
        protected async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            // DisplayAlert with two buttons returns true only for the accept button, here the
            // LogOut text, so Cancel leaves the user signed in.
            if (await DisplayAlert(ResourceTextHelper.ResourceData["HomePage"]["LogOut"],
                ResourceTextHelper.ResourceData["HomePage"]["ConfirmLogout"],
                ResourceTextHelper.ResourceData["HomePage"]["LogOut"],
                ResourceTextHelper.ResourceData["Common"]["Cancel"]))
            {
                LogOut();
            }
        }
        /// <summary>
        /// Method used to prevent back button press action
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the home screen cannot be left by back
            // navigation, while search results can go back.
            if (previousPage != ResourceTextHelper.ResourceData["Common"]["Searchpage"])
                return true;
            return false;
        }
        /// <summary>
        /// Method used to logout from application and insert login page at top of navigation stack
        /// </summary>
        private async void LogOut()
        {
            // This follows the same pattern as the list load: the logoff call runs on a background
            // task behind the loading dialog.
            bool IsServiceCallCompleted = false;
            LogOutResponse logOutResponse = new LogOutResponse();

            IProgressIndicator progressIndicator = DependencyService.Get<IProgressIndicator>();
            progressIndicator.ShowDialog("Loading...");
            await Task.Run(() =>
            {
                var authenticateManager = new AuthenticateManager();
                logOutResponse = authenticateManager.LogOff();
                IsServiceCallCompleted = true;
            });
            if (IsServiceCallCompleted)
                progressIndicator.HideDialog();

            // Logout counts as done only when the response exists, is not an error and reports
            // IsLogout.
            if (logOutResponse != null && logOutResponse.ResponseStatus != ResponseStatus.Error && logOutResponse.IsLogout)
            {
                // Clearing the flag and token ends the local session. LoginPage is then inserted
                // beneath this page and this page is popped, so the login page shows with no back
                // entry to this one, while any pages below stay on the stack.
                App.IsUserLoggedIn = false;
                SessionHelper.BellatrixToken = string.Empty;
                Navigation.InsertPageBefore(new LoginPage(), this);
                await Navigation.PopAsync();
            }
            else
            {
                HandleServiceError(logOutResponse);
            }
        }

        /// <summary>
        /// Method used to handle error message
        /// </summary>
        /// <param name="logOutResponse">Response of the logout call</param>
        private void HandleServiceError(LogOutResponse logOutResponse)
        {
            // A null response or a missing message leaves nothing specific to show, so the generic
            // communication error is displayed.
            if (logOutResponse != null && logOutResponse.ErrorMessage != null)
            {
                // A session that no longer exists on the server is handled like a successful
                // logout, with the same local cleanup and navigation as LogOut.
                if (logOutResponse.ErrorMessage.Contains("Session does not exist"))
                {
                    App.IsUserLoggedIn = false;
                    SessionHelper.BellatrixToken = string.Empty;
                    Navigation.InsertPageBefore(new LoginPage(), this);
                    Navigation.PopAsync();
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
                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"],
                ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"],
                ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
        }
        #endregion
    }
}
