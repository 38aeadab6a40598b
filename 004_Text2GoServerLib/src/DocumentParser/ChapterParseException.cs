/*
 * Thrown when a part of a book cannot be read or parsed; the loader records it and goes on with
 * the other parts.
 */
using System;

namespace DocumentParser
{
    class ChapterParseException : Exception
    {
        public ChapterParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
