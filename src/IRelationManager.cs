using System;

public interface IRelationManager : IDisposable
{
    void Link(Guid firstId, Guid secondId);

    void Unlink(Guid firstId, Guid secondId);
}
