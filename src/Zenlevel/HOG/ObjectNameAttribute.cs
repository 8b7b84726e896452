/*
 * Property attribute that records a Type, given at construction and readable through ObjectType;
 * null is stored unchecked.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG
{
    public class ObjectNameAttribute : PropertyAttribute
    {
        private Type objectType;

        public ObjectNameAttribute(Type type)
        {
            this.objectType = type;
        }

        public Type ObjectType
        {
            get
            {
                return this.objectType;
            }
        }
    }
}
