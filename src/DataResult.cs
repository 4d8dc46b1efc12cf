/*
 * Result objects returned by data queries: DataExecuteResult carries a success flag, a message and
 * an untyped Obj, and each subclass adds one typed payload (a key, a name, a name array or a key
 * list). Every subclass offers the same three constructor shapes, and only the longest one sets
 * the typed payload, so the other two leave it null.
 */
using System.Collections.Generic;

namespace NoteBoardLibrary
{
    public class DataExecuteResult
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public object Obj { get; set; }

        /// <summary>
        /// Defaults to failure with an empty message; Obj stays null.
        /// </summary>
        public DataExecuteResult()
        {
            IsSuccess = false;
            Message = string.Empty;
        }
        public DataExecuteResult(bool isSuccess, string message, object obj)
        {
            IsSuccess = isSuccess;
            Message = message;
            Obj = obj;
        }
    }

    public class KeyResult : DataExecuteResult
    {
        /// <summary>
        /// 查询结果无论是否成功只会返回一条 KeyInfo
        /// </summary>
        public MusicKeyInfo KeyInfo { get; set; }
        /// <summary>
        /// Leaves KeyInfo null; only the four-argument constructor sets it.
        /// </summary>
        public KeyResult() : base()
        {
        }

        public KeyResult(bool isSuccess, string message, object obj) : base(isSuccess, message, obj)
        {
        }

        public KeyResult(bool isSuccess, string message, object obj, MusicKeyInfo keyInfo)
            : base(isSuccess, message, obj)
        {
            KeyInfo = keyInfo;
        }
    }

    public class NameResult : DataExecuteResult
    {
        public string Name { get; set; }

        /// <summary>
        /// Leaves Name null unless the four-argument constructor is used.
        /// </summary>
        public NameResult() : base()
        {
        }

        public NameResult(bool isSuccess, string message, object obj)
            : base(isSuccess, message, obj)
        {
        }

        public NameResult(bool isSuccess, string message, object obj, string name)
            : base(isSuccess, message, obj)
        {
            Name = name;
        }
    }

    public class NamesResult : DataExecuteResult
    {
        /// <summary>
        /// 查询结果无论是否成功只会返回一个数组
        /// </summary>
        public string[] Names { get; set; }

        /// <summary>
        /// Names stays null here, so callers must check it before indexing.
        /// </summary>
        public NamesResult() : base()
        {
        }

        public NamesResult(bool isSuccess, string message, object obj)
            : base(isSuccess, message, obj)
        {
        }

        public NamesResult(bool isSuccess, string message, object obj, string[] names)
            : base(isSuccess, message, obj)
        {
            Names = names;
        }
    }

    public class KeyListResult : DataExecuteResult
    {
        /// <summary>
        /// 查询结果无论是否成功只会返回一个泛型
        /// </summary>
        public List<MusicKeyInfo> ResultList { get; set; }

        /// <summary>
        /// The four-argument constructor stores the list by reference, so later changes to the
        /// passed list show through ResultList.
        /// </summary>
        public KeyListResult() : base()
        {
        }

        public KeyListResult(bool isSuccess, string message, object obj) : base(isSuccess, message, obj)
        {
        }

        public KeyListResult(bool isSuccess, string message, object obj, List<MusicKeyInfo> list) : base(isSuccess, message, obj)
        {
            ResultList = list;
        }
    }
}
