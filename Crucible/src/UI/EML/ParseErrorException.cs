/*
 * Declares a serializable exception type whose only constructors are parameterless or rebuild
 * state from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Crucible.UI.EML
{
    [Serializable]
    public class ParseErrorException : Exception
    {
        public ParseErrorException()
        {
        }

        public ParseErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
