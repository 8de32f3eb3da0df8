// Stand-in for CommunityToolkit.Maui (no registry here serves it): only the members SolriVex calls.
namespace CommunityToolkit.Maui.Storage
{
    public record FileSaverResult(string FilePath, Exception Exception)
    {
        public bool IsSuccessful => Exception == null;
    }

    public record Folder(string Path, string Name);

    public record FolderPickerResult(Folder Folder, Exception Exception)
    {
        public bool IsSuccessful => Exception == null;
    }

    /// <summary>Writes the stream to a file in the given folder and returns its path.</summary>
    public class FileSaver
    {
        public static FileSaver Default { get; } = new();

        public async Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                var path = System.IO.Path.Combine(initialPath, fileName);
                using var file = File.Create(path);
                await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(path, null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }

    /// <summary>Picks the folder that the setting SOLRIVEX_FOLDER names; without it no folder is chosen.</summary>
    public class FolderPicker
    {
        public static FolderPicker Default { get; } = new();

        public Task<FolderPickerResult> PickAsync(CancellationToken cancellationToken = default)
        {
            var path = Environment.GetEnvironmentVariable("SOLRIVEX_FOLDER");
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                return Task.FromResult(new FolderPickerResult(null, new OperationCanceledException("未选择目录")));
            return Task.FromResult(new FolderPickerResult(new Folder(path, System.IO.Path.GetFileName(path)), null));
        }
    }
}
