/*
 * Finds a pipe's outer diameter by trying sources in order: the built-in outer-diameter parameter,
 * then the size table of the pipe's segment, then the pipe's own Diameter as the fallback.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class PipeExtensions
    {
        public static double GetOuterDiameter(this Pipe pipe)
        {
            // A null pipe yields 0 rather than throwing.
            if (pipe == null)
            {
                return 0;
            }
            
            var innerDiameter = pipe.Diameter;
            try
            {
                var outerDiameterParameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
                
                // 该族存在外径参数
                if (outerDiameterParameter != null && outerDiameterParameter.HasValue &&
                    outerDiameterParameter.StorageType == StorageType.Double)
                {
                    return outerDiameterParameter.AsDouble();
                }

                // Looks the segment up by built-in parameter first, and by the parameter named 管段
                // (pipe segment) only when the built-in one is absent.
                var segmentParameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM) ?? pipe.GetParameter("管段");
                // 存在管段参数
                if (segmentParameter != null && segmentParameter.HasValue && segmentParameter.StorageType == StorageType.ElementId)
                {
                    var segmentId = segmentParameter.AsElementId();
                    if (segmentId != null && segmentId != ElementId.InvalidElementId)
                    {
                        if (pipe.Document?.GetElement(segmentId) is Segment segment)
                        {
                            // Takes the first segment size whose nominal diameter matches the
                            // pipe's Diameter; when no size matches, control falls through to
                            // return Diameter.
                            var size = segment.GetSizes()
                                ?.FirstOrDefault(s => s != null && s.NominalDiameter.IsEqualTo(innerDiameter));
                            if (size != null)
                            {
                                return size.OuterDiameter;
                            }
                        }
                    }
                }
                
                return innerDiameter;
            }
            catch (Exception)
            {
                // Any exception while reading parameters or sizes also yields Diameter, so a
                // non-null pipe always gets a number.
                return innerDiameter;
            }
        }
    }
}
