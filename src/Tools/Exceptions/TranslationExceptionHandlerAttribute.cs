using System;

namespace Braletor.Galrovio.Tools.Exceptions
{
    /// <summary>
    /// Marks a method with the text shown in place of an exception of the given type and message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
    public class TranslationExceptionHandlerAttribute : Attribute
    {
        public TranslationExceptionHandlerAttribute(Type exceptionType, string message, string translation)
        {
            ExceptionType = exceptionType;
            Message = message;
            Translation = translation;
        }

        public Type ExceptionType { get; }

        public string Message { get; }

        public string Translation { get; }

        /// <summary>
        /// True when the exception is the one this attribute translates.
        /// </summary>
        public virtual bool Handle(Exception exception)
        {
            return ExceptionType.IsInstanceOfType(exception) && exception.Message == Message;
        }
    }
}
