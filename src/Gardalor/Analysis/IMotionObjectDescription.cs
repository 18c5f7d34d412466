namespace Gardalor.Analysis
{
    /// <summary>
    /// The description a detector attaches to a moving object (MotionObject.ObjectDescription).
    /// Readers cast it to the concrete description (ObjectDescriptionBase); no member is called
    /// through this interface.
    /// </summary>
    public interface IMotionObjectDescription
    {
    }
}
