/*
 * Exception type for this core library; it only passes the message to Exception.
 */
using System;
using UgcCore.GameApplicationCore;

namespace UgcCore.ExceptionCore
{
    public class CoreException : Exception
    {
        public CoreException(string message) : base(message)
        {
        }
    }
}
