/*
 * Reads persisted settings from the registry for the PersistTextRead base: node names are subkey
 * names, and both elements and attributes are read as values of the current key. ExpandNode swaps
 * the current key for a subkey and hands back the previous key, which CollapseNode restores after
 * closing the subkey, so expand and collapse calls have to pair up in stack order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Collections;

namespace SysaVo.WinForms.Internal 
{
	[System.CLSCompliant(false)]
	public sealed class PersistRegistryRead : PersistTextRead
	{
		RegistryKey _mainkey;

		public PersistRegistryRead(RegistryKey parentKey, string value) : base()
		{
			_mainkey = parentKey.OpenSubKey(value);
		}

		protected override object FindNode(string name)
		{
			return name;
		}

		protected override string GetElementValue(string name)
		{
			object value = _mainkey.GetValue(name);
			if (value == null)
				return null;
			return value.ToString();
		}

		protected override object ExpandNode(object node)
		{
			RegistryKey nextKey = _mainkey.OpenSubKey((string)node);
			// A missing subkey leaves the current key unchanged and yields null.
			if (nextKey == null)
				return null;
			RegistryKey oldKey = _mainkey;
			_mainkey = nextKey;

			return oldKey;
		}

		protected override void CollapseNode(object oldValue) // restores last node
		{
			_mainkey.Close();
			_mainkey = (RegistryKey)oldValue;
		}

		protected override string GetNodeName(object node)
		{
			return (string)node;
		}

		protected override string GetAttributeValue(string name)
		{
			return GetElementValue(name);
		}

		protected override System.Collections.IEnumerable Childs
		{
			get
			{
				return _mainkey.GetSubKeyNames();
			}
		}

		protected override void CloseValue(object value)
		{
			RegistryKey key = value as RegistryKey;
			if (key != null)
				key.Close();
		}

		public override void Close()
		{
			base.Close ();
			if (_mainkey != null)
				_mainkey.Close();
		}

		public override bool Start(object mainObject, string signature)
		{
			// The constructor's OpenSubKey yields null for a missing subkey, and reading then does
			// not start.
			if (_mainkey==null)
				return false;
			return base.Start (mainObject, signature);
		}
	}
}
