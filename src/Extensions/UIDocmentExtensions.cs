/*
 * Guards UIDocument.CanPlaceElementType: a null document or null type throws ArgumentException
 * naming that parameter, and otherwise Revit's own answer is returned unchanged.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class UIDocmentExtensions
    {

        public static bool _CanPlaceElementType(this UIDocument uiDocument, ElementType elementType)
        {
            if (uiDocument == null)
            {
                throw new ArgumentException("uiDocument is null", nameof(uiDocument));
            }

            if (elementType == null)
            {
                throw new ArgumentException("elementType is null", nameof(elementType));
            }

            return uiDocument.CanPlaceElementType(elementType);
        }
    }
}
