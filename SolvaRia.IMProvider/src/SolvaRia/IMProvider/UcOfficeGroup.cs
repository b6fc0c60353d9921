/*
 * Represents one contact group for Office. The constructor fixes its type, name, id and owning
 * contact manager, which cannot change afterwards.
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
	public class UcOfficeGroup : Group
	{
		public GroupType Type { get; }
		public string Name { get; }
		public string Id { get; }
		public ContactManager ContactManager { get; }
		/// <summary>
		/// This class does not assign Count, so it reads 0.
		/// </summary>
		public int Count { get; }

		#region constructor
		/// <summary>
		/// The concrete UcOfficeContactManager is accepted but exposed only through the
		/// ContactManager interface.
		/// </summary>
		internal UcOfficeGroup(GroupType groupType, string name, string id,
			UcOfficeContactManager contactManager)
		{
			Type = groupType;
			Name = name;
			Id = id;
			ContactManager = contactManager;
		}
		#endregion constructor

		#region overrides
		public IEnumerator GetEnumerator()
		{
			throw new System.NotImplementedException();
		}

		public AsynchronousOperation AddContact(Contact contact,
			[MarshalAs(UnmanagedType.IUnknown)] object? groupCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object? state = null)
		{
			throw new System.NotImplementedException();
		}

		public AsynchronousOperation RemoveContact(Contact pContact,
			[MarshalAs(UnmanagedType.IUnknown)] object? groupCallback = null,
			[MarshalAs(UnmanagedType.Struct)] object? state = null)
		{
			throw new System.NotImplementedException();
		}

		public bool CanInvoke(GroupAction action, Contact? contact = null)
		{
			throw new System.NotImplementedException();
		}

		public bool TryGetContact(string uri,
			[Optional, UnscopedRef] out Contact? value)
		{
			throw new System.NotImplementedException();
		}
		#endregion
	}
}
