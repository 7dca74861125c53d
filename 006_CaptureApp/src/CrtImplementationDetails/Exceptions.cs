/*
 * Defines three internal serializable exception types: a general one, one for module load
 * failures, and a subclass of the latter that carries a second, nested exception beside the inner
 * one. That subclass writes the nested exception into serialization data under the key
 * "NestedException" and reads it back from there. Its ToString lays out both exceptions in marked
 * blocks.
 */
using System;
using System.Security;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Typical exception class. Take this and change it into whatever.
    /// </summary>
    [Serializable()] internal class Exception : System.Exception
    {
        protected Exception(SerializationInfo info, StreamingContext context) : base (info, context) {}
        public Exception(string message, System.Exception innerException) : base (message,innerException) {}
        public Exception(string message) : base(message) {}
    }

    /// <summary>
    /// Exception thrown when loading a .dll fails
    /// </summary>
    [Serializable()] internal class ModuleLoadException : System.Exception
	{
		/// <summary>
		/// Fixed message for a failure raised while an earlier module load failure was being
		/// handled.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base (info, context) {}
        public ModuleLoadException(string message, System.Exception innerException) : base (message, innerException) {}
        public ModuleLoadException(string message) : base(message) {}
	} // end of class

    [Serializable()]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private System.Exception m_NestedException;

		/// <summary>
		/// Placeholders: 0 is the exception type, 1 the message, 2 the inner exception text and 3
		/// the nested exception text.
		/// </summary>
		const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
        : base(info, context)
        {
            // Restores the nested exception that GetObjectData stored under the same key.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public System.Exception NestedException { get { return this.m_NestedException; } set { this.m_NestedException = value; } }

        public override string ToString()
        {
            // A missing inner or nested exception becomes an empty string, so the output still
            // contains both marker blocks.
            string innerStr = (InnerException != null) ? InnerException.ToString() : string.Empty;
            string nestedStr = (NestedException != null) ? NestedException.ToString() : string.Empty;
            
            return string.Format(formatString, this.GetType(), (Message != null) ? Message : string.Empty, (innerStr != null) ? innerStr : string.Empty, (nestedStr != null) ? nestedStr : string.Empty);
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key must match the one read in the serialization constructor, or the nested
            // exception is lost on deserialization.
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
        }
	} // end of class
}
