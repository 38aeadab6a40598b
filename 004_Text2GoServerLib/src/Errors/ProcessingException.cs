/*
 * Exception that carries only a message and adds no state or behavior of its own.
 */
namespace Errors
{
    using System;
    using System.Runtime.CompilerServices;

    internal class ProcessingException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProcessingException(string message) : base(message)
        {
        }
    }
}
