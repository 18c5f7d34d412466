/*
 * Read all media data or only independent data; NoSkipping, at 0, is the default.
 */
namespace Gardalor.NewArchive
{
    public enum  MediaReadingSkippingModes
    {
        NoSkipping                  = 0,
        IndependentMediaDataOnly    = 1
    }
}
