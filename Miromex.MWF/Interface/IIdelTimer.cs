/*
 * Contract for a timer started with a duration in seconds, then stopped.
 */
namespace Miromex.MWF.Interface
{
    public interface IIdelTimer
    {
        void StartTimerWithSec(int valueInSec);
        void StopTimer();
    }
}
