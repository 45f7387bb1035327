/*
 * Saves the text typed into the entry to a fixed file name and shows that file's contents in a
 * label on request, through the platform implementation of ISaveAndLoadFile that DependencyService
 * supplies.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Miromex.MWF.Interface;

namespace Miromex.MWF.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadFile : ContentPage
    {
        readonly string fileName = "SynergizeTempFile.txt";
        public LoadFile()
        {
            InitializeComponent();

            // The load button starts enabled only if the file already exists when the page is
            // built, so a fresh install cannot try to read a missing file.
            LoadFileButton.IsEnabled = DependencyService.Get<ISaveAndLoadFile>().FileExists(fileName);
        }
        async void OnSaveFileButtonClicked(object sender, EventArgs e)
        {
            LoadFileButton.IsEnabled = SaveFileButton.IsEnabled = false;
            DependencyService.Get<ISaveAndLoadFile>().SaveTextAsync(fileName, EntryInput.Text);
            LoadFileButton.IsEnabled = SaveFileButton.IsEnabled = true;
        }
        async void OnLoadFileButtonClicked(object sender, EventArgs e)
        {
            LoadFileLabel.Text = DependencyService.Get<ISaveAndLoadFile>().LoadTextAsync(fileName);
        }
    }
}
