/*
 * Contract for file storage: saving bytes or text, loading text, checking whether a file exists
 * and opening a file.
 */
using System.Threading.Tasks;

namespace Miromex.MWF.Interface
{
    public interface ISaveAndLoadFile
    {
        Task<string> SaveFilesFromBytes(string filename, byte[] bytes);
        void OpenFile(string filePath, string filename);
        void SaveTextAsync(string filename, string text);
        string LoadTextAsync(string filename);
        bool FileExists(string filename);
    }
}
