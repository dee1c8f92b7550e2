/*
 * Reads a family's types and category, either from the family itself or from its first type.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class FamilyExtensions
    {
        public static ElementId GetCategoryId(this Family family)
        {
            // Takes the category from the first type; a family with no types yields null.
            return family.GetFamilySymbols().FirstOrDefault()?.Category?.Id;
        }


        /// <summary>
        /// 获取所有类型 来自族
        /// </summary>
        public static IEnumerable<FamilySymbol> GetFamilySymbols(this Family family)
        {
            var document = family.Document;
            // The sequence is lazy: each id is resolved only when the result is enumerated.
            return family.GetFamilySymbolIds()
                .Select(id => document.GetElement(id))
                .Cast<FamilySymbol>();
        }

        public static Category GetFamilyCategory(this Family family)
        {
            // Unlike GetCategory below, a null family gives null here instead of throwing.
            return family?.FamilyCategory;
        }

        public static Category GetCategory(this Family family)
        {
            return family.FamilyCategory;
        }
    }
}
