/*
 * Abstract contract for a motion analyzer: subclasses take settings, process frames, and produce
 * motion maps from images and allowed classes. They also accept classification data, return
 * results through the ref parameters of TryDequeueEvent, and release resources in Dispose. No
 * behaviour is defined here, so every rule lives in the subclasses.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis;

public abstract class MotionAnalyzerBase : IDisposable
{
    public abstract void ApplySettings(AnalysisSettings settings);

    public abstract Guid TypeId { get; }

    public abstract void ProcessFrame(ImageData image, MotionMap motionMap, BackgroundImage backgroundImage, StateFlags stateFlags);

    public abstract MotionMap DetectMotion(ImageData image, MotionMap motionMap, out ImageData imageCompensated);

    public abstract MotionMap CreateMotionMap(ImageData image, PossibleClasses possibleClasses, bool addRectPos);

    public abstract void AddClassificationData(ObjectClassifier classification, Guid applicationId, DateTime time, Guid classifierId);

    public abstract bool TryDequeueEvent(ref List<int> resultClasses, ref Guid applicationId, ref DateTime time, ref Guid classifierId);

    public abstract void FlushPending();

    public abstract void Dispose();
}
