using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Uc;

/// <summary>
/// Asynchronous Operation for Async Programming model.
/// </summary>
[ComImport]
[Guid("F7EE956B-A713-48D3-AFEF-0A28F37740B3")]
[TypeIdentifier]
public interface IAsynchronousOperation
{

    /// <summary>
    /// Optional user data provided to the method that returned this operation object.
    /// </summary>
    [DispId(0x60020000)]
    object? AsyncState
    {
        // Marshalled as a VARIANT, so any COM-compatible value or null can come through.
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        get;
    }

    /// <summary>
    /// The status code is available when the operation is completed, i.e. IsCompleted property is true, otherwise it returns to ucScOperationNotCompleted.
    /// </summary>
    [DispId(0x60020001)]
    int StatusCode
    {
        // Only meaningful once IsCompleted is true.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        get;
    }

    /// <summary>
    /// Returns true if this operation is completed already, otherwise returns false.
    /// </summary>
    [DispId(0x60020002)]
    bool IsCompleted
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        get;
    }

    /// <summary>
    /// Only valid when the operation is completed, otherwise, it always returns 0. Indicates whether or not the operation is successful.
    /// </summary>
    [DispId(0x60020003)]
    bool IsSucceeded
    {
        // Reads false until the operation completes, so check IsCompleted first.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020003)]
        get;
    }

    /// <summary>
    /// Indicates it's allowed to cancel this operation or not.
    /// </summary>
    [DispId(0x60020004)]
    bool IsCancelable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020004)]
        get;
    }

    /// <summary>
    /// Optional diagnostic code.
    /// </summary>
    [DispId(0x60020005)]
    int DiagnosticCode
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020005)]
        get;
    }

    /// <summary>
    /// Callers should check IsCancelable before calling this.
    /// </summary>
    [DispId(0x60020006)]
    [MethodImpl(MethodImplOptions.InternalCall)]
    void CancelOperation();
}
