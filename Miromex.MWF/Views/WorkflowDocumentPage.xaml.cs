/*
 * Writes a PDF's bytes to a file through the platform ISaveAndLoadFile service and shows the
 * returned location in CustomView. The constructor blocks on the save, so the Uri is set before
 * the page finishes building.
 */
using Miromex.MWF.Business;
using Miromex.MWF.Business.Helpers;
using Miromex.MWF.Controls;
using Miromex.MWF.Interface;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkflowDocumentPage : ContentPage
    {
        public WorkflowDocumentPage(byte[] bytes, string documentName)
        {
            InitializeComponent();
            var url = SaveAndDisplayPDF(bytes, documentName).Result;
            CustomView.Uri = url;
        }

        private Task<string> SaveAndDisplayPDF(byte[] bytes, string documentName)
        {
            // The file name is documentName, then a dot, then the extension from the Common
            // resource table.
            var fileExtension = ResourceTextHelper.ResourceData["Common"]["pdf"];
            return DependencyService.Get<ISaveAndLoadFile>().SaveFilesFromBytes(documentName + "." + fileExtension, bytes);
        }

        private bool CheckConnection()
        {
            var networkConnection = DependencyService.Get<INetworkConnection>();
            // Refreshes the connection state so that IsConnected is current when it is read.
            networkConnection.CheckNetworkConnection();
            return networkConnection.IsConnected;
        }
    }
}
