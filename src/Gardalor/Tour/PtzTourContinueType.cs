/*
 * Serializable choice of whether a PTZ tour continues from its first preset or from the previous
 * one.
 */
using System;

namespace Gardalor.Tour
{
    [Serializable, GardalorSerializable]
    public enum PtzTourContinueType
    {
        FromFirstPreset,
        FromPreviousPreset
    }
}
