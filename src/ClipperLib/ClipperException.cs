/*
 * Exception type that carries a message for errors raised within ClipperLib.
 */
using System;

namespace ClipperLib
{
	internal class ClipperException : Exception
	{
		public ClipperException(string description) : base(description)
		{
		}
	}
}
