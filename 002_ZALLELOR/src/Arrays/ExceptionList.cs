/*
 * Bundles several exceptions into one thrown exception, keeping the passed array reference.
 */
using System;

namespace ZALLELOR.Arrays
{
    public class ExceptionList:Exception
    {
        public Exception[] Exceptions { get; private set; }
        public ExceptionList(Exception[] aExceptions)
        {
            Exceptions = aExceptions;
        }
    }
}
