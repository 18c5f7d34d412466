/*
 * Holds fixed GUID lists in five groups: active, inactive, extra, failed and deleted. It also
 * holds a map from GUID strings to order numbers. Everything is built in field initializers and
 * never changed by the class. The groups overlap, and one ID appears in the active, inactive and
 * failed lists at once, so belonging to one list does not rule out the others.
 */
using System.Collections.Generic;


public class ProductGuidCatalog : IEntityIdQuery
{
    /// <summary>
    /// Each getter returns the same live list instance every time, so a caller that changes a list
    /// changes it for all later callers.
    /// </summary>
    public List<System.Guid> GetActiveIds()
    {
        return _activeIds;
    }

    public List<System.Guid> GetInactiveIds()
    {
        return _inactiveIds;
    }

    public List<System.Guid> GetExtraIds()
    {
        return _extraIds;
    }

    public List<System.Guid> GetFailedIds()
    {
        return _failedIds;
    }

    public List<System.Guid> GetDeletedIds()
    {
        return _deletedIds;
    }

    /// <summary>
    /// Keys are lowercase strings, and Guid.ToString() also gives lowercase text, so its output
    /// matches keys directly; uppercase text will not match.
    /// </summary>
    public Dictionary<string, int> GetIdOrder()
    {
        return _idOrder;
    }

    /// <summary>
    /// Seven IDs; lowercasing before Guid.Parse does not change the parsed value, because parsing
    /// ignores case.
    /// </summary>
    readonly List<System.Guid> _inactiveIds = new List<System.Guid>
    {
        System.Guid.Parse("C1E048A3-362B-4902-B588-51EA50A4B497".ToLowerInvariant()),
        System.Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613".ToLowerInvariant()),
        System.Guid.Parse("74C3C7B3-21CC-440D-9AE4-8A041EADC240".ToLowerInvariant()),
        System.Guid.Parse("5E779E1C-6AC9-4561-A004-1F4B11760B31".ToLowerInvariant()),
        System.Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9".ToLowerInvariant()),
        System.Guid.Parse("3FD6A594-8795-44F9-B1E1-8D53112E518C".ToLowerInvariant()),
        System.Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B".ToLowerInvariant())
    };

    /// <summary>
    /// A single ID, which is also in the inactive and failed lists.
    /// </summary>
    readonly List<System.Guid> _activeIds = new List<System.Guid>
    {
        System.Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B".ToLowerInvariant())
    };

    /// <summary>
    /// Ten IDs, several of them also in the inactive or deleted lists.
    /// </summary>
    readonly List<System.Guid> _failedIds = new List<System.Guid>
    {
        System.Guid.Parse("EDF48EE0-55B0-75C0-93A0-98E739AA6124".ToLowerInvariant()),
        System.Guid.Parse("A20F7DEA-F95E-4259-854D-85A2CC3D63D2".ToLowerInvariant()),
        System.Guid.Parse("35FC4843-AE5F-4954-8C38-B899224ED576".ToLowerInvariant()),
        System.Guid.Parse("19E81851-F745-4F71-AE70-1D4B7BC3900B".ToLowerInvariant()),
        System.Guid.Parse("74C3C7B3-21CC-440D-9AE4-8A041EADC240".ToLowerInvariant()),
        System.Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613".ToLowerInvariant()),
        System.Guid.Parse("BB3B38A2-22D4-41B1-A577-32F2CF109F2B".ToLowerInvariant()),
        System.Guid.Parse("2C3CA5DE-0BDA-41E5-AF97-8E226BA4E444".ToLowerInvariant()),
        System.Guid.Parse("9B4CFCBB-8144-4F27-865D-D5DFAA8C44F9".ToLowerInvariant()),
        System.Guid.Parse("F41B3543-2738-4D8B-9FCE-E2399A7E9220".ToLowerInvariant()),
    };

