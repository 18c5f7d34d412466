/*
 * Packs named byte arrays into one archive and unpacks an archive back into such items, handing
 * both jobs to the report service from the application's core services; the single-item overload
 * wraps its item in a one-element list.
 */
using System.Collections.Generic;

namespace Gardalor.Util
{
public static class ZipHelper
{
    public static byte[] Zip( List<ZipItem> zipItems )
    {
        return global::ApplicationHost.CoreServices.GetReportService().Zip( zipItems );
    }

    public static byte[] Zip( ZipItem zipItem )
    {
        if ( zipItem == null )
            throw new System.ArgumentNullException( "zipItem" );
        return Zip( new List<ZipItem> { zipItem } );
    }

    public static List<ZipItem> UnzipItems( byte[] zippedBytes )
    {
        return global::ApplicationHost.CoreServices.GetReportService().UnzipItems( zippedBytes );
    }

    public class ZipItem
    {
        public readonly byte[] Data;
        public readonly string Name;

        public ZipItem( byte[] data, string name )
        {
            if ( data == null )
                throw new System.ArgumentNullException( "data" );
            // An empty name is rejected with the same ArgumentNullException as a null one, so
            // every item has data and a non-empty name.
            if ( string.IsNullOrEmpty( name ) )
                throw new System.ArgumentNullException( "name" );
            Data = data; Name = name;
        }
    }
}
}
