using System;

public interface IEntityNameLookup
{
    String GetEntityName(Guid id);
    Boolean HasEntity(Guid id);
}
