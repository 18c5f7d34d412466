/*
 * Mutable record of an SSDP-discovered server. UsageServerLocator keys it by Usn. It probes
 * Location for availability and derives the reported address from it. Port is kept as text and
 * parsed to an integer when converted to ServerItem.
 */
using System;

public sealed class UpnpServerModel
{
    string _serverVersion;

    public string ServerVersion
    {
        get { return _serverVersion; }
        set { _serverVersion = value; }
    }

    string _modelName;

    public string ModelName
    {
        get { return _modelName; }
        set { _modelName = value; }
    }

    Uri _location;

    public Uri Location
    {
        get { return _location; }
        set { _location = value; }
    }

    string _serverStatus;

    public string ServerStatus
    {
        get { return _serverStatus; }
        set { _serverStatus = value; }
    }

    string _port;

    public string Port
    {
        get { return _port; }
        set { _port = value; }
    }

    string _usn;

    public string Usn
    {
        get { return _usn; }
        set { _usn = value; }
    }
}
