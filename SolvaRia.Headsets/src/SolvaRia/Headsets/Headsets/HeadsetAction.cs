namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// What a headset button asks the soft phone to do.
    /// </summary>
    public enum HeadsetAction
    {
        AnswerCall,
        EndCall,
        RejectCall,
        Redial,
        DialNumber,
        DialDtmf
    }
}
