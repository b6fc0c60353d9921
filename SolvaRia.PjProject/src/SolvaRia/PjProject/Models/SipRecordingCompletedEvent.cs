namespace SolvaRia.PjProject.Models
{
    /// <summary>
    /// Immutable report of a finished recording. It holds the call, the file name and the context
    /// object supplied when recording started, plus separate receive and transmit file names with a
    /// flag saying whether they were split.
    /// </summary>
    public readonly struct SipRecordingCompletedEvent
    {
        public SipCall SipCall { get; }
        public string FileName { get; }
        public object? CustomContext { get; }
        public string RxFileName { get; }
        public string TxFileName { get; }
        public bool SeparateRxTx { get; }

        public SipRecordingCompletedEvent(SipCall sipCall, string fileName, object? customContext, string rxFile, string txFile, bool separateRxTx)
        {
            this.SipCall = sipCall;
            FileName = fileName;
            CustomContext = customContext;
            RxFileName = rxFile;
            TxFileName = txFile;
            SeparateRxTx = separateRxTx;
        }
    }
}
