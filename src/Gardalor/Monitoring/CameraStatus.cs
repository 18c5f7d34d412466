/*
 * Camera health states whose Description strings equal the member names. Ok 0 and Wait 1 come
 * before the error codes, ErrorMain 2 through ErrorThirdAlt 6.
 */
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Gardalor.Monitoring
{
    public enum CameraStatus
    {
        [Description("Ok")]
        Ok = 0,
        [Description("Wait")]
        Wait = 1,
        [Description("ErrorMain")]
        ErrorMain = 2,
        [Description("ErrorAlt")]
        ErrorAlt = 3,
        [Description("ErrorSound")]
        ErrorSound = 4,
        [Description("ErrorSecondAlt")]
        ErrorSecondAlt = 5,
        [Description("ErrorThirdAlt")]
        ErrorThirdAlt = 6
    }
}
