// Stand-in for Odin Validator's Sirenix.OdinInspector.SelfValidationResult: the problems an ISelfValidator reports.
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

        public readonly struct ResultItem
        {
            public ResultItem(string message, ResultType resultType)
            {
                Message = message;
                ResultType = resultType;
            }

            public string Message { get; }
            public ResultType ResultType { get; }
        }

        readonly List<ResultItem> items = new List<ResultItem>();

        public IReadOnlyList<ResultItem> Items => items;

        public int Count => items.Count;

        public bool HasErrors => items.Exists(i => i.ResultType == ResultType.Error);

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
