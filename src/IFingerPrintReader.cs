/*
 * Defines a fingerprint reader: an availability check and an asynchronous scan returning an image.
 */
using System.Threading.Tasks;
using Windows.UI.Xaml.Media.Imaging;

namespace DPTerminal
{
    public interface IFingerPrintReader
    {
        bool IsReaderAvailable();
        Task<BitmapImage> ScanFingerprintAsync();
    }
}
