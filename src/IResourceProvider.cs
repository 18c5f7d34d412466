/*
 * Service that opens, closes and looks up analyst command processors by id.
 */
using System;

public interface IResourceProvider : Gardalor.IService
{
	void Open();
	void Close();
	bool TryGetResource(Guid id, out IAnalystCommandProcessor resource);
}
