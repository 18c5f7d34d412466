using System;

/// <summary>
/// Marks a server request type whose held response is released when its server URL gets a peer
/// (HttpServerConnection subscribes to peer changes only for requests that carry it).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class ShouldRedirectToPeer : Attribute
{
}
