/*
 * Supplies the built-in mark categories: a placeholder with the empty id for marks without a
 * category, and a list holding only the alarm category, whose id is parsed from fixed text. Both
 * names are read from localized strings once, when the class is first used, and every call returns
 * new objects.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;

public class DefaultArchiveMarkCategories
{
    public const string AlarmCategoryIdText = "003DC816-F956-4E84-8D1E-214EB9118BAF";

    public static readonly Guid EmptyCategoryId = Guid.Empty;

    private static readonly string NoCategoryName = Localization.Strings.GUI.ArchiveMarkEditor.WithoutCategory;

    private static readonly string AlarmCategoryName = Localization.Strings.GUI.ArchiveMarkEditor.AlarmCategory;

    public static ArchiveMarkCategory NoCategory
    {
        get { return new ArchiveMarkCategory(EmptyCategoryId, NoCategoryName); }
    }

    public static List<ArchiveMarkCategory> CreateDefaultCategories()
    {
        return
            new List<ArchiveMarkCategory> { new ArchiveMarkCategory(new Guid(AlarmCategoryIdText), AlarmCategoryName) };
    }
}
