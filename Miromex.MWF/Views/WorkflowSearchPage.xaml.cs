/*
 * Collects a vendor name and an invoice number for a workflow search and opens HomePage with them.
 * The constructor fills the labels, placeholders and button text from the WorkFlowSearchPage
 * resource table. The click handler rejects a search when both entries are null or empty;
 * otherwise it copies them into a WorkFlowBaseData and pushes HomePage.
 */
using Miromex.MWF.Business;
using Miromex.MWF.Business.Entities;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Interface;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowSearchPage : ContentPage
    {
        public WorkflowSearchPage()
        {
            InitializeComponent();
            SetResourceText();
        }

        protected override void OnAppearing()
        {
        }

        private bool CheckConnection()
        {
            var networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            return networkConnection.IsConnected;
        }

        private void SetResourceText()
        {
            // Texts are applied only when the table's Keys collection is non-null; otherwise the
            // controls are left unchanged.
            if (ResourceTextHelper.ResourceData["WorkFlowSearchPage"].Keys != null)
            {
                lblVendorName.Text = ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["VendorName"];
                VendorNameEntry.Placeholder = ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["EnterVendorName"];
                lblInvoiceNumber.Text = ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["InvoiceNumber"];
                InvoiceNumberEntry.Placeholder = ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["EnterInvoiceNumber"];
                btnSearch.Text = ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["SearchWorkflows"];
            }
        }

        protected void OnSearchButtonClicked(object sender, EventArgs e)
        {
            // One filled field is enough, since the search is blocked only when both fields are
            // null or empty. For example, vendor "Acme" with no invoice number still goes ahead.
            if (string.IsNullOrEmpty(VendorNameEntry.Text) && string.IsNullOrEmpty(InvoiceNumberEntry.Text))
            {
                DisplayAlert(ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["ValidationError"],
                    ResourceTextHelper.ResourceData["WorkFlowSearchPage"]["EnterVendorNameInvoiceNumber"],
                    ResourceTextHelper.ResourceData["Common"]["OK"]);
                return;
            }

            WorkFlowBaseData workFlowBaseData = new WorkFlowBaseData();
            // The vendor name goes into CustomerName and the invoice number into OrderNumber, and
            // either one may still be null or empty here.
            workFlowBaseData.CustomerName = VendorNameEntry.Text;
            workFlowBaseData.OrderNumber = InvoiceNumberEntry.Text;
            Navigation.PushAsync(new HomePage(workFlowBaseData));
        }
    }
}
