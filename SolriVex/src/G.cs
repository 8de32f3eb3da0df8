/*
 * Saves a string through the platform's file-save dialog, shows a short toast with the outcome and
 * returns true only on success. It also holds static state: an input flag, a command-line text
 * buffer and two tap events.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Storage;
using CommunityToolkit.Maui.Alerts;

namespace SolriVex
{
    public class G
    {
        public async static Task<bool> SaveFile(string dir, string fileName, string content, CancellationToken cancellationToken)
        {
            // The text is encoded with Encoding.Default, which is UTF-8 on modern .NET. The
            // finally block disposes the stream on success, failure or exception.
            var stream = new MemoryStream(Encoding.Default.GetBytes(content));

            try
            {
                var fileSaverResult = await FileSaver.Default.SaveAsync(dir, fileName, stream, cancellationToken);

                if (fileSaverResult.IsSuccessful)
                {
                    await Toast.Make("文件保存于: " + fileSaverResult.FilePath, ToastDuration.Short, 14).Show(cancellationToken);
                    return true;
                }
                else
                {
                    // A failed result's Exception message goes into the toast. The same token can
                    // cancel showing it.
                    await Toast.Make("文件保存失败: " + fileSaverResult.Exception.Message, ToastDuration.Short, 14).Show(cancellationToken);
                    return false;
                }
            }
            finally
            {
                if (stream != null) stream.Dispose();
            }
        }

        public static bool ReadingInput = false;
        public static string CommandLineInput = "";
        /// <summary>
        /// Both events start as empty delegates, so raising them never needs a null check.
        /// </summary>
        public static EventHandler TabConsoleTapped = delegate { };
        public static EventHandler TabEditorTapped = delegate { };
    }
}
