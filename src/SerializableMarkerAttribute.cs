/*
 * Memberless attribute; only its presence on a target carries information.
 */
using System;

public class SerializableMarkerAttribute : Attribute
{
    public SerializableMarkerAttribute()
    {
    }
}
