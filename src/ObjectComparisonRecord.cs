/*
 * Plain record pairing target and object ids with a comparison result and clusters.
 */
using System;
using System.Collections.Generic;

public class ObjectComparisonRecord
{
    public Guid TargetId;
    public Guid ObjectId;
    public double Result;
    public List<ClusterPart> Clusters;
}
