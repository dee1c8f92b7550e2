/*
 * Specializes the MEP curve elbow connector for Revit pipes.
 */
using Autodesk.Revit.DB.Plumbing;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class PipeElbowConnector : MEPCurveElbowConnector<Pipe>
    {
        /// <summary>
        /// Both overrides pass the context straight to the base elbow logic without changing it.
        /// </summary>
        protected override void ObtuseElbowConnect(MEPCurveConnectContext<Pipe> context)
        {
            base.ObtuseElbowConnect(context);
        }

        protected override void RightElbowConnect(MEPCurveConnectContext<Pipe> context)
        {
            base.RightElbowConnect(context);
        }
    }
}
