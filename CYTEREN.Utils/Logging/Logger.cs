namespace CYTEREN.Utils.Logging;

/// <summary>
/// The CYTEREN parts' logger: an NLog logger (NLog creates it for a class through LogManager.GetCurrentClassLogger).
/// </summary>
public class Logger : NLog.Logger;
