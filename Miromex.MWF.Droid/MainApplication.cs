/*
 * Tracks whether the app is visible or in the foreground by counting started and resumed
 * activities through lifecycle callbacks registered in OnCreate. It also records the current
 * activity for the CurrentActivity plugin on create, start and resume. The counts live in static
 * fields so that static queries such as IsApplicationInForeground, used when a push message
 * arrives, can read them without an instance.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.OS;
using Plugin.CurrentActivity;

namespace Miromex.MWF.Droid
{
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        private readonly string DebugName = "AppLifecycleHandler";
        static Android.Content.Context context;
        /// <summary>
        /// Number of activities between resume and pause; above zero means foreground.
        /// </summary>
        static int resumed;
        /// <summary>
        /// Number of activities between start and stop; above zero means visible. When one activity
        /// opens another, the old one pauses before the new one resumes but stops only afterwards,
        /// so resumed briefly drops to zero while started stays above it.
        /// </summary>
        static int started;
        private bool isInForeground;
        private bool isVisible;
        /// <summary>
        /// Constructor taking a JNI handle, which Xamarin.Android needs to create the Application
        /// object from Java.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }
        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Android.App.Activity activity)
        {

        }

        public void OnActivityPaused(Android.App.Activity activity)
        {
            resumed--;
            global::Android.Util.Log.Warn(DebugName, "onActivityPaused -> application is in foreground: " + (resumed > 0));
            setForeground(resumed > 0);
        }

        public void OnActivityResumed(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
            resumed++;
            global::Android.Util.Log.Warn(DebugName, "onActivityResumed -> application is in foreground: " + (resumed > 0));
            setForeground(resumed > 0);
        }

        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
        {

        }

        public void OnActivityStarted(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;

            started++;
            global::Android.Util.Log.Warn(DebugName, "onActivityStarted -> application is visible: " + (started > 0));
            setVisible(started > 0);

        }

        public void OnActivityStopped(Android.App.Activity activity)
        {
            started--;

            global::Android.Util.Log.Warn(DebugName, "onActivityStopped -> application is visible: " + (started > 0));
            setVisible(started > 0);
        }
        public override void OnCreate()
        {
            base.OnCreate();
            context = this;
            RegisterActivityLifecycleCallbacks(this);
        }
        /// <summary>
        /// Returns the application context set in OnCreate, or null before that.
        /// </summary>
        public static Android.Content.Context GetContext()
        {
            return context;
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }
        /// <summary>
        /// Only logs when the value changes; isVisible and isInForeground are read nowhere else.
        /// </summary>
        void setVisible(bool visible)
        {
            if (isVisible == visible) return;
            isVisible = visible;
            global::Android.Util.Log.Warn(DebugName, "App Visiblility Changed -> application is visible: " + isVisible);
        }
        void setForeground(bool inForeground)
        {
            if (isInForeground == inForeground) return;
            isInForeground = inForeground;
            global::Android.Util.Log.Warn(DebugName, "App In Foreground Changed -> application is in foreground: " + isInForeground);
        }
        public static bool IsApplicationVisible()
        {
            return started > 0;
        }
        public static bool IsApplicationInForeground()
        {
            return resumed > 0;
        }
    }
}
