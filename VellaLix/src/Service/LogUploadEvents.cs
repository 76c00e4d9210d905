using System;

namespace VellaLix.Service
{
    /// <summary>
    /// The log uploader's progress and result as C# events.
    /// </summary>
    public class LogUploadEvents
    {
        /// <summary>
        /// <para>When a log upload finished (success, error code)</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<bool, int> OnLogUploadResult;
        protected void LogUploadResult(bool success, int code)
        {
            if (OnLogUploadResult != null) OnLogUploadResult(success, code);
        }

        /// <summary>
        /// <para>While a log upload runs (percent)</para>
        /// <para>This event will be triggered</para>
        /// </summary>
        public event Action<int> OnLogUploadProgress;
        protected void LogUploadProgress(int progress)
        {
            if (OnLogUploadProgress != null) OnLogUploadProgress(progress);
        }
    }

    /// <summary>
    /// Converts what LogUploader reports to the events of LogUploadEvents.
    /// </summary>
    public class LogUploadEventConverter : LogUploadEvents
    {
        public LogUploadEventConverter(INemoServiceObserver observer)
        {
        }

        public void onLogUploadResult(bool success, int code)
        {
            LogUploadResult(success, code);
        }

        public void onLogUploadProgress(int progress)
        {
            LogUploadProgress(progress);
        }
    }
}
