/*
 * Wraps Revit's interactive selection of one element by click, several by rectangle, or
 * linked-model elements by a dragged box. Click and rectangle picking each pair an outer overload
 * with an inner one. The outer overload records each pre-selected element with its GetOverrides
 * value, highlights the elements, and later passes the recorded values back to SetOverrides. It
 * hands both steps to the inner overload, which runs one before the pick and the other in a
 * finally block. Escape surfaces as SelectionCancelledException. Link picking maps the dragged box
 * into the link's coordinates and collects link elements inside it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.Plugin.Commands.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    public static class RevitSelectionUtils
    {
        /// <summary>
        /// 从当前视图中选择一个元素
        /// </summary>
        /// <param name="uiDocument">文档</param>
        /// <param name="selectionFilter">元素选择过滤器</param>
        /// <param name="statusPrompt">状态栏提示文本</param>
        /// <param name="preSelectedElements">预选中的元素</param>
        /// <param name="customHighlightProvider">高亮元素的外观, 为null时采用默认的高亮方式</param>
        /// <returns >被选中的元素</returns>
        public static Element PickElementByClick(UIDocument uiDocument, ISelectionFilter selectionFilter, string statusPrompt,
            IList<Element> preSelectedElements, Func<Element, OverrideGraphicSettings> customHighlightProvider = null)
        {
            if (uiDocument == null)
            {
                return null;
            }

            var document = uiDocument.Document;
            Element pickedElement;

            // The values are captured before preSelect changes anything, so posSelect can hand
            // back the values from before the highlight. With a null list nothing is captured and
            // posSelect does nothing.
            var preSelectedElementsInfos =
                preSelectedElements?.Select(e => new Tuple<Element, OverrideGraphicSettings>(e, e.GetOverrides())).ToList();
            // This flag is set only after every element got its override and the view was
            // refreshed. Any exception in that block is swallowed and leaves it false. The cancel
            // handler reads it to report whether highlighting was applied.
            var isHighlighted = false;
            try
            {
                pickedElement = PickElementByClick(uiDocument, selectionFilter, statusPrompt,
                    preSelect: () =>
                    {
                        if (preSelectedElements?.Any() == true)
                        {
                            document.Transaction(() => //绘制模型时不能手动开启事务
                            {
                                try
                                {
                                    // The default look is blue (RGB 0, 0, 255) with 50 percent
                                    // surface transparency, the solid fill pattern on both surface
                                    // layers, and blue projection lines.
                                    var highlightColor = new Color(0, 0, 255);
                                    var highlightFillPatternId = document.GetSolidFillPatternId();
                                    preSelectedElements.ToList().ForEach(element =>
                                    {
                                        // A provider result wins; when there is no provider or it
                                        // returns null, the element's overrides in the active view
                                        // are fetched and changed. If there is no active view, the
                                        // ?. chain gives null, and that null is what SetOverrides
                                        // receives.
                                        var overrideGraphicSettings =
                                            customHighlightProvider?.Invoke(element) ??
                                            document.ActiveView?.GetElementOverrides(element.Id)
                                                .SetSurfaceTransparency(50)
                                                .SetFillColor(highlightColor)
                                                .SetFillPatternId(highlightFillPatternId)
                                                .SetProjectionLineColor(highlightColor);
                                        element.SetOverrides(overrideGraphicSettings);
                                    });
                                    uiDocument.RefreshActiveView();
                                    isHighlighted = true;
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }, new TransactionOptions("highlight preSelectedElements", null));
                        }
                    },
                    posSelect: () =>
                    {
                        if (preSelectedElementsInfos?.Any() == true)
                        {
                            document.Transaction(() => //绘制模型时不能手动开启事务
                            {
                                try
                                {
                                    // Restores every recorded element, including any whose
                                    // highlighting failed partway, because the list was captured
                                    // before preSelect ran.
                                    preSelectedElementsInfos.ForEach(info =>
                                        info.Item1.SetOverrides(info.Item2));
                                    uiDocument.RefreshActiveView();
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }, new TransactionOptions("restore appearance of preSelectedElements", null));
                        }
                    });
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e) // ESC退出Revit选择进程
            {
                // By the time this runs, the inner overload's finally block has already called
                // posSelect, so recorded overrides are handed back before the caller sees the
                // cancellation. Only Revit's cancellation exception is translated; any other
                // exception from picking propagates unchanged.
                throw new SelectionCancelledException(e) {HasHighlightElements = isHighlighted}; // OperationCanceledException只能通过property标记状态
            }

            return pickedElement;            
        }

        /// <summary>
        /// 在操作前和操作后分别执行某个方法
        /// </summary>
        public static Element PickElementByClick(UIDocument uiDocument, ISelectionFilter selectionFilter,
            string statusPrompt, Action preSelect, Action posSelect)
        {
            if (uiDocument == null)
            {
                return null;
            }

            // preSelect runs outside the try, so if it throws, no pick happens and posSelect is
            // not called.
            preSelect?.Invoke();
            Element pickedElement;
            try
            {
                var document = uiDocument.Document;
                var selection = uiDocument.Selection;
                var selectionFilterNotNull = selectionFilter != null;
                var statusPromptNotNull = !string.IsNullOrWhiteSpace(statusPrompt);
                // Chooses the PickObject overload that matches which of filter and prompt are
                // supplied; a blank or whitespace prompt counts as absent. The returned Reference
                // is turned into an element of the host document by GetElement.
                if (selectionFilterNotNull && statusPromptNotNull)
                {
                    pickedElement = document.GetElement(selection.PickObject(ObjectType.Element, selectionFilter, statusPrompt));
                }
                else if (selectionFilterNotNull)
                {
                    pickedElement = document.GetElement(selection.PickObject(ObjectType.Element, selectionFilter));
                }
                else if (statusPromptNotNull)
                {
                    pickedElement = document.GetElement(selection.PickObject(ObjectType.Element, statusPrompt));
                }
                else
                {
                    pickedElement = document.GetElement(selection.PickObject(ObjectType.Element));
                }
            }
            finally
            {
                // The finally block runs posSelect after a successful pick, an Escape cancellation
                // or any other failure, and any exception still propagates afterwards.
                posSelect?.Invoke();
            }

            return pickedElement;
        }

        /// <summary>
        /// 从当前视图中选择多个元素
        /// </summary>
        /// <param name="uiDocument">文档</param>
        /// <param name="selectionFilter">元素选择过滤器</param>
        /// <param name="statusPrompt">状态栏提示文本</param>
        /// <param name="preSelectedElements">预选中的元素</param>
        /// <param name="customHighlightProvider">高亮元素的外观, 为null时采用默认的高亮方式</param>
        /// <returns>被选中的元素</returns>
        public static IList<Element> PickElementsByRectangle(UIDocument uiDocument,
            ISelectionFilter selectionFilter = null, string statusPrompt = null, IList<Element> preSelectedElements = null,
            Func<Element, OverrideGraphicSettings> customHighlightProvider = null)
        {
            if (uiDocument == null)
            {
                return null;
            }

            var document = uiDocument.Document;
            IList<Element> pickedElements;

            var preSelectedElementsInfos =
                preSelectedElements?.Select(e => new Tuple<Element, OverrideGraphicSettings>(e, e.GetOverrides())).ToList();
            var isHighlighted = false;
            try
            {
                // Uses the same highlight, record and restore callbacks as the single-click
                // version; only the inner picking call differs.
                pickedElements = PickElementsByRectangle(uiDocument, selectionFilter, statusPrompt,
                    preSelect: () =>
                    {
                        if (preSelectedElements?.Any() == true)
                        {
                            document.Transaction(() => //绘制模型时不能手动开启事务
                            {
                                try
                                {
                                    var highlightColor = new Color(0, 0, 255);
                                    var highlightFillPatternId = document.GetSolidFillPatternId();
                                    preSelectedElements.ToList().ForEach(element =>
                                    {
                                        var overrideGraphicSettings =
                                            customHighlightProvider?.Invoke(element) ??
                                            document.ActiveView?.GetElementOverrides(element.Id)
                                                .SetSurfaceTransparency(50)
                                                .SetFillColor(highlightColor)
                                                .SetFillPatternId(highlightFillPatternId)
                                                .SetProjectionLineColor(highlightColor);
                                        element.SetOverrides(overrideGraphicSettings);
                                    });
                                    uiDocument.RefreshActiveView();
                                    isHighlighted = true;
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }, new TransactionOptions("highlight preSelectedElements", null));
                        }
                    },
                    posSelect: () =>
                    {
                        if (preSelectedElementsInfos?.Any() == true)
                        {
                            document.Transaction(() => //绘制模型时不能手动开启事务
                            {
                                try
                                {
                                    preSelectedElementsInfos.ForEach(info =>
                                        info.Item1.SetOverrides(info.Item2));
                                    uiDocument.RefreshActiveView();
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }, new TransactionOptions("restore appearance of preSelectedElements", null));
                        }
                    });
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e) // ESC退出Revit选择进程
            {
                // Here too, posSelect has already run by the time the exception is rethrown, and
                // only Revit's cancellation is converted.
                throw new SelectionCancelledException(e) { HasHighlightElements = isHighlighted }; // OperationCanceledException只能通过property标记状态
            }

            return pickedElements;
        }

        /// <summary>
        /// 在操作前和操作后分别执行某个方法
        /// </summary>
        public static IList<Element> PickElementsByRectangle(UIDocument uiDocument,
            ISelectionFilter selectionFilter, string statusPrompt, Action preSelect, Action posSelect)
        {
            if (uiDocument == null)
            {
                return null;
            }

            preSelect?.Invoke();
            IList<Element> pickedElements;
            try
            {
                var selection = uiDocument.Selection;
                var selectionFilterNotNull = selectionFilter != null;
                var statusPromptNotNull = !string.IsNullOrWhiteSpace(statusPrompt);
                // Overload selection follows the same rules as the click version, but Revit
                // returns elements directly, so no GetElement lookup is needed.
                if (selectionFilterNotNull && statusPromptNotNull)
                {
                    pickedElements = selection.PickElementsByRectangle(selectionFilter, statusPrompt);
                }
                else if (selectionFilterNotNull)
                {
                    pickedElements = selection.PickElementsByRectangle(selectionFilter);
                }
                else if (statusPromptNotNull)
                {
                    pickedElements = selection.PickElementsByRectangle(statusPrompt);
                }
                else
                {
                    pickedElements = selection.PickElementsByRectangle();
                }
            }
            finally
            {
                posSelect?.Invoke();
            }

            return pickedElements;
        }

        /// <summary>
        /// 从当前视图中选择一个链接模型里的元素
        /// </summary>
        /// <param name="uiDocument">文档</param>
        /// <param name="revitLinkInstance">当前文档中的revit链接</param>
        /// <param name="selectionFilter">元素选择过滤器</param>
        /// <param name="statusPrompt">状态栏提示文本</param>
        /// <returns>被选中的元素</returns>
        public static IList<Element> PickElementsWithinLinkInstance(UIDocument uiDocument,
            RevitLinkInstance revitLinkInstance, ISelectionFilter selectionFilter = null, string statusPrompt = null)
        {
            // The list is created first so that every early exit and every swallowed error returns
            // this list instead of null.
            var pickedElements = new List<Element>();
            if (uiDocument == null || revitLinkInstance == null)
            {
                return pickedElements;
            }

            try
            {
                var pickedBox = string.IsNullOrWhiteSpace(statusPrompt)
                    ? uiDocument.Selection.PickBox(PickBoxStyle.Enclosing)
                    : uiDocument.Selection.PickBox(PickBoxStyle.Enclosing, statusPrompt);
                // A box whose two corners coincide covers no area, so nothing is collected.
                if (pickedBox == null || pickedBox.Min.IsAlmostEqualTo(pickedBox.Max))
                {
                    return pickedElements;
                }

                var displayOutline =
                    GetBoundingBoxFromPickedBox(pickedBox, uiDocument.ActiveView);
                // If the helper returns null, this check throws, and the general catch below then
                // returns the empty list.
                if (displayOutline.IsEmpty)
                {
                    return pickedElements;
                }

                // The inverse of the link's total transform maps the view-space outline into the
                // linked model's coordinates.
                // Every corner is mapped, and the outline runs from the smallest to the largest
                // mapped coordinate on each axis, so a turned link does not invert it.
                var transform = revitLinkInstance.GetTotalTransform().Inverse;
                var (min, max) = (displayOutline.MinimumPoint, displayOutline.MaximumPoint);
                // Builds all eight corners from the two X, Y and Z choices. For example, with an
                // inverse transform that maps (x, y) to (−y, x), the outline (0,0,0)–(10,20,5)
                // maps to corners whose X ranges from −20 to 0 and Y from 0 to 10. Mapping only
                // min and max would give min X 0 and max X −20.
                var corners = (from x in new[] { min.X, max.X } from y in new[] { min.Y, max.Y } from z in new[] { min.Z, max.Z }
                               select transform.OfPoint(new XYZ(x, y, z))).ToList();
                var originalOutline =
                    new Outline(new XYZ(corners.Min(p => p.X), corners.Min(p => p.Y), corners.Min(p => p.Z)),
                        new XYZ(corners.Max(p => p.X), corners.Max(p => p.Y), corners.Max(p => p.Z))); //PickBox返回的BoundingBoxXYZ始终是按当前视图的方向设置的, 并非按照Enclosing的"必须完全处于PickPoint框内"的规定
                // BoundingBoxIsInsideFilter keeps link-document elements whose bounding box lies
                // wholly inside the mapped outline. The selection filter is applied afterwards,
                // and a null filter accepts everything. Callers get elements of the linked
                // document, not of the host.
                pickedElements.AddRange(new FilteredElementCollector(revitLinkInstance.GetLinkDocument()).WherePasses(new BoundingBoxIsInsideFilter(originalOutline))
                    .Where(element => selectionFilter?.AllowElement(element) ?? true));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e) // ESC退出Revit选择进程
            {
                // This path highlights nothing, so HasHighlightElements stays false; every other
                // exception is swallowed and the method returns whatever the list holds.
                throw new SelectionCancelledException(e);
            }
            catch (Exception)
            {
                // ignored
            }

            return pickedElements;
        }

        /// <summary>
        /// 从PickedBox构建视图方向的BoundingBoxXYZ(此方法将随着未来Revit API的更新可能无法继续使用)
        /// </summary>
        /// <param name="pickedBox">PickedBox对象</param>
        /// <param name="view">当前视图</param>
        /// <param name="depth">视图方向的深度</param>
        /// <returns>视图方向框边界矩形</returns>
        private static Outline GetBoundingBoxFromPickedBox(PickedBox pickedBox, View view, double depth = 2000)
        {
            if (pickedBox == null || view == null)
            {
                return null;
            }

            try
            {
                var viewDirection = view.ViewDirection;
                var min = pickedBox.Min; //PickBox返回的BoundingBoxXYZ始终是按当前视图的方向设置的, 并非按照Enclosing的"必须完全处于PickPoint框内"的规定
                var max = pickedBox.Max;
                // If the box diagonal points more than 90 degrees away from the view direction,
                // min and max are swapped. After that, max is the corner further along the view
                // direction, which the extension below relies on.
                if ((pickedBox.Max - pickedBox.Min).AngleTo(viewDirection) >
                    Math.PI / 2)
                {
                    var temp = min;
                    min = max;
                    max = temp;
                }

                // With the default depth of 2000, min moves back 1000 units and max moves forward
                // 4000 units along the view direction. The box therefore gains 5000 units of
                // thickness on top of its own extent.
                min = min.Subtract(viewDirection * depth / 2);
                max = max.Add(viewDirection * depth * 2); //选择框向视线方向存在一定深度

                // Rebuilding each axis separately puts the smaller coordinate in the minimum, as
                // Outline expects; for example, corners (5,0,0) and (1,3,0) become (1,0,0) and
                // (5,3,0).
                var displayBoxMin =
                    new XYZ(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
                var displayBoxMax =
                    new XYZ(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
                var diff = displayBoxMax - displayBoxMin;
                // The test catches a zero diagonal or one lying along a single world axis, meaning
                // the box is flat in at least two axes. A box flat in only one axis passes
                // unchanged.
                if (diff.IsZeroLength() || diff.IsParalleledWith(XYZ.BasisX) || diff.IsParalleledWith(XYZ.BasisY) ||
                    diff.IsParalleledWith(XYZ.BasisZ)) //选择区域是二维平面时需要生成三维Outline, 否则无法选中与Outline重叠的element
                {
                    var epsilon = DoubleExtensions.MillimeterToInternal(2);
                    // Only the minimum moves, by the MillimeterToInternal(2) value on each axis,
                    // so the outline grows in one direction only.
                    displayBoxMin = displayBoxMin.Subtract(new XYZ(1, 1, 1) * epsilon);
                }

                return new Outline(displayBoxMin, displayBoxMax);
            }
            catch (Exception)
            {
                // ignored
            }

            // Null here means the outline could not be built; the link picker relies on its catch
            // to handle that.
            return null;
        }

        private static Solid GetSolidFromPickedBox(PickedBox pickedBox, View view, double depth = 2000)
        {
            if (pickedBox == null || view == null)
            {
                return null;
            }

            try
            {
                var viewDirection = view.ViewDirection;
                //PickBox返回的BoundingBoxXYZ始终是按当前视图的方向设置的, 并非按照Enclosing的"必须完全处于PickPoint框内"的规定
                (pickedBox.Max - pickedBox.Min).AngleTo(viewDirection);
                return null;
            }
            catch (Exception)
            {
                // ignored
            }

            return null;
        }
    }
}
