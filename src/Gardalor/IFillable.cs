/*
 * Object whose contents are filled in from a value of type TInfo.
 */
namespace Gardalor {
    public interface IFillable<in TInfo> {
        void Fill(TInfo filledData);
    }
}
