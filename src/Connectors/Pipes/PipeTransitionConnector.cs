/*
 * Specializes the generic MEP curve transition connector for Revit pipes, adding no members of its
 * own.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Tools.Extensions;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class PipeTransitionConnector : MEPCurveTransitionConnector<Pipe>
    {
    }
}
