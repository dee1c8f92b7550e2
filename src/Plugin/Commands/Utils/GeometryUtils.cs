/*
 * Reads an element's geometry from Revit and sorts its planar faces by the direction of each face
 * normal along Z. GetElementFaces and GetElementSolids request geometry that carries references.
 * With no view they use fine detail, and with a view they use that view's settings.
 * GetElementPlanarFaces keeps only the planar faces, and the downward, upward and sideways helpers
 * filter those faces by the Z component of the normal. Each method returns null for a null
 * element.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Utils
{
    public static class GeometryUtils
    {
        /// <summary>
        /// 获取图元立方体的向下的面
        /// </summary>
        public static IEnumerable<PlanarFace> GetElementDownwardsPlanarFaces(Element element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                // Where is lazy, so the normal test runs when the caller enumerates the result,
                // outside this try.
                return GetElementPlanarFaces(element)?.Where(p =>
                {
                    var pNormal = p.GetFaceNormal();
                    // A face with normal (0, 0, -1) is kept, while a face whose Z lies within the
                    // tolerance of zero is not.
                    return pNormal.Z < -Constants.Tolerance;
                });
            }
            catch (Exception)
            {
            }
            // Reached only on a null geometry result or a thrown query build; an element with no
            // matching faces gives an empty sequence.
            return null;
        }

        /// <summary>
        /// 获取图元几何
        /// </summary>
        public static IEnumerable<Face> GetElementFaces(Element element, View view = null)
        {
            if (element == null)
            {
                return null;
            }

            // ComputeReferences makes the returned geometry carry Reference objects.
            var option = new Autodesk.Revit.DB.Options()
            {
                ComputeReferences = true
            };

            // With a view, the geometry is taken as that view shows it instead of at a fixed
            // detail level.
            if (view == null)
            {
                option.DetailLevel =  ViewDetailLevel.Fine;
            }
            else
            {
                option.View = view;
            }
            // Null when Revit returns no geometry for the element.
            return element.get_Geometry(option)?.Filter<Face>();
        }

        /// <summary>
        /// 获取矩形的平面模型
        /// </summary>
        public static IEnumerable<PlanarFace> GetElementPlanarFaces(Element element, View view = null)
        {
            if (element == null)
            {
                return null;
            }

            // The type test comes before Cast, so curved faces are dropped instead of failing the
            // cast.
            return GetElementFaces(element, view)?.Where(face => face is PlanarFace)?.Cast<PlanarFace>();
        }

        /// <summary>
        /// 获取图元立方体的横向面
        /// </summary>
        public static IEnumerable<PlanarFace> GetElementSidewaysPlanarFaces(Element element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                return GetElementPlanarFaces(element)?.Where(p =>
                {
                    var pNormal = p.GetFaceNormal();
                    // A wall face with normal (1, 0, 0) is kept, and a slab top with normal (0, 0,
                    // 1) is not.
                    return pNormal.Z.IsEqualTo(0);
                });
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// 获取图元实体
        /// </summary>
        public static IEnumerable<Solid> GetElementSolids(Element element, View view = null)
        {
            if (element == null)
            {
                return null;
            }

            var option = new Autodesk.Revit.DB.Options()
            {
                ComputeReferences = true
            };

            if (view == null)
            {
                option.DetailLevel = ViewDetailLevel.Fine;
            }
            else
            {
                option.View = view;
            }
            return element.get_Geometry(option)?.Filter<Solid>();
        }

        /// <summary>
        /// 获取图元立方体的向上的面
        /// </summary>
        public static IEnumerable<PlanarFace> GetElementUpwardsPlanarFaces(Element element)
        {
            if (element == null)
            {
                return null;
            }
            try
            {
                return GetElementPlanarFaces(element)?.Where(p =>
                {
                    var pNormal = p.GetFaceNormal();
                    // A sloped face with normal Z of 0.7 counts as upward, as does a flat top with
                    // Z of 1.
                    return pNormal.Z > Constants.Tolerance;
                });
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
