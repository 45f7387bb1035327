/*
 * Lets shared code drive the idle timer kept in MainActivity. A non-zero seconds value is stored
 * and the countdown posted, while zero is ignored and the previous value is kept.
 */
using Android.Runtime;
using Java.Lang;
using Miromex.MWF;
using Miromex.MWF.Droid;
using Miromex.MWF.Interface;
using Xamarin.Forms;

[assembly:Dependency (typeof (IdelTimerRenderer))]
namespace Miromex.MWF.Droid
{
	class IdelTimerRenderer:IIdelTimer
	{
		public void StartTimerWithSec(int valueInSec)
		{
			if (valueInSec != 0)
			{
				MainActivity.timerValueInSec = valueInSec;
				MainActivity.startHandler();
			}
		}

		public void StopTimer()
		{
			MainActivity.stopHandler();
		}
	}
}
