/*
 * Reads, writes and creates records on Sage Data Objects through late binding. Read and Write both
 * fetch the object's "Fields" property by reflection, cast it to the Fields collection and index
 * it by field name; Read returns the field's Value and Write assigns it. Add calls the object's
 * parameterless "Add" method the same way and returns whatever it produces. Any object passed in
 * must expose the member being called, or InvokeMember throws.
 */
using System;

namespace Sage50.Data.Helper
{
    public static class SDOHelper
    {
        public static void Write(Object oObject, String fname, Object value)
        {
            // Item takes its key as a ref object parameter, so the name must first be stored in an
            // object local before it can be passed.
            Object ofName = fname;
            ((SageDataObject320.Fields)oObject.GetType().InvokeMember(
                                "Fields",
                                System.Reflection.BindingFlags.GetProperty,
                                null,
                                oObject,
                                null)).Item(ref ofName).Value = value;
        }
        /// <summary>
        /// Returns the raw field value as dynamic; callers convert it with Convert.To*, a cast or an
        /// assignment, which converts at run time.
        /// </summary>
        public static dynamic Read(Object oObject, String fname)
        {
            Object ofName = fname; return
                        ((SageDataObject320.Fields)oObject.GetType().InvokeMember(
                                            "Fields",
                                            System.Reflection.BindingFlags.GetProperty,
                                            null,
                                            oObject,
                                            null)).Item(ref ofName).Value;
        }
        /// <summary>
        /// Returns the new object that the passed object's own Add method produces. Because no
        /// arguments are passed, this works only for an Add that takes none.
        /// </summary>
        public static Object Add(Object oObject)
        {
            return oObject.GetType().InvokeMember(
                                                "Add",
                                                System.Reflection.BindingFlags.InvokeMethod,
                                                null,
                                                oObject,
                                                null);
        }
    }
}
