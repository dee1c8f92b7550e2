/*
 * Dispatches fitting requests to type-specific providers. The constructor instantiates each type
 * that GetConcreteSubTypesOf reports for IMEPCurveConnectPartProvider in the executing assembly.
 * Every request, and IsValid, asks the providers in list order and uses the first whose IsValid
 * accepts the options and the same curves; the call is then forwarded unchanged. When none
 * accepts, the fitting methods return null and IsValid returns false.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Interfaces;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Braletor.Galrovio.Revit.ConnectParts
{
    internal class ConnectPartProvider : IMEPCurveConnectPartProvider
    {
        #region Constructors

        public ConnectPartProvider()
        {
            var currentType = typeof(ConnectPartProvider);
            // The dispatcher itself is excluded because creating it here would run this
            // constructor again without end. Activator.CreateInstance needs a public parameterless
            // constructor on each remaining type and throws otherwise.
            Providers = Assembly.GetExecutingAssembly().GetConcreteSubTypesOf(typeof(IMEPCurveConnectPartProvider))
                .Where(type => type != currentType)
                .Select(Activator.CreateInstance)
                .Cast<IMEPCurveConnectPartProvider>()
                .ToList();
        }

        #endregion

        #region Properties

        private List<IMEPCurveConnectPartProvider> Providers { get; }

        #endregion

        #region Methods

        public FamilySymbol GetCross(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurve curve4, MEPCurveConnectOptions options)
        {
            // Each method passes exactly the curves of its fitting to GetProvider, so a tee is
            // matched on three curves and a cross on four. The null-conditional call turns a
            // missing provider into a null result instead of an exception.
            return GetProvider(options, curve1, curve2, curve3, curve4)?.GetCross(curve1, curve2, curve3, curve4, options);
        }

        public FamilySymbol GetElbow(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve1, curve2)?.GetElbow(curve1, curve2, options);
        }

        public FamilySymbol GetMultiShapeTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve1, curve2)?.GetMultiShapeTransition(curve1, curve2, options);
        }

        public FamilySymbol GetTap(MEPCurve curve, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve)?.GetTap(curve, options);
        }

        public FamilySymbol GetTee(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve1, curve2, curve3)?.GetTee(curve1, curve2, curve3, options);
        }

        public FamilySymbol GetTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve1, curve2)?.GetTransition(curve1, curve2, options);
        }

        public FamilySymbol GetUnion(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options)
        {
            return GetProvider(options, curve1, curve2, curve3)?.GetUnion(curve1, curve2, curve3, options);
        }

        public bool IsValid(MEPCurveConnectOptions options, params MEPCurve[] curves)
        {
            return GetProvider(options, curves) != null;
        }

        /// <summary>
        /// When several providers accept the same curves, the earliest in the list wins, so the
        /// result depends on the order in which the types were returned.
        /// </summary>
        private IMEPCurveConnectPartProvider GetProvider(MEPCurveConnectOptions options, params MEPCurve[] curves)
        {
            return Providers.FirstOrDefault(provider => provider.IsValid(options, curves));
        }

        #endregion
    }
}
