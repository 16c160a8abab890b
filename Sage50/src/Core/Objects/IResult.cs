/*
 * Describes a settable result: a typed payload, a has-data flag, success and failure messages and
 * an exception.
 */
using System;

namespace Sage50.Core.Objects
{
    public interface IResult<T>
    {              
        bool HasData { get; set; }
        // message properties
        string OkMessage { get; set; }
        string FailMessage { get; set; }
        Exception Error { get; set; }
        T Data { get; set; }
    }
}
