/*
 * Marks a field with a maximum length; the uint parameter rules out negative literals and is
 * stored as int.
 */
using System;

namespace Zenlevel.HOG.Atrributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MaxLengthAttribute : Attribute
    {
        public readonly int MaxLength;

        public MaxLengthAttribute(uint length)
        {
            this.MaxLength = (int)length;
        }
    }
}
