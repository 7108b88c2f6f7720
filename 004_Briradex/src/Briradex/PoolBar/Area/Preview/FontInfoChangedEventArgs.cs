/*
 * Carries which FontInfoType changed as data for a plain .NET event, fixed at construction and
 * read through Type.
 */
using System;
using PbCore;

namespace Briradex.PoolBar.Area.Preview
{
	public class FontInfoChangedEventArgs : EventArgs
	{
		FontInfoType m_Type;
		public FontInfoChangedEventArgs(FontInfoType type)
		{
			m_Type = type;
		}

		public FontInfoType Type
		{
			get { return m_Type; }
		}
	}
}
