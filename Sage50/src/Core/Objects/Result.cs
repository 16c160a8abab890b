/*
 * Implements IResult as a property bag with no logic; HasData is not derived from Data and must be
 * set separately.
 */
using System;

namespace Sage50.Core.Objects
{
    public class Result<T> : IResult<T>
    {
        public bool HasData { get; set; }
        public T Data { get; set; }
        public string OkMessage { get; set; }
        public string FailMessage { get; set; }
        public Exception Error { get; set; }
    }
}
