// Stand-in for Odin Validator's Sirenix.OdinInspector.SelfValidationResult: the problems an ISelfValidator reports.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public class SelfValidationResult
    {
        public enum ResultType
        {
            Error,
            Warning,
            Valid,
        }

        public sealed class ResultItem
        {
            public ResultItem(string message, ResultType resultType)
            {
                Message = message;
                ResultType = resultType;
            }

            public string Message { get; }
            public ResultType ResultType { get; }

            /// <summary>The repair offered for the problem (run by ApplyFixes).</summary>
            public Action Fix { get; private set; }

            public ResultItem WithFix(Action fix)
            {
                Fix = fix;
                return this;
            }

            /// <summary>
            /// The title is dropped in this stub, while Odin keeps it as the name of the fix.
            /// </summary>
            public ResultItem WithFix(string title, Action fix) => WithFix(fix);
        }

        readonly List<ResultItem> items = new List<ResultItem>();

        public IReadOnlyList<ResultItem> Items => items;

        public int Count => items.Count;

        public bool HasErrors => items.Exists(i => i.ResultType == ResultType.Error);

        /// <summary>Runs the repair of every problem that offers one.</summary>
        public void ApplyFixes()
        {
            foreach (var item in items) item.Fix?.Invoke();
        }

        public ResultItem AddError(string error)
        {
            var item = new ResultItem(error, ResultType.Error);
            items.Add(item);
            return item;
        }

        public ResultItem AddWarning(string warning)
        {
            var item = new ResultItem(warning, ResultType.Warning);
            items.Add(item);
            return item;
        }
    }
}
