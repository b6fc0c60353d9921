/*
 * Wraps a SIP user agent: it streams audio settings, call events and registration state. It also
 * controls calls, audio devices, noise filtering, logging and wave playback, and is disposable
 * besides having an explicit cleanup call.
 */
using SolvaRia.PjProject.Models;
using CYTEREN.Domain.Models.Events;
using CYTEREN.Domain.Services.SIP.Models;

namespace CYTEREN.Domain.Services.SIP
{
    public interface ISipService : IDisposable
    {
        IObservable<SipAudioSettings> SipAudioSettingsChanged { get; }

        /// <summary>
        /// Call and registration events may carry null.
        /// </summary>
        IObservable<SipCall?> SipCallEvent { get; }

        IObservable<SipRegistrationStateEvent?> SipRegistrationStateChanged { get; }

        bool HasSipUserAgent { get; }

        bool UseKiNoiseFiltering { get; set; }

        string KiNoiseFilteringModel { get; set; }

        /// <summary>
        /// Every call-level method takes a nullable SipCall.
        /// </summary>
        void AnswerCall(SipCall? sipCall);

        void DialDtmf(SipCall? sipCall, string dtmfString);

        /// <summary>
        /// callReason defaults to 0 when left out.
        /// </summary>
        void HangupCall(SipCall? sipCall, int callReason = 0);

        void SetMute(SipCall? sipCall, bool muted);

        void SetPreferDefaultCommunicationDevice(bool preferDefaultCommunicationDevice);

        /// <summary>
        /// Sets both devices at once, while SetCaptureDevice and SetPlaybackDevice set one each.
        /// </summary>
        void SetAudioDevices(string? microphoneDeviceName, string? speakerDeviceName, bool preferDefaultCommunicationDevice);

        void SetCaptureDevice(string? captureDevice);

        void SetPlaybackDevice(string? playbackDevice);

        void SetLogLevel(int pjLogLevel);

        void SetRecordLocalAudio(bool recordLocalAudio);

        void Play2NdCallNotification(SipCall? sipCall);

        void PlayWaveFile(SipCall? sipCall, string filePath);

        void StopWaveFile(SipCall? sipCall);

        void HandleAudioStateEvent(AudioStateEvent audioStateEvent);

        void ReregisterAccount();

        void CleanUpSip();
    }
}
