/*
 * Internal source of a current value snapshot and, through the Try pattern, a compound result.
 */
#region

using Gardalor.Config;

#endregion

internal interface IResultSource
{
    ValueSnapshot GetCurrentValue();

    bool TryGetResult(out CompoundResult compoundors);
}
