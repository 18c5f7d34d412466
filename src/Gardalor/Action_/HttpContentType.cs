/*
 * Content types for HTTP actions; every member except None carries its MIME type string in a
 * Description attribute.
 */
using System.ComponentModel;

namespace Gardalor.Action_
{
    using System;

    [Serializable]
    [GardalorSerializable]
    public enum HttpContentType
    {
        None,
        [Description("text/plain")] TextPlain,
        [Description("application/json")] ApplicationJson,
        [Description("application/xml")] ApplicationXml,
    }
}
