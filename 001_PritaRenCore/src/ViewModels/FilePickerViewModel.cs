/*
 * Plain settable data for one path entry: name, path, file or directory flags and availability.
 */
namespace PritaRen.Core.ViewModels
{
    public class FilePickerViewModel
    {
        public string Filename { get; set; }
        public string Path { get; set; }
        public bool IsFile { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsAvailable { get; set; }
    }
}
