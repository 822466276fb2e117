using System;

namespace Algorithms
{
	/// <summary>
	/// Specifies an author responsible for a piece of functionality.
	/// </summary>
	internal class AuthorAttribute : Attribute
	{
		/// <summary>
		/// Specifies an author responsible for a piece of functionality.
		/// </summary>
		/// <param name="authorName">Name of the author.</param>
		public AuthorAttribute(string authorName)
		{
		}
	}
}
