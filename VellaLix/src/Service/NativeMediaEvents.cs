/*
 * Turns native media-device notifications into C# events and, where possible, into direct observer
 * calls. NativeMediaEvents declares one public event for each notification, each with a protected
 * raiser. NativeMediaEventConverter is what the caller invokes for each notification. Each of its
 * methods raises the event first and then passes the same arguments to the observer. The observer
 * is resolved once in the constructor, so whether forwarding happens is fixed for the converter's
 * lifetime.
 */
using System;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// The native media (device) callbacks as C# events.
    /// </summary>
    public class NativeMediaEvents
    {
        public event Action<AudioDeviceTypeManaged, bool> OnAudioVolumeChanged;
        protected void AudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            // The null check stops a notification with no subscribers from throwing
            // NullReferenceException. Every raiser in this class uses the same guard, so raising
            // does nothing when no handler is attached.
            if (OnAudioVolumeChanged != null) OnAudioVolumeChanged(type, changedBySelf);
        }

        public event Action<MediaDevEventParamManaged> OnMediaDeviceChanged;
        protected void MediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            if (OnMediaDeviceChanged != null) OnMediaDeviceChanged(evtParam);
        }

        public event Action<bool> OnCameraCardHasContent;
        protected void CameraCardHasContent(bool hasContent)
        {
            if (OnCameraCardHasContent != null) OnCameraCardHasContent(hasContent);
        }

        public event Action<MediaDevErrorParamManaged> OnMediaDeviceError;
        protected void MediaDeviceError(MediaDevErrorParamManaged errParam)
        {
            if (OnMediaDeviceError != null) OnMediaDeviceError(errParam);
        }

        public event Action<AudioClientEventManaged, AudioDeviceTypeManaged, AudioEndpointOrdinalManaged, bool> OnAudioClientEvent;
        protected void AudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {
            if (OnAudioClientEvent != null) OnAudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
        }

        public event Action<MicConnectionStatusManaged> OnMicConnectionStatusChanged;
        protected void MicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            if (OnMicConnectionStatusChanged != null) OnMicConnectionStatusChanged(statusParam);
        }

        public event Action<VideoCaptureDevEventManaged, VideoCaptureDevEventParamManaged> OnVideoCaptureEvent;
        protected void VideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            if (OnVideoCaptureEvent != null) OnVideoCaptureEvent(evt, param);
        }

        /// <summary>
        /// The three flags arrive in the order closed, occluded, paused, and the converter keeps
        /// that order for both the event and the observer call.
        /// </summary>
        public event Action<bool, bool, bool> OnAppWindowCaptureStateChanged;
        protected void AppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            if (OnAppWindowCaptureStateChanged != null) OnAppWindowCaptureStateChanged(isClosed, isOccluded, isPaused);
        }
    }

    /// <summary>
    /// Converts the native media callbacks (handed on by NemoServiceImpl) to the events of NativeMediaEvents,
    /// and forwards them to the observer when it also implements INativeMediaCallbacks.
    /// </summary>
    public class NativeMediaEventConverter : NativeMediaEvents
    {
        /// <summary>
        /// Null when the observer given to the constructor does not implement
        /// INativeMediaCallbacks, or was null itself; every forwarding call below then does
        /// nothing.
        /// </summary>
        private readonly INativeMediaCallbacks observer;

        public NativeMediaEventConverter(INemoServiceObserver observer)
        {
            // The as cast returns null instead of throwing, so a plain INemoServiceObserver is
            // accepted and simply receives nothing from this converter.
            this.observer = observer as INativeMediaCallbacks;
        }

        /// <summary>
        /// Unlike its neighbours, this entry point is named for the conversion, while the observer
        /// method it reaches is onAudioVolumeChanged.
        /// </summary>
        public void AudioVolumeChangedToEvent(AudioDeviceTypeManaged type, bool changedBySelf)
        {
            AudioVolumeChanged(type, changedBySelf);
            // Event subscribers run before the observer. If a subscriber throws, the exception
            // leaves this method and the observer is not called. The same order holds for every
            // method of this class.
            observer?.onAudioVolumeChanged(type, changedBySelf);
        }

        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            MediaDeviceChanged(evtParam);
            observer?.onMediaDeviceChanged(evtParam);
        }

        public void onCameraCardHasContent(bool hasContent)
        {
            CameraCardHasContent(hasContent);
            observer?.onCameraCardHasContent(hasContent);
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
            MediaDeviceError(errParam);
            observer?.onMediaDeviceError(errParam);
        }

        public void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap)
        {
            AudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
            observer?.onAudioClientEvent(evt, audioDevtype, ordinal, isLoopbackCap);
        }

        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            MicConnectionStatusChanged(statusParam);
            observer?.onMicConnectionStatusChanged(statusParam);
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
            VideoCaptureEvent(evt, param);
            observer?.onVideoCaptureEvent(evt, param);
        }

        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            AppWindowCaptureState(isClosed, isOccluded, isPaused);
            observer?.OnAppWindowCaptureState(isClosed, isOccluded, isPaused);
        }
    }
}
