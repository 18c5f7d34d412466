/*
 * Declares an internal generic store: list, add and remove elements.
 */
using System.Collections.Generic;

namespace Gardalor.Common
{
	internal interface IRepository<T>
	{
		IList<T> GetElements();

		void AddElement(T element);

		void RemoveElement(T element);
	}
}
