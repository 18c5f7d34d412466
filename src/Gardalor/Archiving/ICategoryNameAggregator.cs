using System;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Names of archive mark categories by their ids.
    /// </summary>
    public interface ICategoryNameAggregator
    {
        string ResolveName(Guid categoryId);

        bool HasName(Guid categoryId);
    }
}
