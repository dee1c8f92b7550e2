/*
 * Narrows the coplanar connector to curve pairs whose base lines are parallel.
 */
#region Namespaces

using Autodesk.Revit.DB;

using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Extensions;

#endregion

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// Represents a connector between paralleled mep curves.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class ParalleledMEPCurveConnector<T> : CoplanarMEPCurveConnector<T> where T : MEPCurve
    {
        #region Methods

        /// <summary>
        /// Runs the coplanar checks first and tests whether the two base lines are parallel only
        /// when those checks pass.
        /// </summary>
        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return base.CanConnect(context) && context.Line1.IsParalleledWith(context.Line2);
        }

        #endregion
    }
}
