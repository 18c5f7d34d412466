using System;
using Gardalor;

/// <summary> Кадр с ++счетчиком и трансформируемый в другой формат. </summary>
public interface IVideoFrame : IDisposable, IReferencedData, IFrameBase, IDataHandle
{
    /// <summary>
    /// The frame is reference counted through IReferencedData; each Clone is disposed separately.
    /// </summary>
    bool IsKeyFrame2 { get; }

    IVideoFrame Clone();

    /// <summary>
    /// Check compatibility with the criteria before calling Transform.
    /// </summary>
    bool IsCompatibleWith(FrameCriteria tranformationObjectId);

    IVideoFrame Transform(IFrameTransformer transformator);
}
