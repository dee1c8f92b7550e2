/*
 * Walks Revit category hierarchies through their Parent links. It can find the top category, test
 * for the annotation type, and test whether a category lies anywhere below another, given either
 * the category object or an integer id. Each method treats a null input as no category and returns
 * null or false instead of throwing.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class CategoryExtensions
    {
        /// <summary>
        /// Recurses until a category has no parent, so a subcategory two levels deep returns its
        /// grandparent, and a top-level category returns itself.
        /// </summary>
        public static Category GetRootCategory(this Category category)
        {
            if (category == null)
            {
                return null;
            }

            if (category.Parent == null)
            {
                return category;
            }

            return GetRootCategory(category.Parent);
        }

        public static bool IsAnnotation(this Category category)
        {
            if (category == null)
            {
                return false;
            }

            return category.CategoryType == CategoryType.Annotation;
        }

        /// <summary>
        /// Checks full ancestry, not just the direct parent, by comparing each ancestor's Id until
        /// a match or the top is reached. A category is never reported as its own subcategory,
        /// because its own Id is never compared.
        /// </summary>
        public static bool IsSubCategoryOf(this Category category, Category anotherCategory)
        {
            if (category == null || anotherCategory == null)
            {
                return false;
            }

            if (category.Parent == null)
            {
                return false;
            }
            
            if (category.Parent.Id == anotherCategory.Id)
            {
                return true;
            }

            return category.Parent.IsSubCategoryOf(anotherCategory);
        }

        /// <summary>
        /// Does the same climb as the overload above but matches on IntegerValue, so no Category
        /// object is needed; a null id gives false.
        /// </summary>
        public static bool IsSubCategoryOf(this Category category, int? anotherCategoryIdIntegerValue)
        {
            if (category == null || anotherCategoryIdIntegerValue == null)
            {
                return false;
            }
                      
            if (category.Parent == null)
            {
                return false;
            }

            if (category.Parent.Id?.IntegerValue == anotherCategoryIdIntegerValue)
            {
                return true;
            }

            return category.Parent.IsSubCategoryOf(anotherCategoryIdIntegerValue);
        }
    }
}
