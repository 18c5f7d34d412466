/*
 * Counted license elements, numbered 0 through 26 with no gaps, so (int)PosTerminal + 1 = 27 can
 * size an array indexed by element.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace Gardalor.Config
{
    public enum CountedLicElements
    {
        /// <summary>
        /// The enum is not [Flags] and its values are not bits. Ptz | FaceDetection is 2 | 3 = 3,
        /// which reads back as FaceDetection, so combining elements loses information.
        /// </summary>
        Channels                         = 0,
        Sound                            = 1,
        Ptz                              = 2,
        FaceDetection                    = 3,
        InteractiveSearch                = 4,
        LightFaceRecognition             = 5,
        CompleteFaceRecognition          = 6,
        VisitorStatisticsFaceRecognition = 7,
        CrowdCounting                    = 8,
        PlateRecognition                 = 9,
        PeopleCounter                    = 10,
        Tracking                         = 11,
        NonRegistratorChannels           = 12,
        HeatMap                          = 13,
        QueueCounter                     = 14,
        AbandonedObjects                 = 15,
        ReservedChannels                 = 16,
        FireAndSmoke                     = 17,
        PersonalControl                  = 18,
        LoudSound                        = 19,
        FishEye                          = 20,
        AutoMarshal                      = 21,
        PeopleCounter3D                  = 22,
        HardHatDetection                 = 23,
        ShelfFullness                    = 24,
        CameraBuiltInAnalyst             = 25,
        PosTerminal                      = 26
    }
}
