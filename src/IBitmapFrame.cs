using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using ActiveDirectory = Gardalor.ActiveDirectory;
using Analysis = Gardalor.Analysis;
using Archiving = Gardalor.Archiving;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using SelfDiagnostics = Gardalor.SelfDiagnostics;

/// <summary>
/// IVideoFrame already brings in the interfaces listed before it. Naming them again changes
/// nothing, but any member added to them is still reached through IVideoFrame.
/// </summary>
public interface IBitmapFrame :
    IDisposable,
    IReferencedData,
    IVideoFrame2,
    IFrameMetadata,
    IVideoFrame
{
    IUnsafeBytes GetBytes();

    System.Drawing.Bitmap ToBitmap();

    IBitmapFrame CloneBitmapFrame();
}
