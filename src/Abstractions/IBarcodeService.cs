/*
 * Declares creating a barcode stream from text, 300 wide by 130 high by default.
 */
namespace eCard.Abstractions
{
    using System.IO;

    public interface IBarcodeService
    {
        Stream CreateFromText(string text, int width = 300, int height = 130);
    }
}