    /// <summary>
    /// Fifteen IDs; every one has an entry in the order map.
    /// </summary>
    readonly List<System.Guid> _deletedIds = new List<System.Guid>
    {
        System.Guid.Parse("37EA4B56-949B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant()),
        System.Guid.Parse("07EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant()),
        System.Guid.Parse("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0".ToLowerInvariant()),
        System.Guid.Parse("F5F3730A-715B-402D-A660-EAAE2832A613".ToLowerInvariant()),
        System.Guid.Parse("74C3C7B3-21CC-440D-9AE4-8A041EADC240".ToLowerInvariant()),
        System.Guid.Parse("35FC4843-AE5F-4954-8C38-B899224ED576".ToLowerInvariant()),
        System.Guid.Parse("65051ABD-6493-4078-A187-628A1E04FCEF".ToLowerInvariant()),
        System.Guid.Parse("C1E048A3-362B-4902-B588-51EA50A4B497".ToLowerInvariant()),
        System.Guid.Parse("AC4507D5-3F91-43B2-BD43-7832E7A984AD".ToLowerInvariant()),
        System.Guid.Parse("2C3CA5DE-0BDA-41E5-AF97-8E226BA4E444".ToLowerInvariant()),
        System.Guid.Parse("4DB4D1D7-1F67-440F-9ED2-182C78184105".ToLowerInvariant()),
        System.Guid.Parse("F41B3543-2738-4D8B-9FCE-E2399A7E9220".ToLowerInvariant()),
        System.Guid.Parse("EDF48EE0-55B0-75C0-93A0-98E739AA6124".ToLowerInvariant()),
        System.Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9".ToLowerInvariant()),
        System.Guid.Parse("5E779E1C-6AC9-4561-A004-1F4B11760B31".ToLowerInvariant())
    };

    /// <summary>
    /// Parsed without lowercasing, yet it yields the same Guid value as the matching entries in the
    /// inactive and deleted lists.
    /// </summary>
    readonly List<System.Guid> _extraIds = new List<System.Guid>
    {
        System.Guid.Parse("B102C212-4E53-3BA0-83A3-E761274BCBA9")
    };

    /// <summary>
    /// Twenty-three entries numbered 1 to 9 and 11 to 24, with no 10. Some keys appear in no list,
    /// and one failed-list ID has no entry here, so lookups should use TryGetValue.
    /// </summary>
    readonly Dictionary<string, int> _idOrder = new Dictionary<string, int>
    {
        { "37EA4B56-949B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 1 },
        { "07EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 2 },
        { "87206A47-7423-4060-B4EC-A9EFC518EA78".ToLowerInvariant(), 3 },
        { "A20F7DEA-F95E-4259-854D-85A2CC3D63D2".ToLowerInvariant(), 4 },
        { "86C4DA90-11F3-4EF6-9420-8EAEB1D565A0".ToLowerInvariant(), 5 },
        { "11EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 6 },
        { "F5F3730A-715B-402D-A660-EAAE2832A613".ToLowerInvariant(), 7 },
        { "BB3B38A2-22D4-41B1-A577-32F2CF109F2B".ToLowerInvariant(), 8 },
        { "74C3C7B3-21CC-440D-9AE4-8A041EADC240".ToLowerInvariant(), 9 },
        { "3FD6A594-8795-44F9-B1E1-8D53112E518C".ToLowerInvariant(), 11 },
        { "35FC4843-AE5F-4954-8C38-B899224ED576".ToLowerInvariant(), 12 },
        { "65051ABD-6493-4078-A187-628A1E04FCEF".ToLowerInvariant(), 13 },
        { "57EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 14 },
        { "EDF48EE0-78B0-45C0-93A0-98E739996124".ToLowerInvariant(), 15 },
        { "19E81851-F745-4F71-AE70-1D4B7BC3900B".ToLowerInvariant(), 16 },
        { "C1E048A3-362B-4902-B588-51EA50A4B497".ToLowerInvariant(), 17 },
        { "AC4507D5-3F91-43B2-BD43-7832E7A984AD".ToLowerInvariant(), 18 },
        { "2C3CA5DE-0BDA-41E5-AF97-8E226BA4E444".ToLowerInvariant(), 19 },
        { "4DB4D1D7-1F67-440F-9ED2-182C78184105".ToLowerInvariant(), 20 },
        { "F41B3543-2738-4D8B-9FCE-E2399A7E9220".ToLowerInvariant(), 21 },
        { "EDF48EE0-55B0-75C0-93A0-98E739AA6124".ToLowerInvariant(), 22 },
        { "B102C212-4E53-3BA0-83A3-E761274BCBA9".ToLowerInvariant(), 23 },
        { "5E779E1C-6AC9-4561-A004-1F4B11760B31".ToLowerInvariant(), 24 }
    };
}
