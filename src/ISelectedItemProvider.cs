/*
 * Service that resolves a selected item from a raw frames locator and returns the current one.
 */
using Gardalor;

public interface ISelectedItemProvider : IService
{
    SelectedItem Resolve(IRawFramesLocator locator);
    SelectedItem GetCurrent();
}
