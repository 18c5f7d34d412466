/*
 * Serializable kinds of object that a frame part link can refer to.
 */
namespace Gardalor.Analysis {
    using System;

    [Serializable]
    [GardalorSerializable]
    public enum FramePartLinkType {
        MotionObject,
        Face,
        CustomObject
    }
}
