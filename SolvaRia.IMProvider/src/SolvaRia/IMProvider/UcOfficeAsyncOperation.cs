/*
 * Gives Office a COM-visible asynchronous operation result that carries the caller's state object
 * and fixed success codes. Only this assembly can set its completion flags, and cancelling changes
 * nothing.
 */
using System.Runtime.InteropServices;
using SolvaRia.Utils.Utils;

namespace SolvaRia.IMProvider;


[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public class UcOfficeAsyncOperation : Microsoft.Office.Uc.AsynchronousOperation
{
    public bool IsCompleted { get; internal set; }
    public bool IsSucceeded { get; internal set; }
    public object AsyncState { get; }
    public int StatusCode => 200;
    public bool IsCancelable => true;
    public int DiagnosticCode => 0;

    internal UcOfficeAsyncOperation(object state)
    {
        AsyncState = state;
    }

    public void CancelOperation()
    {
    }
}
