/*
 * Wraps Revit's JoinGeometryUtils so a caller can record which elements are joined to an element
 * and in which direction, break those joins, and later rebuild them with the same cutting order.
 * Joined elements are split into those that cut the element and those it cuts, using
 * IsCuttingElementInJoin. The UnJoinGeometry overload with out parameters returns that split, and
 * the JoinGeometry overload with two lists consumes it through the pairwise overload. Joining,
 * unjoining and Regenerate change the document, so calls need an open transaction. Most methods
 * swallow exceptions, and out parameters stay null on failure.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    public static class JoinGeometryUtilsExtension
    {
        /// <summary>
        /// 获取已经连接在一起的模型图元
        /// </summary>
        public static void GetJoinedElements(this Element element, out IEnumerable<Element> cuttingElementsInJoin,
            out IEnumerable<Element> cutElementsInJoin)
        {
            // Both outputs start null, so a null element, a failure or a missing group leaves them
            // null rather than empty.
            cuttingElementsInJoin = null;
            cutElementsInJoin = null;

            try
            {
                if (element == null)
                {
                    return;
                }

                var document = element.Document;
                // 按是否为切割图元对已连接图元分组
                var groupList = JoinGeometryUtils.GetJoinedElements(document, element)
                    ?.Select(id => document.GetElement(id))
                    .GroupBy(joinedElement => JoinGeometryUtils.IsCuttingElementInJoin(document, joinedElement,
                        element))
                    .ToList();

                // For example, a column that cuts a beam and is cut by a slab gives the slab here
                // and the beam below.
                cuttingElementsInJoin = groupList?.FirstOrDefault(group => group.Key)?.AsEnumerable();
                cutElementsInJoin = groupList?.FirstOrDefault(group => !group.Key)?.AsEnumerable();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 连接实体图元
        /// </summary>
        /// <param name="checkIntersectionBefore">执行连接前先差集是否在相交</param>
        public static void JoinGeometry(this Element element,
            IEnumerable<Element> cuttingElementsInJoin,
            IEnumerable<Element> cutElementsInJoin,
            bool checkIntersectionBefore)
        {
            try
            {
                if (element == null)
                {
                    return;
                }

                // Each listed cutter is passed as the cutting side, so element ends up cut; nulls
                // and deleted elements are skipped.
                cuttingElementsInJoin?.Where(e => e != null && e.IsValidObject)
                    .ToList()
                    .ForEach(cuttingElement => { JoinGeometry(cuttingElement, element, checkIntersectionBefore); });

                // The roles are reversed here: element is the cutting side for each listed
                // element.
                cutElementsInJoin?.Where(e => e != null && e.IsValidObject)
                    .ToList()
                    .ForEach(cutElement => { JoinGeometry(element, cutElement, checkIntersectionBefore); });
            }
            catch (Exception)
            {
                // The pairwise overload absorbs its own exceptions, so this rethrow only carries
                // failures from enumerating the lists.
                throw;
            }
        }

        public static void JoinGeometry(this Element cuttingElement, Element cutElement, bool checkIntersectionBefore)
        {
            try
            {
                if (cuttingElement == null || cutElement == null)
                {
                    return;
                }

                if (!cuttingElement.IsValidObject || !cutElement.IsValidObject)
                {
                    return;
                }

                var document = cuttingElement.Document;

                // A join is made only for pairs not already joined, and with
                // checkIntersectionBefore a pair that does not intersect stays unjoined.
                if (!JoinGeometryUtils.AreElementsJoined(document, cuttingElement, cutElement))
                {
                    if (checkIntersectionBefore)
                    {
                        // 相交才进行连接
                        if (cuttingElement.IsIntersectedWith(cutElement))
                        {
                            JoinGeometryUtils.JoinGeometry(document, cuttingElement, cutElement);
                        }
                    }
                    else
                    {
                        JoinGeometryUtils.JoinGeometry(document, cuttingElement, cutElement);
                    }
                    // Regenerate runs before the order check so that the new join is visible to
                    // it, and it runs even when no join was made.
                    document.Regenerate();
                }

                // If cutElement turned out to be the cutter, the order is switched so that
                // cuttingElement cuts. This also corrects pairs that were already joined before
                // the call.
                if (JoinGeometryUtils.AreElementsJoined(document, cuttingElement, cutElement) &&
                    JoinGeometryUtils.IsCuttingElementInJoin(document, cutElement, cuttingElement))
                {
                    JoinGeometryUtils.SwitchJoinOrder(document, cutElement, cuttingElement);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 取消图元连接
        /// </summary>
        public static void UnJoinGeometry(this Element element)
        {
            try
            {
                if (element == null)
                {
                    return;
                }

                var document = element.Document;
                // 先获取已经连接的图元
                var joinedElements = JoinGeometryUtils.GetJoinedElements(document, element);
                // An element with no joins leaves the document unchanged.
                if (joinedElements == null)
                {
                    return;
                }

                joinedElements.Select(id => document.GetElement(id))
                    .ToList()
                    .ForEach(joinedElement =>
                    {
                        if (JoinGeometryUtils.IsCuttingElementInJoin(document, joinedElement, element))
                        {
                            JoinGeometryUtils.UnjoinGeometry(document, element, joinedElement);
                        }
                        else
                        {
                            JoinGeometryUtils.UnjoinGeometry(document, joinedElement, element);
                        }
                    });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 取消图元连接，并返回原先连接在一起的模型图元
        /// </summary>
        public static void UnJoinGeometry(this Element element, out IEnumerable<Element> cuttingElementsInJoin,
            out IEnumerable<Element> cutElementsInJoin)
        {
            cuttingElementsInJoin = null;
            cutElementsInJoin = null;
            try
            {
                if (element == null)
                {
                    return;
                }

                var document = element.Document;

                // Each pair is classified while its join still exists, and only then unjoined.
                var cuttingElementsInJoinList = new List<Element>();
                var cutElementsInJoinList = new List<Element>();

                JoinGeometryUtils.GetJoinedElements(document, element)
                    .Select(id => document.GetElement(id))
                    .ToList()
                    .ForEach(joinedElement =>
                    {
                        if (JoinGeometryUtils.IsCuttingElementInJoin(document, joinedElement, element))
                        {
                            cuttingElementsInJoinList.Add(joinedElement);
                            JoinGeometryUtils.UnjoinGeometry(document, element, joinedElement);
                        }
                        else
                        {
                            cutElementsInJoinList.Add(joinedElement);
                            JoinGeometryUtils.UnjoinGeometry(document, joinedElement, element);
                        }
                    });
                // The outputs are set only after the loop, so a failure midway leaves both null
                // even though some joins are already gone. With no joins, both are empty. Passing
                // them to JoinGeometry restores each join with its former direction.
                cuttingElementsInJoin = cuttingElementsInJoinList.AsEnumerable();
                cutElementsInJoin = cutElementsInJoinList.AsEnumerable();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 取消连接
        /// </summary>
        public static void UnJoinGeometry(this Element element, IEnumerable<Element> cuttingElementsInJoin,
            IEnumerable<Element> cutElementsInJoin)
        {
            try
            {
                if (element == null)
                {
                    return;
                }

                var document = element.Document;

                // A pair is unjoined only if it is still joined, so lists recorded earlier can be
                // replayed safely after other changes. Null lists are skipped.
                cuttingElementsInJoin?.ToList().ForEach(cuttingElement =>
                {
                    if (JoinGeometryUtils.AreElementsJoined(document, element, cuttingElement))
                    {
                        JoinGeometryUtils.UnjoinGeometry(document, element, cuttingElement);
                    }
                });
                // Same check for the elements this one cut, with the cut element passed first.
                cutElementsInJoin?.ToList().ForEach(cutElement =>
                {
                    if (JoinGeometryUtils.AreElementsJoined(document, cutElement, element))
                    {
                        JoinGeometryUtils.UnjoinGeometry(document, cutElement, element);
                    }
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
