using System;
using System.Collections.Generic;
using MvvmCross.Plugin.Messenger;

namespace PersonGenerator.Core.Models;

/// <summary>Asks the generator to fetch a new batch with the current settings.</summary>
public class ReloadGeneratorMessage : MvxMessage
{
    public ReloadGeneratorMessage(object sender) : base(sender)
    {
    }
}

/// <summary>Asks the generator to fetch only when its list is empty (the connection popup's Retry).</summary>
public class InitGeneratorMessage : MvxMessage
{
    public InitGeneratorMessage(object sender) : base(sender)
    {
    }
}

public class AddFavoriteMessage : MvxMessage
{
    public AddFavoriteMessage(object sender, FavoriteModel model) : base(sender)
    {
        Model = model;
    }

    public FavoriteModel Model { get; }
}

/// <summary>A favourite was removed outside the favourites list; Id is its entity id.</summary>
public class DeleteFavoriteMessage : MvxMessage
{
    public DeleteFavoriteMessage(object sender, Guid id) : base(sender)
    {
        Id = id;
    }

    public Guid Id { get; }
}

/// <summary>A list item asks to be deleted.</summary>
public class DeleteItemMessage : MvxMessage
{
    public DeleteItemMessage(object sender, Guid id) : base(sender)
    {
        Id = id;
    }

    public Guid Id { get; }
}

/// <summary>The favourite state of the people with these entity ids changed to IsFavorite.</summary>
public class UpdateFavoriteMessage : MvxMessage
{
    public UpdateFavoriteMessage(object sender, Guid id, bool isFavorite = false) : this(sender, new List<Guid> { id }, isFavorite)
    {
    }

    public UpdateFavoriteMessage(object sender, List<Guid> ids, bool isFavorite = false) : base(sender)
    {
        Ids = ids;
        IsFavorite = isFavorite;
    }

    public List<Guid> Ids { get; }
    public bool IsFavorite { get; }
}
