/*
 * Titled tree of Guid ids stored as a map from each parent id to its child ids.
 */
using System.Collections.Generic;

public interface IDirectoryTree
{
	string Title
	{
		get;
	}

	Dictionary<System.Guid, List<System.Guid>> ChildIdsByParentId
	{
		get;
	}
}
