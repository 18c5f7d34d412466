using System;

public interface IClosable : IDisposable
{
    void Close();
}
