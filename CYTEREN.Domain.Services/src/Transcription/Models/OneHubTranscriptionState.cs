/*
 * Transcription states, numbered 0 to 6 in order.
 */
using System.ComponentModel;
using CYTEREN.Localization;

namespace CYTEREN.Domain.Services.Transcription.Models
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    public enum OneHubTranscriptionState
    {
        [EnumLocalization("EnumAudioTranscriptionStateUnknown", typeof(LocalizationResource))]
        Unknown = 0,

        [EnumLocalization("EnumAudioTranscriptionStateStarted", typeof(LocalizationResource))]
        Started = 1,

        [EnumLocalization("EnumAudioTranscriptionStatePaused", typeof(LocalizationResource))]
        Paused = 2,

        /// <summary>
        /// StreamingFinished, Postprocessing and TranscriptionReady carry no localization key,
        /// unlike the other four.
        /// </summary>
        StreamingFinished = 3,

        Postprocessing = 4,

        TranscriptionReady = 5,

        [EnumLocalization("EnumAudioTranscriptionStateError", typeof(LocalizationResource))]
        Error = 6
    }
}
