/*
 * Selects between default and cloud authentication; Default is the zero value.
 */
namespace Gardalor {
    public enum AuthenticationMode {
        Default,
        Cloud,
    }
}
