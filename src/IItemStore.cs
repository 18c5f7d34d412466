/*
 * Store of FramePartResult items: add, update, look up the item for a time, and enumerate all;
 * store and update each return an item.
 */
using System;
using System.Windows;
using Autofac;
using Gardalor.DecodingProviding;
using Gardalor.DirectView;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System.Collections.Generic;

public interface IItemStore
{
    FramePartResult StoreItem(FramePartResult newView);
    FramePartResult UpdateItem(FramePartResult newView);
    FramePartResult GetItemAt(DateTime time);
    IEnumerable<FramePartResult> GetAllItems();
}
