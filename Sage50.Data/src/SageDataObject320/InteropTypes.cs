/*
 * Declares local COM interop types for the Sage Data Objects library. IWorkSpace is an IDispatch
 * interface whose members are called by dispatch id: 4 for Connect, 5 for CreateObject, 6 for
 * Disconnect. TypeIdentifier lets the runtime treat these types as equivalent to the library's own
 * definitions with the same identity.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SageDataObject320
{
    [ComImport]
    [Guid("7075CC64-F056-11D0-A34B-000000000000")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWorkSpace
    {
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(4)]
        bool Connect([MarshalAs(UnmanagedType.BStr)] string Path = "", [MarshalAs(UnmanagedType.BStr)] string Usr = "", [MarshalAs(UnmanagedType.BStr)] string Psw = "", [MarshalAs(UnmanagedType.BStr)] string Unique = "");

        /// <summary>
        /// Returns an IDispatch object chosen by name, which callers cast to the record type they
        /// asked for, as the repositories do with "SalesRecord" or "TaxCode".
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateObject([MarshalAs(UnmanagedType.BStr)] string Name);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(6)]
        void Disconnect();
    }

    [TypeIdentifier("512e1945-a3f6-4a6f-bd1c-753e02972a66", "SageDataObject320.InvoiceType")]
    public enum InvoiceType
    {
        /// <summary>
        /// Members take default values in declared order, from sdoProductInvoice = 0 to
        /// sopCreditNote = 14. Reordering or inserting members would change the numbers passed to
        /// the library.
        /// </summary>
        sdoProductInvoice, sdoSopInvoice, sdoServiceInvoice, sdoProductCredit, sdoServiceCredit, sdoProductProforma, sdoProductQuotation, sdoServiceProforma, sdoServiceQuotation, sdoSopQuote, sdoPopQuote, sdoSopProforma, sdoPopProforma, sopInvoice, sopCreditNote
    }
}
