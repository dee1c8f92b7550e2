/*
 * Helpers on Revit documents cover view lookup, finding a solid fill pattern, loading families and
 * symbols, and wrapping work in transactions. When transaction is true, the load methods call
 * themselves inside Transaction<T> with the flag false, so the actual load runs in one place.
 * After loading, they refresh the ribbon layout. The Transaction overloads open a Revit
 * Transaction only when options are given. They roll back and rethrow on any exception.
 * SubTransaction is for work nested inside a transaction that is already open.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using UIFrameworkServices;
using Braletor.Galrovio.Revit.Options;
using static Braletor.Galrovio.Revit.Extensions.FamilyExtensions;

namespace Braletor.Galrovio.Revit.Extensions
{
    /// <summary>
    /// 集中处理族加载相关实现
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// 获取文档当前的活动视图, 如果没有, 则刷新后再取活动视图或活动图形视图
        /// 参考https://forums.autodesk.com/t5/revit-api-forum/get-active-view-at-revit-2016-dynamoplayer-api/td-p/5936170
        /// </summary>
        /// <param name="document">视图所在文档</param>
        /// <returns></returns>
        public static View GetActiveView(this UIDocument document)
        {
            // When ActiveView is null the view is refreshed once and read again before falling
            // back.
            if (document.ActiveView == null)
            {
                document.RefreshActiveView();
            }

            // ActiveGraphicalView covers the case where the refreshed ActiveView is still null.
            return document.ActiveView ?? document.ActiveGraphicalView;
        }

        /// <summary>
        /// 获取实体填充图案的ElementId
        /// </summary>
        /// <param name="document"></param>
        public static ElementId GetSolidFillPatternId(this Document document)
        {
            // 实体填充FillPattern判定法则：IsSolidFill为true
            return document == null
                ? ElementId.InvalidElementId
                : new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).FirstOrDefault(e =>
                    e is FillPatternElement pattern && pattern.GetFillPattern() is { IsSolidFill: true })?.Id ??
                  ElementId.InvalidElementId;
        }

        /// <summary>
        /// 获取<see cref="Document"/>的ID
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static string DocumentId(this Document document)
        {
            // The id is just the hash code as text, so it is only as unique and stable as
            // GetHashCode on that document object.
            return document.GetHashCode().ToString();
        }

        /// <summary>
        /// 用族名(familyName)查找族
        /// </summary>
        /// <param name="document"></param>
        /// <param name="familyName"></param>
        /// <returns></returns>
        public static Family FindFamily(this Document document, string familyName)
        {
            // The name must match exactly, case included; the first match wins and null means no
            // such family.
            return new FilteredElementCollector(document).OfClass(typeof(Family)).ToElements()
                .Cast<Family>().FirstOrDefault(f => f.Name == familyName);
        }

        public static View3D GetView3D(this Document document)
        {
            // Uses the active view when it is 3D, otherwise the first non-template View3D; First
            // throws InvalidOperationException when the document has none.
            return document.ActiveView as View3D ?? new FilteredElementCollector(document).
                OfClass(typeof(View3D)).
                Cast<View3D>().
                First(v3 => !v3.IsTemplate);
        }

        /// <summary>
        /// 导入族
        /// </summary>
        /// <param name="document">目标文档</param>
        /// <param name="familyPath">族路径</param>
        /// <param name="transaction">是否开启事务</param>
        /// <returns></returns>
        public static Family ImportFamily(this Document document, string familyPath, bool transaction = false)
        {
            // The lambda calls this overload again with transaction defaulting to false, so the
            // load runs once inside a "Load Family" transaction.
            if (transaction)
            {
                return document.Transaction(() =>
                    document.ImportFamily(familyPath), new TransactionOptions("Load Family"));
            }

            // When LoadFamily reports false this overload returns null without refreshing the
            // ribbon.
            if (document.LoadFamily(familyPath, out var family))
            {
                RefreshRibbon();
                return family;
            }

            return null;
        }

        /// <summary>
        /// 导入族
        /// </summary>
        /// <param name="document">目标文档</param>
        /// <param name="familyPath">族路径</param>
        /// <param name="loadOptions">加载选项</param>
        /// <param name="transaction">是否开启事务</param>
        /// <returns></returns>
        public static Family ImportFamily(this Document document, string familyPath, IFamilyLoadOptions loadOptions, bool transaction = false)
        {
            if (transaction)
            {
                // Same self-call pattern as above, now passing the load options through.
                return document.Transaction(() =>
                    document.ImportFamily(familyPath, loadOptions), new TransactionOptions("Load Family"));
            }

            if (document.LoadFamily(familyPath, loadOptions, out var family))
            {
                RefreshRibbon();
                return family;
            }

            // Unlike the overload without load options, the ribbon is refreshed even when loading
            // fails.
            RefreshRibbon();
            return null;
        }

        /// <summary>
        /// 导入族符号
        /// </summary>
        /// <param name="document">目标文档</param>
        /// <param name="familyPath">族路径</param>
        /// <param name="familySymbolName">族类型名称</param>
        /// <param name="loadOptions">加载选项</param>
        /// <param name="transaction">是否开启事务</param>
        /// <returns></returns>
        public static FamilySymbol ImportFamilySymbol(this Document document, string familyPath, string familySymbolName, IFamilyLoadOptions loadOptions, bool transaction = false)
        {
            // An empty or whitespace symbol name falls back to the family's first symbol.
            if (string.IsNullOrWhiteSpace(familySymbolName))
            {
                return document.ImportFirstFamilySymbol(familyPath, loadOptions, transaction);
            }

            if (transaction)
            {
                return document.Transaction(() =>
                    document.ImportFamilySymbol(familyPath, familySymbolName, loadOptions), new TransactionOptions("Load FamilySymbol"));
            }

            // The boolean result is not checked; whatever the out parameter holds is returned.
            document.LoadFamilySymbol(familyPath, familySymbolName, loadOptions, out var familySymbol);
            RefreshRibbon();
            return familySymbol;
        }


        /// <summary>
        /// 导入族符号，返回族的第一个族符号
        /// </summary>
        /// <param name="document">目标文档</param>
        /// <param name="familyPath">族路径</param>
        /// <param name="loadOptions">加载选项</param>
        /// <param name="transaction">是否开启事务</param>
        /// <returns></returns>
        public static FamilySymbol ImportFirstFamilySymbol(this Document document, string familyPath, IFamilyLoadOptions loadOptions, bool transaction = false)
        {
            var family = document.ImportFamily(familyPath, loadOptions, transaction);
            // Null when the family did not load; otherwise the first entry GetFamilySymbols
            // yields.
            return family?.GetFamilySymbols().FirstOrDefault();
        }

        /// <summary>
        /// 获取族类型
        /// </summary> 
        public static FamilySymbol LoadFamilySymbol(this Document document, ElementId familySymbolId)
        {
            // Nothing is loaded here; it is a lookup, and an id for a non-symbol element gives
            // null.
            return document.GetElement(familySymbolId) as FamilySymbol;
        }

        /// <summary>
        /// 获取族类型
        /// </summary> 
        public static FamilySymbol LoadFamilySymbol(this Document document, ElementId familyId, string familySymbolName)
        {
            var family = document.GetElement(familyId) as Family;
            var symbols = family?.GetFamilySymbols().ToList();
            // Exact name match first, then the first symbol; for symbols "A" and "B" with name "C"
            // the result is "A"; null when the family is missing or has no symbols.
            return symbols?.FirstOrDefault(symbol => symbol.Name.Equals(familySymbolName)) ?? symbols?.FirstOrDefault();
        }

        /// <summary>
        /// 子事务的传入参数会影响到子事务的正确性
        /// </summary>
        /// <param name="document"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static Document SubTransaction(this Document document, Action handler)
        {
            // Revit only lets a SubTransaction start inside an open Transaction, so Start throws
            // otherwise.
            var subTransaction = new SubTransaction(document);
            try
            {
                subTransaction.Start();
                // A null handler commits an empty sub-transaction.
                handler?.Invoke();
                subTransaction.Commit();
            }
            catch (Exception)
            {
                // Rolling back before the bare throw undoes partial changes and keeps the original
                // stack trace.
                subTransaction.RollBack();
                throw;
            }
            // Returning the document allows calls to be chained.
            return document;
        }

        /// <summary>
        /// 子事务的传入参数会影响到子事务的正确性
        /// </summary>
        /// <returns>执行结果</returns>
        public static T SubTransaction<T>(this Document document, Func<T> handler)
        {
            var subTransaction = new SubTransaction(document);
            try
            {
                subTransaction.Start();
                // The handler is not null-checked; a null handler throws after Start and is rolled
                // back and rethrown.
                var result = handler.Invoke();
                subTransaction.Commit();
                return result;
            }
            catch (Exception)
            {
                subTransaction.RollBack();
                throw;
            }
        }

        /// <summary>
        /// 事务
        /// </summary>
        /// <params name="handler">
        ///     return true : Commit;
        ///     return false : RollBack;
        /// </params>
        /// <returns>事务是否成功</returns>
        public static bool Transaction(this Document document, Func<bool> handler, TransactionOptions options)
        {
            Transaction transaction = null;
            // With null options no transaction is opened and the handler runs inside the caller's
            // transaction; the return is then the handler's result.
            if (options != null)
            {
                // A blank transaction name is replaced by "modification", since a Revit
                // transaction needs a name to start.
                var name = string.IsNullOrWhiteSpace(options.TransactionName) ? "modification" : options.TransactionName;
                transaction = new Transaction(document, name);
                // A failures preprocessor is attached only when one is supplied, through the
                // transaction's failure handling options.
                if (options.FailuresPreprocessor != null)
                {
                    var handlingOptions = transaction.GetFailureHandlingOptions();
                    handlingOptions.SetFailuresPreprocessor(options.FailuresPreprocessor);
                    transaction.SetFailureHandlingOptions(handlingOptions);
                }
            }

            bool? result;
            try
            {
                transaction?.Start();
                // The result is nullable because it stays null only when the handler itself is
                // null.
                result = handler?.Invoke();
                if (result != null)
                {
                    if (result.Value)
                    {
                        transaction?.Commit();
                    }
                    else
                    {
                        transaction?.RollBack();
                    }
                }
                else
                {
                    // A null handler therefore rolls back, just like a handler returning false.
                    transaction?.RollBack();
                }
            }
            catch (Exception)
            {
                transaction?.RollBack();
                throw;
            }

            // With a transaction, success means it ended in the Committed status, not merely that
            // Commit was called.
            return transaction == null ? result == true : transaction.HasEnded() && transaction.GetStatus() == TransactionStatus.Committed;
        }

        /// <summary>
        /// 事务
        /// </summary>
        /// <returns>事务是否成功</returns>
        public static bool Transaction(this Document document, Action handler, TransactionOptions options)
        {
            Transaction transaction = null;
            if (options != null)
            {
                var name = string.IsNullOrWhiteSpace(options.TransactionName) ? "modification" : options.TransactionName;
                transaction = new Transaction(document, name);
                if (options.FailuresPreprocessor != null)
                {
                    var handlingOptions = transaction.GetFailureHandlingOptions();
                    handlingOptions.SetFailuresPreprocessor(options.FailuresPreprocessor);
                    transaction.SetFailureHandlingOptions(handlingOptions);
                }
            }

            try
            {
                transaction?.Start();
                handler?.Invoke();
                // The transaction is always committed after the handler; there is no rollback path
                // without an exception.
                transaction?.Commit();
            }
            catch (Exception)
            {
                transaction?.RollBack();
                throw;
            }

            // With null options the handler still runs, but the result is always false, because
            // there is no transaction to report Committed.
            return transaction?.HasEnded() == true && transaction.GetStatus() == TransactionStatus.Committed;
        }

        /// <summary>
        /// 事务
        /// </summary>
        /// <returns>handle的执行结果</returns>
        public static T Transaction<T>(this Document document, Func<T> handler, TransactionOptions options)
        {
            Transaction transaction = null;
            if (options != null)
            {
                // This overload defaults the name to "修改" and does not apply
                // options.FailuresPreprocessor.
                var name = string.IsNullOrWhiteSpace(options.TransactionName) ? "修改" : options.TransactionName;
                transaction = new Transaction(document, name);
            }

            try
            {
                transaction?.Start();
                // The handler's value is returned only after a successful commit; a null handler
                // throws and rolls back.
                var result = handler.Invoke();
                transaction?.Commit();
                return result;
            }
            catch (Exception)
            {
                transaction?.RollBack();
                throw;
            }
        }

        private static void RefreshRibbon()
        {
            // Asks the Revit ribbon to update its layout after a family load.
            RibbonControlService.updateLayout();
        }
    }
}
