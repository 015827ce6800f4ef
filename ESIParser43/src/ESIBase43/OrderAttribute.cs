/*
 * Gives properties a sort key that defaults to the source line where the attribute is written.
 * Because of this, DatSerializationInfoGetter keeps properties in declaration order when a class
 * opts in.
 */
using System;

namespace ESIBase43
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    sealed class OrderAttribute : Attribute
    {
        public OrderAttribute([System.Runtime.CompilerServices.CallerLineNumber] int order = 0)
        {
            this.Order = order;
        }

        private int _Order;
        public int Order
        {
            get { return _Order; }
            private set
            {
                _Order = value;
            }
        }
    }
}
