/*
 * Marker attribute with no data, usable on any target.
 */
using System;

namespace ActiveDirectoryAuthentication
{
    public class RequestHandlerAttribute : Attribute
    {
        public RequestHandlerAttribute()
        {
        }
    }
}
