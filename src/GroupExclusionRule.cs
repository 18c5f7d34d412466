using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Удаляет из модели <see cref="T:GroupModel"/> подобъекты, которые недоступны по каким-либо проверкам
/// </summary>
internal sealed class GroupExclusionRule : ObjectRule
{
    private readonly ObjectRuleFactory _ruleFactory;

    public GroupExclusionRule(ObjectRuleFactory ruleFactory)
    {
        if (ruleFactory == null)
        {
            throw new ArgumentNullException("truncatorFlyweightFactory");
        }
        this._ruleFactory = ruleFactory;
    }

    public override Boolean ShouldExclude(ObjectModel2 model)
    {
        // This rule is registered for GroupModel only, so the cast holds when it is reached
        // through the factory.
        GroupModel group = (GroupModel)(Object)model;
        List<ObjectModel2> excluded = new List<ObjectModel2>();
        foreach (ObjectModel2 child in group.ObjectsModels)
        {
            // Each child is checked with the rule for its exact type; nested groups recurse
            // through this same rule, and types without a rule always stay.
            ObjectRule rule = this._ruleFactory.GetRule(child.GetType());
            if (rule != null && rule.ShouldExclude(child))
            {
                excluded.Add(child);
            }
        }
        // Removal happens in a second pass because changing ObjectsModels while iterating it would
        // throw.
        foreach (ObjectModel2 child in excluded)
        {
            group.ObjectsModels.Remove(child);
            group.Objects.Remove(child.BaseObject);
        }
        // The count is summed again, as the group's constructor sums it, so that it also drops by
        // what was removed inside the nested groups that stay.
        group.IncludedObjectsCount = Enumerable.Sum<ObjectModel2>(group.ObjectsModels, (ObjectModel2 c) => c.IncludedObjectsCount);
        // A group whose children were all excluded is itself excluded; an already empty group is
        // excluded too.
        return !Enumerable.Any<ObjectModel2>(group.ObjectsModels);
    }
}
