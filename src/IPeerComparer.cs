using System;

public interface IPeerComparer
{
    Boolean Matches(IPeerComparer other);
}
