/*
 * Attribute holding a .NET Type, given at construction and settable afterwards.
 */
using System;

namespace RennoLix.KINGSTAR.Scope
{
    public class DotNetTypeAttribute : Attribute
    {
        public DotNetTypeAttribute(Type dotNetType)
        {
            DotNetType = dotNetType;
        }

        public Type DotNetType { get; set; }
    }
}
