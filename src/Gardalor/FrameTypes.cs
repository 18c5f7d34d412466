/*
 * Kind of media frame; Undefined is the zero value, followed by picture and sound.
 */
namespace Gardalor {
    public enum FrameTypes {
        Undefined, Picture, Sound,
    }
}
