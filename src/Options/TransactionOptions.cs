/*
 * Names a transaction and holds an optional failures preprocessor; a name that is null, empty or
 * only whitespace turns EnableTransaction off.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Options
{
    public class TransactionOptions
    {
        public TransactionOptions(string transactionName, IFailuresPreprocessor preprocessor = null)
        {
            TransactionName = transactionName;
            FailuresPreprocessor = preprocessor;
        }

        public IFailuresPreprocessor FailuresPreprocessor { get; }

        public string TransactionName { get; }

        internal bool EnableTransaction => !string.IsNullOrWhiteSpace(TransactionName);
    }
}
