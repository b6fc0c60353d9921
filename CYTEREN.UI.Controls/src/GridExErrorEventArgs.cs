/*
 * Carries a GridExError and an optional exception, null by default, to error handlers.
 */
using System;

namespace CYTEREN.UI.Controls;

public class GridExErrorEventArgs : EventArgs
{
    public GridExError Error { get; set; }
    public Exception?  Exception { get; set; }

    public GridExErrorEventArgs(GridExError error, Exception? exception = null)
    {
        Error    = error;
        Exception = exception;
    }
}
