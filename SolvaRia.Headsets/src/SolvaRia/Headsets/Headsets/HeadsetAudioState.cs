namespace SolvaRia.Headsets.Headsets
{
    /// <summary>
    /// The soft phone's call state as the headsets show it; Idle is the default.
    /// </summary>
    public enum HeadsetAudioState
    {
        Idle,
        Ringing,
        Connected
    }
}
