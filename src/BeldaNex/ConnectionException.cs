/*
 * An exception type that holds only a message, passed straight to Exception.
 */
using System;
namespace BeldaNex
{
	public class ConnectionException : Exception
	{
		public ConnectionException(string message) : base(message)
		{
		}
	}
}
