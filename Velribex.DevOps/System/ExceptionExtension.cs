/*
 * Joins an exception's message with the messages of its inner exceptions, separated by blank
 * lines.
 */
namespace System;

public static class ExceptionExtension
{
    public static string ToFullErrorString(this Exception ex)
    {
        var message = ex.Message;

        // If an inner exception has the same message as its parent, it is dropped along with
        // everything beneath it, and the chain ends there.
        if (ex.InnerException != null && ex.InnerException.Message != ex.Message)
        {
            message += Environment.NewLine + Environment.NewLine + ToFullErrorString(ex.InnerException);
        }

        return message;
    }
}
