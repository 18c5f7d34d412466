/*
 * Queries every controller service in parallel, flattens all results into one list, and thins out
 * controllers that share an Id. Within a group of equal Ids, a controller stays only when "its
 * name starts with axis" matches "it came from the axis service". Controllers with a unique Id are
 * always kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.InputControllers;

public static class InputControllerFilter
{
    public static Guid GenericServiceId = new Guid("38ad65f2-b2ec-465b-adf9-98fc0a4c8461");
    public static Guid AxisServiceId = new Guid("F0F2B142-FEF7-4862-951B-DAAA269C8EB9");

    public static async Task<List<IInputController>> FindControllersAsync(IEnumerable<IInputControllerService> services, bool findAll = true)
    {
        // WhenAll waits for every service. If any lookup faults, the await rethrows and no list is
        // returned.
        var controllerArrayArray = await Task.WhenAll(services.Select(
            x => x.FindDevicesAsync(findAll))).ConfigureAwait(false);

        return GetControllersWithoutDuplicates(controllerArrayArray.SelectMany(controllers => controllers));
    }

    private static List<IInputController> GetControllersWithoutDuplicates(IEnumerable<IInputController> rawControllers)
    {
        // GroupBy reads the whole list when the loop starts, so removing from controllers inside
        // the loop does not disturb the enumeration.
        var controllers = new List<IInputController>(rawControllers);

        // remove duplicates
        var duplicates = controllers
            .GroupBy(inputController => inputController.Id)
            .Select(controllersWithSameId => controllersWithSameId.ToArray())
            .Where(controllersWithSameId => controllersWithSameId.Length > 1);

        foreach (var controllerSet in duplicates)
        {
            foreach (var controller in controllerSet)
            {
                var axis = controller.Name.StartsWith("axis", StringComparison.InvariantCultureIgnoreCase);
                var axisService = controller.ServiceId == AxisServiceId;

                // Example: in a pair with the same Id, "Axis M1" from the axis service stays and
                // "Axis M1" from the generic service is removed. If every member mismatches, the
                // whole group disappears.
                if (!axis && axisService)
                {
                    controllers.Remove(controller);
                }

                if (axis && !axisService)
                {
                    controllers.Remove(controller);
                }
            }
        }

        return controllers;
    }
}
