/*
 * Generic reply envelope. success() is true only when code is exactly "1", and false when code is
 * null.
 */
using System;


namespace Native.Entities.Base
{
    [Serializable]
    public class BaseResponse<T>
    {
        public string code;
        public string msg;
        public T data;

        public bool success() => string.Equals(code, "1");
    }
}
