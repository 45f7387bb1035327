/*
 * Serves two roles on Android. It is a dependency service that saves, loads and checks files in
 * the app's personal folder and opens files in another app, and it is the renderer for
 * CustomWebView, which shows a local PDF through a pdf.js viewer bundled in the assets. Every file
 * name passes through CombineWithinFolder, which resolves it against a base folder and refuses any
 * path that ends up outside it.
 */
using Android.Net;
using Android.Widget;
using Miromex.MWF.Controls;
using Miromex.MWF.Droid.Helper;
using Miromex.MWF.Interface;
using Java.IO;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.OS;
using Android.App;
using Android;
using System.Net;

[assembly: Dependency(typeof(SaveAndLoadFile))]
[assembly: ExportRenderer(typeof(CustomWebView), typeof(SaveAndLoadFile))]
namespace Miromex.MWF.Droid.Helper
{
    class SaveAndLoadFile : WebViewRenderer, ISaveAndLoadFile
    {

        /// <summary>
        /// Runs synchronously, since nothing is awaited. The returned task already holds the full
        /// path, and an existing file is overwritten.
        /// </summary>
        public async Task<string> SaveFilesFromBytes(string filename, byte[] bytes)
        {
            var documentsPath = CreatePathToFile(filename);
            System.IO.File.WriteAllBytes(documentsPath, bytes);
            return documentsPath;
        }
        public void OpenFile(string filePath, string filename)
        {
            var bytes = System.IO.File.ReadAllBytes(filePath);

            String state = Android.OS.Environment.ExternalStorageState;
            String mimeType = "";
            String extension = System.IO.Path.GetExtension(filePath);

            switch (extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    mimeType = "application/msword";
                    break;
                case ".pdf":
                    mimeType = "application/pdf";
                    break;
                case ".xls":
                case ".xlsx":
                    mimeType = "application/vnd.ms-excel";
                    break;
                case ".jpg":
                case ".jpeg":
                case ".png":
                    mimeType = "image/jpeg";
                    break;
                default:
                    mimeType = "*/*";
                    break;
            }

            // The file is copied to the root of external storage as filename plus the source
            // extension, so filename report and source a.PDF give report.PDF, which the viewer app
            // then reads through a file URI.
            var externalPath = CombineWithinFolder(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, filename + extension);
            System.IO.File.WriteAllBytes(externalPath, bytes);
            var externalFile = new Java.IO.File(externalPath);
            externalFile.SetReadable(true);
            Android.Net.Uri pdfPath = Android.Net.Uri.FromFile(externalFile);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(pdfPath, mimeType);
            // NewTask lets the intent start from the Forms context. If no installed app accepts
            // the data and type, StartActivity throws and the catch shows a short toast instead.
            intent.SetFlags(ActivityFlags.NewTask|ActivityFlags.ClearWhenTaskReset);
            try
            {
                Forms.Context.StartActivity(intent);
            }
            catch (Exception e)
            {
                Toast.MakeText(Forms.Context, "There's no app to open pdf files", ToastLength.Short).Show();
            }

        }
        /// <summary>
        /// Writes synchronously despite its name, creating the file or replacing its contents.
        /// </summary>
        public void SaveTextAsync(string filename, string text)
        {
            var documentsPath = CreatePathToFile(filename);

            using (var streamWriter = System.IO.File.CreateText(documentsPath))
            {
                streamWriter.Write(text);
            }
        }

        /// <summary>
        /// Reads the whole file synchronously. A missing file makes OpenText throw, so callers can
        /// test FileExists first.
        /// </summary>
        public string LoadTextAsync(string filename)
        {
            var documentsPath = CreatePathToFile(filename);
            string text = string.Empty;

            using (var streamReader = System.IO.File.OpenText(documentsPath))
            {
                text = streamReader.ReadToEnd();
            }

            return text;
        }

        public bool FileExists(string filename)
        {
            return System.IO.File.Exists(CreatePathToFile(filename));
        }

        string CreatePathToFile(string filename)
        {
            var documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            return CombineWithinFolder(documentsPath, filename);
        }

        /// <summary>
        /// Example: base /a/files and name ../x resolve to /a/x, which fails the prefix test and
        /// throws, while sub/../x resolves to /a/files/x and passes. Ending the prefix with a
        /// separator keeps a sibling such as /a/files2 from matching.
        /// </summary>
        private static string CombineWithinFolder(string baseFolder, string name)
        {
            var basePath = Path.GetFullPath(baseFolder);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new UnauthorizedAccessException("File name must refer to a file inside " + basePath);
            }
            return fullPath;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var customWebView = Element as CustomWebView;

                // These flags let the viewer page loaded from android_asset read the local PDF it
                // is given as a file URL.
                Control.Settings.AllowFileAccess = true;
                Control.Settings.AllowFileAccessFromFileURLs = true;
                Control.Settings.AllowUniversalAccessFromFileURLs = true;

                var pdfUrl = customWebView.Uri;
                // The cast holds because this renderer is exported for CustomWebView. The Uri is
                // URL-encoded so it survives intact as the viewer's file query parameter.
                var url = "file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(pdfUrl);

                Control.LoadUrl(url);
            }
        }
    }
}
