/*
 * An action that also exposes an interval in seconds and its text form.
 */
namespace Gardalor.Action_
{
    public interface IActionWithInterval : IAction {
        int TimeIntervalSec { get; set; }
        string IntervalText { get; }
    }
}
