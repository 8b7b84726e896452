/*
 * Unity property attribute that marks an int field as holding the id of an item of the given type;
 * it only stores that type.
 */
using System;
using UnityEngine;

namespace Zenlevel.HOG.Inventory.Items
{
	public class ForeignKeyAttribute : PropertyAttribute
	{
		private Type foreignKeyType;
		public Type ForeignKeyType
		{
			get { return foreignKeyType; }
		}

		public ForeignKeyAttribute(Type type)
		{
			foreignKeyType = type;
		}
	}
}
