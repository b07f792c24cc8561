/*
 * Exception type for sequence errors; each public constructor chains into the message-and-inner
 * one, which replaces a null or empty message with the default text, and the protected constructor
 * restores instances during serialization.
 */
namespace MoreLinq
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SequenceException : Exception
    {
        const string defaultMessage = "Error in sequence.";

        public SequenceException() : this((string)null) {}

		public SequenceException(string message) : this(message, null) {}

		public SequenceException(string message, Exception innerException) :
			base(!string.IsNullOrEmpty(message)
				 ? message
				 : defaultMessage, innerException) {}

        protected SequenceException(SerializationInfo info, StreamingContext context) :
            base(info, context) { }
    }
}
