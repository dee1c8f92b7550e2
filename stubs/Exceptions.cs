// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        internal ApplicationException(string message) : base(message) { }
    }

    public class InvalidOperationException : ApplicationException
    {
        internal InvalidOperationException(string message) : base(message) { }
    }

    public class ArgumentException : ApplicationException
    {
        internal ArgumentException(string message) : base(message) { }
    }

    internal class ArgumentNullException : ArgumentException
    {
        internal ArgumentNullException(string message) : base(message) { }
    }

    public class ArgumentsInconsistentException : ArgumentException
    {
        internal ArgumentsInconsistentException(string message) : base(message) { }
    }

    /// <summary>The user cancelled a pick.</summary>
    public class OperationCanceledException : ApplicationException
    {
        internal OperationCanceledException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}

namespace UIFrameworkServices
{
    public static class RibbonControlService
    {
        /// <summary>The stand-in host has no ribbon to lay out again.</summary>
        public static void updateLayout()
        {
        }
    }
}
