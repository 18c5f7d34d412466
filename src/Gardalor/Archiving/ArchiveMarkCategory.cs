/*
 * Defines a serializable mark category made of an id and a name, and a lookup that resolves
 * category ids to names over a given collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Id can only be set through the constructor, while Name stays writable after creation.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveMarkCategory
    {
        private Guid _id;

        private string _name;

        public ArchiveMarkCategory(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id
        {
            get { return _id; }
            private set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}

public class ArchiveMarkCategoryLookup : ICategoryNameAggregator
{
    private readonly ICollection<ArchiveMarkCategory> _categories;

    public ArchiveMarkCategoryLookup(ICollection<ArchiveMarkCategory> categories)
    {
        _categories = categories;
    }

    /// <summary>
    /// An unknown id falls back to the localized no-category name. Single throws if two categories
    /// share the id, so ids in the collection must be unique for this to succeed.
    /// </summary>
    public string ResolveName(Guid categoryId)
    {
        if (!_categories.Any(category => category.Id == categoryId))
        {
            return DefaultArchiveMarkCategories.NoCategory.Name;
        }

        return _categories.Single(category => category.Id == categoryId).Name;
    }

    public bool HasName(Guid categoryId)
    {
        return _categories.Any(category => Equals(category.Id, categoryId));
    }
}
