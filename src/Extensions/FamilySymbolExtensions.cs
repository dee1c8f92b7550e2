/*
 * Makes sure a family type is active before it is used, activating it inside a transaction unless
 * the caller asks not to.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class FamilySymbolExtensions
    {
        public static FamilySymbol EnsureAvailability(this FamilySymbol familySymbol, bool transaction = true)
        {
            if (familySymbol.IsActive) return familySymbol;
            if (transaction)
                return familySymbol.Document.Transaction(() =>
                    {
                        familySymbol.Activate();
                        return familySymbol;
                    },
                    new TransactionOptions("Activate Family Symbol"));

            // Without a transaction of its own, Activate changes the model, so the caller must
            // already have a transaction open.
            familySymbol.Activate();
            return familySymbol;
        }
    }
}
