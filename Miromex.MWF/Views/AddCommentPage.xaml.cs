/*
 * Shows a popup where the user types a comment on a workflow document and posts it through
 * WorkflowManager. The constructor binds the given WorkFlowDetails to the stack, and the click
 * handler later reads the document id back from that same binding context. On a successful post it
 * opens the document's detail page. The click handler closes all popups after every branch.
 * OnAppearing sets the button's starting scale and opacity, which OnAppearingAnimationEnd then
 * animates to full size and visibility.
 */
using System;
using System.Threading.Tasks;
using Miromex.MWF.Business.Data;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Miromex.MWF.Views
{
    public partial class AddCommentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AddCommentPage( WorkFlowDetails workFlowDetails)
        {
            InitializeComponent();

            // With a null argument no context is assigned here, so the click handler finds no
            // document id and shows the communication error.
            if (workFlowDetails != null)
            {
                this.stkWorkFlowDetails.BindingContext = workFlowDetails;
            }
        }

        protected void OnAddCommentButtonClicked(object sender, EventArgs e)
        {
            WorkflowManager wfManager = new WorkflowManager();
            // If the context is null, the ?. below yields a null documentId and the request is
            // skipped.
            WorkFlowDetails wfDetails = (WorkFlowDetails)stkWorkFlowDetails.BindingContext;
            string documentId = wfDetails?.DocumentId;

            if (documentId != null)
            {
                PostFeedbackRequest request = new PostFeedbackRequest();
                request.documentId = documentId;
                request.PostFeedbackModel = new FeedbackModel
                {
                    Feedback = EntryFeedback.Text
                };

                // The post runs synchronously inside the click handler, so the UI waits for the
                // response.
                PostFeedbackResponse postFeedbackResponse = wfManager.PostFeedback(request);
                // A response counts as success only when it is non-null, not Error and IsSubmitted
                // is true; IsSubmitted false shows the service's ErrorMessage, and anything else
                // shows the generic communication error.
                if (postFeedbackResponse != null && postFeedbackResponse.ResponseStatus != ResponseStatus.Error && postFeedbackResponse.IsSubmitted == true)
                {
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["AddComment"], ResourceTextHelper.ResourceData["Common"]["AddCommentSuccessfully"], ResourceTextHelper.ResourceData["Common"]["OK"]);
                    // The alert is not awaited, so navigation starts while the alert is still
                    // open.
                    OpenWorkflowDetailPage(documentId);
                }
                else if (postFeedbackResponse != null && postFeedbackResponse.ResponseStatus != ResponseStatus.Error && postFeedbackResponse.IsSubmitted == false)
                {
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], postFeedbackResponse.ErrorMessage, ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
                else
                {
                    DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
                }
            }
            else
            {

                DisplayAlert(ResourceTextHelper.ResourceData["Common"]["Error"], ResourceTextHelper.ResourceData["Common"]["ErrorCommunicating"], ResourceTextHelper.ResourceData["Common"]["OK"]);
            }
            // Runs after every branch, including success, where OpenWorkflowDetailPage also pops
            // all popups.
            CloseAllPopup();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // prepare frame's animation
            FrameContainer.HeightRequest = -1;

            // prepare button's animation
            AddFeedBackButton.Scale = 0.3;
            AddFeedBackButton.Opacity = 0;
        }

        protected override async void OnAppearingAnimationEnd()
        {
            // The entry springs back to its origin over 400 ms while fading in over 250 ms, and
            // the delay task holds the group for at least 200 ms. The button animation starts only
            // after all three tasks finish.
            uint animationDuration = 400;

            await Task.WhenAll(
                EntryFeedback.TranslateTo(0,0, animationDuration, Easing.SpringOut),
                EntryFeedback.FadeTo(1, 250),


                new Func<Task>(async () =>
                {
                    await Task.Delay(200);
                })()
            );

            // animation buttons
            await Task.WhenAll(
                AddFeedBackButton.ScaleTo(1, 250),
                AddFeedBackButton.FadeTo(1, 250)
            );

        }

        protected override async void OnDisappearingAnimationBegin()
        {
            // Animate returns no task, so this source lets the method wait until the finished
            // callback runs.
            var taskSource = new TaskCompletionSource<bool>();

            // get current height
            var currentHeight = FrameContainer.Height;

            await Task.WhenAll(
                EntryFeedback.FadeTo(0, 250),
                EntryFeedback.FadeTo(0, 250),
                AddFeedBackButton.FadeTo(0, 250)
            ); 

            // Shrinks HeightRequest from the measured height to 170 in 16 ms steps over 250 ms.
            // The finished callback then waits another 300 ms before completing taskSource.
            FrameContainer.Animate("HideAnimation", d =>
            {
                FrameContainer.HeightRequest = d;
            },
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

            await taskSource.Task;
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        protected override bool OnBackgroundClicked()
        {
            CloseAllPopup();
            // Returning false keeps the plugin from removing the page itself, because
            // CloseAllPopup already pops it.
            return false;
        }


        /// <summary>
        /// Because this is async void, callers cannot await it, and the pop can finish after the
        /// calling handler has returned.
        /// </summary>
        private async void CloseAllPopup()
        {
            await this.Navigation.PopAllPopupAsync(true);
        }
        private async void OpenWorkflowDetailPage(string documentId)
        {
            // Pushes the detail page first, then removes the popups with animation.
            await this.Navigation.PushAsync(new WorkflowDetailPage(documentId));
            await this.Navigation.PopAllPopupAsync(true);
        }
    }

}
