/*
 * Holds the groups behind UcOfficeContactManager.Groups. AddGroup appends to a private list, which
 * Count, enumeration and IndexOf read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.Office.Uc;

namespace SolvaRia.IMProvider
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class UcOfficeGroupCollection : GroupCollection
	{
		public int Count => _groups.Count;
		public Group this[int index] => throw new System.NotImplementedException();

		private List<UcOfficeGroup> _groups;

		#region constructor
		internal UcOfficeGroupCollection()
		{
			_groups = new List<UcOfficeGroup>();
		}
		#endregion constructor

		#region overrides
		public IEnumerator GetEnumerator()
		{
			return _groups.GetEnumerator();
		}

		public bool TryGetGroup(string groupName,
			[Optional, UnscopedRef] out Group? value)
		{
			// Reports no group for every name.
			value = null;

			return false;
		}

		public GroupCollection GetGroupsByType(GroupType groupType)
		{
			// Returns this whole collection for any type.
			return this;
		}

		public int IndexOf(Group? group)
		{
			// Null or groups of another implementation give -1.
			if (group is not UcOfficeGroup officeGroup)
			{
				return -1;
			}

			return _groups.IndexOf(officeGroup);
		}
		#endregion

		internal void AddGroup(UcOfficeGroup group)
		{
			// No duplicate check, so a group added twice appears twice.
			_groups.Add(group);
		}
	}
}
