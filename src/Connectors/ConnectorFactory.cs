/*
 * Dispatches connect requests by finding every other concrete IMEPCurveConnector in its own
 * assembly and forwarding to the first one that accepts the context. The list is built once in the
 * constructor. CanConnect and Connect both go through GetConnector, so the earliest accepting
 * connector in that list always wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Interfaces;
using Braletor.Galrovio.Tools.Extensions;
using Braletor.Galrovio.Tools.Logger;

namespace Braletor.Galrovio.Revit.Connectors
{
    /// <summary>
    /// 连接件工厂
    /// </summary>
    internal class ConnectorFactory : LogObject,IMEPCurveConnector
    {
        public ConnectorFactory()
        {
            // Excluding its own type stops the constructor from creating another factory, whose
            // constructor would do the same again.
            var currentType = GetType();
            var interfaceType = typeof(IMEPCurveConnector);
            Connectors = Assembly.GetExecutingAssembly()
                .GetConcreteSubTypesOf(interfaceType).Where(type => type != currentType).Select(type =>
                {
                    try
                    {
                        // Types that lack a parameterless constructor, or throw while being built,
                        // are written to the console and dropped instead of aborting construction.
                        return Activator.CreateInstance(type) as IMEPCurveConnector;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        return null;
                    }
                }).Where(connector => connector != null).ToList();
        }

        private List<IMEPCurveConnector> Connectors { get; }

        public bool CanConnect(MEPCurveConnectContext context)
        {
            try
            {
                return GetConnector(context) != null;
            }
            catch (Exception e)
            {
                Error(e);
                return false;
            }
        }

        public void Connect(MEPCurveConnectContext context)
        {
            try
            {
                var connector = GetConnector(context);
                if (connector == null)
                {
                    // With no accepting connector, this exception is logged by the catch below and
                    // rethrown to the caller, whereas CanConnect swallows errors and returns
                    // false.
                    throw new NotImplementedException(ExceptionMessages.NotImplementationConnectionExceptionMessage);
                }

                connector.Connect(context);
            }
            catch (Exception e)
            {
                Error(e);
                throw;
            }
        }

        private IMEPCurveConnector GetConnector(MEPCurveConnectContext context) =>
            Connectors.FirstOrDefault(connector =>
            {
                // A connector whose CanConnect throws is logged and treated as declining, so the
                // search moves on to the next one.
                try
                {
                    return connector.CanConnect(context);
                }
                catch (Exception e)
                {
                    Error(e);
                    return false;
                }
            });
    }
}
