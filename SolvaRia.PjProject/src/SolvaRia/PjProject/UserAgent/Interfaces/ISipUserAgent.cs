using System;
using System.Collections.Generic;
using SolvaRia.PjProject.Models;

namespace SolvaRia.PjProject.UserAgent.Interfaces
{
    /// <summary>
    /// Contract of the softphone user agent. Call methods take SipCall objects from SipCalls, and
    /// outcomes arrive asynchronously on the observable streams.
    /// </summary>
    public interface ISipUserAgent : IDisposable
    {
        /// <summary>
        ///     register or unregister SIP account
        /// </summary>
        /// <param name="register"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int SetAccountRegistration(bool register);

        /// <summary>
        ///     deletes SIP account
        /// </summary>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int DeleteAccount();
        /// <summary>
        /// Shows whether a transport and an account both exist, which most other calls here rely
        /// on.
        /// </summary>
        bool HasTransportAndAccount();

        /// <summary>
        ///     sets an automatic call answer to SIP account due to the PAI field
        ///     </summary>
        /// <param name="autoAnswer">answer the call or not</param>

        public void SetAutoAnswerCalls(bool autoAnswer);

        /// <summary>
        ///     initiate a call
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="parameters">additional parameters, e.g. calling party ID; example: "?PAI=<sip:1234@123.456.789.10;>"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int MakeCall(string phoneNumber, string parameters = "");
        /// <summary>
        /// Answers without a reason code and without a result.
        /// </summary>
        public void Answer(SipCall sipCall);

        /// <summary>
        ///     answer an incoming call
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="reason"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int Answer(SipCall sipCall, int reason);
        /// <summary>
        ///     reject an incoming call
        /// </summary>
        /// <param name="sipCall"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int Reject(SipCall sipCall);
        /// <summary>
        /// Hold and Retrieve return a SIP status code; the resulting state is read through
        /// IsCallOnHold or the OnHoldState event.
        /// </summary>
        public int Hold(SipCall sipCall);
        public bool IsCallOnHold(SipCall sipCall);
        public int Retrieve(SipCall sipCall);
        public int AddToConference(SipCall sipCall);
        public int RemoveFromConference(SipCall sipCall);

        /// <summary>
        ///     attended transfer (call part then accept)
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int AttendedTransfer(SipCall source, SipCall destination);

        /// <summary>
        ///     blind transfer
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int Transfer(SipCall source, string destination);

        /// <summary>
        ///     send dtmf like "123#" or "1234567890*"
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="dtmfString"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int SendDTMF(SipCall sipCall, string dtmfString);

        /// <summary>
        ///     plays a wave file with transmitted audio
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="filePath"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int PlayWaveFile(SipCall sipCall, string filePath);
        /// <summary>
        /// Stops playback started by PlayWaveFile on the same call.
        /// </summary>
        public int StopWaveFile(SipCall sipCall);

        /// <summary>
        ///     records call audio of remote party
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="fileName"></param>
        /// <param name="customContext"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int StartRecording(SipCall sipCall, string fileName, object? customContext);
        
        /// <summary>
        /// records call audio of both remote and local audio streams - up to 2 files (RX & TX) might be generated.
        /// unlike existing StartRecording, it doesn't require wav file name
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="customContext"></param>
        /// <returns>>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        public int StartRecordingRxTx(SipCall sipCall, object? customContext);
        /// <summary>
        /// Each of the two recording modes has its own query and stop method; the matching pair
        /// must be used for each mode.
        /// </summary>
        public bool IsRecording(SipCall sipCall);
        public bool IsRecordingRxTx(SipCall sipCall);
        public int StopRecording(SipCall sipCall);
        public int StopRecordingRxTx(SipCall sipCall);

        /// <summary>
        ///     end call
        /// </summary>
        /// <param name="sipCall"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int Hangup(SipCall sipCall);
        /// <summary>
        /// Ends every call in SipCalls.
        /// </summary>
        public int HangupAllCalls();

        /// <summary>
        ///     end call with given reason
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public int Hangup(SipCall sipCall, int reason);

        /// <summary>
        ///     mutes own microphone
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="muted"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int SetMute(SipCall sipCall, bool muted);

        /// <summary>
        ///     changes volume of microphone
        /// </summary>
        /// <param name="sipCall"></param>
        /// <param name="percent"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int SetMicrophoneGain(SipCall sipCall, int percent);

        /// <summary>
        ///     Play2NdCallNotification use to play a notification to the second
        ///     call that there is an incoming call on line 1 and may need to be looked at.
        /// </summary>
        /// <param name="sipCall"></param>
        /// <returns>
        ///     see <see href="https://github.com/pjsip/pjproject/blob/master/pjsip/include/pjsip/sip_status.h">
        ///         SIP status code
        ///     </see>
        /// </returns>
        public int Play2NdCallNotification(SipCall sipCall);
        /// <summary>
        /// Media statistics of one call.
        /// </summary>
        public RtpStats GetRtpStatistics(SipCall sipCall);
        /// <summary>
        /// Returns an ID that UnSubscribeSipBlf later takes to end the subscription.
        /// </summary>
        public int SubscribeSipBlf(string user);
        public void UnSubscribeSipBlf(int id);

        public bool IsRegistered { get; }
        /// <summary>
        /// Calls currently known to the agent; an entry stays the same object that events carry.
        /// </summary>
        public List<SipCall> SipCalls { get; }
        public IObservable<SipTransportEvent> SipTransportEvent { get; }
        public IObservable<SipRegistrationEvent> SipRegistrationEvent { get; }
        public IObservable<SipMwiEvent> SipMwiEvent { get; }
        /// <summary>
        /// Call lifecycle events; the SipCall in each event is the live object, not a copy.
        /// </summary>
        public IObservable<SipCallEvent> SipCallEvent { get; }
        public IObservable<SipBlfEvent> SipBlfEvent { get; }
        public IObservable<SipNotifyEvent> SipNotifyEvent { get; }
        public IObservable<SipRecordingCompletedEvent> SipRecordingCompletedEvent { get; }
    }
}
