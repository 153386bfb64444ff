using System;

namespace VBECS.Common2.Message
{
    public enum BusinessExceptionEnum
    {
        FieldLevelValidation,
        NotFound
    }

    public enum BusinessWarningEnum
    {
        Miscellaneous
    }

    /// <summary>
    /// A rule of the server refused the call; the service adapter returns it in the response envelope.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(BusinessExceptionEnum exceptionType, string message) : base(message)
        {
            ExceptionType = exceptionType;
        }

        public BusinessExceptionEnum ExceptionType { get; }
    }

    public class BusinessWarning
    {
        public BusinessWarning(BusinessWarningEnum code, string message)
        {
            Code = code;
            Message = message;
        }

        public BusinessWarningEnum Code { get; }

        public string Message { get; }
    }
}
