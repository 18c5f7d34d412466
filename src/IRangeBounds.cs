using System;

public interface IRangeBounds
{
    Int32 Minimum();
    Int32 Maximum();
}
