/*
 * Supplies base types for detected objects and their classifiers. RegionBase wraps a fixed
 * rectangle, and EmptyRectangle.Empty is a shared empty region. ObjectDescriptionBase fixes an
 * object's flags and score at construction and exposes its region's bounds. ObjectClassifier
 * serialises a subclass's body bytes behind a 16-byte type GUID.
 */
using System;
using System.Windows;
using Gardalor.Analysis;

public abstract class RegionBase
{
    private readonly Rect rect;

    public Rect Bounds => rect;

    protected RegionBase(Rect r)
    {
        rect = r;
    }
}

public class EmptyRectangle : RegionBase
{
    public static readonly EmptyRectangle Empty = new EmptyRectangle(Rect.Empty);

    public EmptyRectangle(Rect r)
      : base(r)
    {

    }
}

public abstract class ObjectDescriptionBase : IClassifiedObjectDescription, IMotionObjectDescription
{
    private readonly bool isClassified;
    private readonly bool isStationary;
    private readonly double score;
    protected RegionBase region;
    /// <summary>
    /// Holds the classifier attached to this object; unlike the other fields, it can be replaced at
    /// any time through Index.
    /// </summary>
    private ObjectClassifier index;

    protected ObjectDescriptionBase(RegionBase region, bool isClassified, bool isStationary, double score)
    {
        this.region = region;
        this.isClassified = isClassified;
        this.isStationary = isStationary;
        this.score = score;
    }

    public bool IsClassified => isClassified;

    public bool IsStationary => isStationary;

    public double Score => score;

    /// <summary>
    /// Reads through Region, so a null region makes this throw.
    /// </summary>
    public Rect BoundingRect => Region.Bounds;

    public RegionBase Region => region;

    public ObjectClassifier Index
    {
        get { return index; }
        set { index = value; }
    }

    public abstract int ObjectType { get; }

    public abstract IMotionObjectDescription Clone();
}

public abstract class ObjectClassifier
{
    public abstract Guid TypeId { get; }

    public abstract bool IsSerializable { get; }

    public bool TryLoad(byte[] data)
    {
        try
        {
            // A payload needs the 16-byte GUID plus at least one body byte; null or shorter input
            // returns false.
            if((data != null) && (data.Length > 16))
            {
                using (var stream = new System.IO.MemoryStream(data))
                {
                    using (var reader = new System.IO.BinaryReader(stream))
                    {
                        var classifierGuid = new Guid(reader.ReadBytes(16));
                        // A GUID written by another classifier type is refused, so data from Save
                        // loads only into an object with the same TypeId.
                        if (TypeId == classifierGuid)
                        {
                            return DeserializeBody(reader.ReadBytes(data.Length - 16));
                        }
                    }
                }
            }
        }
        catch(Exception)
        {
            return false;
        }
        return false;
    }

    public byte[] Save()
    {
        try
        {
            // An empty TypeId, a null or empty body, or any exception gives null instead of a
            // payload.
            if (TypeId != Guid.Empty)
            {
                byte[] data = SerializeBody();
                if ((data != null) && (data.Length > 0))
                {
                    using (var stream = new System.IO.MemoryStream(16 + data.Length))
                    {
                        using (var writer = new System.IO.BinaryWriter(stream))
                        {
                            writer.Write(TypeId.ToByteArray());
                            writer.Write(data, 0, data.Length);
                        }
                        // MemoryStream.ToArray remains valid after the writer has closed the
                        // stream.
                        stream.Flush();
                        return stream.ToArray();
                    }
                }
            }
            else
            {
                return null;
            }
        }
        catch (Exception)
        {
            return null;
        }
        return null;
    }

    protected abstract bool DeserializeBody(byte[] data);

    protected abstract byte[] SerializeBody();

    public abstract int Classify(object tag, ref double confidence);

    public abstract PossibleClasses GetPossibleClasses();
}
