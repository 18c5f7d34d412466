/*
 * Turns a GisSource into a GisPlan. Source objects are mapped to BaseObject and each top-level
 * layer becomes a GisOverlay whose subtree is built recursively by GetChildOverlays and
 * CreateOverlay. Objects that share an Id are logged and then reduced with BaseObjectComparer
 * before the plan is filled. The object count is logged to the "Gis" logger before and after that
 * step.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Gis;

namespace ActiveDirectoryAuthentication
{
  public static class GisPlanExtensions
  {
    public static GisPlan ToGisPlan(this GisSource source)
    {
      var gisPlan = new GisPlan();
      var list = new List<GisOverlay>();
      // The objects are turned into a list because they are counted, scanned by HasDuplicates and
      // possibly replaced.
      var objects = source.GetObjects().Select<GisObjectModel, BaseObject>(baseObjectModel => baseObjectModel.ToBaseObject()).ToList();
      foreach (var overlayModel in source.GetLayers())
      {
        var gisOverlay = CreateOverlay(overlayModel);
        gisOverlay.Children.AddRange(GetChildOverlays(overlayModel));
        list.Add(gisOverlay);
      }

      var logger = AppLogger.GetLogger("Gis");
      logger.Info($"Gis has {objects.Count} objects before remove duplicate objects");
      LogGroupingObjects(objects, logger);
      // Distinct only runs when some Id occurs more than once, so a plan without repeats keeps its
      // original list.
      if (HasDuplicates(objects, logger))
      {
        objects = objects.Distinct(new BaseObjectComparer()).ToList();
      }

      logger.Info($"Gis has {objects.Count} objects after remove duplicate objects");
      gisPlan.Id = source.GetId();
      gisPlan.Children = list;
      gisPlan.Objects = objects;
      gisPlan.Name = source.Name;
      return gisPlan;
    }

    /// <summary>
    /// For each object not already recorded, this finds every object with the same Id and, if there
    /// are two or more, logs each one and records them all. For Ids A, B, A, the first A logs two
    /// entries, B is single, and the second A is skipped. Each object rescans the whole list.
    /// </summary>
    private static bool HasDuplicates(List<BaseObject> objects, GisLogging.ActivityLogger logger)
    {
      var duplicates = new List<BaseObject>();
      foreach (var o in objects)
      {
        if (duplicates.Contains(o))
        {
          continue;
        }

        var sameIdObjects = objects.Where(other => other.Id == o.Id).ToList();
        if (sameIdObjects.Count <= 1)
        {
          continue;
        }

        foreach (var item in sameIdObjects)
        {
          logger.Info($"Found duplicate objects. Count = {sameIdObjects.Count}, {GisObjectDescriber.Describe(item)}");
        }

        duplicates.AddRange(sameIdObjects);
      }

      return duplicates.Count > 0;
    }

    private static void LogGroupingObjects(List<BaseObject> objects, GisLogging.ActivityLogger logger)
    {
      var list = objects.OfType<GroupingObject>().ToList();
      if (list.Count <= 0)
      {
        return;
      }

      foreach (var item in list)
      {
        logger.Info("Found grouping object. " + GisObjectDescriber.Describe(item));
      }
    }

    /// <summary>
    /// The walk is depth-first: a child's whole subtree is attached before its next sibling is
    /// created.
    /// </summary>
    private static IEnumerable<GisOverlay> GetChildOverlays(GisLayerNode layer)
    {
      var list = new List<GisOverlay>();
      foreach (var overlayModel in layer.GetChildren())
      {
        var gisOverlay = CreateOverlay(overlayModel);
        list.Add(gisOverlay);
        gisOverlay.Children.AddRange(GetChildOverlays(overlayModel));
      }

      return list;
    }

    private static GisOverlay CreateOverlay(GisLayerNode layer)
    {
      var overlaySettings = new OverlaySettings
      {
        Zoom = layer.GetSettings().GetZoom(),
        WorldPosition = layer.GetSettings().GetPosition()
      };
      return new GisOverlay
      {
        Id = layer.GetId(),
        Name = layer.Name,
        OverlaySettings = overlaySettings
      };
    }
  }
}
