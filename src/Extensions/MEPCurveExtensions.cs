/*
 * Extension methods for Revit MEPCurve elements: copying, breaking a straight curve at a point,
 * connecting two curves of the same runtime type, searching connected curves, and reading geometry
 * and size values such as end points, connectors, slope, width, height, cross-section area and
 * insulation. Methods that edit the document take a transaction flag; when it is true they call
 * themselves again with false inside Document.Transaction, so the editing body always runs in a
 * single code path. BreakAt builds on Copy, SetBaseLine and the connector helpers. Connecting goes
 * through an IMEPCurveConnector resolved from SimpleContainer, which the static constructor
 * registers before any member of the class is first used. The connected-curve search shares one
 * context object across a recursive walk through connectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Braletor.Galrovio.Revit.Connectors;
using Braletor.Galrovio.Revit.ConnectParts;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Interfaces;
using Braletor.Galrovio.Revit.Internal;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Tools.IoC;
using Braletor.Galrovio.Tools.IoC.Extensions;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class MEPCurveExtensions
    {
        /// <summary>
        /// Runs once, before the first use of any member of this class, so CanConnect and Connect
        /// can resolve IMEPCurveConnector from the container. The part provider is registered here
        /// as well but is not read elsewhere in this class.
        /// </summary>
        static MEPCurveExtensions()
        {
            SimpleContainer.Container.Singleton<IMEPCurveConnector, ConnectorFactory>();
            SimpleContainer.Container.Singleton<IMEPCurveConnectPartProvider, ConnectPartProvider>();
        }

        #region 复制

        /// <summary>
        /// 复制管线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="transaction">是否使用事务</param>
        /// <returns></returns>
        public static T Copy<T>(this T curve, bool transaction = false) where T : MEPCurve
        {
            // Copying with a zero translation places the copy on top of the source element.
            return curve.CopyTo<T>(XYZ.Zero, transaction);
        }

        /// <summary>
        /// 平移复制管线到另一坐标处
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="translation">平移</param>
        /// <param name="transaction">是否使用事务</param>
        /// <returns></returns>
        public static T CopyTo<T>(this T curve, XYZ translation, bool transaction = false) where T : MEPCurve
        {
            if (transaction)
            {
                // The inner call passes false, so the recursion stops after one level and the copy
                // runs inside the named transaction.
                return curve.Document.Transaction(() => curve.CopyTo<T>(translation, false), new TransactionOptions("复制"));
            }

            // A null translation is treated as zero, so CopyTo(null) acts like Copy.
            translation = translation ?? XYZ.Zero;
            // CopyElement returns the ids of the new elements; only the first one is taken and
            // turned into T for the same document.
            return ElementTransformUtils.CopyElement(curve.Document, curve.Id, translation).ElementAt(0).ToElement<T>(curve.Document);
        }

        #endregion

        /// <summary>
        /// 获取管线的基线
        /// </summary>
        /// <param name="mep"></param>
        /// <returns></returns>
        public static TCurve GetBaseCurve<TCurve>(this MEPCurve mep) where TCurve : Curve => mep?.GetBaseCurve() as TCurve;

        /// <summary>
        /// 获取管线的基线
        /// </summary>
        /// <param name="mep"></param>
        /// <returns></returns>
        public static Curve GetBaseCurve(this MEPCurve mep) => (mep?.Location as LocationCurve)?.Curve;

        #region 连接图

        /// <summary>
        /// 获取连接图
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static MEPCurveGraphNode<T> GetConnectedCurveGraph<T>(this T curve, SearchConnectedMEPCurveOptions<T> options = null) where T : MEPCurve
        {
            // The options are optional; null is replaced with a default instance so the recursive
            // search always has options to read.
            options = options ?? new SearchConnectedMEPCurveOptions<T>();
            var context = new SearchConnectedMEPCurveContext<T>(curve);
            // The recursive walk fills the context; its root node then holds the graph that grew
            // from this curve.
            curve.GetConnectedCurves(options, context);
            return context.RootNode;
        }

        /// <summary>
        /// 获取包含指定点的管线的所有连接图
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static MEPCurveGraphNode<T> GetConnectedCurveGraph<T>(this T curve, XYZ point, SearchConnectedMEPCurveOptions<T> options = null) where T : MEPCurve => curve.GetConnectorNearestToPoint(point).GetCoupledConnector().GetConnectedCurveGraph(curve, options);

        #endregion

        /// <summary>
        /// 获取所有连通空间内的管线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IEnumerable<T> GetConnectedCurves<T>(this T curve, SearchConnectedMEPCurveOptions<T> options = null) where T : MEPCurve
        {
            // Uses the same setup as the graph overload, but returns the curves collected in the
            // context's History rather than the graph.
            options = options ?? new SearchConnectedMEPCurveOptions<T>();
            var context = new SearchConnectedMEPCurveContext<T>(curve);
            curve.GetConnectedCurves(options, context);
            return context.History.Values;
        }

        /// <summary>
        /// 从一端开始获取连通空间内的管线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static IEnumerable<T> GetConnectedCurves<T>(this T curve, XYZ point, SearchConnectedMEPCurveOptions<T> options = null) where T : MEPCurve
        {
            // Starts from the end of the curve nearest the point and moves across to the connector
            // it is coupled with, so the search runs only into what is attached at that end.
            var connector = curve.GetConnectorNearestToPoint(point).GetCoupledConnector();
            if (connector == null)
            {
                // Returns null rather than an empty sequence when nothing is attached at that end,
                // so callers must check for null.
                return null;
            }

            // ToList runs the search now instead of leaving it deferred for the caller.
            return connector.GetConnectedCurves<T>(curve, options).ToList();
        }

        #region 打断

        /// <summary>
        /// 以参考点为中心，打断管线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <param name="options"></param>
        /// <param name="transaction">是否使用事务</param>
        /// <returns></returns>
        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.ArgumentsInconsistentException),
            ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage,
            ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        public static BrokenMEPCurves<T> BreakAt<T>(this T curve, XYZ point, BreakMEPCurveOptions options, bool transaction = false) where T : MEPCurve
        {
            try
            {
                // Only a Line base curve can be split here; arcs and other curve types stop at
                // this point.
                if (!(curve.GetBaseCurve() is Line line))
                {
                    throw new NotSupportedException("Breaking nonlinear MEPCurve is currently not supported");
                }

                // A point off the line is projected onto it. If the projection also falls inside
                // the line, the projected point is used; otherwise an ArgumentException is thrown.
                if (!line.ContainsPoint(point, true, true))
                {
                    var nearestPoint = line.Project(point)?.XYZPoint;
                    if (nearestPoint != null && line.ContainsPoint(nearestPoint, true, true))
                    {
                        point = nearestPoint;
                    }
                    else
                    {
                        throw new ArgumentException("The reference point is not within the MEPCurve's baseline.");
                    }
                }

                // After the swap below, endPoint1 is the end nearer options.DirectionPoint. The
                // original element keeps that side and the copy takes the endPoint2 side.
                var endPoint1 = line.GetEndPoint(0);
                var endPoint2 = line.GetEndPoint(1);
                var directionPoint = options.DirectionPoint;

                // With no DirectionPoint the ends keep the order of the base line.
                if (directionPoint != null && directionPoint.DistanceTo(endPoint1) > directionPoint.DistanceTo(endPoint2))
                {
                    var t = endPoint1;
                    endPoint1 = endPoint2;
                    endPoint2 = t;
                }

                var endPoints = new List<XYZ> { endPoint1, endPoint2 };

                // SpaceReserved is split evenly on both sides of the point. For example, a line
                // from (0,0,0) to (10,0,0) with point (4,0,0) and SpaceReserved 2 gives half 1,
                // breakPoint1 (3,0,0) and breakPoint2 (5,0,0).
                var half = options.SpaceReserved / 2;

                // breakPoint1 lies toward endPoint1 and breakPoint2 toward endPoint2, so each
                // piece keeps its own end.
                var breakPoint1 = point + (endPoint1 - endPoint2).Normalize() * half;
                var breakPoint2 = point + (endPoint2 - endPoint1).Normalize() * half;

                // The reserved gap has to fit inside the line. In the example above, a point at
                // (0.5,0,0) would put breakPoint1 at (-0.5,0,0), off the line, and throw.
                if (new List<XYZ> { breakPoint1, breakPoint2 }.Any(b => !line.ContainsPoint(b, true, true)))
                {
                    throw new Exception(ExceptionMessages.ReservedSpaceOutOfCurveExceptionMessage);
                }

                // 两个断点重合
                if (breakPoint1.IsAlmostEqualTo(endPoint1) && breakPoint2.IsAlmostEqualTo(endPoint2) ||
                    breakPoint1.IsAlmostEqualTo(endPoint2) && breakPoint2.IsAlmostEqualTo(endPoint1))
                {
                    // Both break points fall on the ends, so the gap covers the whole curve and no
                    // piece would remain.
                    throw new BreakBetweenTwoEndPointsException("Two break points are at each end of the curve.");
                }

                // 断点在管线端点
                if (endPoints.Any(e => e.IsAlmostEqualTo(breakPoint1)) && line.ContainsPoint(breakPoint2, true, false) ||
                    endPoints.Any(e => e.IsAlmostEqualTo(breakPoint2)) && line.ContainsPoint(breakPoint1, true, false))
                {
                    // One break point falls on an end while the other is inside, so one of the two
                    // pieces would have zero length.
                    throw new BreakFromOneEndPointException("One break point is at the end of the curve.");
                }

                // The transaction branch comes after all checks, so invalid input throws before
                // any transaction is opened; the inner call runs the checks again with the already
                // adjusted point.
                if (transaction)
                {
                    return curve.Document.Transaction(() => curve.BreakAt(point, options), new TransactionOptions("打断"));
                }

                // This is the connector at the endPoint2 end. Whatever is attached there is
                // detached before the original is shortened and is reattached to the copy
                // afterwards, so the neighbour at that end ends up connected to the piece that
                // still reaches endPoint2.
                var connector = curve.GetConnectorNearestToPoint(endPoint2);

                var otherConnector = connector.GetCoupledConnector();
                otherConnector?.DisconnectFrom(connector);

                // The copy starts as an exact duplicate. Each element is then trimmed to its own
                // piece, so both keep the type and parameters of the source.
                var another = curve.Copy();
                // SetBaseLine keeps the current orientation of each element. In the example, the
                // original becomes 0 to 3 and the copy becomes 5 to 10 along x.
                curve.SetBaseLine(Line.CreateBound(endPoint1, breakPoint1));
                another.SetBaseLine(Line.CreateBound(breakPoint2, endPoint2));

                // Reconnects only when something was attached at endPoint2 before the break.
                otherConnector?.ConnectTo(another.GetConnectorNearestToPoint(endPoint2));

                return new BrokenMEPCurves<T>(curve, another);
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged and keep their stack trace.
                throw;
            }
        }

        #endregion

        #region 连接

        /// <summary>
        /// 创建当前实例和指定实例连接所需要的上下文对象
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="another"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        [TaskDialogTranslationExceptionHandler(typeof(ArgumentException),
            ExceptionMessages.CurvesTypeInconsistentException,
            ExceptionTranslations.CurvesTypeInconsistentExceptionTranslation)]
        private static MEPCurveConnectContext Create(MEPCurve curve, MEPCurve another, MEPCurveConnectOptions options)
        {
            try
            {
                // The check compares runtime types, not T, so a Pipe and a Duct passed through
                // MEPCurve-typed variables are still rejected.
                if (curve.GetType() != another.GetType())
                {
                    throw new ArgumentException(ExceptionMessages.CurvesTypeInconsistentException);
                }

                // The generic context is closed over the runtime type. For example, two Pipe
                // instances typed as MEPCurve still produce an MEPCurveConnectContext<Pipe>, built
                // from curve, another and options in that order.
                return Activator.CreateInstance(typeof(MEPCurveConnectContext<>).MakeGenericType(curve.GetType()), curve, another, options) as MEPCurveConnectContext;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 检测当前管线是否能和指定管线连接
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="another"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public static bool CanConnect<T>(this T curve, T another, MEPCurveConnectOptions options) where T : MEPCurve
        {
            // A type mismatch throws from Create rather than returning false.
            var context = Create(curve, another, options);
            // Returns false when no connector service can be resolved from the container.
            return SimpleContainer.Container.GetService<IMEPCurveConnector>()?.CanConnect(context) ?? false;
        }

        /// <summary>
        /// 连接当前管线和指定管线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="another"></param>
        /// <param name="options"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static void Connect<T>(this T curve, T another, MEPCurveConnectOptions options, bool transaction = false) where T : MEPCurve
        {
            if (transaction)
            {
                // Connects through a nested call with transaction false, so the work runs once
                // inside the named transaction.
                curve.Document.Transaction(() => curve.Connect(another, options), new TransactionOptions("连接管线"));
                return;
            }

            var context = Create(curve, another, options);
            // When no connector service is resolved, this does nothing and raises no error.
            SimpleContainer.Container.GetService<IMEPCurveConnector>()?.Connect(context);
        }

        #endregion

        #region 端点

        /// <summary>
        /// 获取管线基线的指定端点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static XYZ GetEndPoint<T>(this T curve, int index) where T : MEPCurve => curve.GetBaseCurve()?.GetEndPoint(index);

        /// <summary>
        /// 获取指定端点的连接件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Connector GetConnectorNearestToPoint<T>(this T curve, XYZ point) where T : MEPCurve => curve.GetPhysicalConnectors<T>().ToDictionary(connector => connector, connector => point.DistanceTo(connector.Origin)).Aggregate((selected, next) => selected.Value > next.Value ? next : selected).Key;

        /// <summary>
        /// 获取离指定点最远的连接件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Connector GetConnectorFarthestToPoint<T>(this T curve, XYZ point) where T : MEPCurve => curve.GetPhysicalConnectors<T>().ToDictionary(connector => connector, connector => point.DistanceTo(connector.Origin)).Aggregate((selected, next) => selected.Value < next.Value ? next : selected).Key;

        #endregion

        #region 连接件

        /// <summary>
        /// 获取所有连接件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static IEnumerable<Connector> GetConnectors<T>(this T curve) where T : MEPCurve => curve.ConnectorManager.Connectors.OfType<Connector>();

        /// <summary>
        /// 获取物理属性的连接件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static IEnumerable<Connector> GetPhysicalConnectors<T>(this T curve) where T : MEPCurve => curve.GetConnectors<T>().Where(c => c.IsPhysical());

        #endregion

        #region 长度

        /// <summary>
        /// 获取管线长度
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static double GetLength<T>(this T curve) where T : MEPCurve => curve.GetBaseCurve()?.Length ?? 0;

        #endregion

        #region 坡度

        /// <summary>
        /// 获取管线坡度
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="absolute"></param>
        /// <returns></returns>
        public static double GetSlope(this MEPCurve curve, bool absolute = false)
        {
            // 管线基线
            var baseCurve = curve.GetBaseCurve<Line>();

            // 管线端点
            var endPoint1 = baseCurve.GetEndPoint(0);
            // This method assumes a Line base curve; GetBaseCurve<Line> gives null for any other
            // curve type.
            var endPoint2 = baseCurve.GetEndPoint(1);

            // 管线坡度
            var slope = endPoint1.SlopeTo(endPoint2);

            // 是否返回绝对值
            return absolute ? Math.Abs(slope) : slope;
        }

        /// <summary>
        /// 是否与指定管线斜度相同
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="another"></param>
        /// <param name="absolute"></param>
        /// <returns></returns>
        public static bool IsSameSlopeWith(this MEPCurve curve, MEPCurve another, bool absolute = false)
        {
            // 管线基线
            if (!(curve?.GetBaseCurve<Line>() is Line baseCurve))
            {
                // Returns false when either element is missing or not straight, instead of
                // throwing.
                return false;
            }

            // 管线端点
            var endPoint1 = baseCurve.GetEndPoint(0);
            var endPoint2 = baseCurve.GetEndPoint(1);

            // 另一管线基线
            if (!(another?.GetBaseCurve<Line>() is Line baseCurveAnother))
            {
                return false;
            }

            // 另一管线端点
            var endPoint3 = baseCurveAnother.GetEndPoint(0);
            var endPoint4 = baseCurveAnother.GetEndPoint(1);

            // 按距离重新排序端点，方便计算坡度
            var headOfBaseline = endPoint3.Nearest(endPoint1, endPoint2);
            var tailOfBaseline = endPoint3.Farthest(endPoint1, endPoint2);
            var headOfBaselineAnother = endPoint1.Nearest(endPoint3, endPoint4);
            var tailOfBaselineAnother = endPoint1.Farthest(endPoint3, endPoint4);

            if (!absolute)
            {
                // Signed comparison: A's slope runs from its far end toward B, and B's slope runs
                // from its near end outward, so both follow one direction of travel.
                return headOfBaselineAnother.SlopeTo(tailOfBaselineAnother).IsEqualTo(tailOfBaseline.SlopeTo(headOfBaseline));
            }

            // With absolute set, slopes that differ only in sign count as the same.
            return Math.Abs(headOfBaselineAnother.SlopeTo(tailOfBaselineAnother)).IsEqualTo(Math.Abs(tailOfBaseline.SlopeTo(headOfBaseline)));
        }

        #endregion

        #region 宽度

        /// <summary>
        /// 获取管线宽度
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static double GetWidth(this MEPCurve curve)
        {
            // Pipe and Conduit report outer diameter. Any duct shape other than Round, including
            // Oval and Invalid, reports Width. Any other MEPCurve subtype, or null, gives 0.
            switch (curve)
            {
                case Pipe pipe:
                    return pipe.GetOuterDiameter();
                case FlexPipe flexPipe:
                    return flexPipe.Diameter;
                case Duct duct:
                    return duct.GetShape() != ConnectorProfileType.Round ? duct.Width : duct.Diameter;
                case FlexDuct flexDuct:
                    return flexDuct.GetShape() != ConnectorProfileType.Round ? flexDuct.Width : flexDuct.Diameter;
                case CableTray cableTray:
                    return cableTray.Width;
                case Conduit conduit:
                    return conduit.GetOuterDiameter();
            }

            return 0D;
        }

        #endregion

        #region 高度

        /// <summary>
        /// 获取管线高度
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static double GetHeight(this MEPCurve curve)
        {
            // Same mapping as GetWidth but reads Height for non-round ducts and cable trays, so
            // round sections report equal width and height.
            switch (curve)
            {
                case Pipe pipe:
                    return pipe.GetOuterDiameter();
                case FlexPipe flexPipe:
                    return flexPipe.Diameter;
                case Duct duct:
                    return duct.GetShape() != ConnectorProfileType.Round ? duct.Height : duct.Diameter;
                case FlexDuct flexDuct:
                    return flexDuct.GetShape() != ConnectorProfileType.Round ? flexDuct.Height : flexDuct.Diameter;
                case CableTray cableTray:
                    return cableTray.Height;
                case Conduit conduit:
                    return conduit.GetOuterDiameter();
            }

            return 0D;
        }

        #endregion

        #region 获取连接点

        /// <summary>
        /// 获取两条管线之间的连接点
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="another"></param>
        /// <returns></returns>
        public static XYZ GetJoint(this MEPCurve curve, MEPCurve another)
        {
            // Returns null unless both elements have straight base curves; the joint itself comes
            // from the GetJointWith extension.
            if (!(curve.GetBaseCurve() is Line line1) || !(another.GetBaseCurve() is Line line2))
            {
                return null;
            }

            return line1.GetJointWith(line2, false);
        }

        #endregion

        #region 横截面积

        /// <summary>
        /// 获取管线的横截面积
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static double GetCutArea(this MEPCurve curve)
        {
            // Pipe, FlexPipe and Conduit use Diameter, not the outer diameter used by GetWidth, so
            // the area is π·(d/2)²; for d = 2 it is about 3.1416.
            switch (curve)
            {
                case Pipe pipe:
                    return Math.Pow(pipe.Diameter / 2, 2) * Math.PI;
                case FlexPipe flexPipe:
                    return Math.Pow(flexPipe.Diameter / 2, 2) * Math.PI;
                case Duct duct:
                    var shape = duct.GetShape();
                    if (shape == ConnectorProfileType.Rectangular)
                    {
                        return duct.Width * duct.Height;
                    }

                    if (shape == ConnectorProfileType.Round)
                        return Math.PI * Math.Pow(duct.Diameter / 2, 2);

                    // An oval is taken as an ellipse with semi-axes Width/2 and Height/2; Width 2
                    // and Height 1 give π·1·0.5 ≈ 1.571.
                    if (shape == ConnectorProfileType.Oval)
                        return Math.PI * (duct.Width / 2) * (duct.Height / 2);
                    // A duct of any other shape leaves the switch and gets the 0 at the end.
                    break;
                case FlexDuct flexDuct:
                    // Any flex duct that is not round is taken as a rectangle, oval included.
                    return flexDuct.GetShape() != ConnectorProfileType.Round ? flexDuct.Width * flexDuct.Height : Math.PI * Math.Pow(flexDuct.Diameter / 2, 2);
                case CableTray cableTray:
                    return cableTray.Width * cableTray.Height;
                case Conduit conduit:
                    return Math.Pow(conduit.Diameter / 2, 2) * Math.PI;
            }

            return 0;
        }

        #endregion

        #region 截面类型

        /// <summary>
        /// 获取管线横截面类型
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static ConnectorProfileType GetShape(this MEPCurve curve)
        {
            // The shape comes from the first physical connector only; an element with no physical
            // connector reports Invalid.
            return curve.GetPhysicalConnectors().FirstOrDefault()?.Shape ?? ConnectorProfileType.Invalid;
        }

        #endregion

        #region 绝热层

        /// <summary>
        /// 获取绝热层厚度
        /// </summary>
        /// <param name="mepCurve"></param>
        /// <returns></returns>
        public static double GetInsulationThickness(this MEPCurve mepCurve)
        {
            // 允许为空
            if (mepCurve == null)
            {
                // A null element gives 0 instead of throwing.
                return 0;
            }

            // 不支持当前类型
            if (!(mepCurve is Pipe) && !(mepCurve is Duct))
            {
                // Only Pipe and Duct are read here. Flex curves, cable trays and conduits always
                // return 0.
                return 0;
            }

            // 获取绝热层参数
            if (mepCurve.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS) is Parameter p && p.StorageType == StorageType.Double && p.HasValue)
            {
                // The value is used only when the parameter exists, stores a double and has a
                // value; in every other case the result is 0.
                return p.AsDouble();
            }

            return 0;
        }

        #endregion

        #region 管线类型

        /// <summary>
        /// 获取管线类型的名称
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static string GetTypeName(this MEPCurve curve)
        {
            // Each known subtype maps to a fixed Chinese label, and any other MEPCurve gets the
            // generic label at the end.
            switch (curve)
            {
                case Duct _: return "风管";
                case Pipe _: return "水管";
                case CableTray _: return "桥架";
                case Conduit _: return "线管";
                case FlexDuct _: return "软风管";
                case FlexPipe _: return "软水管";
            }

            return "机电管线";
        }

        #endregion

        #region 转换为直线

        /// <summary>
        /// 当前机电管线是否是直线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static bool IsLinear(this MEPCurve curve, out Line line)
        {
            // The out parameter is set on both paths; it is null whenever the method returns
            // false.
            if (!(curve.GetBaseCurve() is Line l))
            {
                line = null;
                return false;
            }

            line = l;
            return true;
        }

        #endregion

        #region 偏移

        /// <summary>
        /// 偏移机电管线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="offsetVector"></param>
        public static void Offset(this MEPCurve curve, XYZ offsetVector)
        {
            // Both ends move by the same vector, so length and direction stay unchanged. The base
            // curve must be a Line, and the edit is made without its own transaction, so the
            // caller has to have one open.
            var baseLine = curve.GetBaseCurve<Line>();
            curve.SetBaseLine(Line.CreateBound(baseLine.GetEndPoint(0) + offsetVector, baseLine.GetEndPoint(1) + offsetVector));
        }

        #endregion

        #region 更改基线

        /// <summary>
        /// 设置管线的基线
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="curve"></param>
        /// <param name="baseLine"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public static T SetBaseLine<T>(this T curve, Line baseLine, bool transaction = false) where T : MEPCurve
        {
            if (transaction)
            {
                // Same transaction pattern as the other editing methods: the inner call with false
                // does the work.
                return curve.Document.Transaction(() => curve.SetBaseLine(baseLine, false), new TransactionOptions("设置基线"));
            }

            // Elements without a LocationCurve are left unchanged and returned as they are.
            if (curve.Location is LocationCurve locationCurve)
            {
                // The new line is reversed when it points more than 90° away from the current one,
                // so end 0 stays on the same side. For example, a curve from (0,0,0) to (10,0,0)
                // given the line (8,0,0)-(2,0,0) is set to (2,0,0)-(8,0,0).
                locationCurve.Curve = locationCurve.Curve.Direction().AngleTo(baseLine.Direction()) < Math.PI / 2
                    ? baseLine
                    : baseLine.CreateReversed();
            }

            // Returns the same instance so calls can be chained, as in BreakAt.
            return curve;
        }

        #endregion

        #region 连通性检测

        /// <summary>
        /// 获取当前管线的相连管线
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="options"></param>
        /// <param name="context"></param>
        /// <typeparam name="T"></typeparam>
        internal static void GetConnectedCurves<T>(this T curve, SearchConnectedMEPCurveOptions<T> options, SearchConnectedMEPCurveContext<T> context) where T : MEPCurve
        {
            // Only physical connectors that are coupled to something are followed. ToList fixes
            // that set before the recursion starts, so changes made during the walk do not affect
            // this loop.
            curve.GetConnectors<T>().Where(connector => connector.IsPhysical()).Select(connector => connector.GetCoupledConnector()).Where(connector => connector != null).ToList().ForEach(connector =>
            {
                // Route is a stack of the curves along the current path. A connector that leads
                // straight back to the element on top of the stack is skipped, so the walk does
                // not step back along the link it just came through.
                if (context.Route.Count > 0 && context.Route.Peek().Id == connector.Owner.Id)
                {
                    return;
                }

                // Each Push is matched by a Pop after the nested search, so when this call
                // returns, Route is the same as it was before.
                context.Route.Push(curve);
                connector.GetConnectedCurves(options, context);
                context.Route.Pop();
            });
        }

        #endregion
    }
}
